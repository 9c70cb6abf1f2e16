/*
 * Builds the numbers behind two portfolio screens from the SQLite position data: one holding's
 * performance, risk and correlation figures over a date range, and per-date percentage breakdowns
 * by sector or asset type for pie charts. Each method runs a chain of SQL statements one after
 * another through globalHelper. It stores each statement in the class-level strSQL and its success
 * flag in sqlResultBool, and on the first failed step it logs the error and returns a default or
 * partial result. The chart methods stage rows in temporary tables (chartWorking, chartTotal,
 * chartData) on a connection they open themselves, while the overview method uses the connection
 * handed to it and reuses a temporary equitySector table there. Chart results come back as lists
 * of chartSeriesData whose labels and values lists line up index by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Data.SQLite;


namespace Caldelix
{
    public partial class databaseInvestment
    {
        #region position overview and timeframe
        /// <summary>
        /// Computes, for one asset, its linked return, a comparison return (sector benchmark, asset
        /// class, or its own), the whole portfolio's linked return, a risk rating and percent
        /// against the portfolio, and its correlation with the portfolio. The portfolio return is
        /// computed before the equitySector chain, so a failure in that chain still returns it
        /// while the other figures stay at zero and riskResultEnum.notApplicable. A null strSector
        /// selects the class-based comparison instead of the sector benchmark.
        /// </summary>
        public (double performance, double performancePortfolio, double performanceAsset, riskResultEnum riskResult, double riskPercent,double correlation) retrievePositionOverviewCalc(string strDBStart, string strDBEnd, SQLiteConnection theDB , string assetID, string strClass, string strSector)
        {
            // These defaults are what every early return hands back, so a failed step looks like a
            // zero result to the caller except through the error log.
            double resultPerformance = 0;
            double resultPerformancePortfolio = 0;
            double resultPerformanceAsset = 0;
            var resultRiskResult = riskResultEnum.notApplicable;
            double  resultRiskPercent = 0;
            double resultCorrelation = 0;
            chartSeriesData portfolioSeriesData = null;
            // Filled row by row from equitySector below and passed to calcRiskAgainstBenchmark as
            // the asset's series, compared against the portfolio series.
            chartSeriesData assetSeriesData = new chartSeriesData();




            var portfolioPerformanceData = new List<chartSeriesData>();
            // push the day after the ending date because of the way performace is calculated
            DateTime? endDateTime = @global.DBDateToDate(strDBEnd);
            // If the end date cannot be parsed, the shifted end date cannot be built, so all six
            // results return at their defaults before any query runs.
            if (endDateTime is null)
            {

                @global.logError("retrievePositionOverviewCalc:Unable to calculate the day after the ending date");
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                resultRiskResult, resultRiskPercent, resultCorrelation);


            }
            DateTime endDatePlusOne = (DateTime)endDateTime;
            endDatePlusOne = endDatePlusOne.AddDays(1);
            // strDBEnd2 is used only for getPortfolioPerformance and calcCorrelation;
            // buildDBPerformancePL still receives the unshifted strDBEnd.
            string strDBEnd2 = @global.DateToDBDate(endDatePlusOne);

            portfolioPerformanceData = getPortfolioPerformance("", strDBStart, strDBEnd2);
            // get the performance of the entire portofolio
            var portfolioRow = portfolioPerformanceData.FindIndex(x => x.theDate == "portfolio");
            // The whole-portfolio entry is the one whose theDate holds the text "portfolio"; other
            // entries in the same list are looked up later by class name, so this list also
            // supplies the class comparison return.
            if (portfolioRow >= 0)
            {
                portfolioSeriesData = portfolioPerformanceData[portfolioRow];
                // Only when that entry exists does portfolioSeriesData become non-null, which is
                // what later allows the risk calculation to run.
                resultPerformancePortfolio = calcLinkedRateOfReturn(portfolioSeriesData);
            }
           
            // get the performance data per asset
            if (!buildDBPerformancePL(theDB, strDBStart , strDBEnd ,assetID))
            {
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                    resultRiskResult, resultRiskPercent, resultCorrelation);

            }

            // IF NOT EXISTS because the table lives on the caller's connection and may remain from
            // an earlier call; the delete that follows clears rows left behind, so both statements
            // must run before the insert.
            strSQL = @"
      create temporary table IF NOT EXISTS  equitySector(symbolCusip TEXT, positionDate TEXT, assetName TEXT, pct REAL
      , sector TEXT, benchmarkID INT, pctBenchmark, assetID TEXT);
    ";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
                @global.logError("retrievePositionOverviewCalc:Unable to create temporary table equitySector:" + strSQL);
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                    resultRiskResult, resultRiskPercent, resultCorrelation);


            }


            strSQL = "delete from  equitySector";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
                @global.logError("retrievePositionOverviewCalc:Unable to delete old records from temporary table equitySector: " + strSQL);
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                                    resultRiskResult, resultRiskPercent, resultCorrelation);


            }

            // Any non-null strSector, including an empty one, takes the benchmark path; only null
            // falls back to the plain copy with benchmarkID 0 and an empty sector.
            if (!(strSector is null))
            {
                // Each topBottomPosition row is matched to its sector by name and through it to
                // that sector's benchmark; rows whose sector has no match are dropped by the inner
                // join and count towards neither return. The short sector name is stored when
                // present, otherwise the full name.
                strSQL = @"
            insert into equitySector(symbolCusip, positionDate, assetName, pct, benchmarkID, sector, assetID)
            select topBot.symbolCusip,topBot.positionDate,topBot.assetName,topBot.pct,xRef.benchmarkID ,xRef.sectorShort,topBot.assetID
        from topBottomPosition topBot
            join(select sec.name as sectorName, ben.ID as benchmarkID, coalesce(sec.shortName, sec.name) as sectorShort
        from sector sec join benchmark ben on sec.benchmarkID = ben.ID) as xRef on topBot.sector = xRef.sectorName
            order by topBot.positionDate;
      ";
            }
            else
            {

                // Every position row is kept with benchmarkID 0 and an empty sector, so the
                // benchmark update below finds a price only if benchmarkPrice holds rows with
                // benchmarkID 0.
                strSQL = @"
            insert into equitySector(symbolCusip, positionDate, assetName, pct, benchmarkID, sector, assetID)
            select topBot.symbolCusip,topBot.positionDate,topBot.assetName,topBot.pct,0 ,'',topBot.assetID
        from topBottomPosition topBot
            order by topBot.positionDate;
      ";

            }

            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
                @global.logError("retrievePositionOverviewCalc:Unable to insert into temporary table equitySector: " + strSQL);
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                                    resultRiskResult, resultRiskPercent, resultCorrelation);


            }

            // pctReturn is divided by 100 so the benchmark value is a fraction like pct: a
            // pctReturn of 1.5 becomes 0.015. The EXISTS clause limits the update to rows with a
            // benchmark price on the same date; other rows keep the NULL left by the insert.
            strSQL = @"
      UPDATE equitySector
      SET pctBenchmark = (SELECT pctReturn / 100.0
      FROM benchmarkPrice
      WHERE(equitySector.benchmarkID = benchmarkPrice.benchmarkID)
      AND(equitySector.positionDate = benchmarkPrice.positionDate))
      WHERE EXISTS(SELECT*
      FROM benchmarkPrice
      WHERE (equitySector.benchmarkID = benchmarkPrice.benchmarkID)
      AND(equitySector.positionDate = benchmarkPrice.positionDate));
    ";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
                @global.logError("retrievePositionOverviewCalc:Unable to update temporary table equitySector with benchmark pcts:" + strSQL);
                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset,
                                                resultRiskResult, resultRiskPercent, resultCorrelation);


            }

            // One pair per equitySector row of the holding's fraction and the benchmark fraction,
            // handed as a whole to calcLinkedRateOfReturnInvestmentAndBenchmark.
            var perfData = new List<(double perf,double benchMark)>();

            strSQL = @"
      select * from equitySector
      ";
            
            // The result computation sits inside this using block and runs even when the table is
            // empty; perfData and the asset series then stay empty.
            using (DataTable theTable = globalHelper.getData(theDB, strSQL))
            {
                if (globalHelper.tableHasData(theTable))
                {
                    foreach (DataRow theRow in theTable.Rows)
                    {
                        var thePct = globalHelper.getDBDoubleValue(theRow["pct"]);
                        // pctBenchmark is still NULL for rows that had no benchmark price on that
                        // date and goes through getDBDoubleValue like any other value.
                        var thePctBenchmark = globalHelper.getDBDoubleValue(theRow["pctBenchmark"]);
                        perfData.Add((thePct, thePctBenchmark));
                       
                        var thePositionDate = globalHelper.getDBStringValue(theRow["positionDate"]);
                        // The holding's per-date return is scaled by 100 into percent units for
                        // the series used by the risk calculation. The value given to perfData
                        // stays a fraction.
                        assetSeriesData.values.Add(thePct * 100);
                        // labels and values are appended together so index i in both lists refers
                        // to the same position date.
                        assetSeriesData.labels.Add(thePositionDate);



                    }
                }
                // inv is the holding's linked return over the rows and benchmark the linked return
                // of the paired benchmark fractions; with a sector, that benchmark figure is kept
                // as the comparison return.
                var performanceResults = calcLinkedRateOfReturnInvestmentAndBenchmark(perfData);
                resultPerformance = performanceResults.inv;
                resultPerformanceAsset = performanceResults.benchmark;
                // Without a sector the benchmark column carries no prices, so the comparison
                // return is replaced by the asset class's linked return, found in the portfolio
                // performance list by matching theDate to strClass.
                if (strSector is null)
                {
                    var index = portfolioPerformanceData.FindIndex(x => x.theDate == strClass);
                    if (index >= 0)
                    {
                        resultPerformanceAsset = calcLinkedRateOfReturn(portfolioPerformanceData[index]);
                    }
                    else
                    {
                        // "<unknown>" and "Cash" are expected to have no class entry, so a missing
                        // entry is logged only for other classes.
                        if (strClass != "<unknown>" && strClass != "Cash")
                        {
                            @global.logError("retrievePositionOverviewCalc:Unable to obtain class performance for " + strClass);
                        }
                        // Falling back to the holding's own return makes the comparison show no
                        // difference instead of comparing against zero.
                        resultPerformanceAsset = resultPerformance;
                    }
                } 

                // Risk needs the portfolio series, so when no "portfolio" entry was found the risk
                // fields stay notApplicable and 0; the third value returned by
                // calcRiskAgainstBenchmark is discarded.
                if (!(portfolioSeriesData is null))
                {
                    (resultRiskResult, resultRiskPercent,_) = calcRiskAgainstBenchmark(assetSeriesData, portfolioSeriesData);
                }

                // Correlation uses the shifted end date like the portfolio performance. The asset
                // is matched by rendering each entry's assetID with ToString and comparing it to
                // the assetID text, and resultCorrelation stays 0 when no entry matches.
                var correlationTable = calcCorrelation("", strDBStart, strDBEnd2);
                var correlationIndex = correlationTable.correlationList.FindIndex(x => x.assetID.ToString() == assetID);
                if (!(correlationIndex < 0))
                {
                    resultCorrelation = correlationTable.correlationList[correlationIndex].correlationPortfolio;
                }

                return (resultPerformance, resultPerformancePortfolio, resultPerformanceAsset, resultRiskResult, resultRiskPercent, resultCorrelation);

            }
        }

        /// <summary>
        /// Returns one chartSeriesData per position date within the last strDayRange days, each
        /// holding every sector or asset-class label with its share of that day's total value in
        /// percent. Rows are staged in chartWorking, totals per date go into chartTotal, and a full
        /// label-by-date grid is built in chartData. The grid is then read back in ID order and
        /// split into a new series whenever the date changes. strChartType is matched
        /// case-insensitively against "sector" and "asset type"; another type, a bad day range or
        /// any failed statement returns the list still empty.
        /// </summary>
        public List<chartSeriesData> retrieveTimeframeGraphData(string strDayRange,string strChartType)
        {
          
                var resultChartData = new List<chartSeriesData>();


                // The temporary tables below are created on this connection without IF NOT EXISTS,
                // so each create fails, and the method returns empty, if a table of that name
                // already exists there.
                using (SQLiteConnection theDB = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(false)))
                {
                    if (theDB is null)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to open db to " + getDatabaseNameAndPath(false));
                    return resultChartData;
                }

                    // create a temporary table for this call
                    strSQL = "create temporary table chartWorking(label text, positionDate text , amount real); ";
                    sqlResultBool = globalHelper.executeUpdate(theDB , strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to create chartWorking table: " + strSQL, false);
                    return resultChartData;
                }
                // retrieve the data

                    if (!double.TryParse(strDayRange, NumberStyles.Float, CultureInfo.InvariantCulture, out double dayRange))
                    {
                        // The range is parsed with the invariant culture and written back the same
                        // way, so only a plain number reaches the SQL and the decimal separator
                        // does not depend on the machine's locale.
                        @global.logError("retrieveTimeframeGraphData:invalid day range of " + strDayRange, false);
                        return resultChartData;
                    }

                    switch (strChartType.ToLower())
                    {
                        case "sector":
                                // Sums reported value plus accrued interest, with missing interest
                                // counted as 0, per date and sector, rounded to whole units. The
                                // julianDay difference keeps dates no more than dayRange days
                                // before today, so a range of 30 takes today and the 30 days
                                // before it. Positions with a null or empty sector are left out.
                                strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                        "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                            "  ,pos.positionDate, a.sector as label from position " +
                                            " as pos inner join asset as a on pos.assetID = a.ID where " +
                                            " julianDay(Date('now')) - julianDay(Date(pos.positionDate)) <= " + dayRange.ToString(CultureInfo.InvariantCulture) +
                                            "   and ifNull(a.sector,'') <> ''" +
                                            " group by pos.positionDate ,a.sector ";
                                break;
                            case "asset type":
                                // Same totals grouped by the asset type's class; no rows are
                                // excluded for an empty label here, but assets without a matching
                                // assetType row drop out of the inner join.
                                strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                            "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                            "  ,pos.positionDate ,aType.class as label from position " +
                                            " as pos inner join asset as a on pos.assetID = a.ID " +
                                            "inner join assetType as atype on a.assetTypeID = atype.ID where " +
                                            " julianDay(Date('now')) - julianDay(Date(pos.positionDate)) <= " + dayRange.ToString(CultureInfo.InvariantCulture) +
                                            " group by pos.positionDate ,aType.class ";
                                break;

                            // chartWorking already exists on the connection at this point, but
                            // nothing has been inserted into it.
                            default:
                                @global.logError("retrieveTimeframeGraphData: unsupported chart type of " + strChartType);
                                return resultChartData;


                    }

                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to insert into chartWorking table: " + strSQL, false);
                    return resultChartData;
                }
                    // do not assume there is currently a total table
                    strSQL = "create temporary table chartTotal(positionDate text , amount real); ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to create chartTotal table: " + strSQL, false);
                    return resultChartData;
                }
                // populate the chartTotal table
                strSQL = "insert into chartTotal(positionDate , amount) select positionDate, sum(amount) from chartWorking group by positionDate ";
                    // One row per date holding the sum of all label amounts, the denominator for
                    // the percentage update that follows.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to insert into chartTotal table:" + strSQL, false);
                    return resultChartData;
                }

                // convert amounts in chartWorking to percentages
                strSQL = "UPDATE chartWorking SET amount = 100.0 * amount / (SELECT amount FROM chartTotal WHERE (chartWorking.positionDate = chartTotal.positionDate)) " +
                      "WHERE EXISTS (SELECT * FROM chartTotal WHERE (chartWorking.positionDate = chartTotal.positionDate)) ";
                    // Each amount becomes its share of that date's total: amounts 300 and 700 on
                    // one date give a total of 1000 and become 30 and 70. This must run after
                    // chartTotal is filled, because the subquery reads the per-date total from it.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to update percentages in chartTotal:" + strSQL, false);
                    return resultChartData;
                }

                // now create a table with every label/positionDate combination possible
                // do not assume there is currently a data table
                strSQL = "create temporary table chartData(label text, positionDate text , amount real, ID Integer primary key autoincrement); ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to create chartData table:" + strSQL, false);
                    return resultChartData;
                }
                // populate with all labels for all days set the amout to 0; this is done because
                // in many cases either an asset class or industry sector might not appear some day, but we 
                // want to show that as part of the comparison
                strSQL = "insert into chartData(label, positionDate , amount) " +
                    "select distinct a.label,b.positionDate,0 from chartWorking a,chartWorking b " +
                    " order by b.positionDate , a.label ";
                    // Joining chartWorking with itself pairs every label with every date, so a
                    // label missing on some date still gets a zero row. The ORDER BY makes the
                    // autoincrement IDs follow date then label, and the read-back depends on that
                    // order to group rows by date.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to insert chartData table: " + strSQL, false);
                    return resultChartData;
                }
                // now fill in the chart data with the matching amounts from chartWorking
                strSQL = "UPDATE chartData SET amount = (SELECT amount " +
                "FROM chartWorking " +
                "WHERE(chartData.label = chartWorking.label) " +
                "AND(chartData.positionDate = chartWorking.positionDate)) " +
                "WHERE EXISTS(SELECT * " +
                "FROM chartWorking " +
                "WHERE(chartData.label = chartWorking.label) " +
                "AND(chartData.positionDate = chartWorking.positionDate)) ";
                    // Only grid cells with a matching chartWorking row are overwritten; the others
                    // keep the zero from the insert.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveTimeframeGraphData:Unable to chartData table with amounts: " + strSQL, false);
                    return resultChartData;
                }
                // retrieve the data
                strSQL = "select * from chartData order by ID";
                    using (DataTable theTable = globalHelper.getData(theDB, strSQL))
                    {

                        // build pie chart data for each day 

                        var currentDate = "";
                        // currentDate starts empty so the first row opens a set without flushing
                        // anything. After each flush the lists are replaced rather than cleared,
                        // because the finished series keeps references to them.
                        var currentValues = new List<double>();
                        var currentLabels = new List<string>();

                        if (globalHelper.tableHasData(theTable))
                        {
                            foreach (DataRow theRow in theTable.Rows)
                            {
                                var thePositionDate = globalHelper.getDBStringValue(theRow["positionDate"]);
                                // Rows arrive grouped by date in ID order, so a change of
                                // positionDate means the previous date's set is complete and is
                                // added before the next one starts.
                                if (!(thePositionDate == currentDate))
                                {
                                    // at least 2nd position date
                                    if (currentDate != "")
                                    {
                                        // add the current pie
                                        chartSeriesData thisSeriesSet = new databaseInvestment.chartSeriesData();
                                        thisSeriesSet.labels = currentLabels;
                                        thisSeriesSet.values = currentValues;
                                        // theDate holds the display form of the date and dbDate
                                        // the stored form, so callers can show one and query with
                                        // the other.
                                        thisSeriesSet.theDate = @global.dbDateToPresentation(currentDate);
                                        thisSeriesSet.dbDate = currentDate;
                                        resultChartData.Add(thisSeriesSet);
   
                                    }
                                    // start the new pie set
                                    currentDate = thePositionDate;
                                    currentValues = new List<double>();
                                    currentLabels = new List<string>();

                                }
                                // Because of the grid, every series gets the same labels in the
                                // same order, so values at the same index line up across days.
                                currentValues.Add(globalHelper.getDBDoubleValue(theRow["amount"]));
                                currentLabels.Add(globalHelper.getDBStringValue(theRow["label"]));

                            }
                        }
                        // end of the cursor record set, do final serie
                        if (currentLabels.Count > 0)
                        {
                            // add the current pie
                            chartSeriesData lastSeriesSet = new databaseInvestment.chartSeriesData();
                            // The loop flushes only on a date change, so the last date's set is
                            // added here; with an empty table currentLabels is empty and nothing
                            // is added.
                            lastSeriesSet.labels = currentLabels;
                            lastSeriesSet.values = currentValues;
                            lastSeriesSet.theDate = @global.dbDateToPresentation(currentDate);
                            lastSeriesSet.dbDate = currentDate;
                            resultChartData.Add(lastSeriesSet);

                        }
                        return resultChartData;

                    }

                
            }

        }


        #endregion

        #region composition details

 
        /// <summary>
        /// Compares the sector or asset-type mix on two position dates and returns three series in
        /// chartData order: the per-label difference (day 2 minus day 1, in percentage points),
        /// then day 1, then day 2, each day as percentages of its own total. Instead of real dates
        /// the rows carry small markers in positionDate: 1 for day 1, another number for day 2 and
        /// 0 for the difference. The same chartWorking, chartTotal and chartData chain as the
        /// timeframe chart turns them into aligned label and value lists.
        /// </summary>
        public List<chartSeriesData> retrieveComparisonGraphData(string strDay1, string strDay2, string strChartType)
        {
            var resultChartData = new List<chartSeriesData>();

                using (SQLiteConnection theDB = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(false)))
                {
                    if (theDB is null)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to open db to " + getDatabaseNameAndPath(false));
                    return resultChartData;
                }
                    // create a temporary table for this call
                    strSQL = "create temporary table chartWorking(label text, positionDate text , amount real); ";
                    // As in the timeframe method, this create fails if a chartWorking table
                    // already exists on the connection.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to create chartWorking table: " + strSQL, false);
                    return resultChartData;
                }
                // retrieve the data

                    switch (strChartType.ToLower())
                    {
                        case "sector":
                            // Day 1 totals per sector are tagged with marker 1; single quotes in
                            // strDay1 are doubled so the date text stays a single SQL string
                            // literal.
                            strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                    "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                        "  ,1, a.sector as label from position " +
                                        " as pos inner join asset as a on pos.assetID = a.ID where " +
                                        " pos.positionDate = '" + strDay1?.Replace("'", "''") + "' " +
                                        "   and ifNull(a.sector,'') <> ''" +
                                        " group by a.sector ";
                            break;


                        case "asset type":
                            strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                        "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                        "  ,1 ,aType.class as label from position " +
                                        " as pos inner join asset as a on pos.assetID = a.ID " +
                                        "inner join assetType as atype on a.assetTypeID = atype.ID where " +
                                        " pos.positionDate ='" + strDay1?.Replace("'", "''") + "' " +
                                        " group by aType.class ";
                            break;

                        default:
                            @global.logError("retrieveComparisonGraphData: unsupported chart type of " + strChartType);
                            return resultChartData;


                    }
                    // Until the day 2 insert succeeds, chartWorking holds only day 1 rows, so the
                    // two inserts must both succeed for the comparison to make sense.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to insert into chartWorking table (day1): " + strSQL, false);
                    return resultChartData;
                }

                    // The chart type is matched a second time for day 2; an unsupported type has
                    // already returned at the first switch.
                    switch (strChartType.ToLower())
                    {
                        case "sector":
                            // Day 2 rows get a marker other than 1, which is all the difference
                            // step below needs to add them instead of subtracting.
                            strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                    "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                        "  ,2, a.sector as label from position " +
                                        " as pos inner join asset as a on pos.assetID = a.ID where " +
                                        " pos.positionDate = '" + strDay2?.Replace("'", "''") + "' " +
                                        "   and ifNull(a.sector,'') <> ''" +
                                        " group by a.sector ";
                            break;


                        case "asset type":
                            // Same day 2 query grouped by asset class; its marker also differs
                            // from 1, so the difference step adds these shares.
                            strSQL = "insert into chartWorking(amount ,positionDate ,label) " +
                                        "select round(sum(valueReported) + sum(ifnull(accruedInterest,0)),0)" +
                                        "  ,12,aType.class as label from position " +
                                        " as pos inner join asset as a on pos.assetID = a.ID " +
                                        "inner join assetType as atype on a.assetTypeID = atype.ID where " +
                                        " pos.positionDate ='" + strDay2?.Replace("'", "''") + "' " +
                                        " group by aType.class ";
                            break;

                        default:
                            @global.logError("retrieveComparisonGraphData:(day2):unsupported chart type of " + strChartType);
                            return resultChartData;


                    }

                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to insert into chartWorking table (day 2):" + strSQL, false);
                    return resultChartData;
                }
                    // do not assume there is currently a total table
                    strSQL = "create temporary table chartTotal(positionDate text , amount real); ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to create chartTotal table:" + strSQL, false);
                    return resultChartData;
                }
                // populate the chartTotal table
                strSQL = "insert into chartTotal(positionDate , amount) select positionDate, sum(amount) from chartWorking group by positionDate ";
                    // Totals are grouped by marker, so each day gets its own denominator and the
                    // two days' percentages each sum to 100.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to insert into chartTotal table: " + strSQL, false);
                    return resultChartData;
                }

                // convert amounts in chartWorking to percentages
                strSQL = "UPDATE chartWorking SET amount = 100.0 * amount / (SELECT amount FROM chartTotal WHERE (chartWorking.positionDate = chartTotal.positionDate)) " +
                      "WHERE EXISTS (SELECT * FROM chartTotal WHERE (chartWorking.positionDate = chartTotal.positionDate)) ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to update percentages in chartTotal: " + strSQL, false);
                    return resultChartData;
                }
                // add a third item to chartWorking that differences the data
                // use the day 1 as a negative number

                strSQL = "insert into chartWorking(amount ,positionDate ,label) select sum(case when positionDate = 1 then -amount else amount end),0,label from chartWorking group by label ";
                    // For each label the day 1 share is negated and every other share added,
                    // giving one row with marker 0: a label at 30 on day 1 and 45 on day 2 gives
                    // 15. A label present on only one day gets that day's share, negative if it is
                    // day 1. This runs after the percentage update so the difference is in
                    // percentage points, and before chartData is built so marker 0 joins the grid.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to insert comparison data in chartWorking: " + strSQL, false);
                    return resultChartData;
                }
                // now create a table with every label/positionDate combination possible
                // do not assume there is currently a data table
                strSQL = "create temporary table chartData(label text, positionDate text , amount real, ID Integer primary key autoincrement); ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to create chartData table: " + strSQL, false);
                    return resultChartData;
                }
                // populate with all labels for all days set the amout to 0; this is done because
                // in many cases either an asset class or industry sector might not appear some day, but we 
                // want to show that as part of the comparison
                strSQL = "insert into chartData(label, positionDate , amount) " +
                    "select distinct a.label,b.positionDate,0 from chartWorking a,chartWorking b " +
                    " order by b.positionDate , a.label ";
                    // With markers 0, 1 and the day 2 marker, the grid holds three rows per label,
                    // ordered so the difference set comes first, then day 1, then day 2.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to insert chartData table: " + strSQL, false);
                    return resultChartData;
                }
                // now fill in the chart data with the matching amounts from chartWorking
                strSQL = "UPDATE chartData SET amount = (SELECT amount " +
                "FROM chartWorking " +
                "WHERE(chartData.label = chartWorking.label) " +
                "AND(chartData.positionDate = chartWorking.positionDate)) " +
                "WHERE EXISTS(SELECT * " +
                "FROM chartWorking " +
                "WHERE(chartData.label = chartWorking.label) " +
                "AND(chartData.positionDate = chartWorking.positionDate)) ";
                    // Cells with no chartWorking row, such as a label absent on one day, keep
                    // their zero.
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("retrieveComparisonGraphData:Unable to chartData table with amounts: " + strSQL, false);
                    return resultChartData;
                }
                // retrieve the data
                strSQL = "select * from chartData order by ID";
                    using (DataTable theTable = globalHelper.getData(theDB, strSQL))
                    {

                        // build pie chart data for each day 

                        var currentDate = "";
                        var currentValues = new List<double>();
                        var currentLabels = new List<string>();

                        if (globalHelper.tableHasData(theTable))
                        {
                            foreach (DataRow theRow in theTable.Rows)
                            {
                                var thePositionDate = globalHelper.getDBStringValue(theRow["positionDate"]);
                                // The markers play the role of dates here, so each change of
                                // marker starts the next of the three sets.
                                if (!(thePositionDate == currentDate))
                                {
                                    // at least 2nd position date
                                    if (currentDate != "")
                                    {
                                        // add the current pie
                                        chartSeriesData thisSeriesSet = new databaseInvestment.chartSeriesData();
                                        thisSeriesSet.labels = currentLabels;
                                        thisSeriesSet.values = currentValues;
                                        // These sets carry no date text, and dbDate is not
                                        // assigned.
                                        thisSeriesSet.theDate = "";
                                        resultChartData.Add(thisSeriesSet);      
                                    }
                                    // start the new pie set
                                    currentDate = thePositionDate;
                                    currentValues = new List<double>();
                                    currentLabels = new List<string>();

                                }
                                currentValues.Add(globalHelper.getDBDoubleValue(theRow["amount"]));
                                currentLabels.Add(globalHelper.getDBStringValue(theRow["label"]));

                            }
                        }
                        // end of the cursor record set, do final serie
                        if (currentLabels.Count > 0)
                        {
                            // add the current pie
                            chartSeriesData lastSeriesSet = new databaseInvestment.chartSeriesData();
                            lastSeriesSet.labels = currentLabels;
                            lastSeriesSet.values = currentValues;
                            // The final set, day 2 when all three markers are present, is added
                            // here because the loop only flushes on a marker change.
                            lastSeriesSet.theDate = "";
                            resultChartData.Add(lastSeriesSet);

                        }
                        // An empty result is logged here, whereas the timeframe method returns an
                        // empty list without logging.
                        if (resultChartData.Count < 1)
                        {
                            @global.logError("retrieveComparisonGraphData:error retrieving " + strChartType + " chart data for the days:" + strDay1 + " & " + strDay2);

                        }
                        return resultChartData;

                    }

                 

                
            }

        }
    }
  #endregion 
}
