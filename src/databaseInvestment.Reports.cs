/*
 * Reads the file on display (getDatabaseNameAndPath(false), so the sample file while isDemo is
 * set) and turns its positions, month recaps and performance rows into report data: position
 * dates, a day's totals with prior-date and year-to-date comparisons, per-asset grid rows, recap
 * years and records, and per-asset linked returns and correlations. Each public method opens its
 * own connection and, when the open fails, logs and returns false, null, an empty list or a null
 * list. buildDBPerformancePL fills the connection-scoped temp table topBottomPosition, so
 * getCumulativePositionPL, getEquityPerformanceOverSector and calcCorrelation must build it and
 * then read it on the same connection. The shared field strSQL holds each method's current
 * statement and is overwritten on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace Caldelix
{
    public partial class databaseInvestment
    {
        /// <summary>
        /// Refills global.g_aryPositionDate with every position date, oldest first, so the newest
        /// is the last entry.
        /// </summary>
        public bool retrievePositionDates()
        {
            // Cleared before the connection is opened, so a failed open leaves the list empty
            // instead of holding dates from a previously displayed file.
            @global.g_aryPositionDate.Clear();

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("retrievePositionDates:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return false;
                }

                // Sorting the text gives date order because the db form starts with the year, the
                // same form that retrievePositionTotal compares with strYear + "-01-01".
                strSQL = "select distinct positionDate from position order by positionDate";
                using (DataTable dt = globalHelper.getData(theDB, strSQL))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string dbDate = globalHelper.getDBStringValue(dr["positionDate"]);
                        // Each entry keeps the db form for later queries and the presentation form
                        // for display, so callers need not convert again.
                        @global.g_aryPositionDate.Add(new positionDateClass() { dbDate = dbDate, presentationDate = @global.dbDateToPresentation(dbDate) });
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Totals (value with interest) for one date, compared with the prior position date and with
        /// the year-to-date baseline: the last date of the prior year, else the first of this year.
        /// Also sets global.g_YTDWatermark to the year's high and low daily totals up to the date.
        /// Null when the date has no positions.
        /// </summary>
        public positionTotalStruct? retrievePositionTotal(string dbDate)
        {
            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("retrievePositionTotal:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return null;
                }

                // dbDate must start with the four-digit year; the year start built from it bounds
                // the year-to-date rows and the baseline search.
                string strYear = dbDate.Substring(0, 4);
                var dateParams = globalHelper.newDBParameter();
                dateParams.Add("@positionDate", dbDate);
                dateParams.Add("@yearStart", strYear + "-01-01");

                // one row per date of the year so far, plus the prior date and the baseline date
                strSQL = @"
    select positionDate, sum(valueReported + ifnull(accruedInterest, 0)) as theValue, sum(unrealized) as unrealized
    from position
    where positionDate = @positionDate
       or positionDate = (select max(positionDate) from position where positionDate < @positionDate)
       or positionDate = ifnull((select max(positionDate) from position where positionDate < @yearStart)
                               ,(select min(positionDate) from position where positionDate >= @yearStart))
       or (positionDate >= @yearStart and positionDate <= @positionDate)
    group by positionDate
    order by positionDate
    ";
                // An ordinal SortedDictionary keeps the dates in chronological order, which the
                // prior-date, baseline and year-range scans below depend on. Example for dbDate
                // 2024-03-15: keys 2023-12-29 (the baseline), 2024-01-05 through 2024-03-08, and
                // 2024-03-15.
                var dictValue = new SortedDictionary<string, double>(StringComparer.Ordinal);
                double unrealized = 0;
                using (DataTable dt = globalHelper.getData(theDB, strSQL, dateParams))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string thisDate = globalHelper.getDBStringValue(dr["positionDate"]);
                        // theValue already includes accrued interest, while unrealized is kept
                        // only for dbDate itself and stays 0 otherwise.
                        dictValue[thisDate] = globalHelper.getDBDoubleValue(dr["theValue"]);
                        if (thisDate == dbDate)
                        {
                            unrealized = globalHelper.getDBDoubleValue(dr["unrealized"]);
                        }
                    }
                }

                // Rows for other dates do not count: without a row for dbDate itself there is
                // nothing to compare, so the caller gets null.
                if (!dictValue.ContainsKey(dbDate))
                {
                    return null;
                }
                double value = dictValue[dbDate];

                double diffAmount = 0, diffPercent = 0;
                string priorDate = "";
                // The query returns no date after dbDate, and it does return the latest earlier
                // date, so the last key below dbDate is the prior position date. Example: totals
                // 100 on 2024-03-08 and 105 on 2024-03-15 give diffAmount 5 and diffPercent 5.
                var priorDates = dictValue.Keys.Where(x => string.CompareOrdinal(x, dbDate) < 0).ToList();
                if (priorDates.Count > 0)
                {
                    string priorDbDate = priorDates.Last();
                    priorDate = @global.dbDateToPresentation(priorDbDate);
                    diffAmount = value - dictValue[priorDbDate];
                    // A prior total of 0 yields 0 percent instead of a division by zero.
                    diffPercent = dictValue[priorDbDate] != 0 ? diffAmount / dictValue[priorDbDate] * 100 : 0;
                }

                // the baseline is the last date before the year, else the first date of the year
                string baseDbDate = priorDates.Where(x => string.CompareOrdinal(x, strYear + "-01-01") < 0).LastOrDefault()
                    ?? dictValue.Keys.First(x => string.CompareOrdinal(x, strYear + "-01-01") >= 0);
                // The fallback to the first key of the year always finds a date, since dbDate
                // itself is on or after the year start. Example: baseline 90 on 2023-12-29 and
                // value 105 give ytdChangeValue 15 and ytdChangePct about 16.67.
                double ytdChangeValue = value - dictValue[baseDbDate];
                double ytdChangePct = dictValue[baseDbDate] != 0 ? ytdChangeValue / dictValue[baseDbDate] * 100 : 0;

                // Only the dates from the year start through dbDate count, so the baseline or a
                // prior date from the previous year is left out; dbDate is always among them, so
                // Max and Min never see an empty list.
                var yearValues = dictValue.Where(x => string.CompareOrdinal(x.Key, strYear + "-01-01") >= 0).Select(x => x.Value).ToList();
                // Published through the global as a side effect rather than in the return value,
                // so callers that want the watermark must call this method first.
                @global.g_YTDWatermark = new ytdWatermarkStruct(strYear, @global.dbDateToPresentation(baseDbDate), yearValues.Max(), yearValues.Min());

                return new positionTotalStruct(value, diffAmount, diffPercent, unrealized, priorDate, ytdChangeValue, ytdChangePct);
            }
        }

        /// <summary>
        /// Positions summed per asset across accounts: every asset on dbDate, or, with dbDate null,
        /// strAssetID on every date. positionDate stays in db form. pctCategory and pctPortfolio are
        /// percents of the class total and of the day's total.
        /// </summary>
        public List<posGridStruct> retrievePosition(string dbDate, string strAssetID = null)
        {
            // Created up front so a failed open still returns an empty list rather than null.
            var lstPosition = new List<posGridStruct>();

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("retrievePosition:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return lstPosition;
                }

                var posParams = globalHelper.newDBParameter();
                // The "1 = 1" start lets each filter be appended with " and"; with both arguments
                // null every asset on every date is returned. Both values go in as parameters,
                // never as text.
                string strWhere = "1 = 1";
                if (dbDate != null)
                {
                    strWhere += " and pos.positionDate = @positionDate";
                    posParams.Add("@positionDate", dbDate);
                }
                if (strAssetID != null)
                {
                    strWhere += " and pos.assetID = @assetID";
                    posParams.Add("@assetID", strAssetID);
                }

                // Within an asset and date, quantities and values are summed across accounts while
                // prices take the maximum. Class and day totals are computed over all positions of
                // that date whatever the filter, so the percents compare an asset with the whole
                // day even when only one asset is asked for. These totals use valueReported
                // without interest, and a missing asset type falls under '<unknown>' both here and
                // in the class totals so the join still matches.
                strSQL = @"
    select p.*, ifnull(nullif(a.symbol, ''), a.cusip) as symbolCusip, a.name as assetName
    , ifnull(atype.class, '<unknown>') as class, ifnull(atype.name, '<unknown>') as typeName
    , ct.classTotal, dt.dayTotal
    from (select pos.positionDate, pos.assetID, sum(pos.quantity) as quantity, max(pos.price) as price
        , max(pos.pricePrior) as pricePrior, sum(pos.valueReported) as value, sum(pos.valueReportedPrior) as valuePrior
        , sum(pos.unrealized) as unrealized, sum(ifnull(pos.accruedInterest, 0)) as interest
        from position pos where " + strWhere + @"
        group by pos.positionDate, pos.assetID) p
    left join asset a on p.assetID = a.ID
    left join assetType atype on a.assetTypeID = atype.ID
    left join (select pos.positionDate, ifnull(atype.class, '<unknown>') as class, sum(pos.valueReported) as classTotal
        from position pos left join asset a on pos.assetID = a.ID left join assetType atype on a.assetTypeID = atype.ID
        group by pos.positionDate, ifnull(atype.class, '<unknown>')) ct
      on ct.positionDate = p.positionDate and ct.class = ifnull(atype.class, '<unknown>')
    left join (select positionDate, sum(valueReported) as dayTotal from position group by positionDate) dt
      on dt.positionDate = p.positionDate
    order by p.positionDate, atype.positionSort, a.name
    ";
                using (DataTable dt = globalHelper.getData(theDB, strSQL, posParams))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        double value = globalHelper.getDBDoubleValue(dr["value"]);
                        double valuePrior = globalHelper.getDBDoubleValue(dr["valuePrior"]);
                        double classTotal = globalHelper.getDBDoubleValue(dr["classTotal"]);
                        double dayTotal = globalHelper.getDBDoubleValue(dr["dayTotal"]);
                        double price = globalHelper.getDBDoubleValue(dr["price"]);
                        double pricePrior = globalHelper.getDBDoubleValue(dr["pricePrior"]);
                        // Each guard turns a zero divisor into 0. Example: value 1100, valuePrior
                        // 1000 and classTotal 5500 give a change of 100, 10 percent and a 20
                        // percent class share; no prior price gives a price change of 0.
                        lstPosition.Add(new posGridStruct(
                            globalHelper.getDBStringValue(dr["symbolCusip"]),
                            globalHelper.getDBStringValue(dr["assetName"]),
                            globalHelper.getDBDoubleValue(dr["quantity"]),
                            price,
                            value,
                            value - valuePrior,
                            valuePrior != 0 ? (value - valuePrior) / valuePrior * 100 : 0,
                            globalHelper.getDBStringValue(dr["class"]),
                            globalHelper.getDBStringValue(dr["typeName"]),
                            globalHelper.getDBDoubleValue(dr["unrealized"]),
                            classTotal != 0 ? value / classTotal * 100 : 0,
                            dayTotal != 0 ? value / dayTotal * 100 : 0,
                            pricePrior != 0 ? price - pricePrior : 0,
                            globalHelper.getDBDoubleValue(dr["interest"]),
                            globalHelper.getDBStringValue(dr["positionDate"]),
                            globalHelper.getDBIntValue(dr["assetID"])));
                    }
                }
                return lstPosition;
            }
        }

        /// <summary>
        /// "ALL" first, then every year of the month recaps or of the positions, newest first.
        /// </summary>
        public List<string> getSummaryYears()
        {
            // "ALL" is in place before any query, so it is returned even when the file cannot be
            // opened.
            var lstYears = new List<string>() { "ALL" };

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("getSummaryYears:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return lstYears;
                }

                // union drops duplicates, so a year present in both the recaps and the positions
                // is listed once; ordering by the first column descending puts the newest year
                // first.
                strSQL = @"
    select year as theYear from summaryText
    union select strftime('%Y', positionDate) from position
    order by 1 desc
    ";
                using (DataTable dt = globalHelper.getData(theDB, strSQL))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lstYears.Add(globalHelper.getDBStringValue(dr["theYear"]));
                    }
                }
                return lstYears;
            }
        }

        /// <summary>
        /// The month recaps of strYear ("" for every year), newest first. The month with the highest
        /// value is marked 1 and the lowest -1, when they differ.
        /// </summary>
        public List<summaryTableData> getSummaryRecords(string strYear)
        {
            var lstSummary = new List<summaryTableData>();

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("getSummaryRecords:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return lstSummary;
                }

                var summaryParams = globalHelper.newDBParameter();
                // Passing "" makes @year = '' true for every row, which returns the recaps of all
                // years.
                summaryParams.Add("@year", strYear);
                strSQL = @"
    select month, year, textTop, textBottom, textPerformPct, textPerformAmt, amountChange, amountValue
    from summaryText
    where @year = '' or year = @year
    order by year desc, month desc
    ";
                using (DataTable dt = globalHelper.getData(theDB, strSQL, summaryParams))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lstSummary.Add(new summaryTableData(
                            globalHelper.getDBStringValue(dr["month"]),
                            globalHelper.getDBStringValue(dr["year"]),
                            globalHelper.getDBStringValue(dr["textTop"]),
                            globalHelper.getDBStringValue(dr["textBottom"]),
                            globalHelper.getDBStringValue(dr["textPerformPct"]),
                            globalHelper.getDBStringValue(dr["textPerformAmt"]),
                            globalHelper.getDBDoubleValue(dr["amountChange"]),
                            globalHelper.getDBDoubleValue(dr["amountValue"]),
                            0));
                    }
                }

                // Marks are set only when there are at least two recaps and their values differ,
                // so a single month or a flat series gets no high or low.
                if (lstSummary.Count > 1 && lstSummary.Max(x => x.dbValue) != lstSummary.Min(x => x.dbValue))
                {
                    // FindIndex takes the first match in the newest-first order, so when several
                    // months tie for the high or low, the newest one is marked.
                    int idxHigh = lstSummary.FindIndex(x => x.dbValue == lstSummary.Max(y => y.dbValue));
                    int idxLow = lstSummary.FindIndex(x => x.dbValue == lstSummary.Min(y => y.dbValue));
                    var high = lstSummary[idxHigh];
                    high.highLowIndicator = 1;
                    lstSummary[idxHigh] = high;
                    var low = lstSummary[idxLow];
                    low.highLowIndicator = -1;
                    lstSummary[idxLow] = low;
                }
                return lstSummary;
            }
        }

        /// <summary>
        /// Rebuilds the connection's temp table topBottomPosition: one row per asset and position
        /// date between the two dates (both included), pl summed across accounts, pct = pl / base as
        /// a fraction. assetID null means every asset.
        /// </summary>
        bool buildDBPerformancePL(SQLiteConnection theDB, string dbDateStart, string dbDateEnd, string assetID)
        {
            // A temp table belongs to its connection and disappears when it closes; "if not
            // exists" followed by delete lets the table be rebuilt on a connection that already
            // holds one from an earlier call.
            strSQL = @"
    create temp table if not exists topBottomPosition(assetID INTEGER, symbolCusip TEXT, assetName TEXT, sector TEXT
    , assetClass TEXT, positionDate TEXT, pl REAL, base REAL, pct REAL, cashFlow REAL);
    delete from topBottomPosition;
    ";
            if (!globalHelper.executeUpdate(theDB, strSQL))
            {
                @global.logError("buildDBPerformancePL:Unable to create temporary table topBottomPosition: " + strSQL);
                return false;
            }

            var plParams = globalHelper.newDBParameter();
            plParams.Add("@dateStart", dbDateStart);
            plParams.Add("@dateEnd", dbDateEnd);
            // The asset filter and its parameter are added only when an asset is given; otherwise
            // every asset in the range is loaded.
            string strWhereAsset = "";
            if (assetID != null)
            {
                strWhereAsset = " and pos.assetID = @assetID";
                plParams.Add("@assetID", assetID);
            }

            // pl adds the four profit parts, each null counted as 0. base is the prior value plus
            // cash flow, falling back to cost when either is null. Positions with assetID 0 or
            // below, flagged ones and those without an asset row are left out. Example: prior
            // 1000, cash flow 200 and pl 60 give base 1200 and pct 0.05; a base of 0 or less gives
            // pct 0.
            strSQL = @"
    insert into topBottomPosition(assetID, symbolCusip, assetName, sector, assetClass, positionDate, pl, base, cashFlow)
    select pos.assetID, ifnull(nullif(a.symbol, ''), a.cusip), a.name, ifnull(a.sector, ''), ifnull(atype.class, '<unknown>')
    , pos.positionDate
    , sum(ifnull(pos.plUnrealized, 0) + ifnull(pos.plDividend, 0) + ifnull(pos.plRealized, 0) + ifnull(pos.plInterest, 0))
    , sum(ifnull(pos.valueReportedPrior + pos.cashFlow, pos.cost))
    , sum(ifnull(pos.cashFlow, 0))
    from position pos
    join asset a on pos.assetID = a.ID
    left join assetType atype on a.assetTypeID = atype.ID
    where pos.assetID > 0 and ifnull(pos.flagExcludePerformance, 0) <> 1
    and pos.positionDate >= @dateStart and pos.positionDate <= @dateEnd" + strWhereAsset + @"
    group by pos.assetID, pos.positionDate;
    update topBottomPosition set pct = case when base > 0 then pl / base else 0 end;
    ";
            if (!globalHelper.executeUpdate(theDB, strSQL, plParams))
            {
                @global.logError("buildDBPerformancePL:Unable to fill temporary table topBottomPosition: " + strSQL);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Per asset over the dates (both included): pl summed, pct the linked daily return as a
        /// fraction. strAssetID null means every asset. Empty on failure.
        /// </summary>
        Dictionary<long, cumulativePositionPLStruct> getCumulativePositionPL(SQLiteConnection theDB, string dbDateStart, string dbDateEnd, string strAssetID)
        {
            var dictPL = new Dictionary<long, cumulativePositionPLStruct>();

            // A failed build returns the empty dictionary, which the caller cannot tell apart from
            // a range with no rows.
            if (!buildDBPerformancePL(theDB, dbDateStart, dbDateEnd, strAssetID))
            {
                return dictPL;
            }

            strSQL = "select * from topBottomPosition order by assetID, positionDate";
            using (DataTable dt = globalHelper.getData(theDB, strSQL))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    long assetID = globalHelper.getDBIntValue(dr["assetID"]);
                    // The first row of an asset starts a new entry with pl and pct at 0, which
                    // leaves the compounding below neutral.
                    if (!dictPL.TryGetValue(assetID, out cumulativePositionPLStruct pl))
                    {
                        pl = new cumulativePositionPLStruct(globalHelper.getDBStringValue(dr["assetName"]), globalHelper.getDBStringValue(dr["symbolCusip"])
                            , globalHelper.getDBStringValue(dr["sector"]), globalHelper.getDBStringValue(dr["assetClass"]), 0, 0, assetID);
                    }
                    pl.pl += globalHelper.getDBDoubleValue(dr["pl"]);
                    // Daily fractions are linked by compounding. Example: 0.10 and then -0.05 give
                    // 1.10 × 0.95 - 1 = 0.045, not the plain sum 0.05.
                    pl.pct = (1 + pl.pct) * (1 + globalHelper.getDBDoubleValue(dr["pct"])) - 1;
                    // The running total is written back under the asset's key, storing a new entry
                    // on its first row and the updated sums afterwards.
                    dictPL[assetID] = pl;
                }
            }
            return dictPL;
        }

        /// <summary>
        /// Per equity with a sector benchmark, over the last strDayRange days: its linked return, the
        /// sector benchmark's linked return on the same dates, and the difference (percents).
        /// </summary>
        public List<performanceEquityOverSectorClass> getEquityPerformanceOverSector(string strDayRange)
        {
            var lstResult = new List<performanceEquityOverSectorClass>();

            // Parsed with the invariant culture, so "30" means 30 days and a fraction such as
            // "7.5" is accepted; text that does not parse is logged and yields an empty list.
            if (!double.TryParse(strDayRange, NumberStyles.Float, CultureInfo.InvariantCulture, out double dayRange))
            {
                @global.logError("getEquityPerformanceOverSector:invalid day range of " + strDayRange, false);
                return lstResult;
            }

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("getEquityPerformanceOverSector:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return lstResult;
                }

                // The range runs from today minus dayRange to "2100-01-01", which serves as an
                // open end for the text comparison.
                if (!buildDBPerformancePL(theDB, @global.DateToDBDate(DateTime.Now.AddDays(-dayRange)), "2100-01-01", null))
                {
                    return lstResult;
                }

                // Only equities whose sector text matches a sector with a benchmark are kept; an
                // empty or unmatched sector drops the asset. A date without a benchmark price
                // counts as a 0 return, and pctReturn is divided by 100 to match the fractions in
                // pct.
                strSQL = @"
    select t.assetID, t.symbolCusip, t.assetName, t.sector, t.pct, ifnull(bp.pctReturn, 0) / 100.0 as pctBenchmark
    from topBottomPosition t
    join sector sec on t.sector = sec.name
    left join benchmarkPrice bp on bp.benchmarkID = sec.benchmarkID and bp.positionDate = t.positionDate
    where t.assetClass = 'Equity' and sec.benchmarkID is not null
    order by t.assetName, t.assetID, t.positionDate
    ";
                using (DataTable dt = globalHelper.getData(theDB, strSQL))
                {
                    // GroupBy keeps the order in which assets first appear, so results follow the
                    // asset name order, and each group keeps its rows in date order.
                    foreach (var asset in dt.Rows.Cast<DataRow>().GroupBy(x => globalHelper.getDBIntValue(x["assetID"])))
                    {
                        var perf = calcLinkedRateOfReturnInvestmentAndBenchmark(asset.Select(x =>
                            (globalHelper.getDBDoubleValue(x["pct"]), globalHelper.getDBDoubleValue(x["pctBenchmark"]))).ToList());
                        DataRow first = asset.First();
                        lstResult.Add(new performanceEquityOverSectorClass()
                        {
                            symbol = globalHelper.getDBStringValue(first["symbolCusip"]),
                            name = globalHelper.getDBStringValue(first["assetName"]),
                            sector = globalHelper.getDBStringValue(first["sector"]),
                            assetID = asset.Key.ToString(),
                            perfInv = perf.inv,
                            perfSector = perf.benchmark,
                            perfDiff = perf.inv - perf.benchmark
                        });
                    }
                }
                return lstResult;
            }
        }

        /// <summary>
        /// Per asset, the correlation of its daily returns with the portfolio's and with its class's
        /// (from getPortfolioPerformance, on the dates both have). The summary holds the average
        /// against the portfolio under "portfolio" and the average against each class under the
        /// class name. Dates as in getPortfolioPerformance; a null list on failure.
        /// </summary>
        public (List<performanceDiversificationClass> correlationList, SortedDictionary<string, double> summary) calcCorrelation(string strDayRange, string strStartDate = null, string strEndDatePlusOne = null)
        {
            var summary = new SortedDictionary<string, double>();

            // The explicit dates must be given together or not at all; a mixed call is logged and
            // returns a null list.
            if (!((strStartDate == null && strEndDatePlusOne == null) || (strStartDate != null && strEndDatePlusOne != null)))
            {
                @global.logError("calcCorrelation:start date and end date must either both nil or both supplied", true);
                return (null, summary);
            }

            string dbDateStart, dbDateEnd;
            if (strStartDate != null)
            {
                // The end is given as the day after the last one, so one day is taken off to make
                // the range inclusive. Example: start 2024-01-01 with end 2024-04-01 covers
                // 2024-01-01 through 2024-03-31.
                DateTime? endPlusOne = @global.DBDateToDate(strEndDatePlusOne);
                if (endPlusOne == null)
                {
                    return (null, summary);
                }
                dbDateStart = strStartDate;
                dbDateEnd = @global.DateToDBDate(((DateTime)endPlusOne).AddDays(-1));
            }
            else
            {
                // The day range is parsed only when no explicit dates are given, so it is ignored
                // whenever both dates are supplied.
                if (!double.TryParse(strDayRange, NumberStyles.Float, CultureInfo.InvariantCulture, out double dayRange))
                {
                    @global.logError("calcCorrelation:invalid day range of " + strDayRange, false);
                    return (null, summary);
                }
                dbDateStart = @global.DateToDBDate(DateTime.Now.AddDays(-dayRange));
                dbDateEnd = "2100-01-01";
            }

            // Called with the same arguments, and so for the same dates, before this method opens
            // its own connection; its series are found by theDate, either "portfolio" or a class
            // name.
            List<chartSeriesData> portfolioPerformance = getPortfolioPerformance(strDayRange, strStartDate, strEndDatePlusOne);

            using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
            {
                if (theDB == null)
                {
                    @global.logError("calcCorrelation:Unable to open db to " + getDatabaseNameAndPath(false), true);
                    return (null, summary);
                }

                if (!buildDBPerformancePL(theDB, dbDateStart, dbDateEnd, null))
                {
                    return (null, summary);
                }

                var correlationList = new List<performanceDiversificationClass>();
                // Ordering by asset name makes the result list follow name order, while the
                // ordering by date keeps each asset's daily returns in date order.
                strSQL = "select * from topBottomPosition order by assetName, assetID, positionDate";
                using (DataTable dt = globalHelper.getData(theDB, strSQL))
                {
                    foreach (var asset in dt.Rows.Cast<DataRow>().GroupBy(x => globalHelper.getDBIntValue(x["assetID"])))
                    {
                        DataRow first = asset.First();
                        string assetClass = globalHelper.getDBStringValue(first["assetClass"]);
                        // daily return in percent, keyed by the presentation date the series use
                        var assetReturns = asset.ToDictionary(x => @global.dbDateToPresentation(globalHelper.getDBStringValue(x["positionDate"])),
                            x => globalHelper.getDBDoubleValue(x["pct"]) * 100);
                        // Find returns null when no series has that name, and
                        // correlationWithSeries turns a null series into 0.
                        correlationList.Add(new performanceDiversificationClass()
                        {
                            name = globalHelper.getDBStringValue(first["assetName"]),
                            symbolCusip = globalHelper.getDBStringValue(first["symbolCusip"]),
                            sector = globalHelper.getDBStringValue(first["sector"]),
                            assetClass = assetClass,
                            assetID = (int)asset.Key,
                            correlationPortfolio = correlationWithSeries(assetReturns, portfolioPerformance.Find(x => x.theDate == "portfolio")),
                            correlationClass = correlationWithSeries(assetReturns, portfolioPerformance.Find(x => x.theDate == assetClass))
                        });
                    }
                }

                // With no assets the summary stays empty. The averages include the 0 given to
                // assets with fewer than two shared dates.
                if (correlationList.Count > 0)
                {
                    summary["portfolio"] = correlationList.Average(x => x.correlationPortfolio);
                    foreach (var classGroup in correlationList.GroupBy(x => x.assetClass))
                    {
                        // Each class name holds the average correlation of its own assets against
                        // that class's series.
                        summary[classGroup.Key] = classGroup.Average(x => x.correlationClass);
                    }
                }
                return (correlationList, summary);
            }
        }

        /// <summary>
        /// Pearson correlation of the asset's returns with a series on the dates both have; 0 when
        /// there is no series, fewer than two shared dates, or no variation.
        /// </summary>
        private static double correlationWithSeries(Dictionary<string, double> assetReturns, chartSeriesData series)
        {
            if (series == null)
            {
                return 0;
            }
            var pairs = new List<(double x, double y)>();
            // Walks labels and values together up to the shorter list, keeping only the dates for
            // which the asset also has a return.
            for (int idx = 0; idx < series.labels.Count && idx < series.values.Count; idx++)
            {
                if (assetReturns.TryGetValue(series.labels[idx], out double assetReturn))
                {
                    pairs.Add((assetReturn, series.values[idx]));
                }
            }
            // A correlation needs at least two pairs; with fewer the result is 0.
            if (pairs.Count < 2)
            {
                return 0;
            }
            double avgX = pairs.Average(p => p.x);
            double avgY = pairs.Average(p => p.y);
            // The sums are not divided by the count, because the count cancels out in the final
            // ratio. Example: x 1, 2, 3 and y 2, 4, 6 give a covariance of 4 and variances of 2
            // and 8, so r = 4 / √16 = 1.
            double covariance = pairs.Sum(p => (p.x - avgX) * (p.y - avgY));
            double varianceX = pairs.Sum(p => Math.Pow(p.x - avgX, 2));
            double varianceY = pairs.Sum(p => Math.Pow(p.y - avgY, 2));
            // A constant series has no variation, so 0 is returned instead of dividing by zero.
            if (varianceX == 0 || varianceY == 0)
            {
                return 0;
            }
            return covariance / Math.Sqrt(varianceX * varianceY);
        }
    }
}
