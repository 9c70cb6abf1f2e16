using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Data;

using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

using Caldelix.Global;

namespace Caldelix.recapScreen
{
    public partial class PageRecapMonth :  mainWindowPageClass
    {
        /// <summary>
        /// Index 0 of aryTimeFrameSummary is the ALL entry and index 1 the most recent year.
        /// </summary>
        public PageRecapMonth()
        {
            InitializeComponent();

            cboYear.ItemsSource = @global.aryTimeFrameSummary;
            if (@global.aryTimeFrameSummary.Count > 1)
                cboYear.SelectedIndex = 1;     // choose the most recent year
            else
                cboYear.SelectedIndex = 0;     // choose <ALL>

            // Loads data before the handler is attached, so setting SelectedIndex above does not
            // trigger a second reload.
            reloadControllerData(true);

            cboYear.SelectionChanged += cboYear_selectionChanged;
        }

        /// <summary>
        /// Shows the stored HTML for the chosen month; a cleared selection (index -1 during reload)
        /// lands in the first branch.
        /// </summary>
        private void listBoxMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           try
            {
                if (!(listBoxMonth.SelectedItem is recapMonth theMonth))
                {
                    theWebView.NavigateToString("<html><body><h1>No data found for the selected month</h1></body></html}");
                    return;
                }
                theWebView.NavigateToString(theMonth.strHtml);
            }
            catch (Exception e1)
            {
                @global.logError("listBoxMonth_SelectionChanged", e1);
            }

        }

        private void cboYear_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData();
        }

        /// <summary>
        /// Rebuilds g_listRecapMonth from the summary records for the chosen year, or for all
        /// years when ALL is chosen, then selects the first entry.
        /// </summary>
        public override void reloadControllerData(bool isInitialization=false)
        {
           try
            {
                // The combo holds years; an empty string asks getSummaryRecords for every year; the ALL check ignores
                // case.
                string strYear = (string)cboYear.SelectedValue;
                if (strYear.ToUpper()=="ALL")
                {
                    strYear = "";
                }

                //Get all of the summary records for this time frame
                List<databaseInvestment.summaryTableData> recs = @global.appDB.getSummaryRecords(strYear);

                //clear the collection
                @global.g_listRecapMonth.Clear();

                //clearselection
                listBoxMonth.SelectedIndex = -1;

                //build a collection from the underlying records
                foreach (databaseInvestment.summaryTableData theMonth in recs)
                {
                    // The year is shown only in the ALL view, where months from different years
                    // sit together.
                    string year = theMonth.theYear;

                    string theClass = "up";
                    string img = "";
                    string html = buildMonthHTML(theMonth);
                    if (strYear != "")
                    {
                        //If the user is not viewing all of the years then leave the year blank
                        //they don't find it helpful to have it duplicated.
                        year = "";
                    }

                    // A change of exactly zero counts as up.
                    if (theMonth.dbChange < 0.0)
                        theClass = "down";

                    // 1 and -1 pick a high or low glyph entity; any other value leaves the glyph
                    // empty, which StringToGlyphConverter turns into no glyph.
                    if (theMonth.highLowIndicator == 1)
                        img = "&#xe017;";
                    if (theMonth.highLowIndicator == -1)
                        img = "&#xe019;";

                    @global.g_listRecapMonth.Add(
                        new recapMonth()
                        {
                            strMonth = @global.monthNumberToMonthName(theMonth.theMonth),
                            strUpDown = theClass,       // up or down
                            strYear = year,             // the year - we leave blank unless month "ALL"
                            strHighLow = img,           // high/Low "" or "&#xe017;" or "&#xe019;"
                            strHtml = html              // the main html
                        }
                    );
                }
                // Selecting the first entry makes the web view show it; with no records the list
                // is empty, this throws, and the error is logged.
                listBoxMonth.SelectedItem = @global.g_listRecapMonth[0];
            }
            catch (Exception e1)
            {
                @global.logError("pageRecapMonth:reloadControllerData", e1);
            }
        }


        /// <summary>
        /// Builds the month page: title, top text, an amount/percent toggle, both tables, and the
        /// closing text. On an exception the partial HTML built so far is returned.
        /// </summary>
        private string buildMonthHTML(databaseInvestment.summaryTableData theMonth)
        {
            StringBuilder sb = new StringBuilder();

            try
            {

                htmlBuilder hb = new htmlBuilder();

                sb.Append(hb.startText());          // open the body of the html
                sb.Append(hb.bold(@global.monthNumberToMonthName(theMonth.theMonth) + " " + theMonth.theYear + "<br/>\n "));

                sb.Append(theMonth.textTop + "<br/>\n" + "<br/>\n");

                // segmented control is used to show/hide between amt and %
                // make a list of the labels and what they do on click
                List<htmlBuilder.segmentLabel> labels = new List<htmlBuilder.segmentLabel>();
                // Each label's script shows one div and hides the other, so only one table is
                // visible at a time.
                labels.Add(new htmlBuilder.segmentLabel("By Amount", "showHide('amt',true);showHide('pct',false);"));
                labels.Add(new htmlBuilder.segmentLabel("By Percent", "showHide('pct',true);showHide('amt',false);"));

                sb.Append(hb.segmentControl(
                    controlFunction: null,
                    leftLabel: "Below are the top and bottom performers:&nbsp;&nbsp;",
                    arySegment: labels
                    )
                );

                sb.Append("<br/>\n");
                sb.Append(hb.div("amt"));

                sb.Append("<br/>\n" + theMonth.textPerformAmt);

                // The percent table starts hidden, so "By Amount" is the view shown by default.
                sb.Append(hb.div("pct", style: "display:none"));

                sb.Append("<br/>\n" + theMonth.textPerformPct);

                sb.Append(hb.divClose() + "<br/>\n" + theMonth.textBottom);

                sb.Append(hb.endText());

            }
            catch (Exception e1)
            {
                @global.logError("buildMonthHTML", e1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Passes every navigation URI from the page to the global handler so asset links in the
        /// HTML can act in the app.
        /// </summary>
        private void theWebView_navigationStarting(object sender, WebViewControlNavigationStartingEventArgs e)
        {
            //Somewhere in here on the HTML we have a jump command
            //  onclick="window.external.notify('G-UGI')"
            //We should be able to catch it here and act on it.
            @global.handleAssetReferenceClick(e.Uri);
            // a link opens its window; the month stays on show
            e.Cancel = e.Uri != null && e.Uri.ToString().StartsWith("about:") && e.Uri.ToString() != "about:blank";
        }
    }

}
