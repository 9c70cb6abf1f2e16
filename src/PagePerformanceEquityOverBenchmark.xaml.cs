/*
 * Displays in a web view how one asset class's returns compare with the benchmarks over a chosen
 * timeframe. Both combos trigger a reload. Portfolio and benchmark series are fetched from the
 * database only when the timeframe's start value changes and are kept in fields, so switching the
 * asset class reuses them. The matching class series and the benchmark list go to the database
 * layer, which returns the finished HTML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;

using static Caldelix.databaseInvestment;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for PagePerformanceEquityOverBenchmark.xaml
    /// </summary>
    public partial class PagePerformanceEquityOverBenchmark : mainWindowPageClass
    {
        #region initialization
        /// <summary>
        /// Holds at most the one series matched for the selected class; cleared at the start of
        /// each reload.
        /// </summary>
        private List<databaseInvestment.chartSeriesData> aryChartData = new List<databaseInvestment.chartSeriesData>();
        private string currentPortfolioTimeFrame = ""; // used to determine if portfolio timneframe changed to requery/reload
        /// <summary>
        /// Cached query results for the start value in currentPortfolioTimeFrame; null until the
        /// first reload runs its queries.
        /// </summary>
        private List<databaseInvestment.chartSeriesData> theDataPortfolio = null;
        private List<databaseInvestment.chartSeriesData> aryDataBenchmark = null;

        /* initialize */
        public PagePerformanceEquityOverBenchmark()
        {
            InitializeComponent();

            try
            {
                // lists
                cboTimespan.ItemsSource = global.g_aryTimeFrame;
                cboAssetClass.ItemsSource = global.aryAssetClass;

                //
                // preselect previously selected values
                //
                // timeframe
                if (global.g_appSetting.performancePortfolioTimeFrame != "")
                {
                    cboTimespan.SelectedValue = global.g_appSetting.performancePortfolioTimeFrame;
                }

                // class type
                if (global.g_appSetting.performanceClassType != "")
                {
                    cboAssetClass.SelectedValue = global.g_appSetting.performanceClassType;
                }

                // Runs after the saved selections are applied and before the handlers are
                // attached, so construction loads only once.
                reloadControllerData(true);

                // selections changed
                cboTimespan.SelectionChanged += cboTimespan_selectionChanged;
                cboAssetClass.SelectionChanged += cboAssetClass_selectionChanged;
            }
            catch (Exception ex) 
            {
                global.logError("PagePerformanceEquityOverBenchmark:initialize", ex);
            }
        }
 
        /* combo selections changed */
        private void cboTimespan_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }

        private void cboAssetClass_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }
        #endregion // initialization

        #region overrides
        public override void reloadControllerData(bool isInitialization = false)
        {
            try
            {
                aryChartData.Clear();

                string strStartJulian = global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                // The cache key is updated only after both queries return, so a failed query is
                // tried again on the next reload.
                if (strStartJulian != currentPortfolioTimeFrame)
                {
                    theDataPortfolio = global.appDB.getPortfolioPerformance(strStartJulian, null, null);
                    aryDataBenchmark = global.appDB.getBenchmarkPerformance(strStartJulian);

                    currentPortfolioTimeFrame = strStartJulian;
                }

                // find the class type to use
                foreach (chartSeriesData item in theDataPortfolio)
                {
                    // Here theDate holds the series name; matching ignores case and the first
                    // match wins, so an entry named "Equity" matches a selected "equity". A null
                    // class selection throws here and ends in the catch below.
                    if (item.theDate.ToLower() == ((string)cboAssetClass.SelectedValue).ToLower())
                    {
                        aryChartData.Add(item);
                        break;
                    }
                }

                // A missing class series or missing benchmarks raise exceptions, so the catch logs
                // them and shows the no-data page.
                if (aryChartData.Count != 1)
                {
                    throw new Exception("no data for the selected class for the selected time frame could be found");
                }
                if (aryDataBenchmark == null)
                {
                    throw new Exception("no data for the benchmarks for the selected time frame could be found");
                }

                string strChartData = global.appDB.buildPerformanceBenchmarkClassCompare(aryChartData[0], (string)cboAssetClass.SelectedValue, aryDataBenchmark);
                // An empty string from the builder means there is nothing to show, and it gets the
                // same placeholder as an error.
                if (strChartData != "")
                {
                    theWebView.NavigateToString(strChartData);
                }
                else
                {
                    theWebView.NavigateToString("<html><body><center>No data to show.</center></body></html>");
                }
            }
            catch (Exception ex)
            {
                global.logError("reloadControllerData", ex);
                theWebView.NavigateToString("<html><body><center>No data to show.</center></body></html>");
            }
            finally
            {
            }
        }
        #endregion // overrides
    }
}
