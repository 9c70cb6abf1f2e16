/*
 * Builds the overall portfolio summary for one calendar year, or for all dates when the year is
 * empty, and returns it as HTML text together with chart points. Position totals for each
 * valuation date and net contributions and withdrawals are staged in two temporary tables, then
 * joined so that each valuation carries the cash that arrived since the one before it; those rows,
 * in thousands, become the returned point list. A chain of nested queries then gathers opening and
 * ending balances, deposits, withdrawals, interest and dividends, and from these the method writes
 * a narrative, a benchmark comparison, a table of changes and the top and bottom performers. Any
 * failure is logged and ends the method with whatever had been built up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using Telerik.Windows.Data;
using System.Net.Http;
using System.Web;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using System.Windows.Threading;
using Telerik.Windows.Controls.ChartView;

namespace Caldelix
{
    public partial class databaseInvestment
    {
        /// <summary>
        /// Returns the HTML text and a list of (total value in thousands, presentation date, cash
        /// flow in thousands) with one entry for each valuation date. theYear must be empty or
        /// exactly four digits; anything else logs an error and returns an empty string and list.
        /// strSQL and sqlResultBool are not declared here, so they are members that every step
        /// overwrites.
        /// </summary>
        public (string, List<(double, string, double)>) calcOverallSummary(string theYear)
        {
            // The language generator is used only for the benchmark comparison sentence and its
            // risk clause.
            nlGenerator nl = new nlGenerator();
            StringBuilder theResults = new StringBuilder("");
            string profitSummary = "";
            string percentSummary = "";
            List<(double, string, double)> summaryData = new List<(double, string, double)>();
            try
            {
                // One connection is used for the whole method. The temporary tables exist only on
                // the connection that created them, so every later query must go through con.
                using (var con = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
                {
                    {
                        if (con == null)
                        {
                            global.logError("calcOverallSummary:Unable to open db to " + getDatabaseNameAndPath(false));
                            return (theResults.ToString(), summaryData);
                        }
                        // Restricts the year to exactly four digits before it is joined into the
                        // SQL date literals below: "2023" passes, while "23" and "2023-01" fail. A
                        // null year fails too, because it is not equal to "" and the ?? fallback
                        // makes the regex test an empty string.
                        if (theYear != "" && !System.Text.RegularExpressions.Regex.IsMatch(theYear ?? "", @"^\d{4}$"))
                        {
                            global.logError("calcOverallSummary:Invalid year " + theYear);
                            return (theResults.ToString(), summaryData);
                        }
                        // With no year, both filters are the always-true 1 = 1, so the same
                        // queries cover all dates. With theYear "2023", positions are limited by
                        // positionDate and activity by tradeDate to 2023-01-01 through 2023-12-31.
                        var dbYearClause = "1 = 1"; var actYearClause = "1 = 1";
                        if (theYear != "")
                        {
                            dbYearClause = "  date(positionDate) between date('" + theYear + "-01-01') and date('" + theYear + "-12-31') ";
                        }
                        if (theYear != "")
                        {
                            actYearClause = "  date(tradeDate) between date('" + theYear + "-01-01') and date('" + theYear + "-12-31') ";
                        }

                        //sum all positions per date and calc cashflow bet dates
                        strSQL = "create temporary table tmpOverviewPosition(positionDate text,priorValueDate text, totalValue real,cashInOut real);";
                        // Every step below checks its result and returns at once on failure, so
                        // later steps never run against a missing or half-filled table.
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to create temp table tmpOverviewPosition:" + strSQL);
                            return (theResults.ToString(), summaryData);
                        }
                        // Builds one row for each valuation date. The row holds the sum of
                        // valueReported divided by 1000, so 1,250,000 becomes 1250.0, and the
                        // latest priorValueDate among that date's positions. cashInOut is left
                        // null here and filled in later.
                        strSQL = @"
           insert into tmpOverviewPosition(positionDate, priorValueDate, totalValue)
           select positionDate, max(priorValueDate), sum(valueReported)/ 1000.0 as totalValue
               from position
        where " + dbYearClause + @"
        group by positionDate;
        ";
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to insert into tmpOverviewPosition: " + strSQL);
                            return (theResults.ToString(), summaryData);
                        }
                        // A valuation with no prior date gets the epoch as its prior date. Its
                        // cash-flow window then reaches back over all earlier activity; a null
                        // prior date would fail the < comparison in the cash-flow update and
                        // leave that row with no flow.
                        strSQL = @"
           update tmpOverviewPosition
           set priorValueDate = '1970-01-01'
           where priorValueDate is null;
           ";
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to update null priorValueDates in tmpOverviewPosition:" + strSQL);
                            return (theResults.ToString(), summaryData);
                        }


                        // Holds cash movements by trade date, in thousands. Contributions and
                        // withdrawals are added by two separate inserts, so one date can appear
                        // twice; the cash-flow update sums them again by date.
                        strSQL = "create temporary table tmpOverviewActivity(tradeDate text,cashActivity real);";
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to create tmpOverviewActivity tabel: " + strSQL);
                            return (theResults.ToString(), summaryData);
                        }
                        //sum all contributions per date and calc cashflow bet dates
                        strSQL = @"
           insert into tmpOverviewActivity(tradeDate, cashActivity)
           select tradeDate, sum(cash)/ 1000.0
           from activity
           where upper(typeDescription) = 'CONTRIBUTION' and isPending = 0 and " + actYearClause + @"
           group by tradeDate;
           ";
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to insert contributions into tmpOverviewActivity: " + strSQL);
                            return (theResults.ToString(), summaryData);
                        }

                        // Withdrawals are the FUNDTRANSFERS rows with negative cash, so they enter
                        // as negative amounts and offset contributions in the net flow. Both
                        // inserts leave out pending activity.
                        strSQL = @"
           insert into tmpOverviewActivity(tradeDate, cashActivity)
           select tradeDate, sum(cash)/ 1000.0
           from activity
           where upper(transactionType) = 'FUNDTRANSFERS' and cash< 0 and isPending = 0  and " + actYearClause + @"
          group by tradeDate;
         ";
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to insert withdrawals into tmpOverviewActivity: " + strSQL);
                            return (theResults.ToString(), summaryData);
                        }

                        //populate cashflow between valuations
                        strSQL = @"
           UPDATE tmpOverviewPosition
           SET cashInOut = (SELECT sum(cash)
                         FROM(select tradeDate, sum(cashActivity) as cash from tmpOverviewActivity group by tradeDate) as act
                         WHERE(tmpOverviewPosition.priorValueDate < act.tradeDate)
                           AND(tmpOverviewPosition.positionDate >= act.tradeDate))
            WHERE EXISTS(SELECT*
                          FROM (select tradeDate, sum(cashActivity) as cash from tmpOverviewActivity group by tradeDate) as act
                                 WHERE(tmpOverviewPosition.priorValueDate < act.tradeDate)
                                   AND(tmpOverviewPosition.positionDate >= act.tradeDate));
          ";
                        // Each valuation gets the net of all cash dated after its prior valuation,
                        // up to and including its own date. For a prior date of 2023-03-31 and a
                        // position date of 2023-06-30, a deposit of 5.0 on 2023-04-15 and a
                        // withdrawal of -2.0 on 2023-06-30 give a cashInOut of 3.0. The EXISTS
                        // filter leaves a row null when no activity falls in its window. The date
                        // comparisons are on text, so they order correctly only for dates stored
                        // as yyyy-mm-dd.
                        sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                        if (!sqlResultBool)
                        {
                            global.logError("calcOverallSummary:Unable to update tmpOverviewPosition with cashflow: " + strSQL);
                            return (theResults.ToString(), summaryData);
                        }
                        //ok - we're building a table of valuations and the net money that comes into the portfolio after the prior valuation, up to this valuation

                        strSQL = @"
           select positionDate, totalValue, ifnull(cashInOut, 0) as cashFlow from tmpOverviewPosition;
           ";
                        // ifnull turns the valuations left null above into a cash flow of 0. Each
                        // row is added as (total value, presentation date, cash flow), with both
                        // amounts in thousands.
                        using (DataTable dt = globalHelper.getData(con, strSQL))
                        {
                            if (globalHelper.tableHasData(dt))
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    //put row elements into variables;
                                    string positionDate = globalHelper.getDBStringValue(dr["positionDate"]);
                                    double totalValue = globalHelper.getDBDoubleValue(dr["totalValue"]);
                                    double cashFlow = globalHelper.getDBDoubleValue(dr["cashFlow"]);

                                    summaryData.Add((totalValue, global.dbDateToPresentation( positionDate), cashFlow));
                                }
                            }
                            //first summary
                            var beginDate = "";
                            var endDate = "";
                            var openingBalance = 0.0;
                            var endingBalance = 0.0;
                            var deposits = 0.0;
                            var withdrawals = 0.0;
                            var interest = 0.0;
                            var dividends = 0.0;
                            var total = 0.0;
                            // These balances and cash totals are in whole dollars, rounded in SQL,
                            // unlike the thousands used for the chart points. An aggregate without
                            // GROUP BY returns a single row, so the loop below runs once and takes
                            // the first and last position dates that pass the year filter.
                            strSQL = @"
           select min((positionDate)) as minDate,max(date(positionDate)) as maxDate from position where " + dbYearClause + @"
             ";
                            using (DataTable dt1 = globalHelper.getData(con, strSQL))
                            {
                                if (globalHelper.tableHasData(dt1))
                                {
                                    foreach (DataRow dr in dt1.Rows)
                                    {
                                        beginDate = globalHelper.getDBStringValue(dr["minDate"]);
                                        endDate = globalHelper.getDBStringValue(dr["maxDate"]);
                                    }
                                }

                                //get begin-year date based on year parameter
                                strSQL = @"
           select max(date(positionDate)) as maxDate from position where date(positionDate) < date('" + theYear + @"-01-01')
    ";
                                // For a given year, the opening date becomes the last valuation
                                // before January 1, so the opening balance is the value at the end
                                // of the previous year. With valuations on 2022-12-30 and
                                // 2023-01-31, the beginDate for 2023 is 2022-12-30. When no
                                // earlier valuation exists, beginDate stays the first valuation
                                // inside the year.
                                using (DataTable dt5 = globalHelper.getData(con, strSQL))
                                {
                                    if (globalHelper.tableHasData(dt5))
                                    {
                                        string priorEndDate = globalHelper.getDBStringValue(dt5.Rows[0]["maxDate"]);
                                        if (priorEndDate != "")
                                        {
                                            beginDate = priorEndDate;
                                        }
                                    }
                                    // The opening balance is market value plus accrued interest,
                                    // with a missing accrued interest counted as 0, on beginDate,
                                    // rounded to whole dollars.
                                    strSQL = @"
           select round(sum(valueReported) +sum(ifnull(accruedInterest, 0)),0) as balance
           from position
           where date(positionDate) = date('" + beginDate + @"')
           ";
                                    using (DataTable dt3 = globalHelper.getData(con, strSQL))
                                    {
                                        if (globalHelper.tableHasData(dt3))
                                        {
                                            openingBalance = globalHelper.getDBDoubleValue(dt3.Rows[0]["balance"]);
                                        }
                                        // The ending balance uses the same formula on endDate, the
                                        // last valuation inside the filter.
                                        strSQL = @"
           select round(sum(valueReported) +sum(ifnull(accruedInterest, 0)),0) as balance
           from position
           where date(positionDate) = date('" + endDate + @"')
          ";
                                        using (DataTable dt4 = globalHelper.getData(con, strSQL))
                                        {
                                            if (globalHelper.tableHasData(dt4))
                                            {
                                                endingBalance = globalHelper.getDBDoubleValue(dt4.Rows[0]["balance"]);
                                            }
                                            // total is the whole change in balance, and it mixes
                                            // cash moved in or out with investment results. The
                                            // lines below separate the two.
                                            total = endingBalance - openingBalance;

                                            // Deposits use the same contribution filter as the
                                            // temporary table, but are summed in whole dollars
                                            // over the filtered activity.
                                            strSQL = @"
           select round(sum(cash),0) as cashIn
           from activity
           where upper(typeDescription) = 'CONTRIBUTION' and isPending = 0 and " + actYearClause + @"
           ";
                                            using (DataTable dt7 = globalHelper.getData(con, strSQL))
                                            {
                                                if (globalHelper.tableHasData(dt7))
                                                {
                                                    deposits = globalHelper.getDBDoubleValue(dt7.Rows[0]["cashIn"]);
                                                }
                                                // The withdrawal sum is negative or zero, because
                                                // only rows with negative cash are counted. Later
                                                // text and arithmetic depend on that sign.
                                                strSQL = @"
           select round(sum(cash),0) as cashOut
           from activity
           where upper(transactionType) = 'FUNDTRANSFERS' and cash< 0 and isPending = 0 and " + actYearClause + @"
          ";
                                                using (DataTable dt8 = globalHelper.getData(con, strSQL))
                                                {
                                                    if (globalHelper.tableHasData(dt8))
                                                    {
                                                        withdrawals = globalHelper.getDBDoubleValue(dt8.Rows[0]["cashOut"]);
                                                    }
                                                    // Interest is any activity whose typeDescription
                                                    // ends in "interest", and dividends below are those
                                                    // ending in "dividend". No isPending filter applies
                                                    // to either sum.
                                                    strSQL = @"
           select round(sum(cash),0) as interest
           from activity
           where typeDescription like '%interest' and " + actYearClause + @"
           ";
                                                    using (DataTable dt9 = globalHelper.getData(con, strSQL))
                                                    {
                                                        if (globalHelper.tableHasData(dt9))
                                                        {
                                                            interest = globalHelper.getDBDoubleValue(dt9.Rows[0]["interest"]);
                                                        }
                                                        strSQL = @"
           select round(sum(cash),0) as dividend
           from activity
           where typeDescription like '%dividend' and " + actYearClause + @"
           ";
                                                        using (DataTable dt10 = globalHelper.getData(con, strSQL))
                                                        {
                                                            if (globalHelper.tableHasData(dt10))
                                                            {
                                                                dividends = globalHelper.getDBDoubleValue(dt10.Rows[0]["dividend"]);
                                                            }
                                                            // What remains after removing cash movements and
                                                            // income is credited to the market. For example, an
                                                            // opening balance of 100,000 and an ending balance
                                                            // of 112,000 give a total of 12,000. With deposits
                                                            // of 5,000, withdrawals of -1,000, interest of 300
                                                            // and dividends of 700, the cash and income add up
                                                            // to 5,000, so netChange is 7,000.
                                                            var netChange = total - (deposits + withdrawals + interest + dividends);
                                                            htmlBuilder h = new htmlBuilder();
                                                            theResults.Append(h.startText(""));
                                                            theResults.Append("<br/>\n");
                                                            // With no year, the sentence names the actual first
                                                            // date; for a year, it speaks of the start of the
                                                            // year.
                                                            if (theYear == "")
                                                            {
                                                                theResults.Append("On " + global.dbDateToPresentation(beginDate) + " you started with $" + global.amountToString(openingBalance) + ".  ");
                                                            }
                                                            else
                                                            {
                                                                theResults.Append("You started the year with $" + global.amountToString(openingBalance) + ".  ");
                                                            }
                                                            // Withdrawals are negative, so the combined figure
                                                            // in the two-way sentence is the net: 5,000 in and
                                                            // -1,000 out reads as a total change of $4,000. The
                                                            // withdrawal-only sentence shows the amount without
                                                            // its sign.
                                                            if (deposits != 0)
                                                            {
                                                                if (withdrawals != 0)
                                                                {
                                                                    theResults.Append("Then you both added and withdrew cash for a total change of $" + global.amountToString((deposits + withdrawals)) + ".  ");
                                                                }
                                                                else
                                                                {
                                                                    theResults.Append("Then you added $" + global.amountToString(deposits) + " in cash.  ");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (withdrawals != 0)
                                                                {
                                                                    theResults.Append("Then you withdrew $" + global.amountToString(Math.Abs(withdrawals)) + " in cash.  ");
                                                                }
                                                            }

                                                            // Dividends come first when both kinds of income
                                                            // exist. Interest on its own gets separate wording.
                                                            if (interest != 0 || dividends != 0)
                                                            {
                                                                theResults.Append("Your investments generated ");
                                                                if (dividends != 0)
                                                                {
                                                                    theResults.Append("$" + global.amountToString(dividends) + " in dividends from your stocks ");
                                                                    if (interest != 0)
                                                                    {
                                                                        theResults.Append("and interest of $" + global.amountToString(interest) + " from your bonds & money market");

                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    theResults.Append("interest of $" + global.amountToString(interest) + " from your bonds and money markets");
                                                                }
                                                                theResults.Append(".  ");
                                                            }
                                                            theResults.Append("Finally changes in the market resulted in a ");
                                                            if (netChange < 0)
                                                            {
                                                                // Both branches apply Math.Abs; the word carries the sign.
                                                                theResults.Append("loss of $" + global.amountToString(Math.Abs(netChange)) + "  for your portfolio.  ");
                                                            }
                                                            else
                                                            {
                                                                theResults.Append("gain of $" + global.amountToString(Math.Abs(netChange)) + " for your portfolio.  ");
                                                            }

                                                            theResults.Append("All the changes add up to an ending balance of $" + global.amountToString(endingBalance) + ".");


                                                            //performance section here
                                                            string beginPerformingDate = "1970-01-01";
                                                            if (theYear != "")
                                                            {
                                                                beginPerformingDate = theYear + "-01-01";
                                                            }
                                                            string endPerformingDate = string.Format("{0}-01-01", DateTime.Now.Year + 1);
                                                            // int.Parse cannot throw here, because the year was
                                                            // already checked to be four digits.
                                                            if (theYear != "")
                                                            {
                                                                endPerformingDate = string.Format("{0}-01-01", int.Parse(theYear) + 1);

                                                            }
                                                            var portfolioChartData = getPortfolioPerformance("", beginPerformingDate, endPerformingDate);
                                                            var benchmarkChartData = getBenchmarkPerformance("", beginPerformingDate, endPerformingDate);
                                                            var usePortfolioSeries = new List<chartSeriesData>();
                                                            // The portfolio series is the entry whose theDate is
                                                            // "portfolio". The benchmark series is the entry
                                                            // that matches the user's benchmarkPortfolio
                                                            // setting, or the first entry when that setting is
                                                            // empty.
                                                            if (portfolioChartData.Count > 0)
                                                            {
                                                                usePortfolioSeries = portfolioChartData.Where(x => x.theDate == "portfolio").ToList();
                                                            }
                                                            var useBenchmarkSeries = new List<chartSeriesData>();
                                                            if (benchmarkChartData.Count > 0)
                                                            {
                                                                if (global.g_userSetting.benchmarkPortfolio != "")

                                                                {
                                                                    useBenchmarkSeries = benchmarkChartData.Where(x => x.theDate == global.g_userSetting.benchmarkPortfolio).ToList();
                                                                }
                                                                else
                                                                { //just default
                                                                    useBenchmarkSeries.Add(benchmarkChartData[0]);
                                                                }
                                                            }

                                                            double? portfolioLongReturn = null;
                                                            double? benchmarkLongReturn = null;
                                                            riskResultEnum? riskDiff = null;

                                                            // The comparison needs both series and uses only the
                                                            // first match of each. The first element of
                                                            // calcRiskAgainstBenchmark's result gives the risk
                                                            // category.
                                                            if (usePortfolioSeries.Count > 0 && useBenchmarkSeries.Count > 0)
                                                            {
                                                                portfolioLongReturn = calcLinkedRateOfReturn(usePortfolioSeries[0]);
                                                                benchmarkLongReturn = calcLinkedRateOfReturn(useBenchmarkSeries[0]);
                                                                riskDiff = calcRiskAgainstBenchmark(usePortfolioSeries[0], useBenchmarkSeries[0]).Item1;


                                                            }
                                                            if (portfolioLongReturn != null && benchmarkLongReturn != null)
                                                            {
                                                                // The gap is scaled by the size of the portfolio's
                                                                // own return. Returns of 0.08 against 0.06 give 0.02
                                                                // / 0.08 = 0.25, and -0.04 against -0.02 give -0.02
                                                                // / 0.04 = -0.5. This ratio chooses the comparison
                                                                // wording and is also passed on to the risk clause.
                                                                var portfolioPerformanceDiff = portfolioLongReturn - benchmarkLongReturn;
                                                                var portfolioPerformanceDiffPct =(double) (portfolioPerformanceDiff / Math.Abs((double)portfolioLongReturn));
                                                                var performanceMessage = new StringBuilder("");
                                                                if (theYear != "") {
                                                                    performanceMessage.Append(nl.transitioningSentence("your portfolio's performance for the year " +nl.qDict.getTerm(quantDictionary.conceptEnum.COMPARISON,portfolioPerformanceDiffPct) + " its benchmark", nlGenerator.transitionEnum.OBSERVATION));
                                                                }
                                                                else {
                                                                    performanceMessage.Append(nl.transitioningSentence("your portfolio's inception to date performance " + nl.qDict.getTerm(quantDictionary.conceptEnum.COMPARISON, portfolioPerformanceDiffPct) + " its benchmark", nlGenerator.transitionEnum.OBSERVATION));
                                                                }

                                                                // The last character of the sentence is dropped
                                                                // before a risk clause is added, and a period is
                                                                // appended after it. When no risk category applies,
                                                                // the sentence is left whole.
                                                                if (riskDiff != null && riskDiff != riskResultEnum.notApplicable) {
                                                                    performanceMessage.Remove(performanceMessage.Length-1,1);
                                                                    switch (riskDiff)
                                                                    {
                                                                        case riskResultEnum.equal:
                                                                            performanceMessage.Append(" with downside risk equal to the benchmark");
                                                                            break;
                                                                        case riskResultEnum.higher:
                                                                            // addDependantClause receives the performance ratio
                                                                            // and a direction: -1 for higher risk and 1 for
                                                                            // lower risk.
                                                                            performanceMessage.Append(nl.addDependantClause("with higher downside risk than the benchmark", nlGenerator.dependantClauseTypeEnum.DETAIL, portfolioPerformanceDiffPct, -1 ));
                                                                            break;
                                                                        case riskResultEnum.lower:
                                                                            performanceMessage.Append(nl.addDependantClause("with less downside risk than the benchmark", nlGenerator.dependantClauseTypeEnum.DETAIL, portfolioPerformanceDiffPct, 1));
                                                                            break;
                                                                        default:
                                                                            performanceMessage.Append("");
                                                                            break;

                                                                    }
                                                                    performanceMessage.Append(".");
                                                                }

                                                                theResults.Append("<br/>\n<br/>\n" + performanceMessage);
                                                            }
                                                            theResults.Append("<br/>\n<br/>\nBelow are details about the changes that occurred in your portfolio:<br/>\n");
                                                            // Among the four columns, the second holds
                                                            // individual items such as interest or a single
                                                            // deposit, and the third holds subtotals and
                                                            // balances. The fourth holds each amount as a
                                                            // percentage of the opening balance.
                                                            List<htmlBuilder.column> columns = new List<htmlBuilder.column>();
                                                            columns.Add(new htmlBuilder.column(250, htmlBuilder.textAlignment.left, null));
                                                            columns.Add(new htmlBuilder.column(120, htmlBuilder.textAlignment.right, null));
                                                            columns.Add(new htmlBuilder.column(120, htmlBuilder.textAlignment.right, null));
                                                            columns.Add(new htmlBuilder.column(100, htmlBuilder.textAlignment.right, null));

                                                            theResults.Append("<br/>\n" + h.table(columns, false));
                                                            theResults.Append("<br/>\n" + h.field("", false) + h.field("", false) + h.tableHeader("Amount") + h.tableHeader("Pct"));
                                                            theResults.Append(h.field("Opening balance", true) + h.field("") + h.field("$" + global.amountToString(openingBalance)) + "   " + h.field("100.0 % "));
                                                            theResults.Append(h.field("Portfolio income", true));
                                                            // Every percentage in the table is relative to the
                                                            // opening balance, so interest of 300 on an opening
                                                            // balance of 100,000 shows 0.3.
                                                            if (interest != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbspInterest", true));
                                                                theResults.Append(h.field("$" + global.amountToString(interest)));
                                                                theResults.Append(h.field(""));
                                                                theResults.Append(h.field(h.amountColored(interest / openingBalance * 100)));
                                                            }

                                                            if (dividends != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbspDividends", true));
                                                                theResults.Append(h.field("$" + global.amountToString(dividends)));
                                                                theResults.Append(h.field(""));
                                                                theResults.Append(h.field(h.amountColored(dividends / openingBalance * 100)));
                                                            }

                                                            theResults.Append(h.field("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbspRealized & unrealized", true));
                                                            theResults.Append(h.field("$" + global.amountToString(netChange), bold: true));
                                                            theResults.Append(h.field(""));
                                                            theResults.Append(h.field(h.amountColored(netChange / openingBalance * 100)));

                                                            // This subtotal, total minus net cash, equals
                                                            // interest plus dividends plus netChange, which is
                                                            // the change caused by the investments alone. It
                                                            // appears only when cash moved. With the example
                                                            // above it is 12,000 - 4,000 = 8,000.
                                                            if (deposits + Math.Abs(withdrawals) != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Portfolio income", true));
                                                                theResults.Append(h.field(""));
                                                                theResults.Append(h.field("$" + global.amountToString(total - (deposits + withdrawals))));
                                                                theResults.Append(h.field(h.amountColored((total - (deposits + withdrawals)) / openingBalance * 100)));
                                                            }

                                                            // When only one kind of cash movement exists, its
                                                            // amount goes in bold in the subtotal column,
                                                            // because no "Cash changes" row follows. When both
                                                            // exist, each amount sits in the item column and the
                                                            // net subtotal row is added below.
                                                            if (deposits != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbspCash Deposited", true));
                                                                if (withdrawals != 0)
                                                                {
                                                                    theResults.Append(h.field("$" + global.amountToString(deposits)));
                                                                    theResults.Append(h.field(""));
                                                                }
                                                                else
                                                                {
                                                                    theResults.Append(h.field(""));
                                                                    theResults.Append(h.field("$" + global.amountToString(deposits), bold: true));
                                                                }

                                                                theResults.Append(h.field(h.amountColored(deposits / openingBalance * 100)));
                                                            }
                                                            if (withdrawals != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbspCash Withdrawn", true));
                                                                if (deposits != 0)
                                                                {
                                                                    theResults.Append(h.field("$" + global.amountToString(withdrawals)));
                                                                    theResults.Append(h.field(""));
                                                                }
                                                                else
                                                                {
                                                                    theResults.Append(h.field(""));
                                                                    theResults.Append(h.field("$" + global.amountToString(withdrawals), bold: true));
                                                                }
                                                                theResults.Append(h.field(h.amountColored(withdrawals / openingBalance * 100)));
                                                            }

                                                            if (deposits != 0 && withdrawals != 0)
                                                            {
                                                                theResults.Append(h.field("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Cash changes", true));
                                                                theResults.Append(h.field(""));
                                                                theResults.Append(h.field("$" + global.amountToString((deposits + withdrawals)), bold: true));
                                                                theResults.Append(h.field(h.amountColored((deposits + withdrawals) / openingBalance * 100)));
                                                            }

                                                            // Total changes repeats endingBalance -
                                                            // openingBalance, so it always equals the balance
                                                            // difference whatever rows appear above it.
                                                            theResults.Append(h.field("Total changes", true));
                                                            theResults.Append(h.field(""));
                                                            theResults.Append(h.field("$" + global.amountToString(total), bold: true));
                                                            theResults.Append(h.field(h.amountColored(total / openingBalance * 100)));

                                                            theResults.Append(h.field("", true));
                                                            theResults.Append(h.field("Ending balance", true));
                                                            theResults.Append(h.field(""));
                                                            theResults.Append(h.field("$" + global.amountToString(endingBalance)));
                                                            // The ending percentage is the ending balance as a
                                                            // share of the opening balance, so 112,000 on
                                                            // 100,000 shows 112. It is formatted with
                                                            // percentToString instead of amountColored.
                                                            theResults.Append(h.field(global.percentToString(endingBalance / openingBalance * 100)));

                                                            theResults.Append(h.field("", true));
                                                            theResults.Append(h.field("", true));
                                                            theResults.Append(h.field("", true));

                                                            theResults.Append(h.tableClose());

                                                            (percentSummary, profitSummary) = getTopBottomPositions(con, beginDate, endDate);

                                                            theResults.Append("<br/>\n");
                                                            var controls = new List<htmlBuilder.segmentLabel>();
                                                            // Each segment button runs script that shows one div
                                                            // and hides the other. The amount view starts
                                                            // visible, and the percent view starts hidden
                                                            // through display:none.
                                                            controls.Add(new htmlBuilder.segmentLabel("By Amount", "showHide('amt',true);showHide('pct',false);"));
                                                            controls.Add(new htmlBuilder.segmentLabel("By Percent", "showHide('pct',true);showHide('amt',false);"));
                                                            theResults.Append(h.segmentControl(null, "Below are the top and bottom performers:&nbsp;&nbsp;", controls));
                                                            theResults.Append("<br/>\n");
                                                            // The "amt" div receives profitSummary and the
                                                            // "pct" div receives percentSummary, matching the
                                                            // labels above.
                                                            theResults.Append(h.div("amt"));
                                                            theResults.Append("<br/>\n" + profitSummary);
                                                            theResults.Append(h.div("pct",style:"display:none"));
                                                            theResults.Append("<br/>\n" + percentSummary);
                                                            theResults.Append(h.endText());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception anywhere, including inside the nested queries, is logged. The
                // method then returns the text built so far and any chart rows already added.
                global.logError("calcOverallSummary", ex);

            }
            return (theResults.ToString(), summaryData);
        }

    }
}
