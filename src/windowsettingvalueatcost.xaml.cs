/*
 * Maintains the list of account and asset-type pairs shown in a grid. The constructor binds the
 * grid to its view model and loads the stored pairs, then fills the account and asset-type combos
 * from global.appDB through small holder classes. Add saves the pair picked in the two combos and
 * Delete removes the grid's selected row by its ID; each then rebuilds the grid from the database
 * rather than editing it in place.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for windowSettingValueAtCost.xaml
    /// </summary>
    public partial class WindowSettingValueAtCost
    {
        private List<settingAccountClass> aryAccount = new List<settingAccountClass>();
        private List<settingAssetTypeClass> aryAssetType = new List<settingAssetTypeClass>();
        private settingValueAtCostViewModel gridViewModel = new settingValueAtCostViewModel();

        public WindowSettingValueAtCost()
        {
            InitializeComponent();

            theGrid.DataContext = gridViewModel;
            reloadTableValues();

            List<(string description, string ID)> accounts = global.appDB.getSettingAccount();
            foreach (var account in accounts)
            {
                aryAccount.Add(new settingAccountClass()
                {
                    description = account.description,
                    ID = account.ID
                });
            }
            cboAccount.ItemsSource = aryAccount;

            List<(string ID, string code, string name, string assetClass)> assetTypes = global.appDB.getAssetType();
            foreach(var assetType in assetTypes)
            {
                aryAssetType.Add(new settingAssetTypeClass()
                {
                    code = assetType.code,
                    ID = assetType.ID,
                    name = assetType.name,
                    assetClass = assetType.assetClass
                });
            }
            cboAssetType.ItemsSource = aryAssetType;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A SelectedIndex of -1 means no selection; both combos must have one before anything
            // is saved.
            if(cboAccount.SelectedIndex < 0 || cboAssetType.SelectedIndex < 0)
            {
                RadWindow.Alert("You must select an account and an asset type.");
                return;
            }

            // The combos hold only these holder types, so the casts yield the selected items' IDs.
            string accountID = (cboAccount.SelectedItem as settingAccountClass).ID;
            string assetTypeID = (cboAssetType.SelectedItem as settingAssetTypeClass).ID;

            // A false result from the save leaves the grid unchanged.
            if (global.appDB.saveSettingValueAtCost(accountID, assetTypeID))
                reloadTableValues();
        }
        private void reloadTableValues()
        {
            // The rows are read before the collection is emptied, so an exception from the read
            // leaves the grid's rows in place.
            List<(string ID, string accountName, string assetTypeName)> positions = global.appDB.getSettingValueAtCost();
            gridViewModel.ColPositionValuedAtCost.Clear();

            foreach(var position in positions)
            {
                // The query's asset-type name goes into the row's assetType property.
                gridViewModel.ColPositionValuedAtCost.Add(new settingPostionValuedAtCostClass()
                {
                    accountName = position.accountName,
                    assetType = position.assetTypeName,
                    ID = position.ID
                });
            }
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The as cast yields null when no row is selected, which triggers the alert below.
                settingPostionValuedAtCostClass? thePosition = theGrid.SelectedItem as settingPostionValuedAtCostClass;

                if (thePosition is null)
                {
                    RadWindow.Alert("You must select a row to delete.");
                    return;
                }

                global.appDB.deleteSettingValueAtCost(thePosition.ID);
                // The grid is reloaded whatever the delete returns, so it shows what the database
                // holds afterwards.
                reloadTableValues();
            }
            catch (Exception error) { global.logError("btnDelete_Click", error); }
        }
    }
    /// <summary>
    /// Account entry for the account combo; Add reads its ID.
    /// </summary>
    public class settingAccountClass
    {
        public string description { get => _description; set => _description = value; }
        public string ID { get => _ID; set => _ID = value; }

        private string _description = "";
        private string _ID = "";
    }
    /// <summary>
    /// Asset-type entry for the asset-type combo; Add reads its ID.
    /// </summary>
    public class settingAssetTypeClass
    {
        public string code { get => _code; set => _code = value; }
        public string ID { get => _ID; set => _ID = value; }
        public string name { get => _name; set => _name = value; }
        public string assetClass { get => _assetClass; set => _assetClass = value; }

        private string _code = "";
        private string _ID = "";
        private string _name = "";
        private string _assetClass = "";
    }
    /// <summary>
    /// One grid row; its ID identifies the stored pair that Delete removes.
    /// </summary>
    public class settingPostionValuedAtCostClass
    {
        public string ID { get => _ID; set => _ID = value; }
        public string accountName { get => _accountName; set => _accountName = value; }
        public string assetType { get => _assetType; set => _assetType = value; }

        private string _ID = "";
        private string _accountName = "";
        private string _assetType = "";
    }
}
