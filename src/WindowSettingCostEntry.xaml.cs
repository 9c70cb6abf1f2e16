/*
 * Maintains manual cost overrides for positions. One grid lists saved overrides, and a second
 * grid, shown only when non-empty, lists positions the database reports as missing cost. A
 * recalculation panel appears when stored costs need recomputing. Adding or deleting an override
 * writes to the database and shows the panel; Recalculate runs the position-cost recalculation,
 * reloads both grids and hides the panel. Each grid has its own instance of the same view-model
 * type, cleared and refilled on every reload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows.Input;

namespace Caldelix {
    public partial class WindowSettingCostEntry : RadWindow
    {
        List<settingAccountClass> aryAccount = new List<settingAccountClass>();
        List<positionDateClass> aryDate = new List<positionDateClass>();
        List<investmentInfoSettingClass> aryInvestment = new List<investmentInfoSettingClass>();
        /// <summary>
        /// Saved overrides; besides the display text, these rows carry the IDs and database date
        /// that the delete call needs.
        /// </summary>
        settingCostEntryViewModel gridViewModel = new settingCostEntryViewModel();
        /// <summary>
        /// Missing-cost positions; these rows fill only date, account, symbol and name.
        /// </summary>
        settingCostEntryViewModel gridViewModelMissing = new settingCostEntryViewModel();
        public WindowSettingCostEntry() {
            InitializeComponent();
            // Investment choices are fetched once when the window opens, so the combo keeps this
            // list until the window is reopened.
            List<(string ID, string symbolCusip, string name, string sector, string assetTypeID, string assetTypeDesc, string assetClass, string countryID)> aryInvestmentValues = global.appDB.getSettingInvestment(null);
            foreach((string ID, string symbolCusip, string name, string sector, string assetTypeID, string assetTypeDesc, string assetClass, string countryID) a in aryInvestmentValues) {
                aryInvestment.Add(new investmentInfoSettingClass() {
                    ID = a.ID,
                    symbolCusip = a.symbolCusip,
                    name = a.name,
                    sector = a.sector,
                    assetTypeID = a.assetTypeID,
                    assetType = a.assetTypeDesc,
                    assetClass = a.assetClass,
                    countryID = a.countryID
                });
            }
            cboInvestment.ItemsSource = aryInvestment;
            theGrid.DataContext = gridViewModel;
            theGridMissing.DataContext = gridViewModelMissing;
            reloadTableValues();
            List<(string description, string ID)> aryAccountValues = global.appDB.getSettingAccount();
            foreach ((string description, string ID) a in aryAccountValues) {
                aryAccount.Add(new settingAccountClass() { description = a.description, ID = a.ID });
            }
            cboAccount.ItemsSource = aryAccount;
            aryDate = global.g_aryPositionDate.OrderByDescending(x => x.dbDate).ToList<positionDateClass>();
            cboDate.ItemsSource = aryDate;
        }
        private void reloadTableValues() {
            // Each override tuple is flattened, including the two values nested in its eighth
            // item. The display date theDate becomes dateCost, while the nested dateCost is kept
            // as dateDB, the form passed back when deleting.
            List<(string id, string dateCost, string accountName, string symbolCusip, string assetName, string costAmount, string accountID, string assetID, string dateDB)> aryCostOverrides = global.appDB.getSettingCostOverride(null).Select(x => (x.id, x.theDate, x.account, x.symbol, x.securityName, x.amount, x.accountID, x.Item8.assetID, x.Item8.dateCost)).ToList();
            gridViewModel.ColCostEntry.Clear();
            foreach ((string id, string dateCost, string accountName, string symbolCusip, string assetName, string costAmount, string accountID, string assetID, string dateDB) a in aryCostOverrides) {
                gridViewModel.ColCostEntry.Add(new costValueSettingClass() {
                    id = a.id,
                    dateCost = a.dateCost,
                    accountName = a.accountName,
                    accountID = a.accountID,
                    symbolCusip = a.symbolCusip,
                    assetName = a.assetName,
                    costAmount = a.costAmount,
                    assetID = a.assetID,
                    dateDB = a.dateDB
                });
            }
            // Missing-cost tuples are read by position: Item8 is the position date, Item9 the
            // account number, Item2 the symbol and Item3 the name. The other fields are fetched
            // but not shown.
            List<(string, string, string, string, string, string, string, string, string)> aryCostMissing = global.appDB.getSettingCostMissing().Select(x => (x.id, x.symbolCusip, x.name, x.sector, x.assetTypeID, x.type, x.asset_class, x.Item8.positionDate, x.Item8.accountNumber)).ToList();
            gridViewModelMissing.ColCostEntry.Clear();
            foreach ((string, string, string, string, string, string, string, string, string) a in aryCostMissing) {
                gridViewModelMissing.ColCostEntry.Add(new costValueSettingClass() {
                    dateCost = a.Item8, 
                    accountName = a.Item9, 
                    symbolCusip = a.Item2,
                    assetName = a.Item3
                });
            }
            // The grid and its label appear only when at least one position is missing cost; zero
            // rows collapses both.
            if (gridViewModelMissing.ColCostEntry.Count > 0) {
                theGridMissing.Visibility = Visibility.Visible;
                lblMissing.Visibility = Visibility.Visible;
            }
            else {
                theGridMissing.Visibility = Visibility.Collapsed;
                lblMissing.Visibility = Visibility.Collapsed;
            }
            // The panel state is read from the database on every reload; handlers that change data
            // set it again afterwards.
            showHideMiddleView(global.appDB.getSettingCostNeedsRecalculation());
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            try {
                costValueSettingClass selectedItem = theGrid.SelectedItem as costValueSettingClass;
                if (selectedItem == null) {
                    RadWindow.Alert("Select an existing cost value to delete.");
                    return;
                }
                // Text describing the deleted override, built from its asset name, account name
                // and display date. It is passed to the delete call with the row's ID, database
                // date, account ID and asset ID.
                string reason = " for " + selectedItem.assetName + " in " + selectedItem.accountName + " on  " + selectedItem.dateCost;
                if (global.appDB.deleteSettingCostOverride(selectedItem.id, reason, selectedItem.dateDB, selectedItem.accountID, selectedItem.assetID)) {
                    // The grid row is removed and the panel shown only when the database reports
                    // success; a false result leaves the grid unchanged and shows no message.
                    gridViewModel.ColCostEntry.Remove(selectedItem);
                    showHideMiddleView(true);
                }
            } catch (Exception theError) {
                global.logError("btnDelete_Click", theError);
            }
        }
        private void btnRecalc_Click(object sender, RoutedEventArgs e) {
            try {
                // The wait cursor covers the whole recalculation, and the finally block restores
                // it even when recalcPositionCost throws.
                Mouse.OverrideCursor = Cursors.Wait;
                if (global.appDB.recalcPositionCost()) {
                    reloadTableValues();
                    // Hidden explicitly after success, overriding the state that the reload just
                    // read from the database.
                    showHideMiddleView(false);
                }
            }
            catch (Exception theError) {
                global.logError("btnRecalc_Click", theError);
            }
            finally {
                Mouse.OverrideCursor = null;
            }
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            try {
                double? dblAmount = global.anyToDouble(txtAmount.Text);
                if (dblAmount == null) {
                    RadWindow.Alert("Please enter a number for the position's cost.");
                    txtAmount.Text = "";
                    return;
                }
                settingAccountClass account = (cboAccount.SelectedItem as settingAccountClass);
                if (account == null) {
                    RadWindow.Alert("Please select an account.");
                    return;
                }
                positionDateClass date = (cboDate.SelectedItem as positionDateClass);
                if (date == null) {
                    RadWindow.Alert("Please select a day.");
                    return;
                }
                investmentInfoSettingClass investment = (cboInvestment.SelectedItem as investmentInfoSettingClass);
                if (investment == null) {
                    RadWindow.Alert("Please select an investment.");
                    return;
                }
                // Inputs are checked in order (amount, account, date, investment), and each failed
                // check shows an alert and returns. On success both grids reload and the panel is
                // shown; on false nothing changes and the inputs are kept.
                if (global.appDB.updateSettingCost(investment.ID, account.ID, date.dbDate, (double)dblAmount, investment.name)){
                    reloadTableValues();
                    showHideMiddleView(true);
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
            // The investment combo is not part of this check, so Add can be enabled with no
            // investment chosen; the click handler then alerts for it.
            if ((txtAmount.Text != "") && (cboAccount.SelectedIndex >= 0) && (cboDate.SelectedIndex >= 0)) {
                btnAdd.IsEnabled = true;
            }
        }
        /// <summary>
        /// Callers pass the database flag on reload, true after an add or delete, and false after a
        /// successful recalculation.
        /// </summary>
        private void showHideMiddleView(bool bShow) {
            if (bShow) {
                panelRecalc.Visibility = Visibility.Visible;
            }
            else {
                panelRecalc.Visibility = Visibility.Collapsed;
            }
        }
        private void cbo_selectionChanged(object sender, SelectionChangedEventArgs e) {
            enableDisableAdd();
        }
    }
}
