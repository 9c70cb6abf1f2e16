/*
 * Shows a yearly or all-time portfolio recap. It has a web view of summary text, a market-value
 * time-series chart, and a cash-flow bar chart that appears only when the chosen period has
 * deposits or withdrawals. The year combo drives reloadControllerData, which takes the text and
 * the series from calcOverallSummary and then sets up or refreshes the charts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;

using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

using Caldelix.Global;


namespace Caldelix.recapScreen
{
    public partial class pageRecapYear :  mainWindowPageClass
    {
        /// <summary>
        /// This stays false until chartBarInitialize has run once, and it decides between setting
        /// up and refreshing the cash chart.
        /// </summary>
        bool isCashChartInitialized = false;

        public pageRecapYear()
        {
            try
            {
                InitializeComponent();

                cboYear.ItemsSource = @global.aryTimeFrameSummary;
                chartYearTitle.Text = "Portfolio Value\n(in 000s)";
                if (@global.aryTimeFrameSummary.Count > 1)
                    cboYear.SelectedIndex = 1;     // choose the most recent year
                else
                    cboYear.SelectedIndex = 0;     // choose <ALL>


                // Passing true makes this first load set up the charts instead of refreshing them.
                reloadControllerData(true);

                // The handler is attached after the initial selection and load, so setting
                // SelectedIndex above doesn't start a second reload.
                cboYear.SelectionChanged += cboYear_selectionChanged;
            }
            catch(Exception e)
            {
                @global.logError("pageRecapYear:initialization", e);
            }
        }

        void cboYear_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData();
        }

        public override void reloadControllerData(bool isInitialization = false)
        {
            try
            {
                bool DoAnyCashDeposits = false;
                bool DoAnyCashWithdrawals = false;

                string year = (string)cboYear.SelectedValue;
                // ALL, in any letter case, is passed on as an empty string. SelectedValue must be
                // a non-null string for the cast and ToUpper to work.
                if (year.ToUpper()=="ALL")
                {
                    year = "";
                }
              
                (string textToDisplay, List<(double value, string period, double cashflow)> series) = @global.appDB.calcOverallSummary(year);

                theWebView.NavigateToString(textToDisplay);

                //get the data from the query and break it out for the chart creation
                List<string> theCategories = new List<string>();
                List<double> theMarketValues = new List<double>();
                List<double> cashFlowData = new List<double>();

                // Splits the tuple series into three parallel lists in the same order, so index i
                // of each list refers to the same period.
                foreach ((double value, string period, double cashflow) in series)
                {
                    theCategories.Add(period);

                    theMarketValues.Add(value);
                    //cash flow for the bar graph
                    cashFlowData.Add(cashflow);
                    
                    // A zero cash flow counts as neither a deposit nor a withdrawal. The two flags
                    // set the chart title and whether the cash chart shows at all.
                    if (cashflow > 0.0)
                        DoAnyCashDeposits = true;
                    if (cashflow < 0.0) 
                        DoAnyCashWithdrawals = true;
   
                }

                // For example, flows of +500 and -200 give "Cash Deposited / Cash Withdrawn",
                // while a single -200 gives only "Cash Withdrawn".
                string detailCashMessage = "";
                if (DoAnyCashDeposits) 
                    detailCashMessage = "Cash Deposited";
                if (DoAnyCashWithdrawals)
                {
                    if (detailCashMessage == "")
                        detailCashMessage = "Cash Withdrawn";
                    else
                        detailCashMessage += " / Cash Withdrawn";
                }
                chartCashTitle.Text = detailCashMessage;

                // Collapsed, rather than Hidden, lets the grid give up its layout space when there
                // is no cash flow.
                if (!DoAnyCashDeposits && !DoAnyCashWithdrawals) 
                    gridCashChart.Visibility = Visibility.Collapsed;
                else
                    gridCashChart.Visibility = Visibility.Visible;

                if (isInitialization)
                {
                    globalHelper.chartTimeSeriesInitialize(chartYear, theCategories, theMarketValues);
                    if (DoAnyCashDeposits | DoAnyCashWithdrawals)
                    {
                        globalHelper.chartBarInitialize(chartCash, theCategories, cashFlowData, true);
                        isCashChartInitialized = true;
                    }
                }
                else
                {
                    globalHelper.chartTimeSeriesRefresh(chartYear, theCategories, theMarketValues);
                    if (DoAnyCashDeposits | DoAnyCashWithdrawals)
                    {
                        // The first load may have skipped the cash chart because that period had
                        // no flows. In that case, the first later period with flows sets the chart
                        // up here.
                        if (!isCashChartInitialized)
                        {
                            globalHelper.chartBarInitialize(chartCash, theCategories, cashFlowData, true);
                            isCashChartInitialized = true;
                        }
                        else
                        {
                            globalHelper.chartBarRefresh(chartCash, theCategories, cashFlowData, true);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                @global.logError("pageRecapYear:reloadControllerData", e1);
            }
        }

        /// <summary>
        /// Every navigation URI goes to handleAssetReferenceClick first. Then about: navigations
        /// other than about:blank are cancelled, so the recap stays loaded.
        /// </summary>
        private void theWebView_navigationStarting(object sender, WebViewControlNavigationStartingEventArgs e)
        {
            //Somewhere in here on the HTML we have a jump command
            //  onclick="window.external.notify('G-UGI')"
            //We should be able to catch it here and act on it.
            @global.handleAssetReferenceClick(e.Uri);
            // a link opens its window; the year stays on show
            e.Cancel = e.Uri != null && e.Uri.ToString().StartsWith("about:") && e.Uri.ToString() != "about:blank";
        }
    }
}
