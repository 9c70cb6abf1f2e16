/*
 * Shows how one asset class performed against a chosen benchmark over a chosen timeframe, as a
 * colored legend, an HTML summary and a chart. The constructor fills three combo boxes from global
 * lists, restores saved selections and picks the user's default benchmark for the asset class. It
 * then loads data once, and only after that attaches the selection handlers. Every handler calls
 * reloadControllerData, which caches portfolio and benchmark series per timeframe in fields,
 * copies one row of each into aryChartData, and then either draws the chart for the first time or
 * refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows;

namespace Caldelix
{
    public partial class PagePerformanceClass : mainWindowPageClass
    {
        /// <summary>
        /// After a successful reload this holds exactly two rows: index 0 is the asset class series
        /// and index 1 the benchmark series, the order buildPerformanceDescription and the chart
        /// helpers receive.
        /// </summary>
        List<databaseInvestment.chartSeriesData> aryChartData = new List<databaseInvestment.chartSeriesData>();

        /// <summary>
        /// Cache key for the two lists below: they are queried again only when the converted
        /// timeframe differs from this value, so changing asset class or benchmark reuses the
        /// fetched data.
        /// </summary>
        string currentPortfolioTimeFrame = "";
        List<databaseInvestment.chartSeriesData> theDataPortfolio = null;
        List<databaseInvestment.chartSeriesData> theDataBenchmark = null;
        /// <summary>
        /// Set after the first successful draw; it decides between initializing and refreshing the
        /// chart.
        /// </summary>
        bool isChartInitialized = false;

        public PagePerformanceClass() : base()
        {
            InitializeComponent();

            try
            {
                cboBenchmark.ItemsSource = @global.appDB.getBenchmarkName();
                cboTimespan.ItemsSource = @global.g_aryTimeFrame;
                cboAssetClass.ItemsSource = @global.aryAssetClass;

                if (@global.g_appSetting.performancePortfolioTimeFrame != "")
                {
                    cboTimespan.SelectedValue = @global.g_appSetting.performancePortfolioTimeFrame;
                }

                if (@global.g_appSetting.performanceClassType != "")
                {
                    cboAssetClass.SelectedValue = @global.g_appSetting.performanceClassType;
                }

                string theBenchmark = "";
                // If no asset class is selected, SelectedValue is null and this throws; the catch
                // logs it, and the handlers below are then never attached.
                switch (cboAssetClass.SelectedValue.ToString().ToLower())
                {
                    case "equity":
                        theBenchmark = @global.g_userSetting.benchmarkEquity;
                        break;
                    case "bond":
                        theBenchmark = @global.g_userSetting.benchmarkBond;
                        break;
                    case "alternative":
                        theBenchmark = @global.g_userSetting.benchmarkAlternative;
                        break;
                }
                // Asset classes outside the three cases leave theBenchmark empty, so the benchmark
                // combo keeps whatever selection it already had.
                if (theBenchmark != "")
                {
                    cboBenchmark.SelectedValue = theBenchmark;
                }


                // Loading before subscribing means the SelectedValue assignments above cannot
                // trigger extra reloads.
                reloadControllerData();


                cboTimespan.SelectionChanged += cboTimespan_selectionChanged;
                cboBenchmark.SelectionChanged += cboBenchmark_selectionChanged;
                cboAssetClass.SelectionChanged += cboAssetClass_selectionChanged;
            }
            catch (Exception e)
            {
                @global.logError("PagePerformanceClass:initialize", e);
            }
        }

        private void cboTimespan_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData();
        }
        private void cboBenchmark_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData();
        }
        private void cboAssetClass_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData();
        }

        public override void reloadControllerData(bool dummy = false)
        {
            try
            {
                // The legend is rebuilt on every reload because it names the current asset class
                // and benchmark.
                textBottom.Inlines.Clear();
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = Brushes.Black,
                    Text = "\n\r\n\rBlack line is " + (cboAssetClass.SelectedValue.ToString().ToLower()) + " returns.  "
                });
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = this.FindResource("chartBlueColor") as Brush,
                    Text = String.Format("Blue line is {0} benchmark returns.\n\r\n\r", cboBenchmark.SelectedItem)
                });
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = Brushes.Green,
                    Text = "Green"
                });
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = Brushes.Black,
                    Text = " indicates " + (cboAssetClass.SelectedValue.ToString().ToLower()) + " performance beating benchmark.\n\r"
                });
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = Brushes.Red,
                    Text = "Red"
                });
                textBottom.Inlines.Add(new Run()
                {
                    Foreground = Brushes.Black,
                    Text = " indicates " + (cboAssetClass.SelectedValue.ToString().ToLower()) + " performance worse than benchmark.\n\r\n\r"
                });

                // Cleared first so the count checks below can confirm that one class row and then
                // one benchmark row were found.
                aryChartData.Clear();

                // The converted timeframe is both the cache key and, through anyToDouble, the
                // numeric span passed to the chart.
                string theTimeFrame = @global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                if (theTimeFrame != currentPortfolioTimeFrame)
                {
                    theDataPortfolio = @global.appDB.getPortfolioPerformance(theTimeFrame, null, null);
                    theDataBenchmark = @global.appDB.getBenchmarkPerformance(theTimeFrame, null, null);

                    currentPortfolioTimeFrame = theTimeFrame;
                }

                // In these rows theDate carries the series name; the match ignores case, and only
                // the first matching row is taken.
                foreach (var theRow in theDataPortfolio)
                {
                    if (theRow.theDate.ToLower() == cboAssetClass.SelectedValue.ToString().ToLower())
                    {
                        aryChartData.Add(theRow);
                        break;
                    }
                }
                // Throwing jumps to the catch, so the summary and chart keep their previous
                // content and the error is only logged.
                if (aryChartData.Count != 1)
                {
                    throw new Exception("the chart data for the class could not be found");
                }

                foreach (var theRow in theDataBenchmark)
                {
                    if (theRow.theDate.ToLower() == cboBenchmark.SelectedValue.ToString().ToLower())
                    {
                        aryChartData.Add(theRow);
                        break;
                    }
                }
                if (aryChartData.Count != 2)
                {
                    throw new Exception("the chart data for the benchmark could not be found");
                }

                var theHTML = @global.appDB.buildPerformanceDescription(aryChartData[0], aryChartData[1]);
                // An empty description shows a placeholder page instead of a blank view.
                if (theHTML != "")
                {
                    theWebViewTop.NavigateToString(theHTML);
                }
                else
                {
                    theWebViewTop.NavigateToString("<html><body><center>No data to report.</center></body></html>");
                }

                // A line needs more than one point, so a class series with zero or one value shows
                // the warning label and skips drawing.
                if (aryChartData.Count > 1 && aryChartData[0].values.Count > 1)
                {
                    labelChartWarning.Visibility = Visibility.Hidden;
                    chartPerformance.Visibility = Visibility.Visible;
                }
                else
                {
                    labelChartWarning.Visibility = Visibility.Visible;
                    chartPerformance.Visibility = Visibility.Hidden;
                    return;
                }

                if (!isChartInitialized)
                {
                    // A timeframe that anyToDouble cannot convert becomes 0 through
                    // GetValueOrDefault.
                    globalHelper.chartPerformanceInitialize(chartPerformance, aryChartData, @global.anyToDouble(theTimeFrame).GetValueOrDefault());
                    isChartInitialized = true;
                }
                else
                {
                    globalHelper.chartPerformanceRefresh(chartPerformance, aryChartData, @global.anyToDouble(theTimeFrame).GetValueOrDefault());
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed reload leaves the page as it
                // was.
                @global.logError("reloadControllerData", ex);
            }
        }

    }
}
