/*
 * Shows how the holdings' returns correlate with the portfolio and with their asset classes over a
 * chosen timeframe, as a grid of per-asset rows plus an HTML summary table in a web view. A reload
 * clears the grid and gets both the per-asset rows and a class-keyed summary from one database
 * call. It then fills the grid and builds the summary from the stored dictionary, so the text step
 * must follow the fetch. Selecting a grid row opens that asset once, tracked by the last opened
 * ID, which every reload resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;

using System.Windows.Input;

namespace Caldelix
{
    /// <summary>
    /// One grid row: an asset with its correlation to the whole portfolio and to its own asset
    /// class; text fields start as empty strings and numbers as zero.
    /// </summary>
    public class performanceDiversificationClass
    {
        public string name { get { return _name; } set { _name = value; } }
        public string symbolCusip { get { return _symbolCusip; } set { _symbolCusip = value; } }
        public string sector { get { return _sector; } set { _sector = value; } }
        public string assetClass { get { return _assetClass; } set { _assetClass = value; } }
        /// <summary>
        /// Both correlations are stored at full precision and rounded to two decimals only when
        /// read, so a stored 0.4567 reads as 0.46; Math.Round's default sends an exact midpoint
        /// such as 0.125 to the even digit, giving 0.12.
        /// </summary>
        public double correlationPortfolio { get { return Math.Round(_correlationPortfolio, 2); } set { _correlationPortfolio = value; } }
        public double correlationClass { get { return Math.Round(_correlationClass, 2); } set { _correlationClass = value; } }
        public int assetID { get { return _assetID; } set { _assetID = value; } }

        private string _name = "";
        private string _symbolCusip = "";
        private string _sector = "";
        private string _assetClass = "";
        private double _correlationPortfolio = 0;
        private double _correlationClass = 0;
        private int _assetID = 0;   
    }

    /// <summary>
    /// Interaction logic for PagePerformanceDiversification.xaml
    /// </summary>
    public partial class PagePerformanceDiversification : mainWindowPageClass
    {
        #region initialization
        /// <summary>
        /// Bound as the grid's data context in the constructor; each reload clears and refills its
        /// collection in place instead of replacing it.
        /// </summary>
        private performanceDiversificationModelView theViewModel = new performanceDiversificationModelView();
        /// <summary>
        /// Correlation values keyed by "portfolio" and by class name, set by each reload and read
        /// by generateDiversificationText; the sorted dictionary gives the class rows a stable key
        /// order.
        /// </summary>
        private SortedDictionary<string, double> resultCorrelationSummary = null;

        /// <summary>
        /// Remembers the last asset opened so that repeated selection events on the same row do not
        /// open it again; 0 after the selection is cleared or the grid reloaded.
        /// </summary>
        private int intLastAssetID = 0;

        public PagePerformanceDiversification()
        {
            InitializeComponent();

            try
            {
                theGrid.DataContext = theViewModel;

                cboTimespan.ItemsSource = global.g_aryTimeFrame;

                if (global.g_appSetting.performancePortfolioTimeFrame != "")
                {
                    // The saved timeframe is applied before the handler is attached below, so this
                    // preselection does not cause a second reload beyond the explicit call.
                    cboTimespan.SelectedValue = global.g_appSetting.performancePortfolioTimeFrame;
                }          

                reloadControllerData(true);

                cboTimespan.SelectionChanged += cboTimespan_selectionChanged;
            }
            catch (Exception ex)
            {
                // Failures are logged and the page still finishes constructing, possibly with an
                // empty grid.
                global.logError("PagePerformanceEquityOverSector:initialize", ex);
            }
        }

        private void cboTimespan_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }
        #endregion // initialization

        #region overrides
        public override void reloadControllerData(bool isInitialization = false)
        {
            try
            {
                // The wait cursor is cleared in finally, so it is restored on the early return and
                // on exceptions alike.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                theViewModel.ColPerformanceDiversification.Clear();
                // Reset so that after a reload the user can open the same asset again, since the
                // grid's selection starts over.
                intLastAssetID = 0;

                string strStartJulian = global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                List<performanceEquityOverSectorClass> theData = global.appDB.getEquityPerformanceOverSector(strStartJulian);

                List<performanceDiversificationClass> theModelData = null;
                (theModelData, resultCorrelationSummary) = global.appDB.calcCorrelation(strStartJulian, null);
                if (theModelData == null)
                {
                    return;
                }

                foreach (performanceDiversificationClass item in theModelData)
                {
                    theViewModel.ColPerformanceDiversification.Add(item);
                }

                // Must run after the summary is stored above, because it reads
                // resultCorrelationSummary instead of taking arguments.
                generateDiversificationText();
            }
            catch (Exception ex)
            {
                global.logError("reloadControllerData", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion // overrides

        #region helper functions
        /// <summary>
        /// Builds the summary as HTML and navigates the web view to it; returns false when there is
        /// no portfolio entry, true otherwise.
        /// </summary>
        private bool generateDiversificationText()
        {
            htmlBuilder hb = new htmlBuilder();
            StringBuilder sbHTML = new StringBuilder("");
            bool retResult = true;

            // build the html
            sbHTML.Append(hb.startText(""));

            if (resultCorrelationSummary.ContainsKey("portfolio"))
            {
                sbHTML.Append("The lower the number the less correlation and more diversification.<br/>\n<br/>\n");

                // grab portfolio correlation text
                double portfolioCorrelation = resultCorrelationSummary["portfolio"];

                List<htmlBuilder.column> aryColumn = new List<htmlBuilder.column>();
                aryColumn.Add(new htmlBuilder.column { size = 150, alignment = htmlBuilder.textAlignment.left });
                aryColumn.Add(new htmlBuilder.column { size = 120, alignment = htmlBuilder.textAlignment.right });
                aryColumn.Add(new htmlBuilder.column { size = 250, alignment = htmlBuilder.textAlignment.left });
                // Three columns: label, rounded correlation value and a verbal range; true is
                // passed for the first cell of each row.
                sbHTML.Append(hb.table(aryColumn, false));
                sbHTML.Append(hb.field("<u>Summary</u>", true));
                sbHTML.Append(hb.field("<u>Correlation</u>", false));
                sbHTML.Append(hb.field("Portfolio", true));
                // Value and range text use the same color, so each row reads red or green as a
                // whole.
                htmlBuilder.textColorENUM portfolioColor = getCorrelationColor(portfolioCorrelation);
                sbHTML.Append(hb.field(hb.textColored(global.amountToString(portfolioCorrelation), portfolioColor), false));
                sbHTML.Append(hb.field(hb.textColored(getCorrelationRange(portfolioCorrelation), portfolioColor), false));

                foreach (KeyValuePair<string, double> pair in resultCorrelationSummary)
                {
                    // The portfolio entry is written first above, so it is skipped here; class
                    // keys are shown in mixed case and escaped for HTML.
                    if (pair.Key != "portfolio")
                    {
                        sbHTML.Append(hb.field(hb.htmlSafeString(global.mixedCaseString(pair.Key)), true));
                        htmlBuilder.textColorENUM classColor = getCorrelationColor(pair.Value);
                        sbHTML.Append(hb.field(hb.textColored(global.amountToString(pair.Value), classColor), false));
                        sbHTML.Append(hb.field(hb.textColored(getCorrelationRange(pair.Value), classColor), false));
                    }
                }
                sbHTML.Append(hb.tableClose() + "<br/>\n");
            }
            else
            {
                // A non-empty summary with no portfolio key is logged and shows only the empty
                // text frame; an empty summary shows the not-enough-data message instead.
                retResult = false;
                // no portfolio results present - should only happen if an exception
                if (resultCorrelationSummary.Count > 0)
                {
                    // should always be a portfolio row
                    global.logError("generateDiversificationText:unable to generate diversification text since there were no portfolio correlation results", false);
                }
                else
                {
                    sbHTML.Append(hb.bold("There is not enough information in the date range to calculate diversification."));
                }
            }

            sbHTML.Append(hb.endText());
            theWebView.NavigateToString(sbHTML.ToString());

            return retResult;
        }

        /// <summary>
        /// Only values above 0.5 are red; 0.5 itself and everything lower is green, so 0.51 shows
        /// red and 0.5 shows green.
        /// </summary>
        static private htmlBuilder.textColorENUM getCorrelationColor(double correlationValue)
        {
            if(correlationValue > 0.5)
            {
                return htmlBuilder.textColorENUM.red;
            }

            return htmlBuilder.textColorENUM.green;
        }

        /// <summary>
        /// Half-open bands: [-1, 0) great, [0, 0.5) some, [0.5, 0.8) little; 0.8 and above,
        /// anything under -1, and NaN fall to the default. For example 0.5 and 0.79 both give
        /// little diversification.
        /// </summary>
        static private string getCorrelationRange(double correlationValue)
        {
            switch (correlationValue)
            {
                case var expr when expr >= -1.0 && expr < 0: return "great diversification";
                case var expr when expr >= 0 && expr < 0.5: return "some diversification";
                case var expr when expr >= 0.5 && expr < 0.8: return "little diversification";
                default: return "not diversifed";
            };
        }
        #endregion // helper functions

        #region controller-isms
        /// <summary>
        /// The cell-selection event can fire several times for one row; comparing with the last
        /// opened ID opens each selected asset once, and a cleared selection resets it so the same
        /// row can open again.
        /// </summary>
        private void theGrid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            try
            {
                performanceDiversificationClass item = theGrid.SelectedItem as performanceDiversificationClass;
                if (item != null)
                {
                    if (item.assetID != intLastAssetID)
                    {
                        // An asset ID of 42 becomes the URI about:42, the form handed to
                        // handleAssetReferenceClick.
                        Uri assetUri = new Uri(String.Format("about:{0}", item.assetID));
                        global.handleAssetReferenceClick(assetUri);

                        intLastAssetID = item.assetID;
                    }
                }
                else
                    intLastAssetID = 0;
            }
            catch (Exception ex)
            {
                global.logError("theGrid_SelectedCellsChanged", ex);
            }
            finally
            {
            }
        }
        #endregion // controller-isms
    }
}
