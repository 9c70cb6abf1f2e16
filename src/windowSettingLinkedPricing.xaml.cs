/*
 * Edits one linked price rule per investment: a combo picks the investment and text boxes hold the
 * pricing symbol, cost, base value, profit factor and loss limit. Loading a selection fills the
 * boxes from global.appDB and records it in theInvestment_old; any text edit sets the dirty flag,
 * which also enables Save. When the selection changes, the only-linked toggle is clicked or the
 * window closes with edits pending, a Telerik confirm dialog offers to save them, and the
 * interrupted action finishes in that dialog's Closed callback. Saving checks the boxes and writes
 * through global.appDB; Clear deletes the stored rule and reloads the boxes.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for WindowSettingLinkedPricing.xaml
    /// </summary>
    public partial class WindowSettingLinkedPricing
    {
        /// <summary>
        /// SQL condition passed to getSettingInvestment when the only-linked toggle is on; it keeps
        /// investments whose ID appears as an assetID in priceRule.
        /// </summary>
        const string m_strFilter = "(a.ID in (select assetID from priceRule))";

        /// <summary>
        /// Every write to the flag goes through this setter, so the Save button is enabled exactly
        /// when the flag is true.
        /// </summary>
        private bool isDataChanged
        {
            get 
            { 
                return _isDataChanged; 
            }
            set 
            {
                if (value == true)
                    btnSave.IsEnabled = true;
                else
                    btnSave.IsEnabled = false;

                _isDataChanged = value;
            }
        }

        private bool _isDataChanged = false;
        private settingInvestmentInfoViewModel cboInvestmentViewModel = new settingInvestmentInfoViewModel();
        /// <summary>
        /// Investment whose rule the text boxes currently show. When the combo selection changes,
        /// SelectedItem already names the new investment while the boxes still hold this one's
        /// values, so the save prompts use this field; null means nothing is loaded and suppresses
        /// those prompts.
        /// </summary>
        private investmentInfoSettingClass theInvestment_old = null;
       
        public WindowSettingLinkedPricing()
        {
            InitializeComponent();

            refreshInvestmentCombo();

            cboInvestment.DataContext = cboInvestmentViewModel;
            cboInvestment.ItemsSource = cboInvestmentViewModel.ColInvestmentInfo;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected the thrown exception is caught and logged below, so
                // nothing is saved.
                investmentInfoSettingClass? theCurrentInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass ?? throw new Exception("unable to retrieve underlying investmentInfoSettingClass for selected investment");

                // Saves the current selection, whose values the boxes hold once any selection
                // change has been handled.
                saveLinkedPriceData(theCurrentInvestment);
                // Clear is enabled even if saveLinkedPriceData stopped at a validation alert
                // and wrote nothing.
                btnClear.IsEnabled = true;
            }
            catch (Exception error)
            {
                global.logError("btnSave_Click", error);
            }
        }
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                investmentInfoSettingClass? theCurrentInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass ?? throw new Exception("unable to retrieve underlying investmentInfoSettingClass for selected investment");

                // A successful delete reloads the boxes from the database, which also resets the
                // dirty flag.
                if (global.appDB.deleteLinkedPrice(theCurrentInvestment.ID))
                    updateAttributeTextBoxesForNewInvestmentSelection();
            }
            catch (Exception error) { global.logError("btnClear_Click", error); }
        }
        /// <summary>
        /// Refilling the combo drops the selection, and refreshInvestmentCombo discards pending
        /// edits without prompting, so pending edits are offered for saving first and the refresh
        /// then runs from the callback.
        /// </summary>
        private void btnOnlyLinked_Click(object sender, RoutedEventArgs e)
        {
            // Prompt only if an investment is loaded and its boxes were edited; otherwise the list
            // is refilled at once.
            if (theInvestment_old is object && isDataChanged)
            {
                Telerik.Windows.Controls.DialogParameters parms = new Telerik.Windows.Controls.DialogParameters();

                parms.Content = "The settings for " + theInvestment_old.symbolCusip + ":" + theInvestment_old.name + " have changed.\n\rDo you want to save these changes?";
                parms.DefaultFocusedButton = Telerik.Windows.Controls.ResponseButton.Save;
                parms.Closed += OnWarningDialogOnlyLinked;

                Telerik.Windows.Controls.RadWindow.Confirm(parms);
                // Returns without refreshing; the dialog's Closed callback does the refresh.
                return;
            }
            refreshInvestmentCombo();
        }
        /// <summary>
        /// The flag is cleared whatever the answer, so the refresh does not prompt again.
        /// </summary>
        private void OnWarningDialogOnlyLinked(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // DialogResult is a nullable bool, so only an explicit Save answers true; closing the
            // dialog any other way skips the save.
            if (e.DialogResult == true)
            {
                saveLinkedPriceData(theInvestment_old);
            }

            isDataChanged = false;
            // Re-entering the click handler with the flag now false falls straight through to
            // refreshInvestmentCombo; neither argument is read by the handler.
            btnOnlyLinked_Click(sender, null);
        }

        private void cbo_InvestmentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           try
           {
                // By the time this runs the combo already shows the new investment, while the
                // boxes still hold theInvestment_old's values.
                if (theInvestment_old is object && isDataChanged)
                {//warn user to save setting data
                    Telerik.Windows.Controls.DialogParameters parms = new Telerik.Windows.Controls.DialogParameters();

                    parms.Content = "The settings for " + theInvestment_old.symbolCusip + ":" + theInvestment_old.name + " have changed.\n\rDo you want to save these changes?";
                    parms.DefaultFocusedButton = Telerik.Windows.Controls.ResponseButton.Save;
                    parms.Closed += OnWarningDialogSelectionChanged;

                    Telerik.Windows.Controls.RadWindow.Confirm(parms);
                }
                else
                    updateAttributeTextBoxesForNewInvestmentSelection();
           }
            catch (Exception error)
            {
                global.logError("cbo_InvestmentSelectionChanged", error);
            }
        }
        private void OnWarningDialogSelectionChanged(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // Saves the previous investment's values, still in the boxes, only on an explicit Save
            // answer; the new selection is loaded either way.
            if (e.DialogResult == true)
            {
                saveLinkedPriceData(theInvestment_old);
            }

            updateAttributeTextBoxesForNewInvestmentSelection();
        }

        private void updateAttributeTextBoxesForNewInvestmentSelection()
        {
            try
            {
                // The boxes and Clear are reset first, so no selection or an investment without a
                // rule leaves empty fields and Clear disabled.
                txtSymbol.Text = "";
                txtCost.Text = "";
                txtBaseValue.Text = "";
                txtProfitFactor.Text = "";
                txtLossLimit.Text = "";
                btnClear.IsEnabled = false;

                investmentInfoSettingClass? theCurrentInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;
                // With no selection, theInvestment_old and the dirty flag are left as they were.
                if (theCurrentInvestment is null) return;

                databaseInvestment.thePriceRuleStruc thePriceRule = global.appDB.retrieveLinkedPrice(theCurrentInvestment.ID);
                if (thePriceRule.isRecordFound)
                {
                    txtSymbol.Text = thePriceRule.strPriceSymbol;
                    // Cost and base are shown in full, so a later save stores them unchanged.
                    txtCost.Text = thePriceRule.dblCost.ToString();
                    txtBaseValue.Text = thePriceRule.dblBase.ToString();

                    // Profit factor and loss limit are optional; a null value leaves its box
                    // empty.
                    if (thePriceRule.dblProfitFactor is not null)
                        txtProfitFactor.Text = thePriceRule.dblProfitFactor.ToString();
                    if (thePriceRule.dblLossLimit is not null)
                        txtLossLimit.Text = thePriceRule.dblLossLimit.ToString();

                    btnClear.IsEnabled = true;
                }

                // Records which investment the boxes now describe, for the save prompts on the
                // next selection change or toggle.
                theInvestment_old = theCurrentInvestment;
                // Reset after the box assignments above, so text-changed events they may raise do
                // not leave freshly loaded values marked as edited.
                isDataChanged = false;
            }
            catch (Exception error)
            {
                global.logError("updateAttributeTextBoxesForNewInvestmentSelection", error);
            }
        }
        /// <summary>
        /// Symbol, cost and base are required. Each failure shows an alert and returns false
        /// without saving, leaving the dirty flag set; so does a failed database save.
        /// </summary>
        private bool saveLinkedPriceData(investmentInfoSettingClass? theInvestment)
        {
            try
            {
                // Callers pass theInvestment_old or the selection, either of which may be null;
                // nothing is saved then.
                if (theInvestment is null) return false;

                string strPriceSymbol;
                double dblCost;
                double dblBase;
                double? dblProfitFactor = null;
                double? dblLossLimit = null;

                if (txtSymbol.Text != "")
                    strPriceSymbol = txtSymbol.Text;
                else
                {
                    RadWindow.Alert("A pricing symbol must be entered before saving.");
                    return false;
                }

                // Cost must be non-empty and convertible by anyToDouble; a non-numeric entry gets
                // the same alert as an empty one.
                if(txtCost.Text != "" && global.anyToDouble(txtCost.Text) is not null)
                    dblCost = global.anyToDouble(txtCost.Text) ?? 0;
                else
                {
                    RadWindow.Alert("Cost per unit must be entered before saving.");
                    return false;
                }

                if (txtBaseValue.Text != "" && global.anyToDouble(txtBaseValue.Text) is not null)
                    dblBase = global.anyToDouble(txtBaseValue.Text) ?? 0;
                else
                {
                    RadWindow.Alert("Base value must be entered before saving.");
                    return false;
                }

                // Profit factor and loss limit may be left empty, which stores null; non-empty
                // text gets no check here and stores whatever anyToDouble returns for it.
                if (txtProfitFactor.Text != "")
                    dblProfitFactor = global.anyToDouble(txtProfitFactor.Text);

                if (txtLossLimit.Text != "")
                    dblLossLimit = global.anyToDouble(txtLossLimit.Text);

                // A failed save has been shown by the error window and keeps the dirty flag.
                if (!global.appDB.saveLinkedPrice(theInvestment.ID, strPriceSymbol, dblCost, dblBase, dblProfitFactor, dblLossLimit)) return false;

                isDataChanged = false;
                return true;
            }
            catch (Exception error) { global.logError("saveLinkedPriceData", error); }
            return false;
        }

        private void refreshInvestmentCombo()
        {
            try
            {
                cboInvestmentViewModel.ColInvestmentInfo.Clear();

                string? strFilter = null;
                // IsChecked is a nullable bool; only true applies the filter, while false or null
                // passes a null filter.
                if (btnOnlyLinked.IsChecked == true)
                    strFilter = m_strFilter;

                List<(string ID, string symbolCusip, string name, string sector, string assetTypeID, string assetType, string assetClass, string countryID)> records = global.appDB.getSettingInvestment(strFilter);

                foreach (var record in records)
                {
                    cboInvestmentViewModel.ColInvestmentInfo.Add(new investmentInfoSettingClass()
                    {
                        ID = record.ID,
                        symbolCusip = record.symbolCusip,
                        name = record.name,
                        sector = record.sector,
                        assetTypeID = record.assetTypeID,
                        assetType = record.assetType,
                        assetClass = record.assetClass,
                        countryID = record.countryID,
                    });
                }

                // Pending edits are dropped and no investment counts as loaded, so the next
                // selection change loads without prompting.
                isDataChanged = false;
                theInvestment_old = null;
            }
            catch (Exception error)
            {
                global.logError("refreshInvestmentCombo", error);
            }
        }
        /// <summary>
        /// Any text change routed here, including one made in code, marks the data as edited.
        /// </summary>
        private void txtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            isDataChanged = true;
        }

        private void window_previewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            investmentInfoSettingClass? theCurrentInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;

            // The close is cancelled only when edits are pending and an investment is selected;
            // the prompt names that selection, and the callback closes the window itself once
            // answered.
            if (isDataChanged && theCurrentInvestment is not null)
            {
                e.Cancel = true;

                Telerik.Windows.Controls.DialogParameters parms = new Telerik.Windows.Controls.DialogParameters();

                parms.Content = "The linked price info for " + theCurrentInvestment.symbolCusip + ":" + theCurrentInvestment.name + " have changed.\n\rDo you want to save these changes?";
                parms.DefaultFocusedButton = Telerik.Windows.Controls.ResponseButton.Save;
                parms.Closed += OnWarningDialogWindowClosed;
                Telerik.Windows.Controls.RadWindow.Confirm(parms);
            }
        }
        /// <summary>
        /// The dirty flag is cleared before Close so that preview-close does not prompt a second
        /// time. A failed save, by validation or in the database, keeps the window open with the
        /// edits.
        /// </summary>
        private void OnWarningDialogWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
               investmentInfoSettingClass? theCurrentInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;

                // With no selection there is nothing to save and the window closes.
                if (theCurrentInvestment is not null && !saveLinkedPriceData(theCurrentInvestment))
                    return;
            }

            isDataChanged = false;
            this.Close();
        }
    }
}
