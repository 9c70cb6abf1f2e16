/*
 * Lets the user choose benchmark names for portfolio, alternative, bond and equity from one list
 * read from the database, then writes each choice to the database and to the in-memory user
 * settings. The combos open on the saved values, and any later selection change sets a dirty flag
 * that enables Save. A close with the flag set is cancelled and a confirmation dialog is shown
 * instead. Save and Cancel clear the flag before calling Close, so neither of them gets the
 * prompt.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for WindowSettingBenchmark.xaml
    /// </summary>
    public partial class WindowSettingBenchmark : RadWindow
    {
        public WindowSettingBenchmark() {
            InitializeComponent();
            // All four combos share this one list as their source, so every category offers the
            // same choices.
            List<string> aryName = global.appDB.getBenchmarkName();
            cboPortfolio.ItemsSource = aryName;
            cboAlternative.ItemsSource = aryName;
            cboBond.ItemsSource = aryName;
            cboEquity.ItemsSource = aryName;
            // The saved values are set before the SelectionChanged handlers are attached, so
            // loading them does not mark the window as changed.
            cboPortfolio.SelectedValue = global.g_userSetting.benchmarkPortfolio;
            cboAlternative.SelectedValue = global.g_userSetting.benchmarkAlternative;
            cboBond.SelectedValue = global.g_userSetting.benchmarkBond;
            cboEquity.SelectedValue = global.g_userSetting.benchmarkEquity;
            cboPortfolio.SelectionChanged += cbo_selectionChanged;
            cboAlternative.SelectionChanged += cbo_selectionChanged;
            cboBond.SelectionChanged += cbo_selectionChanged;
            cboEquity.SelectionChanged += cbo_selectionChanged;
        }        
        private bool _isDataChanged = false;
        /// <summary>
        /// Dirty flag read by the close handler; every assignment also copies the value onto the
        /// Save button's enabled state.
        /// </summary>
        private bool isDataChanged {
            get {
                return _isDataChanged;
            }
            set {
                if (value == true) {
                    btnSave.IsEnabled = true;
                } else {
                    btnSave.IsEnabled = false;
                }
                _isDataChanged = value;
            }
        }
        private void cbo_selectionChanged(object sender, SelectionChangedEventArgs e) {
            isDataChanged = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            isDataChanged = false;
            this.Close();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            try {
                global.logActivity("updating benchmark user settings");
                // Categories are saved one at a time, and each is copied into the in-memory
                // settings only after its database write succeeds. A false result throws and skips
                // the remaining categories. Earlier ones stay saved, the window stays open with
                // the flag still set, and the catch only logs the error.
                if (global.appDB.saveUserSettingbenchmark("PORTFOLIO", (string)cboPortfolio.SelectedValue) == false) {
                    throw new Exception("unable to save portfolio benchmark setting");
                }
                global.g_userSetting.benchmarkPortfolio = (string)cboPortfolio.SelectedValue;

                if (global.appDB.saveUserSettingbenchmark("ALTERNATIVE", (string)cboAlternative.SelectedValue) == false) {
                    throw new Exception("unable to save alternative benchmark setting");
                }
                global.g_userSetting.benchmarkAlternative = (string)cboAlternative.SelectedValue;

                if (global.appDB.saveUserSettingbenchmark("EQUITY", (string)cboEquity.SelectedValue) == false) {
                    throw new Exception("unable to save equity benchmark setting");
                }
                global.g_userSetting.benchmarkEquity = (string)cboEquity.SelectedValue;

                if (global.appDB.saveUserSettingbenchmark("BOND", (string)cboBond.SelectedValue) == false) {
                    throw new Exception("unable to save bond benchmark setting");
                }
                global.g_userSetting.benchmarkBond = (string)cboBond.SelectedValue;

                isDataChanged = false;
                this.Close();
            }
            catch (Exception theError) {
                global.logError("btnSave_Click", theError);
            }
        }

        private void window_previewClosed(object sender, WindowPreviewClosedEventArgs e) {
            if (isDataChanged == true) {
                // Cancelling keeps the window open while the confirmation is answered; any later
                // close comes from the dialog's Closed callback.
                e.Cancel = true;
                // do Warning Dialog
                DialogParameters warnDialog = new DialogParameters();
                warnDialog.Content = "The settings have changed.\n\rAre you sure you want to close without saving?";
                warnDialog.DefaultFocusedButton = ResponseButton.No;
                warnDialog.Closed = OnWarningDialogClosed;
                Telerik.Windows.Controls.RadWindow.Confirm(warnDialog);
            }
        }

        private void OnWarningDialogClosed(object sender, WindowClosedEventArgs e) {
            // Only a yes answer closes the window; any other result, false or null, leaves it open
            // with its changes. Clearing the flag first stops the preview handler from prompting
            // again.
            bool? result = e.DialogResult;
            if (result == true) {
                isDataChanged = false;
                this.Close();
            }
        }

    }
}
