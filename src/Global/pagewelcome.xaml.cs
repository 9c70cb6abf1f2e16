/*
 * Sets up the welcome page to show either a sample-data warning or the date positions were last
 * updated, depending on the global demo flag g_useDemoWhenDbEmpty.
 */
using System.Windows;
using System.Windows.Controls;


using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Carousel;

using Caldelix.Global;

namespace Caldelix.Global
{
    public partial class PageWelcome : mainWindowPageClass
    {
        public PageWelcome()
        {
            InitializeComponent();

            // This is called once here, so the visibility and status text are set before the page
            // is first shown.
            reloadControllerData();

        }

        public override void reloadControllerData(bool isInitialization = false)
        {

            if (@global.g_useDemoWhenDbEmpty)
            {
                textSampleWarning.Visibility = Visibility.Visible;
                recStatusBorder.Visibility = Visibility.Hidden;
                recStatus.Visibility = Visibility.Hidden;
                lblStatus.Visibility = Visibility.Hidden;
            }
            else
            {
                textSampleWarning.Visibility = Visibility.Hidden;
                recStatusBorder.Visibility = Visibility.Visible;
                recStatus.Visibility = Visibility.Visible;
                lblStatus.Visibility = Visibility.Visible;

                // This needs g_aryPositionDate to hold at least one entry, because the last entry
                // is taken as the latest update. The \r puts the date on its own line.
                lblStatus.Text = "Positions last updated on \r" + @global.g_aryPositionDate[@global.g_aryPositionDate.Count - 1].presentationDate;
            }
        }
    }
}
