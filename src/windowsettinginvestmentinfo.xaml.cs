/*
 * Lets the user pick an investment, edit its asset type, sector and country in three combos, and
 * save them back through @global.appDB. The constructor fills the investment list and the three
 * lookup lists once. Picking an investment copies its stored values into the combos and records it
 * in theInvestment_old. Later combo changes set isDataChanged, which also enables Save. Switching
 * investments, refreshing the list or closing the window while that flag is set first asks whether
 * to save, and resumes the action from the dialog's Closed callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace Caldelix
{
    public partial class WindowSettingInvestmentInfo : RadWindow
    {
        /// <summary>
        /// Filter used when btnOnlyIssue is checked: it keeps rows whose assetTypeID is -1, or
        /// whose assetTypeID is 1 with a null or empty sector.
        /// </summary>
        const string m_strFilter = "(a.assetTypeID = -1 or (a.assetTypeID = 1 and ifnull(a.sector,'') = ''))";

        /// <summary>
        /// Keeps the Save button's enabled state equal to the flag, so any code that sets or clears
        /// the flag also turns Save on or off.
        /// </summary>
        private bool isDataChanged
        {
            get
            {
                return _isDataChanged;
            }
            set
            {
                if (value)
                {
                    btnSave.IsEnabled = true;
                }
                else
                {
                    btnSave.IsEnabled = false;
                }
                _isDataChanged = value;
            }
        }
        private bool _isDataChanged = false;

        settingInvestmentInfoViewModel cboInvestmentViewModel = new settingInvestmentInfoViewModel();
        List<assetTypeInfoSettingClass> aryAssetType = new List<assetTypeInfoSettingClass>();
        List<sectorInfoSettingClass> arySector = new List<sectorInfoSettingClass>();
        List<countryInfoSettingClass> aryCountry = new List<countryInfoSettingClass>();
        /// <summary>
        /// The investment the combos were last loaded for; it stays set after cboInvestment moves
        /// on, so a pending prompt can still save to it. Null after a refresh, which turns off the
        /// prompts that check it.
        /// </summary>
        investmentInfoSettingClass theInvestment_old = null;

        public WindowSettingInvestmentInfo()
        {
            //*** initialize form
            InitializeComponent();
            // Runs after InitializeComponent because it reads btnOnlyIssue.IsChecked and sets the
            // combos' IsEnabled.
            refreshInvestmentCombo();

            //***level 1: investment combo
            cboInvestment.DataContext = cboInvestmentViewModel;
            cboInvestment.ItemsSource = cboInvestmentViewModel.ColInvestmentInfo;

            //***level 2: assetTypeCombo
            var aryData = @global.appDB.getAssetType();
            foreach (var row in aryData)
            {
                aryAssetType.Add(new assetTypeInfoSettingClass() { ID = row.ValueMember, code = row.Code, name = row.DisplayMember, assetClass = row.assetClass });
            }
            cboType.ItemsSource = aryAssetType;
            var arySectorData = @global.appDB.getSector();
            foreach (var sectorRow in arySectorData)
            {
                arySector.Add(new sectorInfoSettingClass() { ID = sectorRow.ValueMember, name = sectorRow.DisplayMember });
            }
            cboSector.ItemsSource = arySector;
            var aryCountryData = @global.appDB.getCountry();
            foreach (var countryRow in aryCountryData)
            {
                aryCountry.Add(new countryInfoSettingClass() { ID = countryRow.ValueMember, code = countryRow.Code, name = countryRow.DisplayMember });
            }
            cboCountry.ItemsSource = aryCountry;
        }

        private void btnOnlyIssue_Click(object sender, RoutedEventArgs e)
        {
            // Pending edits are offered for saving before the refresh, which drops the holding
            // and clears the combos they belong to. The refresh then runs from the callback.
            if (theInvestment_old != null && isDataChanged)
            {
                DialogParameters dialogParameters = new DialogParameters();
                // theInvestment_old is named rather than the current selection, because the edits
                // in the combos belong to the investment loaded before.
                dialogParameters.Content = "The settings for " + theInvestment_old.symbolCusip + ":" + theInvestment_old.name + " have changed.\n\rDo you want to save these changes?";
                dialogParameters.DefaultFocusedButton = ResponseButton.Accept;
                dialogParameters.Closed = OnWarningDialogOnlyIssue;
                RadWindow.Confirm(dialogParameters);
                return;
            }
            // Reached directly when nothing is pending, or again from OnWarningDialogOnlyIssue
            // once the flag has been cleared.
            refreshInvestmentCombo();

            //*** clear all combos
            cboType.SelectedIndex = -1;
            cboSector.SelectedIndex = -1;
            cboCountry.SelectedIndex = -1;
        }

        private void window_previewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            var thisInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;
            if (isDataChanged && thisInvestment != null)
            {
                // Closing is cancelled while the user answers; OnWarningDialogWindowClosed closes
                // the window again, and this handler then lets it through because the flag is
                // clear by then.
                e.Cancel = true;
                DialogParameters dialogParameters = new DialogParameters();
                dialogParameters.Content = "The settings for " + thisInvestment.symbolCusip + ":" + thisInvestment.name + " have changed.\n\rDo you want to save these changes?";
                dialogParameters.DefaultFocusedButton = ResponseButton.Accept;
                dialogParameters.Closed = OnWarningDialogWindowClosed;
                RadWindow.Confirm(dialogParameters);
            }
        }

        private void OnWarningDialogWindowClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                var theInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;
                if (theInvestment != null)
                {
                    // A failed save keeps the window open with the edits.
                    if (!saveInvestmentInfoData(theInvestment)) return;
                }
            }
            // Cleared even when the user declines. Without this, Close() below would raise the
            // prompt again in a loop.
            isDataChanged = false;
            this.Close();
        }

        private void OnWarningDialogSelectionChanged(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                // cboInvestment already shows the new pick, but the combos still hold the old
                // investment's values, so the save writes them to theInvestment_old. The combos
                // are reloaded for the new pick only after this, whatever the save returned.
                saveInvestmentInfoData(theInvestment_old);
            }
            updateAttributeCombosForNewInvestmentSelection();
        }

        private void OnWarningDialogOnlyIssue(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                saveInvestmentInfoData(theInvestment_old);
            }
            // Cleared whatever the answer, so the refresh does not prompt again.
            isDataChanged = false;
            // The toggle's IsChecked already holds its new state, so the refresh runs with the
            // filter the user just chose.
            btnOnlyIssue_Click(sender, null);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //*** save all the changed data
            var theInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;
            saveInvestmentInfoData(theInvestment);
        }

        /// <summary>
        /// Validates the combos, writes them to the database and copies the saved values onto the
        /// in-memory item, so a later reload of the combos shows them. Returns true only when the
        /// database update succeeds; a missing investment, a missing visible field, a failed update
        /// or an exception gives false and leaves isDataChanged set.
        /// </summary>
        private bool saveInvestmentInfoData(investmentInfoSettingClass theInvestment)
        {
            try
            {
                if (theInvestment == null)
                {
                    return false;
                }

                var theAssetType = cboType.SelectedItem as assetTypeInfoSettingClass;
                if (theAssetType == null)
                {
                    RadWindow.Alert("A type must be selected in order to save the investment's information.");
                    return false;
                }

                //***Sector
                string strSector = null;
                // The test is for Hidden only: showHideCombos hides fields that do not apply, and
                // a hidden field is saved as null without a selection. Making a combo Collapsed
                // instead would make it required here.
                if (cboSector.Visibility != Visibility.Hidden)
                {
                    var theSector = cboSector.SelectedItem as sectorInfoSettingClass;
                    if (theSector == null)
                    {
                        RadWindow.Alert("A sector must be selected before saving.");
                        return false;
                    }
                    strSector = theSector.name;
                }

                //*** country
                long? longCountryID = null;
                if (cboCountry.Visibility != Visibility.Hidden)
                {
                    var theCountry = cboCountry.SelectedItem as countryInfoSettingClass;
                    if (theCountry == null)
                    {
                        RadWindow.Alert("A country must be selected before saving.");
                        return false;
                    }
                    longCountryID = theCountry.lngID;
                }


                //***save
                // A failed update has been shown by the error window and keeps the edits.
                if (!@global.appDB.updateSettingInvestmentInfo(theInvestment.lngID, theInvestment.name, theInvestment.symbolCusip,
                                                          strSector, theAssetType.lngID, longCountryID)) return false;
                // A null sector is stored as "", so a later reload finds no sector with that name
                // and clears cboSector.
                theInvestment.sector = strSector == null ? "" : strSector;
                theInvestment.assetTypeID = theAssetType.ID;
                // A hidden country gives null and is stored as "0": a cash type saved here leaves
                // countryID "0", and a reload then matches only a country whose ID is "0".
                theInvestment.countryID = longCountryID.GetValueOrDefault().ToString();
                // Clearing the flag disables Save until the next edit.
                isDataChanged = false;
                return true;
            }
            catch (Exception ex)
            {
                @global.logError("saveInvestmentInfoData", ex);
            }
            return false;
        }

        private void cbo_InvestmentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Fires after cboInvestment has already changed, so the prompt cannot keep the old
                // selection; it only chooses whether the edits are saved before the combos are
                // reloaded.
                if (theInvestment_old != null && isDataChanged)
                {
                    DialogParameters dialogParameters = new DialogParameters();
                    dialogParameters.Content = "The settings for " + theInvestment_old.symbolCusip + ":" + theInvestment_old.name + " have changed.\n\rDo you want to save these changes?";
                    dialogParameters.DefaultFocusedButton = ResponseButton.Accept;
                    dialogParameters.Closed = OnWarningDialogSelectionChanged;
                    RadWindow.Confirm(dialogParameters);
                }
                else
                {
                    updateAttributeCombosForNewInvestmentSelection();
                }
            }

            catch (Exception ex)
            {
                @global.logError("cbo_InvestmentSelectionChanged", ex);
            }
        }

        /// <summary>
        /// Selects the combo items that match the current investment, leaving a combo empty when
        /// nothing matches. Asset type and country are matched by their ID strings, sector by its
        /// name. Example: assetTypeID "3" selects the aryAssetType entry whose ID is "3", or clears
        /// cboType if there is none.
        /// </summary>
        private void updateAttributeCombosForNewInvestmentSelection()
        {
            try
            {
                var theInvestment = cboInvestment.SelectedItem as investmentInfoSettingClass;
                if (theInvestment == null)
                {
                    return;
                }

                //***asset type and it's class
                var theItem = aryAssetType.Find(x => x.ID == theInvestment.assetTypeID);
                if (theItem != null)
                {
                    cboType.SelectedItem = theItem;
                }
                else
                {
                    cboType.SelectedIndex = -1;
                }

                //***Sector
                var theSector = arySector.Find(x => x.name == theInvestment.sector);
                if (theSector != null)
                {
                    cboSector.SelectedItem = theSector;
                }
                else
                {
                    cboSector.SelectedIndex = -1;
                }

                //***countryID
                var theCountry = aryCountry.Find(x => x.ID == theInvestment.countryID);
                if (theCountry != null)
                {
                    cboCountry.SelectedItem = theCountry;
                }
                else
                {
                    cboCountry.SelectedIndex = -1;
                }

                // Reset after all three combos are set, so the values just loaded start as
                // unchanged and Save stays disabled.
                isDataChanged = false;
                // Recorded last, so later prompts and saves go to the investment whose values are
                // now in the combos.
                theInvestment_old = theInvestment;
            }
            catch (Exception ex)
            {
                @global.logError("updateAttributeCombosForNewInvestmentSelection", ex);
            }
        }

        /// <summary>
        /// With no investment selected, combo changes are not counted as edits. A change in cboType
        /// also updates which of the other combos apply.
        /// </summary>
        private void cbo_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboInvestment.SelectedIndex < 0)
            {
                isDataChanged = false;
                return;
            }
            else
            {
                if (sender == cboType)
                {
                    showHideCombos();
                }
                isDataChanged = true;
                return;
            }
        }

        /// <summary>
        /// Shows a sector only for the EQUITY class and a country for every class except CASH,
        /// matching case-insensitively. Example: assetClass "Cash" hides both, "equity" shows both,
        /// and any other class shows only the country.
        /// </summary>
        private void showHideCombos()
        {
            try
            {
                var theAssetType = cboType.SelectedItem as assetTypeInfoSettingClass;
                // With no type selected the visibility stays as it was.
                if (theAssetType == null)
                {
                    return;
                }
                lblSector.Visibility = Visibility.Visible;
                cboSector.Visibility = Visibility.Visible;
                lblCountry.Visibility = Visibility.Visible;
                cboCountry.Visibility = Visibility.Visible;
                //* stocks only
                if (theAssetType.assetClass.ToUpper() != "EQUITY")
                {
                    lblSector.Visibility = Visibility.Hidden;
                    cboSector.Visibility = Visibility.Hidden;
                }
                //* cash only
                if (theAssetType.assetClass.ToUpper() == "CASH")
                {
                    lblCountry.Visibility = Visibility.Hidden;
                    cboCountry.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                @global.logError("showHideCombos", ex);
            }
        }


        /// <summary>
        /// Rebuilds the investment list from the database, filtered when btnOnlyIssue is checked,
        /// and resets the edit state. The attribute combos are enabled only when at least one
        /// investment was loaded.
        /// </summary>
        private void refreshInvestmentCombo()
        {
            try
            {
                // Cleared before loading, so an exception part way through leaves the list partly
                // filled and the flag and theInvestment_old as they were.
                cboInvestmentViewModel.ColInvestmentInfo.Clear();

                //*** filter
                string strFilter = null;
                if (btnOnlyIssue.IsChecked == true)
                {
                    strFilter = m_strFilter;
                }

                //*** get investmentInfo
                var aryData = @global.appDB.getSettingInvestment(strFilter);
                foreach (var row in aryData)
                {
                    cboInvestmentViewModel.ColInvestmentInfo.Add(new investmentInfoSettingClass()
                    {
                        ID = row.id,
                        symbolCusip = row.SymbolCusip,
                        name = row.name,
                        sector = row.sector,
                        assetTypeID = row.assetTypeID,
                        assetType = row.type,
                        assetClass = row.assetClass,
                        countryID = row.countryID
                    });
                }
                if (cboInvestmentViewModel.ColInvestmentInfo.Count > 0)
                {
                    cboType.IsEnabled = true;
                    cboSector.IsEnabled = true;
                    cboCountry.IsEnabled = true;
                }
                else
                {
                    cboType.IsEnabled = false;
                    cboSector.IsEnabled = false;
                    cboCountry.IsEnabled = false;
                }
                isDataChanged = false;
                // No investment is loaded after a refresh, so later prompts do not ask about one.
                theInvestment_old = null;
            }
            catch (Exception ex)
            {
                @global.logError("refreshInvestmentCombo", ex);
            }
        }
    }

    /// <summary>
    /// Combo item for an asset type; ID holds the key as text, as compared with an investment's
    /// assetTypeID.
    /// </summary>
    public class assetTypeInfoSettingClass
    {
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        /// <summary>
        /// Parses ID as it is read; ID "12" gives 12, while the default "" makes Convert.ToInt64
        /// throw FormatException.
        /// </summary>
        public long lngID
        {
            get
            {
                return Convert.ToInt64(_ID);
            }
        }

        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string assetClass
        {
            get
            {
                return _assetClass;
            }
            set
            {
                _assetClass = value;
            }
        }
        /// <summary>
        /// Display text "name (assetClass)", e.g. name "Bond" and class "Fixed" show "Bond
        /// (Fixed)".
        /// </summary>
        public string comboDisplayField
        {
            get
            {
                return _name + " (" + _assetClass + ")";
            }
        }

        private string _ID = "";
        private string _code = "";
        private string _name = "";
        private string _assetClass = "";
    }

    /// <summary>
    /// Combo item for a sector; investments refer to it by name, not by ID.
    /// </summary>
    public class sectorInfoSettingClass
    {
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private string _ID = "";
        private string _name = "";
    }

    /// <summary>
    /// Combo item for a country; ID is compared as text with an investment's countryID.
    /// </summary>
    public class countryInfoSettingClass
    {
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }

        /// <summary>
        /// Parses ID for the database update; ID "44" gives 44, and a non-numeric ID throws
        /// FormatException inside the save's try block.
        /// </summary>
        public long lngID
        {
            get
            {
                return Convert.ToInt64(_ID);
            }
        }

        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Display text "name:code", e.g. name "Canada" and code "CA" show "Canada:CA".
        /// </summary>
        public string comboDisplayField
        {
            get
            {
                return _name + ":" + _code;
            }
        }

        private string _ID = "";
        private string _code = "";
        private string _name = "";
    }
}
