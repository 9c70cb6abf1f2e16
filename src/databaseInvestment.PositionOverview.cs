/*
 * Builds three HTML fragments for one asset: an income breakdown, a performance table and a
 * behavior table. The data comes from SQLite queries on the position, asset and assetType tables.
 * Income figures are sums over all of the asset's position rows, plus cost and value on the newest
 * position date. The performance and behavior tables come from up to three
 * retrievePositionOverviewCalc calls, one per time window, whose results the diversification
 * message helpers turn into colored cells. One connection serves every query, and the parameter
 * dictionary and the class's strSQL member are reused between queries; an early exit returns
 * whatever the builders hold so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Windows;

using System.Runtime.CompilerServices;
using Caldelix;

using System.Data.SQLite;


using System.Text;


using Microsoft.Toolkit.Wpf.UI.Controls;

namespace Caldelix {
    public partial class databaseInvestment {

        /// <summary>
        /// retrievePositionOverview
        /// </summary>
        /// <param name="strAssetID"></param>        
        public (string positionOverview, string performance, string behavior) retrievePositionOverview(string strAssetID) {
            // Each section gets its own builder and is returned as one element of the tuple:
            // positionOverview holds the income breakdown, performance the return table and
            // behavior the risk and diversification table. tText is the single htmlBuilder
            // instance that produces every fragment in all three.
            StringBuilder sbPositionOverview = new StringBuilder("");
            StringBuilder sbPerformance = new StringBuilder("");
            StringBuilder sbBehavior = new StringBuilder("");
            htmlBuilder tText = new htmlBuilder();

            // Only an empty asset ID stops here, before any database work, and yields three empty
            // strings; a null ID does not match this test and goes on to the queries.
            if (strAssetID == "") {
                return (positionOverview: sbPositionOverview.ToString(), performance: sbPerformance.ToString(), behavior: sbBehavior.ToString());
            }

            List<posGridStruct> positions = retrievePosition(null, strAssetID);
            Dictionary<string, posGridStruct> dicPositions = new Dictionary<string, posGridStruct>();
            foreach (posGridStruct r in positions) {
                dicPositions[r.positionDate] = r;
            }

            // The connection opened here stays open for all five queries below and is disposed
            // when the method leaves the using block from any point. A null connection is logged
            // and gives three empty strings.
            using (SQLiteConnection dbConn = globalHelper.getConnection(getDatabaseNameAndPath(false))) {
                if (dbConn == null) {
                    global.logError("retrievePositionOverview" + ":" + "Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return (positionOverview: sbPositionOverview.ToString(), performance: sbPerformance.ToString(), behavior: sbBehavior.ToString());
                }
                // strSQL is not declared in this method, so each assignment overwrites a member of
                // the class rather than a local. This sums over every position row of the asset on
                // every date; ifnull stops a null in one of realized or unrealized from nulling
                // the other on that row.
                strSQL = @"
    select sum(plDividend) as dividend, sum(ifnull(plRealized, 0) + ifnull(plUnrealized, 0)) as realUnreal,sum(plInterest) as interest
    from position
    where assetID = @assetID
    ";
                // The same dictionary is cleared and refilled before each later parameterized
                // query, so @assetID is the only parameter any of them sees.
                Dictionary<string, object> dbParmList = globalHelper.newDBParameter();
                dbParmList.Add("@assetID", strAssetID);

                using (DataTable dt = globalHelper.getData(dbConn, strSQL, dbParmList)) {

                    // Every amount starts at zero, so a missing value stays zero, which the income
                    // table below treats as a row not to show.
                    double dbTotalDividend = 0, dbTotalInterest = 0, dbTotalRealized = 0, dbValueNow = 0, dbCostNow = 0, dbUnrealGain = 0;

                    // An aggregate without GROUP BY yields a single row, so the loop runs once.
                    // Math.Round to zero places uses the to-even rule, so 12.5 becomes 12 and 13.5
                    // becomes 14.
                    if (globalHelper.tableHasData(dt)) {
                        foreach (DataRow r in dt.Rows) {
                            dbTotalDividend = Math.Round(globalHelper.getDBDoubleValue(r["dividend"]), 0);
                            dbTotalRealized = Math.Round(globalHelper.getDBDoubleValue(r["realUnreal"]), 0);
                            dbTotalInterest = Math.Round(globalHelper.getDBDoubleValue(r["interest"]), 0);
                        }
                    }
                    // This addition is undone after the second query, which subtracts interest and
                    // dividend again; only realized plus unrealized survives into the realized
                    // figure.
                    dbTotalRealized = dbTotalRealized + dbTotalInterest + dbTotalDividend;

                    // Cost and value are summed over the asset's rows on the newest positionDate
                    // in the whole table, not the asset's own newest date; if the asset has no row
                    // on that date both sums come back as SQL null.
                    strSQL = @"
    select sum(cost) as cost,sum(valueReported) as value
    from position
    where assetID = @assetID
    and positionDate = (select max(positionDate) from position)
    ";

                    dbParmList.Clear();
                    dbParmList.Add("@assetID", strAssetID);

                    using (DataTable dtPosition = globalHelper.getData(dbConn, strSQL, dbParmList)) {
                        if (globalHelper.tableHasData(dtPosition)) {
                            foreach (DataRow r in dtPosition.Rows) {
                                dbValueNow = Math.Round(globalHelper.getDBDoubleValue(r["value"]), 0);
                                dbCostNow = Math.Round(globalHelper.getDBDoubleValue(r["cost"]), 0);
                            }
                        }

                        // Realized is derived as the all-time realized-plus-unrealized sum minus
                        // the current unrealized gain. Example: realUnreal 500, interest 20 and
                        // dividend 30 make 550 after the earlier addition; value 1200 and cost
                        // 1000 give an unrealized gain of 200, so realized becomes 550 - 200 - 20
                        // - 30 = 300, and the cumulative total is 30 + 20 + 300 + 200 = 550.
                        dbUnrealGain = dbValueNow - dbCostNow;
                        dbTotalRealized = dbTotalRealized - dbUnrealGain - dbTotalInterest - dbTotalDividend;
                        sbPositionOverview.Append(tText.startText(""));
                        sbPositionOverview.Append("<p style='text-align:center'>" + tText.bold("Income Breakdown") + "</p>");

                        
                        // Two columns, a 250-wide left-aligned label and a 120-wide right-aligned
                        // amount; each row appends a label field, then an amount field, in that
                        // order.
                        List<htmlBuilder.column> columns = new List<htmlBuilder.column>();

                        columns.Add(new htmlBuilder.column(250, htmlBuilder.textAlignment.left, null));
                        columns.Add(new htmlBuilder.column(120, htmlBuilder.textAlignment.right, null));

                        sbPositionOverview.Append(tText.table(columns));
                        // A zero amount produces no row at all. The amount field's third argument
                        // is true only on a row that no later nonzero row follows: interest when
                        // realized and unrealized are both zero, realized when unrealized is zero,
                        // and unrealized always; the dividend row does not pass it.
                        if (dbTotalDividend != 0) {
                            sbPositionOverview.Append(tText.field("Dividends", true));
                            sbPositionOverview.Append(tText.field(global.amountToString(dbTotalDividend)));
                        }
                        if (dbTotalInterest != 0) {
                            sbPositionOverview.Append(tText.field("Interest", true));
                            sbPositionOverview.Append(tText.field(global.amountToString(dbTotalInterest), false, (dbUnrealGain == 0 && dbTotalRealized == 0)));
                        }
                        if (dbTotalRealized != 0) {
                            // The label follows the sign of the derived realized figure; zero was
                            // already excluded above.
                            if (dbTotalRealized < 0) {
                                sbPositionOverview.Append(tText.field("Realized losses", true));
                            }
                            else {
                                sbPositionOverview.Append(tText.field("Realized gains", true));
                            }
                            sbPositionOverview.Append(tText.field(global.amountToString(dbTotalRealized), false, (dbUnrealGain == 0)));
                        }
                        if (dbUnrealGain != 0) {
                            sbPositionOverview.Append(tText.field("Unrealized in position", true));
                            sbPositionOverview.Append(tText.field(global.amountToString(dbUnrealGain), false, true));
                        }
                        // The total row is written even when every component is zero; it always
                        // equals realUnreal + interest + dividend from the first query, because
                        // the unrealized gain cancels out.
                        sbPositionOverview.Append(tText.field("Cumulative total", true));
                        sbPositionOverview.Append(tText.field(global.amountToString(dbTotalDividend + dbTotalInterest + dbTotalRealized + dbUnrealGain), false, false));
                        sbPositionOverview.Append(tText.endText());


                        // starting and ending are the asset's own first and last position dates.
                        // Grouping by class and sector gives one row per combination, and if more
                        // than one comes back the loop keeps the last row's dates, class and
                        // sector.
                        strSQL = @"
    select min(positionDate) as starting,max(positionDate) as ending ,atype.class ,a.sector
    from position pos
    join asset a on pos.assetID = a.ID
    join assetType atype on a.assetTypeID = atype.ID
    where a.ID = @assetID
    group by atype.class,a.sector
    ";

                        dbParmList.Clear();
                        dbParmList.Add("@assetID", strAssetID);

                        string strAssetStartDate = "", strAssetEndDate = "";
                        string? strAssetSector = null;
                        string strAssetClass = "";
                        // With no row, the error is logged and the method returns with only the
                        // income section filled; performance and behavior stay empty.
                        using (DataTable dtStartEnd = globalHelper.getData(dbConn, strSQL, dbParmList)) {
                            if (globalHelper.tableHasData(dtStartEnd)) {
                                foreach (DataRow r in dtStartEnd.Rows) {
                                    strAssetStartDate = globalHelper.getDBStringValue(r["starting"]);
                                    strAssetEndDate = globalHelper.getDBStringValue(r["ending"]);
                                    strAssetClass = globalHelper.getDBStringValue(r["class"]);
                                    strAssetSector = globalHelper.getDBStringValue(r["sector"]);
                                }
                            }
                            else {
                                global.logError("retrievePositionOverview" + ":" + "unable to obtain information about the investment", true);
                                return (positionOverview: sbPositionOverview.ToString(), performance: sbPerformance.ToString(), behavior: sbBehavior.ToString());
                            }
                            // An empty sector becomes null, so the checks below and
                            // retrievePositionOverviewCalc see a single form for "no sector".
                            if (strAssetSector == "") strAssetSector = null;
                            // This date is the newest across all assets and becomes the end of
                            // both the 90-day and year-to-date windows.
                            strSQL = "select max(positionDate) as lastDate from position";
                            using (DataTable dtLast = globalHelper.getData(dbConn, strSQL)) {
                                string strLastPositionDate = "";
                                if (globalHelper.tableHasData(dtLast)) {
                                    strLastPositionDate = globalHelper.getDBStringValue(dtLast.Rows[0]["lastDate"]);
                                }
                                else {
                                    global.logError("retrievePositionOverview" + ":" + "unable to obtain information about the investment", true);
                                    return (positionOverview: sbPositionOverview.ToString(), performance: sbPerformance.ToString(), behavior: sbBehavior.ToString());
                                }
                                string? strStartDate = null;
                                string? strEndDate = null;
                                string? ytdStart = null;
                                string? ytdEnd = null;
                                // The 90-day and year-to-date starts come from the global date
                                // helpers, taking Item1 of the pair they return; the window ends
                                // are replaced with the last portfolio date just below.
                                strStartDate = global.julianAmountTostartEndDBDate("90").Item1;
                                var strDateKey = global.timeframePickerToJulianAmount("YEAR TO DATE");
                                ytdStart = global.julianAmountTostartEndDBDate(strDateKey).Item1;

                                strEndDate = strLastPositionDate;
                                ytdEnd = strLastPositionDate;

                                double? dbDateDiff;

                                // The 90-day window is dropped when global.dbDateDiff gives a
                                // negative difference between the asset's first date and the
                                // window start, or when the asset's last date differs from the
                                // portfolio's last date. Because the difference is nullable, a
                                // null makes the comparison false and does not by itself drop the
                                // window.
                                dbDateDiff = global.dbDateDiff(strAssetStartDate, strStartDate);
                                if ((dbDateDiff < 0) || (ytdEnd != strAssetEndDate)) {
                                    strStartDate = null;
                                    strEndDate = null;
                                }

                                // The year-to-date window is dropped on a negative difference
                                // between its start and the asset's last date. Otherwise its end
                                // is pulled back to the asset's last date on a negative
                                // difference, so unlike the 90-day window it survives for a
                                // position that ended earlier.
                                dbDateDiff = global.dbDateDiff(ytdStart, strAssetEndDate);
                                if (dbDateDiff < 0) {
                                    ytdStart = null;
                                    ytdEnd = null;
                                }
                                else {
                                    dbDateDiff = global.dbDateDiff(ytdEnd, strAssetEndDate);
                                    if (dbDateDiff < 0) {
                                        ytdEnd = strAssetEndDate;
                                    }
                                }

                                // Zero and notApplicable stay in place for any window whose
                                // calculation is skipped.
                                double dbPosReturn90days = 0;
                                double dbPosReturnYTD = 0;
                                double dbPosReturnSinceInception = 0;
                                double dbPortfolioPerformance90days = 0;
                                double dbPortfolioPerformanceYTD = 0;
                                double dbPortfolioPerformanceSinceInception = 0;

                                riskResultEnum riskResult90days = riskResultEnum.notApplicable;
                                double dbBenchmarkPerformance90days = 0;
                                riskResultEnum riskResultYTD = riskResultEnum.notApplicable;
                                double dbBenchmarkPerformanceYTD = 0;
                                double riskValue90days = 0, riskValueYTD = 0, diversification90days = 0, diversificationYTD = 0;
                                riskResultEnum riskResultSinceInception = riskResultEnum.notApplicable;
                                double dbBenchmarkPerformanceInception = 0, riskValueSinceInception = 0, diversificationSinceInception = 0;

                                // Each call returns, in this order, the position's return, the
                                // portfolio's return, the benchmark's return for the class or
                                // sector, a risk result with its value, and a diversification
                                // figure. The 90-day call runs only when both dates of its window
                                // survived the checks above.
                                if (strStartDate != null && strEndDate != null) {
                                    (dbPosReturn90days, dbPortfolioPerformance90days, dbBenchmarkPerformance90days, riskResult90days, riskValue90days, diversification90days) = retrievePositionOverviewCalc(strStartDate, strEndDate, dbConn, strAssetID, strAssetClass, strAssetSector);
                                }

                                // Same guard for year to date; the since-inception call after it
                                // always runs, over the asset's own first and last dates.
                                if (ytdStart != null && ytdEnd != null) {
                                    (dbPosReturnYTD, dbPortfolioPerformanceYTD, dbBenchmarkPerformanceYTD, riskResultYTD, riskValueYTD, diversificationYTD) = retrievePositionOverviewCalc(ytdStart, ytdEnd, dbConn, strAssetID, strAssetClass, strAssetSector);
                                }

                                (dbPosReturnSinceInception, dbPortfolioPerformanceSinceInception, dbBenchmarkPerformanceInception, riskResultSinceInception, riskValueSinceInception, diversificationSinceInception) = 
                                    retrievePositionOverviewCalc(strAssetStartDate, strAssetEndDate, dbConn, strAssetID, strAssetClass, strAssetSector);

                                sbPerformance.Append(tText.startText(""));
                                sbPerformance.Append("<p style='text-align:center'>" + tText.bold("Performance") + "</p>");
                                // Four 150-wide columns, a left-aligned label and three
                                // right-aligned values; the behavior table reuses this same list.
                                List<htmlBuilder.column> columnsPerformance = new List<htmlBuilder.column>();

                                columnsPerformance.Add(new htmlBuilder.column(150, htmlBuilder.textAlignment.left, null));
                                columnsPerformance.Add(new htmlBuilder.column(150, htmlBuilder.textAlignment.right, null));
                                columnsPerformance.Add(new htmlBuilder.column(150, htmlBuilder.textAlignment.right, null));
                                columnsPerformance.Add(new htmlBuilder.column(150, htmlBuilder.textAlignment.right, null));


                                sbPerformance.Append(tText.table(columnsPerformance));
                                // bPerfRow stays true only when neither wider layout ran, and the
                                // behavior section reads it again so both sections pick the same
                                // layout. A 90-day window without a year-to-date window also falls
                                // through to the inception-only layout.
                                bool bPerfRow = true;
                                // Full layout: a header row with an empty cell and three column
                                // titles, a return row with an empty label, then rows comparing
                                // the position with the portfolio and with the benchmark.
                                if (strStartDate != null && ytdStart != null) {
                                    sbPerformance.Append(tText.field(""));
                                    sbPerformance.Append(tText.field("Past 90 days", false, true));
                                    sbPerformance.Append(tText.field("Year to date", false, true));
                                    sbPerformance.Append(tText.field("Position Inception", false, true));

                                    sbPerformance.Append(tText.field("", true));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturn90days)));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturnYTD)));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturnSinceInception)));

                                    sbPerformance.Append(tText.field("Versus portfolio", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x = diversificationPerformanceMessage(dbPosReturn90days, dbPortfolioPerformance90days);

                                    // diversificationPerformanceMessage compares the position's
                                    // return with the second value and returns a color and a text,
                                    // which textColored wraps before it becomes a cell.
                                    sbPerformance.Append(tText.field(tText.textColored(x.textAlignedValue, x.textColor)));

                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y = diversificationPerformanceMessage(dbPosReturnYTD, dbPortfolioPerformanceYTD);
                                    sbPerformance.Append(tText.field(tText.textColored(y.textAlignedValue, y.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z = diversificationPerformanceMessage(dbPosReturnSinceInception, dbPortfolioPerformanceSinceInception);
                                    sbPerformance.Append(tText.field(tText.textColored(z.textAlignedValue, z.textColor)));

                                    // The benchmark row is labelled by sector when one exists,
                                    // otherwise by the lowercased asset class, matching the class
                                    // and sector given to retrievePositionOverviewCalc.
                                    if ((strAssetSector != null) && (strAssetSector != "")) {
                                        sbPerformance.Append(tText.field("Versus sector", true));
                                    }
                                    else {
                                        string strHeader = "Versus " + strAssetClass.ToLower();
                                        sbPerformance.Append(tText.field(strHeader, true));
                                    }


                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x2 = diversificationPerformanceMessage(dbPosReturn90days, dbBenchmarkPerformance90days);
                                    sbPerformance.Append(tText.field(tText.textColored(x2.textAlignedValue, x2.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y2 = diversificationPerformanceMessage(dbPosReturnYTD, dbBenchmarkPerformanceYTD);
                                    sbPerformance.Append(tText.field(tText.textColored(y2.textAlignedValue, y2.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z2 = diversificationPerformanceMessage(dbPosReturnSinceInception, dbBenchmarkPerformanceInception);

                                    sbPerformance.Append(tText.field(tText.textColored(z2.textAlignedValue, z2.textColor)));
                                    bPerfRow = false;
                                }


                                // Two-value layout, used when the 90-day window was dropped but
                                // the year-to-date window remains.
                                if (strStartDate == null && ytdStart != null) {
                                    sbPerformance.Append(tText.field(""));
                                    sbPerformance.Append(tText.field("Year to date", false, true));
                                    sbPerformance.Append(tText.field("Position Inception", false, true));

                                    sbPerformance.Append(tText.field("", true));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturnYTD)));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturnSinceInception)));

                                    sbPerformance.Append(tText.field("vs.portfolio", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x = diversificationPerformanceMessage(dbPosReturnYTD, dbPortfolioPerformanceYTD);
                                    sbPerformance.Append(tText.field(tText.textColored(x.textAlignedValue, x.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z = diversificationPerformanceMessage(dbPosReturnSinceInception, dbPortfolioPerformanceSinceInception);
                                    sbPerformance.Append(tText.field(tText.textColored(z.textAlignedValue, z.textColor)));

                                    // Same sector-or-class choice of label as in the full layout.
                                    if ((strAssetSector != null) && (strAssetSector != "")) {
                                        sbPerformance.Append(tText.field("vs.sector", true));
                                    }
                                    else {
                                        string strHeader = "Versus " + strAssetClass.ToLower();
                                        sbPerformance.Append(tText.field(strHeader, true));
                                    }

                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y2 = diversificationPerformanceMessage(dbPosReturnYTD, dbBenchmarkPerformanceYTD);
                                    sbPerformance.Append(tText.field(tText.textColored(y2.textAlignedValue, y2.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z2 = diversificationPerformanceMessage(dbPosReturnSinceInception, dbBenchmarkPerformanceInception);
                                    sbPerformance.Append(tText.field(tText.textColored(z2.textAlignedValue, z2.textColor)));
                                    bPerfRow = false;
                                }
                                // Inception-only layout, used when no year-to-date window exists.
                                if (bPerfRow) {
                                    sbPerformance.Append(tText.field(""));
                                    sbPerformance.Append(tText.field("Position Inception", false, true));
                                    sbPerformance.Append(tText.field("", true));
                                    sbPerformance.Append(tText.field(global.percentToString(dbPosReturnSinceInception)));
                                    sbPerformance.Append(tText.field("vs.portfolio", true));

                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z = diversificationPerformanceMessage(dbPosReturnSinceInception, dbPortfolioPerformanceSinceInception);
                                    sbPerformance.Append(tText.field(tText.textColored(z.textAlignedValue, z.textColor)));

                                    if ((strAssetSector != null) && (strAssetSector != "")) {
                                        sbPerformance.Append(tText.field("vs.sector", true));
                                    }
                                    else {
                                        string strHeader = "Versus " + strAssetClass.ToLower();
                                        sbPerformance.Append(tText.field(strHeader, true));
                                    }
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z2 = diversificationPerformanceMessage(dbPosReturnSinceInception, dbBenchmarkPerformanceInception);
                                    sbPerformance.Append(tText.field(tText.textColored(z2.textAlignedValue, z2.textColor)));
                                }

                                // The performance table is closed here, followed by a line break,
                                // before its text block ends.
                                sbPerformance.Append(tText.tableClose() + "<br/>" + "\n");
                                sbPerformance.Append(tText.endText());

                                sbBehavior.Append(tText.startText(""));
                                // The small caption states that these rows compare against the
                                // portfolio; the table reuses the performance column list.
                                sbBehavior.Append("<p style='text-align:center'>" + tText.bold("Behavior") + "<br/>\n<small>(versus portfolio)</small></p>");
                                sbBehavior.Append(tText.table(columnsPerformance));

                                // The same three layout conditions as in the performance section
                                // decide which columns appear here.
                                if (strStartDate != null && ytdStart != null) {
                                    sbBehavior.Append(tText.field(""));
                                    sbBehavior.Append(tText.field("Past 90 days", false, true));
                                    sbBehavior.Append(tText.field("Year to date", false, true));
                                    sbBehavior.Append(tText.field("Position Inception", false, true));

                                    sbBehavior.Append(tText.field("Risk", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x = diversificationStatisticMessage(riskResult90days, riskValue90days);
                                    // diversificationStatisticMessage turns each window's risk
                                    // result and risk value into a color and text for the cell.
                                    sbBehavior.Append(tText.field(tText.textColored(x.textAlignedValue, x.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y = diversificationStatisticMessage(riskResultYTD, riskValueYTD);
                                    sbBehavior.Append(tText.field(tText.textColored(y.textAlignedValue, y.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) z = diversificationStatisticMessage(riskResultSinceInception, riskValueSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(z.textAlignedValue, z.textColor)));


                                    sbBehavior.Append(tText.field("Diversification", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) a = diversificationCorrelationMessage(diversification90days);
                                    // diversificationCorrelationMessage turns each window's
                                    // diversification figure into a color and text for the cell.
                                    sbBehavior.Append(tText.field(tText.textColored(a.textAlignedValue, a.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) b = diversificationCorrelationMessage(diversificationYTD);
                                    sbBehavior.Append(tText.field(tText.textColored(b.textAlignedValue, b.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) c = diversificationCorrelationMessage(diversificationSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(c.textAlignedValue, c.textColor)));

                                }
                                // Year-to-date and inception columns only, matching the two-value
                                // performance layout.
                                if (strStartDate == null && ytdStart != null) {
                                    sbBehavior.Append(tText.field(""));
                                    sbBehavior.Append(tText.field("Year to date", false, true));
                                    sbBehavior.Append(tText.field("Position Inception", false, true));

                                    sbBehavior.Append(tText.field("Risk", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x = diversificationStatisticMessage(riskResultYTD, riskValueYTD);
                                    sbBehavior.Append(tText.field(tText.textColored(x.textAlignedValue, x.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y = diversificationStatisticMessage(riskResultSinceInception, riskValueSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(y.textAlignedValue, y.textColor)));

                                    sbBehavior.Append(tText.field("Diversification", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) a = diversificationCorrelationMessage(diversificationYTD);
                                    sbBehavior.Append(tText.field(tText.textColored(a.textAlignedValue, a.textColor)));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) b = diversificationCorrelationMessage(diversificationSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(b.textAlignedValue, b.textColor)));
                                }
                                // Inception-only rows, chosen by the flag set during the
                                // performance section.
                                if (bPerfRow) {
                                    sbBehavior.Append(tText.field(""));
                                    sbBehavior.Append(tText.field("Position Inception", false, true));

                                    sbBehavior.Append(tText.field("Risk", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) x = diversificationStatisticMessage(riskResultSinceInception, riskValueSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(x.textAlignedValue, x.textColor)));

                                    sbBehavior.Append(tText.field("Diversification", true));
                                    (htmlBuilder.textColorENUM textColor, string textAlignedValue) y = diversificationCorrelationMessage(diversificationSinceInception);
                                    sbBehavior.Append(tText.field(tText.textColored(y.textAlignedValue, y.textColor)));
                                }
                                sbBehavior.Append(tText.endText());

                                // This is the only return that carries all three sections; leaving
                                // here disposes the open data tables and the connection.
                                return (positionOverview: sbPositionOverview.ToString(), performance: sbPerformance.ToString(), behavior: sbBehavior.ToString());

                            }
                        }
                    }
                }

            }



        }

    }
}
