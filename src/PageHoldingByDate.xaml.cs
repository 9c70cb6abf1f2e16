using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using Chilkat;
using System.Windows.Input;
using Telerik.Windows.Controls;
using static Caldelix.databaseInvestment;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.TreeMap;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for PageHoldingByDate.xaml
    /// </summary>
    ///
    public partial class PageHoldingByDate : mainWindowPageClass {
        /// <summary>
        /// Exposes the grid held by the grid sub-page, so callers reach it even while the heatmap
        /// tab is showing.
        /// </summary>
        public RadGridView theGrid { get { return subPageGrid.theGrid; } }
        /// <summary>
        /// Key of the selected position date as the database expects it; passed unchanged to
        /// whichever bottom page refreshes.
        /// </summary>
        private String dbDate = "";

        // active bottom tab
        private Page activePage = null;

        // keep track of bottom tab selection since we need to detect programmatic changes
        private int intTabBottomSelection = 0;

        // pages on bottom tab
        private PageHoldingByDateSubGrid subPageGrid = new PageHoldingByDateSubGrid();
        /// <summary>
        /// A date change refreshes only the active page; the other is loaded for that date when its
        /// tab is next shown.
        /// </summary>
        private Boolean isGridPageInitialized = false;

        private PageHoldingByDateSubHeatmap subPageHeatmap = new PageHoldingByDateSubHeatmap();
        private Boolean isHeatmapPageInitialized = false;

        /// <summary>
        /// Builds the date picker, selects the newest date and shows the grid tab before any
        /// handlers are attached.
        /// </summary>
        public PageHoldingByDate() {

            InitializeComponent();
            try {
                // initialize control's ItemSource with the available position dates
                cboDate.DisplayMemberPath = "presentationDate";
                cboDate.ItemsSource = global.g_aryPositionDate;

                // The date list is in ascending order, so the last index is the newest date. An
                // empty list gives index -1, so nothing is selected and the reload returns early.
                cboDate.SelectedIndex = global.g_aryPositionDate.Count - 1;
                // The newest date is selected at start, so there is no next date to step to.
                buttonNextDate.Visibility = Visibility.Hidden;

                txtTotalLabel.Inlines.Add(new Run() { Text = "Total Value", FontWeight = FontWeights.Bold });
                txtTotalLabel.Inlines.Add(new Run() { Text = "\n\r(w/interest)", FontStyle = FontStyles.Italic, FontSize = 10 } );

                // initialize bottom tab
                activePage = subPageGrid;
                // The grid page must be in the frame before the reload, because the refresh casts
                // activePage to the grid page type.
                frameBottom.Navigate(activePage);
                // The handlers below are attached after this call, so this initial load is the
                // only refresh. Selecting a date in the constructor does not trigger a second
                // reload.
                reloadControllerData(true);


                 // setup event handler
                cboDate.SelectionChanged += cboDate_selectionChanged;
                tabControlBottom.SelectionChanged += this.tabControlBottom_selectionChanged;

        } catch (Exception ex) {
                global.logError("PageHoldingByDate:initialize", ex);
            }

        }

        /// <summary>
        /// A user pick in the combo lands here; the arrow buttons also lead here when they change
        /// the index.
        /// </summary>
        private void cboDate_selectionChanged(object sender, SelectionChangedEventArgs e) {
            reloadControllerData(false);
        }

        /// <summary>
        /// Refreshes the header figures and the active bottom page for the selected date. The wait
        /// cursor is cleared on every path.
        /// </summary>
        public override void reloadControllerData(Boolean isInitialization = false) {

            try {
                Mouse.OverrideCursor = Cursors.Wait;

                // make sure a position date is selected 

                positionDateClass pd = cboDate.SelectedItem as positionDateClass;
                if (pd != null) {
                    dbDate = pd.dbDate;
                } else {
                    // With no date selected, the screen keeps its old content and only the cursor
                    // is restored.
                    Mouse.OverrideCursor = null;
                    return;
                }

                // last date (the newest)
                if (cboDate.SelectedIndex == global.g_aryPositionDate.Count - 1) {
                    buttonNextDate.Visibility = Visibility.Hidden;
                } else {
                    buttonNextDate.Visibility = Visibility.Visible;
                }

                // first date (the oldest)
                if ((cboDate.SelectedIndex < 1)) {
                    buttonPriorDate.Visibility = Visibility.Hidden;
                } else {
                    buttonPriorDate.Visibility = Visibility.Visible;
                }

                // find date change
                lblTotalValue.Content = "";
                txtChangePrior.Inlines.Clear();
                txtCompareYTD.Inlines.Clear();

                // A null result leaves the value and both change lines blank, and the range bar
                // keeps its last lengths.
                positionTotalStruct? pos = global.appDB.retrievePositionTotal(dbDate);
                if (pos != null) {
                    lblTotalValue.Content = pos.Value.valueReported.ToString("###,##0");

                    // difference
                    global.amountToAttribString(txtChangePrior, pos.Value.diffAmount, false);
                    // The "\n\r" puts the percentage on a second line under the amount and
                    // prior-date caption.
                    txtChangePrior.Inlines.Add(new Run() { Text = "     " + pos.Value.priorDate  + "\n\r", FontStyle = FontStyles.Italic, FontSize = 8 } );
                    global.amountToAttribString(txtChangePrior, pos.Value.diffPercent, true);
                    txtChangePrior.Inlines.Add(new Run() { Text = "        " });

                    // YTD
                    global.amountToAttribString(txtCompareYTD, pos.Value.ytdChangeValue, false);
                    txtCompareYTD.Inlines.Add(new Run() { Text = "     " + global.g_YTDWatermark.ytdDate + "\n\r", FontStyle = FontStyles.Italic, FontSize = 8 });
                    global.amountToAttribString(txtCompareYTD, pos.Value.ytdChangePct, true);
                    txtCompareYTD.Inlines.Add(new Run() { Text = "        " });

                    // YTD range bar
                    double ytdRangePct = (pos.Value.valueReported - global.g_YTDWatermark.ytdLowWatermark) / (global.g_YTDWatermark.ytdHighWatermark - global.g_YTDWatermark.ytdLowWatermark);
                    // If the low equals the high and the value equals both, the result is 0/0 =
                    // NaN, so the bar is drawn fully green. A value that differs from a flat range
                    // gives an infinity, which this check does not catch.
                    if (Double.IsNaN(ytdRangePct)) {
                        ytdRangePct = 1.0;
                    }
                    lineHigh.X2 = 150 * ytdRangePct;
                    lineRemaining.X2 = 150 * (1.0 - ytdRangePct);

                }

                // update bottom page; the other one is loaded for this date when it is shown
                isGridPageInitialized = false;
                isHeatmapPageInitialized = false;
                refreshBottomPage();

            Mouse.OverrideCursor = null;

        } catch (Exception ex) {
                Mouse.OverrideCursor = null;
                global.logError("PageHoldingByDate:reloadControllerData", ex);
            }
}


        private void buttonPriorDate_click(object sender, RoutedEventArgs e) {
            // The index check guards against stepping below 0. Changing SelectedIndex already
            // raises SelectionChanged, so the explicit reload makes the page load twice.
            if (cboDate.SelectedIndex > 0) {
                cboDate.SelectedIndex = cboDate.SelectedIndex - 1;
                reloadControllerData();
            }
        }

        private void buttonNextDate_click(object sender, RoutedEventArgs e) {
            if (cboDate.SelectedIndex < global.g_aryPositionDate.Count - 1) {
                cboDate.SelectedIndex = cboDate.SelectedIndex + 1;
                reloadControllerData();
            }
        }



        /// <summary>
        /// Swaps the frame between the grid and heatmap pages. A page is only loaded if it has
        /// not been filled for the selected date.
        /// </summary>
        private void tabControlBottom_selectionChanged(object sender, RadSelectionChangedEventArgs e) {
            try {
                // There is also some re-entry due to programacally creating new contols. It this is not detected the recursive
                // function calls spiral out of control

                // overides default RadTabControl which calls same event for first selection as well as selection changes
                if (intTabBottomSelection == tabControlBottom.SelectedIndex) {
                    return;
                }

                Boolean isInitialized = false;

                switch (tabControlBottom.SelectedIndex) {
                    case 1:
                        activePage = subPageHeatmap;
                        isInitialized = isHeatmapPageInitialized;
                        break;
                    default:
                        activePage = subPageGrid;
                        isInitialized = isGridPageInitialized;
                        break;
                }
                // The index must be stored before refreshing, so any re-entry during the page
                // update finds the index unchanged and returns.
                intTabBottomSelection = tabControlBottom.SelectedIndex;

                // update content before placing it in a frame
                if (isInitialized == false) {
                    refreshBottomPage();
                }

                frameBottom.Navigate(activePage);

            } catch (Exception ex) {
                global.logError("tabControlBottom_selectionChanged", ex);
            }
        }





        /// <summary>
        /// Loads the page for the selected tab with the current date and marks it loaded. The tab
        /// index must agree with activePage, or the cast gives null and the call throws.
        /// </summary>
        private void refreshBottomPage() {

            try {
                switch (tabControlBottom.SelectedIndex) {
                    case 1:
                        (activePage as PageHoldingByDateSubHeatmap).dateChanged(dbDate);
                        isHeatmapPageInitialized = true;
                        break;
                    default:
                        (activePage as PageHoldingByDateSubGrid).dateChanged(dbDate);
                        isGridPageInitialized = true;
                        break;
                }

                // This also resets the cursor when the refresh is called from the tab switch
                // rather than from the reload.
                if (Mouse.OverrideCursor == Cursors.Wait) {
                    Mouse.OverrideCursor = null;
                }

            } catch (Exception ex) {
                global.logError("refreshBottomPage", ex);
            }
        }

    }
}
