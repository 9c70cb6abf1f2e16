/*
 * Drives a page with two charts. The top chart steps through one series per position date in the
 * chosen timespan, using a slider and a one-second playback timer. The bottom chart compares a
 * start date and an end date picked in two combos, with three tabs choosing among three series.
 * reloadControllerData stops playback, fetches the timeline, resets the slider to the newest
 * series, picks default dates and rebuilds the bottom chart. Each chart is built once by an
 * initialize helper and refreshed after that.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls;

namespace Caldelix
{
    public partial class PageGraph : mainWindowPageClass
    {
        /* variables */

        //these variables are for the top graph
        private List<databaseInvestment.chartSeriesData> aryChartSeries;                        // a list of series, one for each date. They include the label, and the values
        /// <summary>
        /// This is the index into aryChartSeries of the series the top chart shows. It is set from
        /// the slider after each step and is 0 rather than -1 when there are no series.
        /// </summary>
        private int intChartIndex = 0;                                                          // our index
        /// <summary>
        /// While playing, each tick advances the slider by one series until the last one, then
        /// stops itself.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer theTimer;                              // our timer
        private Boolean bIsPlaying = false;                                                     // are we currently in a play mode?
        private const string GLYPH_PLAY = "&#xe65a;";                                           // html for the glyph we use for the play button
        private const string GLYPH_PAUSE = "&#xe201;";                                          // html for the glyph we use for the pause button

        // the timeline chart timeframe - which dates did the user request (or default to)
        private string strDateStart = "";                                                       // the tradedate for the date start, default ""
        /// <summary>
        /// An empty string here means no date is selected. updateBottomChart treats that case, and
        /// two equal dates, as having no comparison.
        /// </summary>
        private string strDateEnd = "";                                                         // the tradedate for the date end, default ""


        // these variables are for teh bottom graph
        private databaseInvestment.chartSeriesData tradingData;                                 // our trading history (has two collections labels and values), loaded all the time
        /// <summary>
        /// When a comparison exists this holds exactly three series, picked by tab index: tab 0
        /// (Change) shows the first, 1 (Start) the second and 2 (End) the third.
        /// </summary>
        private List<databaseInvestment.chartSeriesData> aryComparisonGraphData;                // a list of series, one for each point along the line. They = label and value.

        // other variables
        private bool isChartInitializedTop = false;                                             // is the timeline chart initialized?
        private bool isChartInitializedBottom = false;                                          // is the bottoim chart initialized?
        /// <summary>
        /// This stays true for the whole of reloadControllerData, so the date-combo changes made
        /// there do not trigger a second bottom-chart rebuild through cboDate_selectionChanged.
        /// </summary>
        private bool isReloadingControllerData = false;                                         // is this page in reload mode?
        /// <summary>
        /// Both date combos use this same list as ItemsSource, so a selected index in either combo
        /// refers to the same element here.
        /// </summary>
        private List<positionDateClass> aryDate;                                               // position dates

        /*---------------------------*/
        //      page controls
        /*---------------------------*/
        internal Telerik.Windows.Controls.Label lblHeader;
        internal RadComboBox cboGraphType;
        internal Telerik.Windows.Controls.Label lblFor;
        internal RadComboBox cboTimespan;
        internal Telerik.Windows.Controls.Label labelChartWarningTimeline;
        internal RadCartesianChart chartTimeline;
        internal Telerik.Windows.Controls.Label lblTimeframeDate;
        internal Button buttonPlay;
        internal TextBlock buttonPlayText;
        internal RadSlider theSlider;
        internal Telerik.Windows.Controls.Label lblType;
        internal RadComboBox cboDateStart;
        internal RadComboBox cboDateEnd;
        internal RadTabControl tabControlComparison;
        internal TextBlock textComparison;
        internal Telerik.Windows.Controls.Label labelChartWarningComparison;
        internal RadCartesianChart chartComparison;

        public PageGraph()
        {
            InitializeComponent();

            try
            {
                // The timer must exist before any data loads, because reloadControllerData calls
                // Stop on it.
                theTimer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
                theTimer.Tick += theTimer_Tick;

                lblHeader.Content = "Composition by";
                // The selected text itself, Sector or Asset Type, is passed as the graph type to
                // the database calls in reloadControllerData and updateBottomChart.
                cboGraphType.ItemsSource = new List<string>() { "Sector", "Asset Type" };
                cboGraphType.SelectedIndex = 0;
                lblFor.Content = "for";
                cboTimespan.ItemsSource = global.g_aryTimeFrame;
                // reloadControllerData casts this SelectedValue to string before converting it to
                // a day range.
                cboTimespan.SelectedValue = global.g_appSetting.graphTimeFrame;
                labelChartWarningTimeline.Content = "Not enough data to chart.";
                labelChartWarningComparison.Content = "Not enough data to chart.";
                chartTimeline.HorizontalAxis = new CategoricalAxis();
                chartComparison.HorizontalAxis = new CategoricalAxis();
                buttonPlayText.Text = @global.GetGlyph(GLYPH_PLAY);
                // A minimum of 0 with snapping to whole ticks maps slider positions onto series
                // indexes. The maximum is set on each load.
                theSlider.Minimum = 0;
                theSlider.SmallChange = 1;
                theSlider.IsSnapToTickEnabled = true;
                theSlider.TickFrequency = 1;
                lblType.Content = "Compare";
                // The combos display presentationDate, while the code reads dbDate from the
                // selected positionDateClass.
                cboDateStart.DisplayMemberPath = "presentationDate";
                cboDateEnd.DisplayMemberPath = "presentationDate";
                // The order of these tabs must match the order of the three comparison series that
                // changeBottomChart indexes.
                tabControlComparison.Items.Add(new RadTabItem() { Header = "Change" });
                tabControlComparison.Items.Add(new RadTabItem() { Header = "Start" });
                tabControlComparison.Items.Add(new RadTabItem() { Header = "End" });
                tabControlComparison.SelectedIndex = 0;
                textComparison.TextWrapping = TextWrapping.Wrap;

                // Loads before the handlers are attached, so the initial selections do not reload.
                reloadControllerData(true);

                cboGraphType.SelectionChanged += cboChart_selectionChanged;
                cboTimespan.SelectionChanged += cboChart_selectionChanged;
                // handledEventsToo is true, so this runs even when the slider has already marked
                // the mouse-up as handled. The chart updates on release, not during a drag.
                theSlider.AddHandler(UIElement.MouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(slider_MouseUp), true);
                cboDateStart.SelectionChanged += cboDate_selectionChanged;
                cboDateEnd.SelectionChanged += cboDate_selectionChanged;
                tabControlComparison.SelectionChanged += tabControlComparison_selectionChanged;
            }
            catch (Exception ex)
            {
                @global.logError("PageGraph:initialize", ex);
            }
        }

        // graph type or timespan changed - reload both charts
        private void cboChart_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A change to either combo refetches both charts, not only the top one.
            reloadControllerData(false);
        }

        public override void reloadControllerData(bool isInitialization = false)
        {
            try
            {
                isReloadingControllerData = true;
                // Playback stops first so that a running timer cannot tick over series that are
                // about to be replaced.
                theTimer.Stop();
                bIsPlaying = false;
                buttonPlayText.Text = @global.GetGlyph(GLYPH_PLAY);

                // top chart: one series per position date in the timespan, the newest shown first
                string strDayRange = @global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                aryChartSeries = @global.appDB.retrieveTimeframeGraphData(strDayRange, (string)cboGraphType.SelectedValue);
                bool hasTimeline = aryChartSeries.Count > 0;
                labelChartWarningTimeline.Visibility = hasTimeline ? Visibility.Hidden : Visibility.Visible;
                chartTimeline.Visibility = hasTimeline ? Visibility.Visible : Visibility.Hidden;
                // Five series give index 4 and a slider range of 0 to 4. With no series the index
                // is 0, which keeps the range valid.
                intChartIndex = Math.Max(aryChartSeries.Count - 1, 0);
                theSlider.Maximum = intChartIndex;
                theSlider.Value = intChartIndex;
                // The chart is only drawn when data exists, because updateTopChart indexes
                // aryChartSeries directly.
                if (hasTimeline)
                    updateTopChart();

                // bottom chart: the first and the last position dates of the timespan
                aryDate = @global.g_aryPositionDate;
                cboDateStart.ItemsSource = aryDate;
                cboDateEnd.ItemsSource = aryDate;
                // These selection changes reach cboDate_selectionChanged, which returns early
                // because of the reload flag. The start is the position date matching the first
                // series, or -1 when there is no timeline or no match. With dates D0 to D9 and a
                // timeline starting at D6, start is index 6 and end is index 9.
                cboDateStart.SelectedIndex = hasTimeline ? aryDate.FindIndex(d => d.dbDate == aryChartSeries[0].dbDate) : -1;
                // An empty aryDate gives -1 here, which leaves the end date empty.
                cboDateEnd.SelectedIndex = aryDate.Count - 1;
                strDateStart = cboDateStart.SelectedIndex >= 0 ? aryDate[cboDateStart.SelectedIndex].dbDate : "";
                strDateEnd = cboDateEnd.SelectedIndex >= 0 ? aryDate[cboDateEnd.SelectedIndex].dbDate : "";
                updateBottomChart();
            }
            catch (Exception ex)
            {
                @global.logError("PageGraph:reloadControllerData", ex);
            }
            finally
            {
                // Clearing the flag in finally resets it even when a load step throws.
                isReloadingControllerData = false;
            }
        }

        // reload the comparison data for the two chosen dates, then show the selected tab
        public void updateBottomChart()
        {
            string strType = (string)cboGraphType.SelectedValue;
            // Picking the same date in both combos makes this false, which yields an empty series
            // list and shows the warning.
            bool hasDates = strDateStart != "" && strDateEnd != "" && strDateStart != strDateEnd;
            aryComparisonGraphData = hasDates ? @global.appDB.retrieveComparisonGraphData(strDateStart, strDateEnd, strType) : new List<databaseInvestment.chartSeriesData>();
            // The text is cleared before the description call receives textComparison, so with no
            // dates it stays empty.
            textComparison.Inlines.Clear();
            tradingData = hasDates ? @global.appDB.buildComparisonGraphDescription(strDateStart, strDateEnd, strType, textComparison) : new databaseInvestment.chartSeriesData();
            // The chart needs exactly three series, one per tab. changeBottomChart applies the
            // same test before drawing.
            bool hasComparison = aryComparisonGraphData.Count == 3;
            labelChartWarningComparison.Visibility = hasComparison ? Visibility.Hidden : Visibility.Visible;
            chartComparison.Visibility = hasComparison ? Visibility.Visible : Visibility.Hidden;
            changeBottomChart();
        }

        // build the page layout
        public void InitializeComponent()
        {
            lblHeader = new Telerik.Windows.Controls.Label();
            cboGraphType = new RadComboBox();
            lblFor = new Telerik.Windows.Controls.Label();
            cboTimespan = new RadComboBox();
            labelChartWarningTimeline = new Telerik.Windows.Controls.Label();
            chartTimeline = new RadCartesianChart();
            lblTimeframeDate = new Telerik.Windows.Controls.Label();
            buttonPlayText = new TextBlock();
            buttonPlay = new Button() { Content = buttonPlayText };
            buttonPlay.Click += buttonPlay_click;
            theSlider = new RadSlider();
            lblType = new Telerik.Windows.Controls.Label();
            cboDateStart = new RadComboBox();
            cboDateEnd = new RadComboBox();
            tabControlComparison = new RadTabControl();
            textComparison = new TextBlock();
            labelChartWarningComparison = new Telerik.Windows.Controls.Label();
            chartComparison = new RadCartesianChart();

            // header: graph type and timespan
            var panelHeader = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
            panelHeader.Children.Add(lblHeader);
            panelHeader.Children.Add(cboGraphType);
            panelHeader.Children.Add(lblFor);
            panelHeader.Children.Add(cboTimespan);

            // timeline chart with its warning
            var gridTimeline = new Grid();
            gridTimeline.Children.Add(chartTimeline);
            gridTimeline.Children.Add(labelChartWarningTimeline);

            // timeline player
            var panelPlayer = new DockPanel();
            DockPanel.SetDock(lblTimeframeDate, Dock.Left);
            DockPanel.SetDock(buttonPlay, Dock.Left);
            panelPlayer.Children.Add(lblTimeframeDate);
            panelPlayer.Children.Add(buttonPlay);
            panelPlayer.Children.Add(theSlider);

            // comparison dates
            var panelDates = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
            panelDates.Children.Add(lblType);
            panelDates.Children.Add(cboDateStart);
            panelDates.Children.Add(cboDateEnd);

            // comparison chart with its warning
            var gridComparison = new Grid();
            gridComparison.Children.Add(chartComparison);
            gridComparison.Children.Add(labelChartWarningComparison);

            var layoutRoot = new Grid();
            UIElement[] rows = { panelHeader, gridTimeline, panelPlayer, panelDates, tabControlComparison, textComparison, gridComparison };
            for (int i = 0; i < rows.Length; i++)
            {
                bool isChart = rows[i] == gridTimeline || rows[i] == gridComparison;
                layoutRoot.RowDefinitions.Add(new RowDefinition() { Height = isChart ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
                Grid.SetRow(rows[i], i);
                layoutRoot.Children.Add(rows[i]);
            }

            Content = layoutRoot;
        }

        /*---------------------------*/
        //      top chart events
        /*---------------------------*/
        // we keep a 'timer' that allows the slider to go back and forth
        // this is for that timer event
        private void theTimer_Tick(object sender, EventArgs e)
        {
            // With 4 series and the slider at 1, two ticks show indexes 2 and 3, and the next tick
            // stops playback and restores the play glyph.
            if (theSlider.Value < aryChartSeries.Count - 1)
            {
                theSlider.Value = theSlider.Value + 1;
                // Keeping the index equal to the slider lets slider_MouseUp's equality check see
                // the position that is actually shown.
                intChartIndex = Convert.ToInt32(theSlider.Value);
                updateTopChart();
            }
            else
            {
                theTimer.Stop();
                bIsPlaying = false;
                buttonPlayText.Text = @global.GetGlyph(GLYPH_PLAY);
            }
        }

        // timeline chart time period changed - update the chart
        private void slider_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A release that leaves the slider on the shown series redraws nothing.
            if (theSlider.Value == intChartIndex)
                return;

            //we need the nearest whole number
            double dNew =  Math.Round(theSlider.Value, 0);
            theSlider.Value = dNew;
            intChartIndex = Convert.ToInt32(dNew);
            updateTopChart();
        }

        // play/pause the timeline chart
        private void buttonPlay_click(object sender, RoutedEventArgs e)
        {
            // bIsPlaying and the button glyph are changed together here, in the timer tick and on
            // reload.
            if (!bIsPlaying)
            {
                buttonPlayText.Text = @global.GetGlyph(GLYPH_PAUSE);
                bIsPlaying = true;

                //start the timer
                if (theSlider.Value == aryChartSeries.Count - 1)
                {
                    // At the end of the timeline, play restarts at index 0 and shows it at once,
                    // so the first tick moves to index 1.
                    theSlider.Value = 0;
                    intChartIndex = 0;
                    updateTopChart();
                }
                // With no series, Count - 1 is -1, so no reset happens and the first tick stops
                // the timer because 0 < -1 is false.
                theTimer.Start();
            }
            else
            {
                buttonPlayText.Text = @global.GetGlyph(GLYPH_PLAY);
                bIsPlaying = false;

                // stop the timer
                theTimer.Stop();
            }
        }


        /*-----------------------------*/
        //    comparison chart events
        /*-----------------------------*/
        private void tabControlComparison_selectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            try
            {
                // Switching tabs only redraws from the series already fetched; nothing is
                // reloaded.
                changeBottomChart();
            }
            catch (Exception ex)
            {
                @global.logError("tabControlComparison_selectionChanged", ex);
            }
        }

        /*-----------------------------*/
        //   other events
        /*-----------------------------*/

        // when a comparison date changes, reload the bottom chart
        private void cboDate_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // During a reload, reloadControllerData computes the dates and rebuilds the chart
                // itself.
                if (isReloadingControllerData)
                    return;

                // Both dates are reset first, so a combo without a selection leaves its date empty
                // and the warning is shown.
                strDateStart = "";
                strDateEnd = "";
                if (cboDateStart.SelectedIndex >= 0)
                    strDateStart = (cboDateStart.SelectedItem as positionDateClass).dbDate;

                if (cboDateEnd.SelectedIndex >= 0)
                    strDateEnd = (cboDateEnd.SelectedItem as positionDateClass).dbDate;

                // reload the bottom chart
                updateBottomChart();
            }
            catch (Exception ex)
            {
                @global.logError("cboDate_selectionChanged", ex);
            }
        }


        /* functions */
        // update the top chart
        public void updateTopChart()
        {
            try
            {
                if(!isChartInitializedTop)
                {
                    // Both branches read the series at intChartIndex, so the index must lie within
                    // aryChartSeries. An out-of-range index throws and is logged below.
                    globalHelper.chartBarInitialize(chartTimeline, aryChartSeries[intChartIndex].labels, aryChartSeries[intChartIndex].values, false);
                    isChartInitializedTop = true;
                }
                else
                    globalHelper.chartBarRefresh(chartTimeline, aryChartSeries[intChartIndex].labels, aryChartSeries[intChartIndex].values, false);


                // The date label follows the series shown, so it changes on each slider step and
                // playback tick.
                lblTimeframeDate.Content = aryChartSeries[intChartIndex].theDate;
            }
            catch (Exception e)
            {
                @global.logError("updateTopChart", e);
            }
        }

        private void changeBottomChart()
        {
            try
            {
                var chartData = new databaseInvestment.chartSeriesData();
                // With any count other than three the method returns without drawing, leaving
                // earlier content behind the warning label.
                if (aryComparisonGraphData.Count == 3)
                {
                    switch (this.tabControlComparison.SelectedIndex)
                    {
                        case 0:
                            chartData = aryComparisonGraphData[0];
                            break;

                        case 1:
                            chartData = aryComparisonGraphData[1];
                            break;

                        case 2:
                            chartData = aryComparisonGraphData[2];
                            break;

                        // Any other index, including -1 when no tab is selected, falls back to the
                        // first series.
                        default:
                            chartData = aryComparisonGraphData[0];
                            break;
                    }
                }
                else
                    return;

                // tradingData is drawn alongside each tab's series and is the same for all three
                // tabs.
                if (!isChartInitializedBottom)
                {
                    globalHelper.chartBarComparisonInitialize(chartComparison, chartData.labels, chartData.values, tradingData.labels, tradingData.values);
                    isChartInitializedBottom = true;
                }
                else
                    globalHelper.chartBarComparisonRefresh(chartComparison, chartData.labels, chartData.values, tradingData.labels, tradingData.values);

            }
            catch (Exception e)
            {
                @global.logError("changeBottomChart", e);
            }
        }
    }
}
