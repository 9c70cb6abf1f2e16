/*
 * Compares the whole portfolio's returns with a user-chosen benchmark over a chosen timeframe. It
 * shows a generated description in a top web view, a colored legend below and a line chart. Each
 * reload rebuilds the legend and re-queries the portfolio and benchmark series only when the
 * timeframe's start value changes. It then picks the series named portfolio and the selected
 * benchmark, in that order. The pair feeds the description builder and the chart, which is
 * initialized on the first reload with enough data and refreshed on later ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Caldelix.databaseInvestment;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for PagePerformancePortfolio.xaml
    /// </summary>
    public partial class PagePerformancePortfolio : mainWindowPageClass
    {
        #region initialization
        /// <summary>
        /// Index 0 is the portfolio series and index 1 the benchmark; the description builder and
        /// the chart rely on that order.
        /// </summary>
        private List<databaseInvestment.chartSeriesData> aryChartData = new List<databaseInvestment.chartSeriesData>();
        private string currentPortfolioTimeFrame = ""; // used to determine if portfolio timneframe changed to requery/reload
        private List<databaseInvestment.chartSeriesData> theDataPortfolio = null;
        private List<databaseInvestment.chartSeriesData> theDataBenchmark = null;
        /// <summary>
        /// Set only after chartPerformanceInitialize returns, so a failed initialization is tried
        /// again on the next reload.
        /// </summary>
        private bool isChartInitialized = false;

        /* initialization */
        public PagePerformancePortfolio()
        {
            InitializeComponent();

            try
            {
                // lists
                cboBenchmark.ItemsSource = global.appDB.getBenchmarkName();
                cboTimespan.ItemsSource = global.g_aryTimeFrame;

                //
                // preselect previously selected values
                //
                // timeframe
                if (global.g_appSetting.performancePortfolioTimeFrame != "")
                {
                    cboTimespan.SelectedValue = global.g_appSetting.performancePortfolioTimeFrame;
                }
                // The saved benchmark comes from user settings, while the timeframe comes from app
                // settings.
                if (global.g_userSetting.benchmarkPortfolio != "")
                {
                    cboBenchmark.SelectedValue = global.g_userSetting.benchmarkPortfolio;
                }

                // This override ignores its argument; calling it before the handlers are attached
                // keeps the preselection above from reloading twice.
                reloadControllerData(false);

                // selections changed
                cboTimespan.SelectionChanged += cboTimespan_selectionChanged;
                cboBenchmark.SelectionChanged += cboBenchmark_selectionChanged;
            }
            catch (Exception ex)
            {
                global.logError("PagePerformancePortfolio:initialize", ex);
            }
        }
 
        /* combo selections changed */
        private void cboTimespan_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }

        private void cboBenchmark_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }
        #endregion // initialization

        #region overrides
        /// <summary>
        /// Exceptions are logged, and the top web view and the chart keep what the previous reload
        /// showed.
        /// </summary>
        public override void reloadControllerData(bool dummy = false)
        {
            try
            {
                //
                // bottom of page text
                //

                // build our original addendum lines
                textBottom.Inlines.Clear();
                // The legend is rebuilt on every reload so the blue-line sentence names the
                // benchmark selected now.
                textBottom.Inlines.Add(new System.Windows.Documents.Run {Foreground=Brushes.Black, Text = "\n\r\n\rBlack line is portfolio returns.  "});
                textBottom.Inlines.Add(new System.Windows.Documents.Run { Foreground = FindResource("chartBlueColor") as Brush, Text = String.Format("Blue line is {0} benchmark returns.\n\r\n\r", cboBenchmark.SelectedItem)});
                textBottom.Inlines.Add(new System.Windows.Documents.Run { Foreground = Brushes.Green, Text = "Green" });
                textBottom.Inlines.Add(new System.Windows.Documents.Run { Foreground = Brushes.Black, Text = " indicates porfolio performance beating benchmark.\n\r" });
                textBottom.Inlines.Add(new System.Windows.Documents.Run { Foreground = Brushes.Red, Text = "Red" });
                textBottom.Inlines.Add(new System.Windows.Documents.Run { Foreground = Brushes.Black, Text = " indicates portfolio performance worse than benchmark.\n\r\n\r" });
                
                //
                // portfolio text
                //
                aryChartData.Clear();

                string strStartJulian = global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                // Only a timeframe change re-queries; a benchmark change just searches the cached
                // benchmark list.
                if (strStartJulian != currentPortfolioTimeFrame)
                {
                    theDataPortfolio = global.appDB.getPortfolioPerformance(strStartJulian, null, null);
                    theDataBenchmark = global.appDB.getBenchmarkPerformance(strStartJulian);

                    currentPortfolioTimeFrame = strStartJulian;
                }

                // find the portfolio performance - always named portfolio
                foreach (chartSeriesData item in theDataPortfolio)
                {
                    // theDate carries the series name; the portfolio series is matched ignoring
                    // case, and the first match wins.
                    if (item.theDate.ToLower() == "portfolio")
                    {
                        aryChartData.Add(item);
                        break;
                    }
                }
                if (aryChartData.Count != 1)
                {
                    throw new Exception("the chart data for the portfolio could not be found");
                }

                // find the benchmark
                foreach (chartSeriesData item in theDataBenchmark)
                {
                    // A null benchmark selection throws on ToLower and ends in the catch, like a
                    // missing series.
                    if (item.theDate.ToLower() == ((string)cboBenchmark.SelectedValue).ToLower())
                    {
                        aryChartData.Add(item);
                        break;
                    }
                }

                if (aryChartData.Count != 2)
                {
                    throw new Exception("the chart data for the benchmark could not be found");
                }

                // text description
                string strChartData = global.appDB.buildPerformanceDescription(aryChartData[0], aryChartData[1]);
                if (strChartData != "")
                {
                    theWebViewTop.NavigateToString(strChartData);
                }
                else
                {
                    theWebViewTop.NavigateToString("<html><body><center>No data to report.</center></body></html>");
                }

                // chart - only if there is enough data do we show
                // need at least 2 elements in our portfolio, and we stick the benchmark to the portfolio for simplicity
                if (aryChartData.Count > 1 && aryChartData[0].values.Count > 1)
                { 
                    // By this point the list holds exactly two series, so the chart shows only
                    // when the portfolio series has at least two values; with a single value the
                    // warning is shown instead.
                    labelChartWarning.Visibility = Visibility.Hidden;
                    chartPerformance.Visibility = Visibility.Visible;
                }
                else
                {
                    labelChartWarning.Visibility = Visibility.Visible;
                    chartPerformance.Visibility = Visibility.Hidden;
                    // Returning here leaves the chart's earlier data in place and skips the
                    // initialize or refresh below.
                    return; // leave
                }

                // build data for the chart
                if (!isChartInitialized)
                {
                    // The timeframe's start value is converted to a number for the chart, and 0 is
                    // used when the conversion yields null.
                    globalHelper.chartPerformanceInitialize(chartPerformance, aryChartData, global.anyToDouble(strStartJulian).GetValueOrDefault());
                    isChartInitialized = true;
                }
                else
                {
                    globalHelper.chartPerformanceRefresh(chartPerformance, aryChartData, global.anyToDouble(strStartJulian).GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                global.logError("reloadControllerData", ex);
            }
            finally
            {
            }
        }
        #endregion // overrides
    }
}
