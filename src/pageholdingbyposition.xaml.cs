/*
 * Lets the user pick a security in a modal dialog and shows holding details for an asset in an
 * embedded frame. The button handler builds a selection control and hands it this page as its
 * parent, so that control can call back into the page. refreshPositionInfo builds a detail control
 * for the given asset ID and navigates the frame to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.GridView;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for PageHoldingByPosition.xaml
    /// </summary>
    public partial class PageHoldingByPosition : mainWindowPageClass
    {
        public PageHoldingByPosition()
        {
            InitializeComponent();
        }

        private void buttonChoose_click(object sender, RoutedEventArgs e)
        {
            // The wait cursor only covers building the dialog; it is cleared before ShowDialog,
            // which blocks until the window closes.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            var ucinput = new UserControlHoldingByPositionSelection();
            ucinput.parentCtrl = this;

            var childwindow = new RadWindow();
            childwindow.Content = ucinput;
            childwindow.Header = "Select a Security";
            childwindow.HideMinimizeButton = true;
            childwindow.HideMaximizeButton = true;
            // With CanClose off, the dialog cannot be dismissed from its header.
            childwindow.CanClose = false;
            childwindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            childwindow.Width = 450;
            childwindow.Height = 420;

            Mouse.OverrideCursor = null;
            
            childwindow.ShowDialog();            
        }

        /// <summary>
        /// Empty override, so a reload request does nothing on this page.
        /// </summary>
        public override void reloadControllerData(bool isInitialization = false) { }

        public void refreshPositionInfo(string strAssetID)
        {
            // A new detail control is created on each call instead of reusing the current one.
            var ctrl = new UserControlHoldingByPosition();
            ctrl.refreshPositionInfo(strAssetID);
            this.positionFrame.Navigate(ctrl);
        }        
    }
}
