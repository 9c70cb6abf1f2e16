/*
 * Lists investments from the application database for the user to pick one. The search box sets a
 * filter on the list model, and the toggle reloads the list with or without former holdings. Done
 * passes the selected ID to the parent and closes the host window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Telerik.Windows.Controls;

namespace Caldelix {
    public partial class UserControlHoldingByPositionSelection : UserControl {
        /// <summary>
        /// ColSecurityComplete holds the full list; strFilter, set on each keystroke, narrows what
        /// is shown.
        /// </summary>
        public HoldingUserSelectSecurityModelView securityList = new HoldingUserSelectSecurityModelView();
        /// <summary>
        /// Set by whoever opens this control; when it is null, Done only closes the window.
        /// </summary>
        public PageHoldingByPosition parentCtrl = null;

        public UserControlHoldingByPositionSelection() {
            InitializeComponent();

            // The list starts filtered to current holdings (true), and the toggle shows it, so its
            // first click lists all of them.
            buttonOnlyCurrent.IsChecked = true;
            var query = @global.appDB.getInvestmentSelection(true);
            foreach (var q in query) {
                securityList.ColSecurityComplete.Add(new HoldingUserSelectSecurityClass
                    { ID = q.strID, name = q.strName, symbolCusip = q.strSymbolCusip});
            }

            listboxSecurity.DataContext = securityList;
        }

        private void txtSearch_textChanged(object sender, TextChangedEventArgs e) {
            securityList.strFilter = txtSearch.Text;
        }
        
        private void buttonOnlyCurrent_click(object sender, RoutedEventArgs e) {
            // A null toggle state counts as false.
            var query = @global.appDB.getInvestmentSelection(buttonOnlyCurrent.IsChecked ?? false);
            securityList.ColSecurityComplete.Clear();
            foreach (var q in query) {
                securityList.ColSecurityComplete.Add(new HoldingUserSelectSecurityClass {
                    ID = q.strID,
                    name = q.strName,
                    symbolCusip = q.strSymbolCusip
                });
            }

            // Raised after the rebuild so the bound list box shows the new entries.
            securityList.notifyChangesToCollection();
        }

        private void buttonDone_click(object sender, RoutedEventArgs e) {
            // Without a selection, the window still closes and nothing is refreshed.
            if (parentCtrl != null && listboxSecurity.SelectedItem != null) {
                var itemSelected = (HoldingUserSelectSecurityClass)listboxSecurity.SelectedItem;

                Mouse.OverrideCursor = Cursors.Wait;
                parentCtrl.refreshPositionInfo(itemSelected.ID);
                Mouse.OverrideCursor = null;
            }

            Window parentWindow = Window.GetWindow(this);
            parentWindow.Close();
        }
    }
}
