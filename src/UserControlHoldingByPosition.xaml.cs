/*
 * Shows the heading, price chart and bottom detail pages for one held position, and opens a web
 * lookup window for it. refreshPositionInfo reads the position heading from the application
 * database, fills the text blocks and chart, records which lookup applies, and then reloads only
 * the selected bottom page. The three bottom pages are created once and reused. Per-page flags
 * record which pages have loaded the current asset, so a tab switch loads its page only when
 * needed. The graph and bottom tab handlers skip events that leave the remembered index unchanged.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Telerik.Windows.Controls;

namespace Caldelix {
    public partial class UserControlHoldingByPosition : UserControl {
        /// <summary>
        /// Picks which lookup URL buttonLookup_click builds; OTHER builds none and only logs an
        /// error.
        /// </summary>
        private enum assetClass_LookupENUM { EQUITY, MUNICIPAL, ETF, MUTUALFUND, OTHER };

        /// <summary>
        /// Returns the first non-null of the ticker, the municipal CUSIP and the fallback symbol.
        /// Before the first refresh this is the empty string from strSymbolOther.
        /// </summary>
        public string strSymbolCusip { get { return (strSymbol ?? strCusipMuni ?? strSymbolOther); } }

        /// <summary>
        /// Holds the asset on display; the empty string means nothing has been loaded, and
        /// refreshPositionInfo returns early in that case.
        /// </summary>
        private string assetID = "";
        /// <summary>
        /// Holds the page shown in the bottom frame. It must match the bottom tab's selected index,
        /// because refreshBottomPage casts it by that index.
        /// </summary>
        private Page activePage = null;
        /// <summary>
        /// strSymbol is set only for the EQUITY asset class, and strCusipMuni only when the asset
        /// type contains MUNICIPAL. Both are reset on each refresh, so a previous asset's value
        /// cannot drive the lookup.
        /// </summary>
        private string strSymbol = null;
        private string strCusipMuni = null;
        private string strSymbolOther = "";
        private assetClass_LookupENUM assetClass_Lookup = assetClass_LookupENUM.OTHER;
        /// <summary>
        /// Hold the last handled tab indices. Both start at 0, which matches the Overview page the
        /// constructor shows.
        /// </summary>
        private int intTabGraphSelection = 0;
        private int intTabBottomSelection = 0;

        /// <summary>
        /// The pages live as long as this control. Each flag turns true once its page has loaded
        /// the current asset, and refreshPositionInfo clears all three.
        /// </summary>
        private PageHoldingByPositionSubOverview subPageOverview = new PageHoldingByPositionSubOverview();
        private bool isOverviewPageInitialized = false;
        private PageHoldingByPositionSubHistory subPageHistory = new PageHoldingByPositionSubHistory();
        private bool isHistoryPageInitialized = false;
        private PageHoldingByPositionSubActivity subPageActivity = new PageHoldingByPositionSubActivity();
        private bool isActivityPageInitialized = false;

        public UserControlHoldingByPosition() {
            InitializeComponent();
            // Starts on the Overview page, which matches bottom tab index 0 and
            // intTabBottomSelection 0.
            activePage = subPageOverview;
            frameBottom.Navigate(activePage);

            tabControlGraph.SelectionChanged += tabControlGraph_selectionChanged;
            tabControlBottom.SelectionChanged += tabControlBottom_selectionChanged;
        }

        public void refreshPositionInfo(string strAssetID) {
            try {
                // A null argument keeps the previous asset, so the current one can be reloaded by
                // passing null.
                if (strAssetID != null)
                    assetID = strAssetID;
                if(assetID == "")
                    return;

                // When no heading record comes back, the displayed values and the lookup state
                // stay as they were.
                var dbReturn = @global.appDB.getPositionInfoHeading(assetID);
                if (dbReturn == null)
                    return;

                strSymbol = null;
                strCusipMuni = null;
                buttonLookup.Visibility = Visibility.Collapsed;
                assetClass_Lookup = assetClass_LookupENUM.OTHER;

                // The EQUITY class enables a ticker lookup, and the asset type picks the page
                // kind. For example, type "Mutual Fund" gives MUTUALFUND, and any unlisted type
                // gives EQUITY.
                if (dbReturn.Value.assetClass.ToUpper() == "EQUITY") {
                    strSymbol = dbReturn.Value.symbolCusip;
                    buttonLookup.Visibility = Visibility.Visible;

                    switch (dbReturn.Value.assetType.ToUpper()) {
                        case "EXCHANGE TRADED FUND":
                            assetClass_Lookup = assetClass_LookupENUM.ETF;
                            break;
                        case "MUTUAL FUND":
                            assetClass_Lookup = assetClass_LookupENUM.MUTUALFUND;
                            break;
                        default:
                            assetClass_Lookup = assetClass_LookupENUM.EQUITY;
                            break;
                    }
                }
                // This check runs separately from the class check. A municipal type therefore
                // overrides whatever the equity branch chose and enables the lookup by CUSIP.
                if (dbReturn.Value.assetType.ToUpper().Contains("MUNICIPAL")) {
                    strCusipMuni = dbReturn.Value.symbolCusip;
                    assetClass_Lookup = assetClass_LookupENUM.MUNICIPAL;
                    buttonLookup.Visibility = Visibility.Visible;
                }
                strSymbolOther = dbReturn.Value.symbolCusip;

                txtSymbol.Inlines.Clear();
                // Puts the symbol on a large bold first line and the name on the second; a null
                // name shows as empty.
                txtSymbol.Inlines.Add(new Run { Text = dbReturn.Value.symbolCusip + "\r\n", FontSize = 24, FontWeight = FontWeights.UltraBold });
                txtSymbol.Inlines.Add(new Run { Text = dbReturn.Value.name ?? "" });
                txtDescription.Text = dbReturn.Value.assetClass + ":" + dbReturn.Value.assetType + "\r\n" + dbReturn.Value.sector;

                StringBuilder sb = new StringBuilder();
                double valueQTY = 0.0;
                double valuePrice = 0.0;
                double valueValue = 0.0;
                double valueInterest = 0.0;
                int valuePortfolio = 0;
                int valueClass = 0;
                double valueCumePL = 0.0;
                double valueCumPerf = 0.0;

                
                // A null field leaves its value at 0, so missing data reads below as no quantity,
                // no ranking or no cumulative result.
                if (dbReturn.Value.quantity != null)
                    valueQTY = (double)dbReturn.Value.quantity;
                if (dbReturn.Value.price != null)
                    valuePrice = (double)dbReturn.Value.price;
                if (dbReturn.Value.value != null)
                    valueValue = (double)dbReturn.Value.value;
                if (dbReturn.Value.interest != null)
                    valueInterest = (double)dbReturn.Value.interest;
                if (dbReturn.Value.numPortfolio != null)
                    valuePortfolio = (int)dbReturn.Value.numPortfolio;
                if (dbReturn.Value.numClass != null)
                    valueClass = (int)dbReturn.Value.numClass;
                if (dbReturn.Value.cumPL != null)
                    valueCumePL = (double)dbReturn.Value.cumPL;
                if (dbReturn.Value.cumPerf != null)
                    valueCumPerf = (double)dbReturn.Value.cumPerf;
                
                
                // A zero or missing quantity shows "none". ALTERNATIVE adds no quantity text, so
                // its sentence starts with "which is worth". Only equities get a dollar sign on
                // the price. For example, an equity with quantity 100 and price 12.5 starts with
                // amountToString(100) + " shares @$12.5 ", and the price uses default double
                // formatting.
                if (valueQTY != 0) {
                    switch (dbReturn.Value.assetClass.ToUpper()) {
                        case "ALTERNATIVE":
                            break;
                        case "EQUITY":
                            sb.Append(@global.amountToString(valueQTY) + $" shares @${valuePrice} ");
                            break;
                        default:
                            sb.Append(@global.amountToString(valueQTY) + $" units @{valuePrice} ");
                            break;
                    }


                    sb.Append("which is worth $" + @global.amountToString(valueValue));
                    if (dbReturn.Value.strLinkedPricedInvestment != "")
                        sb.Append(" " + dbReturn.Value.strLinkedPricedInvestment);
                    // The ranking sentence is added only when a portfolio rank exists; the class
                    // rank is printed even when it is 0.
                    if (valuePortfolio != 0)
                        sb.Append("\r\nThis is the " + @global.integerToString(valuePortfolio, true) + " largest portfolio position and " + @global.integerToString(valueClass, true) + " largest " + dbReturn.Value.assetClass.ToLower() + " position.");
                    txtCurrentPositionValue.Text = sb.ToString();
                } else {
                    txtCurrentPositionValue.Text = "none";
                }

                
                
                
                // A zero cumulative P&L shows "none" even when performance is nonzero. The sign
                // picks "income" or "loss", and performance is scaled to a percentage, so 0.125
                // becomes 12.5.
                if (valueCumePL != 0) {                
                    txtCumulativeValue.Inlines.Clear();
                    @global.textBlockAddText(txtCumulativeValue, "$");
                    @global.amountToAttribString(txtCumulativeValue, valueCumePL);

                    if (valueCumePL > 0)
                        @global.textBlockAddText(txtCumulativeValue, " income with a return of ");
                    else
                        @global.textBlockAddText(txtCumulativeValue, " loss with a return of ");
                    @global.amountToAttribString(txtCumulativeValue, valueCumPerf * 100, true);
                } else {
                    txtCumulativeValue.Text = "none";
                }
                // Builds the chart from the heading's price data; the graph tab handler later
                // refreshes it.
                globalHelper.chartPriceInitialize(chartPrice, dbReturn.Value.aryPriceData);
                
                // Only the bottom page that is currently selected is reloaded here. The other
                // pages are marked uninitialized, so they load this asset when next shown.
                isOverviewPageInitialized = isHistoryPageInitialized = isActivityPageInitialized = false;
                refreshBottomPage();
            } catch (Exception e) {
                @global.logError("refreshPositionInfo", e);
            }
        }

        private void buttonLookup_click(object sender, RoutedEventArgs e) {
            try {
                string Url = "";
                // The wait cursor is cleared before the lookup window is shown, and in the finally
                // block when no URL was built or the lookup failed.
                Mouse.OverrideCursor = Cursors.Wait;
                // For equities and mutual funds, a synchronous request first checks the page under
                // the first exchange path, and the using block disposes the success response. Only
                // a 404 switches to the second exchange path. Other web errors go to the outer
                // catch, are logged, and no window opens. Municipal and ETF URLs are built without
                // a request.
                switch (assetClass_Lookup) {
                    case assetClass_LookupENUM.EQUITY:
                        if (strSymbol != null) {
                            System.Net.WebRequest req = System.Net.WebRequest.Create(@"https://www.morningstar.com/stocks/xnas/" + strSymbol + "/quote");
                            try {
                                using System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse();
                                Url = @"https://www.morningstar.com/stocks/xnas/" + strSymbol + "/quote";
                            } catch (System.Net.WebException ex) when ((ex.Response as System.Net.HttpWebResponse)?.StatusCode == System.Net.HttpStatusCode.NotFound) {
                                ex.Response.Dispose();
                                Url = @"https://www.morningstar.com/stocks/xnys/" + strSymbol + "/quote";
                            }
                        }
                        break;

                    case assetClass_LookupENUM.MUTUALFUND:
                        if (strSymbol != null) {
                            System.Net.WebRequest req = System.Net.WebRequest.Create(@"https://www.morningstar.com/funds/xnas/" + strSymbol + "/quote");
                            try {
                                using System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse();
                                Url = @"https://www.morningstar.com/funds/xnas/" + strSymbol + "/quote";
                            } catch (System.Net.WebException ex) when ((ex.Response as System.Net.HttpWebResponse)?.StatusCode == System.Net.HttpStatusCode.NotFound) {
                                ex.Response.Dispose();
                                Url = @"https://www.morningstar.com/funds/xnys/" + strSymbol + "/quote";
                            }
                        }
                        break;

                    case assetClass_LookupENUM.MUNICIPAL:
                        if (strCusipMuni != null) {
                            Url = @"https://emma.msrb.org/QuickSearch/Results?quickSearchText=" + strCusipMuni;
                        }
                        break;

                    case assetClass_LookupENUM.ETF:
                        if (strSymbol != null) {
                            Url = @"https://www.etf.com/" + strSymbol + "#overview";
                        }
                        break;

                    // OTHER leaves Url empty, so a log entry is the only result.
                    default:
                        @global.logError($"the asset class:{assetClass_Lookup} is not supported by the lookup feature", true);
                        break;
                }
                // Opens a 600 by 600 window centred on its owner. The window is registered with
                // the window menu manager after it is shown.
                if (Url != "") {
                    RadWindow lookupWindow = new RadWindow() {
                        Height = 600,
                        Width = 600,
                    };

                    UserControlWebLookup lookupControl = new UserControlWebLookup();
                    lookupControl.theWebView.Source = new Uri(Url);
                    lookupWindow.Content = lookupControl;
                    lookupWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    lookupWindow.Header = strSymbol + " Lookup";
                    Mouse.OverrideCursor = null;
                    lookupWindow.Show();
                    @global.theWindowMenuManager.addWindow(lookupWindow);
                }
            } catch (Exception eMain) {
                @global.logError("buttonLookup_click", eMain);
            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        private void tabControlGraph_selectionChanged(object sender, RadSelectionChangedEventArgs e) {
            try {
                // Ignores events that report the index already handled.
                if (intTabGraphSelection == tabControlGraph.SelectedIndex)
                    return;

                var aryPriceData = new System.Collections.Generic.List<databaseInvestment.chartSeriesData>();
                // Index 0 calls the database with false; every other tab uses the method's default
                // for that argument.
                switch (tabControlGraph.SelectedIndex) {
                    case 0:
                        aryPriceData = @global.appDB.getPositionInfoHeadingGraph(assetID, false);
                        break;
                    default:
                        aryPriceData = @global.appDB.getPositionInfoHeadingGraph(assetID);
                        break;
                }

                globalHelper.chartPriceRefresh(chartPrice, aryPriceData);

                // The index is recorded only after the chart refresh succeeds.
                intTabGraphSelection = tabControlGraph.SelectedIndex;
            } catch (Exception eMain) {
                @global.logError("tabControlGraph_selectionChanged", eMain);
            }
        }

        private void tabControlBottom_selectionChanged(object sender, RadSelectionChangedEventArgs e) {
            try {
                if (intTabBottomSelection == tabControlBottom.SelectedIndex)
                    return;

                bool pageBottomInitialized = false;
                // Index 0 is Overview, 1 is History, and any other index is Activity. activePage
                // must be set before refreshBottomPage runs, because that method casts it.
                switch (tabControlBottom.SelectedIndex) {
                    case 0:
                        activePage = subPageOverview;
                        pageBottomInitialized = isOverviewPageInitialized;
                        break;
                    case 1:
                        activePage = subPageHistory;
                        pageBottomInitialized = isHistoryPageInitialized;
                        break;
                    default:
                        activePage = subPageActivity;
                        pageBottomInitialized = isActivityPageInitialized;
                        break;
                }

                intTabBottomSelection = tabControlBottom.SelectedIndex;
                // Each page loads its data only the first time it is shown for the current asset.
                if(pageBottomInitialized == false)
                    refreshBottomPage();

                // Navigating after loading shows the page already filled with the current asset's
                // data.
                frameBottom.Navigate(activePage);
            } catch (Exception eMain) {
                @global.logError("tabControlBottom_selectionChanged", eMain);
            }
        }

        private void refreshBottomPage() {
            try {
                // Chooses the page from the tab control's current index rather than
                // intTabBottomSelection; each cast is valid only while activePage matches that
                // index.
                switch (tabControlBottom.SelectedIndex) {
                    case 0:
                        (activePage as PageHoldingByPositionSubOverview).positionChanged(assetID);
                        isOverviewPageInitialized = true;
                        break;

                    case 1:
                        (activePage as PageHoldingByPositionSubHistory).positionChanged(assetID);
                        isHistoryPageInitialized = true;
                        break;

                    default:
                        (activePage as PageHoldingByPositionSubActivity).positionChanged(assetID);
                        isActivityPageInitialized = true;
                        break;
                }
                // Clears only a wait cursor and leaves any other override cursor in place.
                if (Mouse.OverrideCursor == Cursors.Wait)
                    Mouse.OverrideCursor = null;
            } catch (Exception eMain) {
                @global.logError("refreshBottomPage", eMain);
            }
        }
    }
}
