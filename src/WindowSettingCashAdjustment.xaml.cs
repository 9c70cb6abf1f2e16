/*
 * Manages cash adjustments per account and position date. A grid lists the saved adjustments, and
 * the user adds one by entering an amount and choosing an account and a date, or deletes the
 * selected row. Each successful add or delete regenerates summary records and sets the global
 * force-update flag. The grid's collection is cleared and refilled in place rather than replaced.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Caldelix {
    public partial class WindowSettingCashAdjustment : RadWindow
    {
        /// <summary>
        /// Account choices built from the database's description and ID pairs; the add handler
        /// reads ID from the selected one.
        /// </summary>
        List<settingAccountClass> aryAccount = new List<settingAccountClass>();
        List<positionDateClass> aryDate = new List<positionDateClass>();
        settingCashAdjustmentViewModel gridViewModel = new settingCashAdjustmentViewModel();

        public WindowSettingCashAdjustment() {
            InitializeComponent();
            theGrid.DataContext = gridViewModel;
            reloadTableValues();
            List<(string description, string ID)> aryAccountValues = global.appDB.getSettingAccount();
            foreach ((string description, string ID) a in aryAccountValues) {
                aryAccount.Add(new settingAccountClass() { description = a.description, ID = a.ID });
            }
            cboAccount.ItemsSource = aryAccount;
            // Dates come from the global position-date list, newest dbDate first, so the most
            // recent day heads the combo.
            aryDate = global.g_aryPositionDate.OrderByDescending(x => x.dbDate).ToList<positionDateClass>();
            cboDate.ItemsSource = aryDate;
        }
        private void reloadTableValues() {
            List<(string id, string date, string accountName, string amount)> aryAdjustments = global.appDB.getSettingCashAdjustment();
            // Clearing the same bound collection, rather than assigning a new one, keeps the
            // grid's binding and lets it follow the refill.
            gridViewModel.ColCashAdjustment.Clear();
            foreach ((string id, string date, string accountName, string amount) a in aryAdjustments) {
                gridViewModel.ColCashAdjustment.Add(new cashAdjustmentSettingClass() { 
                    id = a.id,
                    date = a.date,
                    accountName = a.accountName,
                    amount = a.amount
                });
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            try {
                cashAdjustmentSettingClass selectedItem = theGrid.SelectedItem as cashAdjustmentSettingClass;
                if (selectedItem == null) {
                    RadWindow.Alert("Select an existing adjustment to delete.");
                    return;
                }
                // The database row is deleted before the grid row is removed, so if the delete
                // throws, the row stays listed and the error is only logged.
                global.appDB.deleteSettingCashAdj(selectedItem.id);
                gridViewModel.ColCashAdjustment.Remove(selectedItem);

                fileImporter theFile = new fileImporter(global.appDB);
                theFile.generateSummaryRecords(null);
                global.g_forceDatabaseUpdate = true;
            }
            catch (Exception theError) {
                global.logError("btnDelete_Click", theError);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            try {
                // The amount is parsed only here; text anyToDouble cannot turn into a number gets
                // an alert and is cleared.
                double? dblAmount = global.anyToDouble(txtAmount.Text);
                if (dblAmount == null) {
                    RadWindow.Alert("Please enter a number for the amount.");
                    txtAmount.Text = "";
                    return;
                }
                settingAccountClass account = (cboAccount.SelectedItem as settingAccountClass);
                if (account == null) {
                    RadWindow.Alert("Please select an account to adjust.");
                    return;
                }
                positionDateClass date = (cboDate.SelectedItem as positionDateClass);
                if (date == null) {
                    RadWindow.Alert("Please select a day to adjust.");
                    return;
                }
                if (global.appDB.saveSettingCashAdj((double)dblAmount, account.ID, date.dbDate)) {
                    txtAmount.Text = "";
                    reloadTableValues();
                    // After a successful save, the summary for the adjusted date is reset before
                    // regeneration. When the save returns false, nothing is refreshed and the
                    // typed amount stays.
                    global.appDB.resetSummaryRecord(date.dbDate, true, false, null);
                    fileImporter theFile = new fileImporter(global.appDB);
                    theFile.generateSummaryRecords(null);
                    global.g_forceDatabaseUpdate = true;
                }
                return;
            }
            catch (Exception theError) {
                global.logError("btnAdd_Click", theError);
            }
        }

        private void txtBox_TextChanged(object sender, TextChangedEventArgs e) {
            enableDisableAdd();
        }
        private void enableDisableAdd() {
            btnAdd.IsEnabled = false;
            // Requires non-empty amount text and a selection in both combos; whether the text is
            // numeric is left to the click handler.
            if ((txtAmount.Text != "") && (cboAccount.SelectedIndex >= 0) && (cboDate.SelectedIndex >= 0)) {
                btnAdd.IsEnabled = true;
            }
        }

        private void cbo_selectionChanged(object sender, SelectionChangedEventArgs e) {
            enableDisableAdd();
        }
    }
}
