/*
 * Computes daily percentage-return series for the whole portfolio, for each asset class and for
 * each stored benchmark, and turns them into risk statistics and HTML summaries. Each series
 * builder opens its own SQLite connection and stages rows in connection-scoped temporary tables
 * before reading one value per position date into a chartSeriesData. Every series skips the
 * earliest position date of each account, so portfolio, class and benchmark series cover the same
 * dates. The statistics methods read those percentage lists, and the two HTML builders combine the
 * statistics to compare an investment series with one or more benchmark series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using System.Text;

namespace Caldelix
{
  public partial class databaseInvestment
  {

    //==================================  PORTFOLIO ======================================  

    private static string escapeSqlText(string strValue)
    {
      // Doubles each single quote so the value can sit inside a single-quoted SQL literal; a null
      // input returns null, which concatenates as an empty string.
      return strValue?.Replace("'", "''");
    }

    /// <summary>
    /// Returns the portfolio-wide series first, then one series per asset class, each with its date
    /// labels. Pass either both dates or neither: with dates, the window is start inclusive and end
    /// exclusive; without them, strDayRange is the number of days back from today.
    /// </summary>
    public List<chartSeriesData> getPortfolioPerformance(string strDayRange, string strStartDate = null, string strEndDatePlusOne = null)
    {

      // Collects every series for the result, and is also what the early error returns hand back,
      // possibly empty or only partly filled.
      List<chartSeriesData> aryChartSeriesData = new List<chartSeriesData>();
      List<double> aryDouble = new List<double>();
      List<string> aryString = new List<string>();
      string strExtraWhere = "";

      //validate start/end
      if (!((strStartDate == null && strEndDatePlusOne == null) || (strStartDate != null && strEndDatePlusOne != null)))
      {
        // Only one of the two dates was given, so neither windowing rule applies and an empty list
        // is returned.
        @global.logError("getPortfolioPerformance:start date and end date must either both nil or both supplied", true);
        return aryChartSeriesData;
      }

      //create a list of asset classes
      List<string> aryAssetClass = getAssetClass();
      // The temporary tables created below belong to this connection and are gone once it is
      // disposed, so each call builds them again.
      using (SQLiteConnection conn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(false)))
      {
        if (conn == null)
        {
          @global.logError(@"getPortfolioPerformance:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return aryChartSeriesData;
        }

        // performFirstDay
        strSQL = "create temporary table performFirstDay(positionDate text, accountNumber text); ";
        // The create has no IF NOT EXISTS, so it fails if the table is already present on this
        // connection, and the method then returns an empty list.
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getPortfolioPerformance:Unable to create temp table performFirstDay: " + strSQL, false);
          return aryChartSeriesData;
        }
        // Stores the earliest position date of each account. Every series below drops these dates
        // for all accounts; for example, if one account starts on day D1 and another on day D5,
        // both D1 and D5 are left out everywhere.
        strSQL = "insert into performFirstDay(positionDate, accountNumber) select min(positionDate),accountNumber from position group by accountNumber";
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getPortfolioPerformance:Unable to insert 1st days into temp table performFirstDay: " + strSQL, false);
          return aryChartSeriesData;
        }

        // performCalc
        strSQL = "create temporary table performCalc(positionDate text, currentValue real ,priorValue real ,priorPositionDate text); ";
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getPortfolioPerformance:Unable to create temp table performCalc:" + strSQL, false);
          return aryChartSeriesData;
        }

        if (strStartDate != null && strEndDatePlusOne != null)
        {
          // Dates are compared as text, so positionDate must be stored in a format that sorts the
          // same way as time does. The end bound is exclusive, which is why the caller passes the
          // day after the last wanted date.
          strExtraWhere = "pos.positionDate >= '" + escapeSqlText(strStartDate) + "' and pos.positionDate <'" + escapeSqlText(strEndDatePlusOne) + "'";
        }
        else
        {
          // Keeps dates no more than strDayRange days before today. For example, "30" keeps today
          // and the 30 days before it; a date 31 days back gives 31 <= 30, which is false, so it
          // is dropped.
          strExtraWhere = "julianDay(Date('now')) - julianDay(Date(pos.positionDate)) <= cast('" + escapeSqlText(strDayRange) + "' as real)";
        }

        // Writes one row per position date: the summed reported value plus accrued interest as
        // currentValue, the summed prior value as priorValue, and the latest prior-value date,
        // which brackets the cash flows added next.
        strSQL = @"insert into performCalc(positionDate, currentValue ,priorValue ,priorPositionDate) select pos.positionDate "
  + "  ,sum(pos.valueReported + pos.accruedInterest) "
  + "  ,sum(pos.valueReportedPrior) "
          + "  ,max(priorValueDate) "
  + "  from position pos "
  + "  join asset a on pos.assetID = a.ID "
  + "  join assetType atype on a.assetTypeID = atype.ID "
  + "  where  " + strExtraWhere
  + "  and pos.positionDate not in (select distinct positionDate from performFirstDay) "
  + "  group by pos.positionDate "
  + "  order by pos.positionDate ";
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getPortfolioPerformance:Unable to insert portfolio-wide balances: " + strSQL, false);
          return aryChartSeriesData;
        }

        // determine default broker
        strSQL =  "select max(a.brokerID) as broker from position p join account a on p.accountNumber = a.accountNumber";
        // Stays 0 when no account has positions, which sends the switch below to the default
        // branch.
        long lngBrokerID = 0;
        using (DataTable dt0 = globalHelper.getData(conn, strSQL))
        {
          if (globalHelper.tableHasData(dt0))
          {
            lngBrokerID = globalHelper.getDBIntValue(dt0.Rows[0]["broker"]);
          }
        }
        // Picks how fund transfers are read from activity. Every branch adds rows with
        // currentValue 0 and the transfer's cash as priorValue, for the position date whose
        // interval (priorPositionDate, positionDate] holds the trade date, so a transfer raises or
        // lowers that day's base and not its current value.
        switch (lngBrokerID)
        {
          // merrill fund transfers
          case ((long)brokerEnum.Merrill):
          {
            //money in indicated by increase in cash, isPending - yes
            strSQL = @"insert into performCalc(positionDate, currentValue ,priorValue ,priorPositionDate) select p.positionDate "
            + " ,0 "
            + " ,a.cash "
            + " ,p.priorPositionDate "
            + " from activity a "
            + " join performCalc p on a.tradeDate > p.priorPositionDate and a.tradeDate <= p.positionDate "
            + " where a.transactionType = 'FundTransfers' and a.cash > 0 and a.isPending = 1";
            // For this broker, only positive pending transfers count as contributions.
            sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
            if (!sqlResultBool)
            {
              @global.logError("getPortfolioPerformance:Unable to insert portfolio-wide cash flows (Merrill contributions): " + strSQL, false);
              return aryChartSeriesData;
            }

            //money out indicated by decrease in cash, isPending - no
            strSQL = @"insert into performCalc(positionDate, currentValue ,priorValue ,priorPositionDate) select p.positionDate "
            + " ,0 "
            + " ,a.cash "
            + " ,p.priorPositionDate "
            + " from activity a "
            + " join performCalc p on a.tradeDate > p.priorPositionDate and a.tradeDate <= p.positionDate "
            + " where a.transactionType = 'FundTransfers' and a.cash < 0 and a.isPending = 0";
            // For this broker, only negative settled transfers count as withdrawals; any transfer
            // outside these two filters adds nothing.
            sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
            if (!sqlResultBool)
            {
              @global.logError("getPortfolioPerformance:Unable to insert portfolio-wide cash flows (Merrill withdrawals): " + strSQL, false);
              return aryChartSeriesData;
            }
          }
          break;
          default:
          {
            // Every FundTransfers row in an interval counts here, whatever its sign or pending
            // flag.
            strSQL = @"insert into performCalc(positionDate, currentValue ,priorValue ,priorPositionDate) select p.positionDate "
            + " ,0 "
            + " ,a.cash "
            + " ,p.priorPositionDate "
            + " from activity a "
            + " join performCalc p on a.tradeDate > p.priorPositionDate and a.tradeDate <= p.positionDate "
            + " where a.transactionType = 'FundTransfers'";
            sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
            if (!sqlResultBool)
            {
              @global.logError("getPortfolioPerformance:Unable to insert portfolio-wide cash flows (default broker): " + strSQL, false);
              return aryChartSeriesData;
            }
          }
          break;
        }

        // Sums each date's value rows and cash-flow rows together, so the return is (current -
        // (prior + flows)) / (prior + flows) * 100. For example, current 10,500, prior 10,000 and
        // a 200 contribution give 300 / 10,200 * 100 ≈ 2.94. SQLite yields NULL when it divides by
        // zero, and ifnull turns that into 0.
        strSQL = @"select pos.positionDate "
        + " ,ifnull((sum(currentValue) - sum(priorValue)) / sum(priorValue),0) * 100.0 as portfolioReturn "
        + " from performCalc pos "
        + " group by pos.positionDate "
        + " order by pos.positionDate ";

        using (DataTable dt = globalHelper.getData(conn, strSQL))
        {
          if (globalHelper.tableHasData(dt))
          {
            foreach (DataRow dr in dt.Rows)
            {
              // Values and labels are added in pairs, so index i of each list refers to the same
              // date.
              aryDouble.Add(globalHelper.getDBDoubleValue(dr["portfolioReturn"]));
              string strDate = @global.dbDateToPresentation(globalHelper.getDBStringValue(dr["positionDate"]));
              aryString.Add(strDate);
            }
          }
          // add total
          chartSeriesData thisChartSeriesData = new chartSeriesData();

          thisChartSeriesData.values = aryDouble;
          thisChartSeriesData.labels = aryString;
          // theDate holds the series name, not a date; buildPerformanceDescription checks for
          // "portfolio" to word its text.
          thisChartSeriesData.theDate = "portfolio";

          aryChartSeriesData.Add(thisChartSeriesData);

        }

        // temp performance below uses asset position data (table position)

        // create temporary table for performance AFTER total (so first row is total)
        strSQL = @"
    create temporary table IF NOT EXISTS  perfClass(pl REAL ,base REAL , assetID int , positionDate TEXT , pct REAL
    ,class TEXT, valueReported REAL, accruedInterest REAL , cashFlow REAL)
    ";
        // The table is created only if missing and is emptied at the start of each class loop, so
        // one table serves every class.
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getPortfolioPerformance:Unable to create temporary table perfClass: " + strSQL, true);
          return aryChartSeriesData;
        };

        // loop thru asset classes, insert perf into temp, select from temp
        foreach (string assetClass in aryAssetClass)
        {
          // New lists are needed here because the previous series keeps references to the old
          // ones; clearing them instead would empty the series already added.
          aryString = new List<string>();
          aryDouble = new List<double>();

          //blank out temp table for next loop
          strSQL = "delete from perfClass";
          // Without this delete, rows from the previous class would be mixed into this class's
          // series.
          sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
          if (!sqlResultBool)
          {
            @global.logError("getPortfolioPerformance:Unable to deleted old records in temp table perfClass: " + strSQL, false);
            return aryChartSeriesData;
          }

          if (strStartDate != null && strEndDatePlusOne != null)
          {
            // The same window as the portfolio series, so class dates fall inside the same range.
            strExtraWhere = "pos.positionDate >= '" + escapeSqlText(strStartDate) + "' and pos.positionDate <'" + escapeSqlText(strEndDatePlusOne) + "'";
          }
          else
          {
            strExtraWhere = "julianDay(Date('now')) - julianDay(Date(pos.positionDate)) <= cast('" + escapeSqlText(strDayRange) + "' as real)";
          }

          //insert into temp
          strSQL = @"
      insert into perfClass(pl
      , base
      , positionDate,class
      ,valueReported ,accruedInterest ,cashFlow)
      select sum(pos.plUnrealized + ifnull(pos.plDividend,0) +ifnull(pos.plRealized, 0) + ifnull(pos.plInterest, 0)) as pl
      ,sum(ifnull(pos.valueReportedPrior + pos.cashFlow, pos.cost)) as base
      ,pos.positionDate ,atype.class
      ,sum(pos.valueReported) ,sum(pos.accruedInterest) ,sum(pos.cashFlow)
      from position pos
      join asset ass on pos.assetID = ass.ID
      join assetType atype on ass.assetTypeID = atype.ID
      where ifnull(pos.quantity, 0) <> 0
      and aType.class = '" + escapeSqlText(assetClass) + @"'
      and ifnull(pos.flagExcludePerformance,0) <> 1
      and  " + strExtraWhere + @"
      and pos.positionDate not in (select distinct positionDate from performFirstDay)
      group by pos.positionDate, atype.class;
";
          // For each date, pl adds unrealized, dividend, realized and interest P&L, with the last
          // three counted as 0 when null. base is the prior value plus cash flow, falling back to
          // cost when either of the two is null. Zero-quantity positions and positions flagged to
          // be left out of performance are skipped, and so are the first-day dates.
          sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
          if (!sqlResultBool)
          {
            @global.logError("getPortfolioPerformance:Unable to insert perfClass for no cash flow: " + strSQL, false);
            return aryChartSeriesData;
          }

          // update for pct
          strSQL = @"
      update perfClass
      set pct = case when base > 0 then pl / base else 0 end;
";
          // For example, pl 50 on base 1,000 gives 0.05, shown as 5.0 after the select multiplies
          // by 100; a base of zero or below gives 0 instead of a division.
          sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
          if (!sqlResultBool)
          {
            @global.logError("getPortfolioPerformance:Unable to update perfClass for pct change: " + strSQL, false);
            return aryChartSeriesData;
          }

          //select from temp
          strSQL = @"
      select pct * 100.0 as classReturn ,*
      from perfClass
      order by positionDate
      ";
          // store results in an array
          using (DataTable dt = globalHelper.getData(conn, strSQL))
          {
            if (globalHelper.tableHasData(dt))
            {
              foreach (DataRow dr in dt.Rows)
              {
                // The select has one row per date, because the insert groups by date and class for
                // a single class.
                aryDouble.Add(globalHelper.getDBDoubleValue(dr["classReturn"]));
                string strDate = @global.dbDateToPresentation(globalHelper.getDBStringValue(dr["positionDate"]));
                aryString.Add(strDate);
              }
            }

            // add total
            chartSeriesData thisChartSeriesData = new chartSeriesData();

            thisChartSeriesData.values = aryDouble;
            thisChartSeriesData.labels = aryString;
            // The class name becomes the series name, and buildPerformanceBenchmarkClassCompare
            // and buildPerformanceDescription rely on it.
            thisChartSeriesData.theDate = assetClass;

            aryChartSeriesData.Add(thisChartSeriesData);
          }
        }

        if (aryChartSeriesData.Count < 1)
        {
          @global.logError("getPortfolioPerformance:error retrieving portfolio performance for day range:" + strDayRange + ",start:" + strStartDate + ",end:" + strEndDatePlusOne, true);
        }
        return aryChartSeriesData;
      }
    }

    /// <summary>
    /// Returns one series per benchmark name, taking the stored per-date percentage returns as they
    /// are. It uses the same date-window rules and date exclusions as getPortfolioPerformance, so
    /// the dates line up with the portfolio series.
    /// </summary>
    public List<chartSeriesData> getBenchmarkPerformance(string strDayRange, string strStartDate = null, string strEndDatePlusOne = null)
    {

      List<chartSeriesData> aryChartSeriesData = new List<chartSeriesData>();
      List<double> aryDouble = new List<double>();
      List<string> aryString = new List<string>();
      string strExtraWhere = "";

      // custom set dates
      //validate start/end
      if (!((strStartDate == null && strEndDatePlusOne == null) || (strStartDate != null && strEndDatePlusOne != null)))
      {
        @global.logError("getBenchmarkPerformance:start date and end date must either both nil or both supplied", true);
        return aryChartSeriesData;
      }

      //create a list of benchmarks
      List<string> aryBenchmark = getBenchmarkName();
      using (SQLiteConnection conn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(false)))
      {
        if (conn == null)
        {
          @global.logError(@"getBenchmarkPerformance:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return aryChartSeriesData;
        }

        // performFirstDay
        strSQL = "create temporary table performFirstDay(positionDate text, accountNumber text); ";
        // This is a separate connection, so the first-day table has to be rebuilt here.
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getBenchmarkPerformance:Unable to create temp table performFirstDay:" + strSQL, false);
          return aryChartSeriesData;
        }
        strSQL = "insert into performFirstDay(positionDate, accountNumber) select min(positionDate),accountNumber from position group by accountNumber";
        sqlResultBool = globalHelper.executeUpdate(conn, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("getBenchmarkPerformance:Unable to insert 1st days into temp table performFirstDay: " + strSQL, false);
          return aryChartSeriesData;
        }

        // The window clause is rebuilt on each pass using the bp alias for benchmarkPrice.
        foreach (string bench in aryBenchmark)
        {
          aryString = new List<string>();
          aryDouble = new List<double>();

          if (strStartDate != null && strEndDatePlusOne != null)
          {
            strExtraWhere = "bp.positionDate >= '" + escapeSqlText(strStartDate) + "' and bp.positionDate < '" + escapeSqlText(strEndDatePlusOne) + "'";
          }
          else
          {
            strExtraWhere = "julianDay(Date('now')) - julianDay(Date(bp.positionDate)) <= cast('" + escapeSqlText(strDayRange) + "' as real)";
          }

          // Matches a benchmark by name, so if two benchmarks share a name, their prices are
          // merged into one series ordered by date.
          strSQL = @"select bp.positionDate ,bp.pctReturn ,bp.benchmarkID from benchmarkPrice bp "
          + " inner join benchmark ben on bp.benchmarkID = ben.ID  where ben.name = '" + escapeSqlText(bench) + "'   and "
          + strExtraWhere
          + "   and bp.positionDate not in (select distinct positionDate from performFirstDay) "
          + "  order by bp.positionDate ";

          using (DataTable dt = globalHelper.getData(conn, strSQL))
          {
            if (globalHelper.tableHasData(dt))
            {
              foreach (DataRow dr in dt.Rows)
              {
                // pctReturn is read as a percentage, in the same units as the portfolio series.
                aryDouble.Add(globalHelper.getDBDoubleValue(dr["pctReturn"]));
                string strDate = @global.dbDateToPresentation(globalHelper.getDBStringValue(dr["positionDate"]));
                aryString.Add(strDate);
              }
            }
            // add total
            chartSeriesData thisChartSeriesData = new chartSeriesData();

            thisChartSeriesData.values = aryDouble;
            thisChartSeriesData.labels = aryString;
            thisChartSeriesData.theDate = bench;

            aryChartSeriesData.Add(thisChartSeriesData);
          }
        }
        // The list gains one entry per benchmark name, so it can only be empty here when
        // getBenchmarkName returned no names.
        if (aryChartSeriesData.Count < 1)
        {
          @global.logError("getBenchmarkPerformance:error retrieving benchmark performance for day range:" + strDayRange + ",start:" + strStartDate + ",end:" + strEndDatePlusOne, true);
        }

        return aryChartSeriesData;
      }
    }

    /// <summary>
    /// Takes the mean, keeps only the deviations below it, squares and sums them, then divides by
    /// the full count and takes the square root. For example, 2, -2 and 3 have a mean of 1; only -3
    /// is below it, so the result is sqrt(9 / 3) ≈ 1.73.
    /// </summary>
    public double calcSemiDeviation(chartSeriesData perfData)
    {
      // An empty series gives 0 rather than dividing by zero.
      if (perfData.values.Count < 1)
      {
        return 0;
      }

      //average
      double totalAvg = perfData.values.Sum() / perfData.values.Count;

      //subtract average
      var avgPerfData = perfData.values.Select(x => x - totalAvg);

      //2 define negative only
      avgPerfData = avgPerfData.Where(x => x < 0);

      //square
      avgPerfData = avgPerfData.Select(x => Math.Pow(x, 2));

      //divide total data points
      double dblSemiDev = Math.Pow(avgPerfData.Sum() / perfData.values.Count, .5);

      return dblSemiDev;
    }

    /// <summary>
    /// Like calcSemiDeviation, but measures shortfalls below the user's preferred return instead of
    /// the mean, still dividing by the full count. With a preferred return of 0, the values 1, -2
    /// and -1 give sqrt((4 + 1) / 3) ≈ 1.29.
    /// </summary>
    public double calcDownsideDeviation(chartSeriesData perfData)
    {

      if (perfData.values.Count < 1)
      {
        return 0;
      }

      //subtract preferred return
      var avgPerfData = perfData.values.Select(x => x - @global.g_userSetting.dblPreferredReturnPct);

      //2 define negative only
      avgPerfData = avgPerfData.Where(x => x < 0);

      //square
      avgPerfData = avgPerfData.Select(x => Math.Pow(x, 2));

      //divide total data points
      double dblDownsideDev = avgPerfData.Sum() / perfData.values.Count;

      double dblDownsideDevSqrt = Math.Pow(dblDownsideDev, .5);

      return dblDownsideDevSqrt;
    }

    /// <summary>
    /// Chains the percentage returns geometrically and returns the compounded result as a
    /// percentage.
    /// </summary>
    public double calcLinkedRateOfReturn(chartSeriesData perfData)
    {
      if (perfData.values.Count < 1)
      {
        return 0;
      }
      double dblRateOfReturn = 0.0;
      for (int idx = 0; idx < perfData.values.Count; idx++)
      {
        // Each value is a percentage, hence the /100. For example, 10 and then -5 give 1.10 * 0.95
        // - 1 = 0.045, returned as 4.5.
        dblRateOfReturn = (1 + dblRateOfReturn) * (1 + perfData.values[idx] / 100) - 1;
      }
      dblRateOfReturn = dblRateOfReturn * 100;
      return dblRateOfReturn;
    }

    /// <summary>
    /// Chains both members of each pair in step. Unlike calcLinkedRateOfReturn, the inputs are
    /// fractions with no /100, so (0.10, x) followed by (-0.05, y) gives 4.5 for the investment.
    /// </summary>
    public (double inv, double benchmark) calcLinkedRateOfReturnInvestmentAndBenchmark(List<(double dblInvestment, double dblBenchmark)> perfData)
    {
      if (perfData.Count < 1)
      {
        return (0, 0);
      }
      double dblRateOfReturnInvestment = 0.0;
      double dblRateOfReturnBenchmark = 0.0;
      for (int idx = 0; idx < perfData.Count; idx++)
      {
        dblRateOfReturnInvestment = (1 + dblRateOfReturnInvestment) * (1 + perfData[idx].dblInvestment) - 1;
        dblRateOfReturnBenchmark = (1 + dblRateOfReturnBenchmark) * (1 + perfData[idx].dblBenchmark) - 1;
      }
      dblRateOfReturnInvestment = dblRateOfReturnInvestment * 100;
      dblRateOfReturnBenchmark = dblRateOfReturnBenchmark * 100;
      return (dblRateOfReturnInvestment, dblRateOfReturnBenchmark);
    }

    /// <summary>
    /// Simulates a balance starting at 100 that moves by each percentage return, and tracks the
    /// peak and the lowest point since that peak. The deepest peak-to-trough drop is returned as a
    /// negative percentage, or 0 if the balance never falls below a peak.
    /// </summary>
    public double calcMaxDrawdown(chartSeriesData perfData)
    {
      if (perfData.values.Count < 1)
      {
        return 0;
      }

      double dblMaxDrawdown = 0.00;
      // The starting level only scales the arithmetic; the result is a ratio, so any positive
      // start gives the same answer.
      double dblPeak = 100.00;
      double dblTrough = 100.00;
      double dblBalance = 100.00;
      double dblNewBalance = 0;

      foreach (double dblPrice in perfData.values)
      {
        dblNewBalance = dblBalance + (dblBalance * dblPrice) / 100;
        // Only a strictly higher balance starts a new peak. Before resetting, it records the drop
        // of the finished peak-to-trough run if that drop is deeper. A balance equal to the peak
        // goes to the else branch.
        if (dblNewBalance > dblPeak)
        {
          if (Math.Abs((dblTrough - dblPeak) / dblPeak) > Math.Abs(dblMaxDrawdown))
          {
            dblMaxDrawdown = (dblTrough - dblPeak) / dblPeak;
          }
          dblPeak = dblNewBalance;
          dblTrough = dblNewBalance;
        }
        else
        {
          if (dblNewBalance < dblTrough)
          {
            dblTrough = dblNewBalance;
          }
        }
        dblBalance = dblNewBalance;
      }

      // Handles the run that is still open when the series ends. For example, 10, -20 and then 5
      // give 110, 88 and 92.4; 92.4 never beats 110, so the drop is recorded here as (88 - 110) /
      // 110 = -0.2.
      if (Math.Abs((dblTrough - dblPeak) / dblPeak) > Math.Abs(dblMaxDrawdown))
      {
        dblMaxDrawdown = (dblTrough - dblPeak) / dblPeak;
      }

      // Multiplies by 100, so the example above returns -20.
      return (dblMaxDrawdown * 100);
    }

    /// <summary>
    /// Compares the investment's drawdown and downside deviation with the benchmark's using
    /// performanceRiskMultiple, then blends them using the user's drawdown weight. The investment
    /// figures come either from invPerfData or from the two precomputed values; benchPerfData is
    /// always needed.
    /// </summary>
    public (riskResultEnum riskResult, double riskResultMultiple, double downsideRisk)
      calcRiskAgainstBenchmark(chartSeriesData invPerfData, chartSeriesData benchPerfData, double? invDrawdown = null, double? invDownDev = null)
    {
      // Either invPerfData or both precomputed figures must be given; a precomputed value is used
      // in preference to calculating from invPerfData.
      if ((invPerfData == null) && (invDrawdown == null || invDownDev == null))
      {
        @global.logError("calcRiskAgainstBenchmark:when not passing investment performance, you must also pass the investment's drawdown and downside deviation values", true);
        return (riskResult: riskResultEnum.notApplicable, riskResultMultiple: 0, downsideRisk: 0);
      }

      double dblInvestmentDrawdown = 0;
      if (invDrawdown != null)
      {
        dblInvestmentDrawdown = (double) invDrawdown;
      }
      else
      {
        dblInvestmentDrawdown = calcMaxDrawdown(invPerfData);
      }
      double dblBenchmarkDrawdown = calcMaxDrawdown(benchPerfData);
      double dblDrawDownRiskLevel = performanceRiskMultiple(dblInvestmentDrawdown, dblBenchmarkDrawdown);

      double dblInvestmentDownsideDeviation = 0;
      if (invDownDev != null)
      {
        dblInvestmentDownsideDeviation = (double) invDownDev;
      }
      else
      {
        dblInvestmentDownsideDeviation = calcDownsideDeviation(invPerfData);

      }
      double dblBenchmarkDownsideDeviation = calcDownsideDeviation(benchPerfData);
      double dblDownsideDeviationRiskLevel = performanceRiskMultiple(dblInvestmentDownsideDeviation, dblBenchmarkDownsideDeviation);

      // With no drawdown and no downside deviation on either side there is nothing to compare, so
      // notApplicable is returned.
      if (dblInvestmentDrawdown == 0 && dblBenchmarkDrawdown == 0 && dblInvestmentDownsideDeviation == 0 && dblBenchmarkDownsideDeviation == 0)
      {
        return (riskResult: riskResultEnum.notApplicable, riskResultMultiple: 0, downsideRisk: 0);
      }

      //apply drawdown and downside deviation pct settings to drawdown and downside deviation equations
      //weighted average: drawdown pct * draw down risk lvl + (1- drawdown pct) * downside deviation risk
      double dblRiskLevelMultipleWeightedAverage = dblDrawDownRiskLevel * @global.g_userSetting.dblDrawnDownPct + dblDownsideDeviationRiskLevel * (1 - @global.g_userSetting.dblDrawnDownPct);

      //weighted average of the drowdown risk level multiple and downside risk level multiple
      //drawdown pct * drawdown risk + (1- drawdown pct) (downside deviation *-1)
      double dblDownsideRisk = dblInvestmentDrawdown * @global.g_userSetting.dblDrawnDownPct + ( -dblInvestmentDownsideDeviation) * (1 - @global.g_userSetting.dblDrawnDownPct);

      // The blend compares both ratios with a weight w. downsideRisk blends the investment's
      // drawdown (zero or negative) with its negated downside deviation. For example, w = 0.5,
      // drawdown -20 and deviation 4 give -10 + -2 = -12.
      if (dblRiskLevelMultipleWeightedAverage == 1)
      {
        return (riskResult: riskResultEnum.equal, riskResultMultiple: dblRiskLevelMultipleWeightedAverage, downsideRisk: dblDownsideRisk);
      }

      else if (dblRiskLevelMultipleWeightedAverage > 0)
      {
        // Any positive blend other than exactly 1 is classed as higher, and the multiple is
        // returned as an absolute value.
        return (riskResult: riskResultEnum.higher, riskResultMultiple: Math.Abs(dblRiskLevelMultipleWeightedAverage), downsideRisk: dblDownsideRisk);
      }
      else
      {
        return (riskResult: riskResultEnum.lower, riskResultMultiple: Math.Abs(dblRiskLevelMultipleWeightedAverage), downsideRisk: dblDownsideRisk);
      }
    }

    /// <summary>
    /// Builds an HTML paragraph with three parts: overall linked return against the benchmark, the
    /// share of days the investment matched or beat it, and a downside-risk comparison taken from
    /// calcRiskAgainstBenchmark.
    /// </summary>
    public string buildPerformanceDescription(chartSeriesData perfData, chartSeriesData benchmarkData)
    {
      StringBuilder strResult = new StringBuilder("");

      htmlBuilder.textColorENUM greenText = htmlBuilder.textColorENUM.green;
      htmlBuilder.textColorENUM redText = htmlBuilder.textColorENUM.red;
      htmlBuilder h = new htmlBuilder();

      strResult.Append(h.startText(""));

      double dblRateOfReturnInvestment = @global.appDB.calcLinkedRateOfReturn(perfData);
      double dblRateOfReturnBenchmark = @global.appDB.calcLinkedRateOfReturn(benchmarkData);

      //get the number of times the investment did better on a daily basis
      int intMoreDaysThanBenchmark = 0;
      // Compares days by list index, up to the benchmark's length and only where the investment
      // has that index, but the percentage divides by the investment's count. For example, 12
      // winning days out of 20 investment values gives 60.
      for (int idx = 0; idx < benchmarkData.values.Count; idx++)
      {
        if (perfData.values.Count > idx && perfData.values[idx] >= benchmarkData.values[idx])
        {
          intMoreDaysThanBenchmark++;
        }
      }

      //get the percentage of days the investment did better than it's benchmark
      double dblPctDaysMoreThanBenchMark = perfData.values.Count == 0 ? 0 : Math.Round((double) intMoreDaysThanBenchmark / perfData.values.Count * 100, 0);

      // sentence 1
      if (perfData.theDate.ToUpper() == "PORTFOLIO")
      {
        // The series named "portfolio" (matched case-insensitively) gets fixed wording; any other
        // name is treated as an asset class and pluralized.
        strResult.Append("The porfolio had an overall return of " + @global.percentToString(dblRateOfReturnInvestment) + " for this time frame.  That ");
      }
      else
      {
        strResult.Append(assetClassPlural(perfData.theDate) + " had an overall return of " + @global.percentToString(dblRateOfReturnInvestment) + " for this time frame.  That ");
      }

      // At most one of the next three checks matches, since they test equal, greater and less on
      // the same two values.
      if (dblRateOfReturnInvestment == dblRateOfReturnBenchmark)
      {
        strResult.Append("was equal to the " + benchmarkData.theDate + "'s overall return,");
      }

      if (dblRateOfReturnInvestment > dblRateOfReturnBenchmark)
      {
        strResult.Append(h.textColored("beat ", greenText));
        strResult.Append("the " + benchmarkData.theDate + "'s overall return, which was " + @global.percentToString(dblRateOfReturnBenchmark) + ".");
      }

      if (dblRateOfReturnInvestment < dblRateOfReturnBenchmark)
      {
        strResult.Append("was ");
        strResult.Append(h.textColored("lower ", redText));
        strResult.Append("than the " + benchmarkData.theDate + "'s overall return, which was " + @global.percentToString(dblRateOfReturnBenchmark) + ".");
      }

      // sentence 2
      if (dblPctDaysMoreThanBenchMark >= 50)
      {
        // When the day count and the overall return point in different directions, the sentence
        // opens with "However".
        if (dblRateOfReturnInvestment < dblRateOfReturnBenchmark)
        {
          strResult.Append("  However, the " + assetClassPlural(perfData.theDate).ToLower() + " had ");
        }
        else
        {
          strResult.Append("  The " + assetClassPlural(perfData.theDate).ToLower() + " also had ");
        }
        strResult.Append(h.textColored("more", greenText));
        strResult.Append(" days, " + @global.percentToString(dblPctDaysMoreThanBenchMark) + ", when the return was higher than or equal to the benchmark.");
      }
      else
      {
        if (dblRateOfReturnInvestment < dblRateOfReturnBenchmark)
        {
          strResult.Append("  The " + assetClassPlural(perfData.theDate).ToLower() + " also had ");
        }
        else
        {
          strResult.Append("  However, the " + assetClassPlural(perfData.theDate).ToLower() + " had ");
        }

        strResult.Append(h.textColored("fewer", redText));
        strResult.Append(" days, " + @global.percentToString(dblPctDaysMoreThanBenchMark) + ", when the return was higher than the benchmark.");
      }

      //sentence 3

      //downside risk
      var (drawdownLevelResult, drawdownLevelRiskLevelMultiple, downsideRisk) =
        calcRiskAgainstBenchmark(perfData, benchmarkData, null, null);
      // notApplicable occurs only when both drawdowns and both downside deviations are zero.
      if (drawdownLevelResult == riskResultEnum.notApplicable)
      {
        strResult.Append("<br/>\n<br/>\nThe downside risk could not be compared to the benchmark since neither the " + assetClassPlural(perfData.theDate).ToLower() + " nor the benchmark had any negative returns for the period.");
      }
      else
      {
        strResult.Append("<br/>\n<br/>\nAs for the downside risk the " + assetClassPlural(perfData.theDate).ToLower() + " had a ");
        if (drawdownLevelResult == riskResultEnum.lower)
        {
          strResult.Append(h.textColored("lower", greenText));
          // The multiple is turned into a percentage difference; for example, a multiple of 1.25
          // shows as 25. Any result other than lower, including equal, takes the "higher" wording.
          strResult.Append(" downside risk (" + @global.percentToString(downsideRisk) + " which is " + @global.percentToString(Math.Round((drawdownLevelRiskLevelMultiple - 1) * 100, 0)) + " less than the " + benchmarkData.theDate + ").");
        }
        else
        {
          strResult.Append(h.textColored("higher", redText));
          strResult.Append(" downside risk (" + @global.percentToString(downsideRisk) + " which is " + @global.percentToString(Math.Round((drawdownLevelRiskLevelMultiple - 1) * 100, 0)) + " more than the " + benchmarkData.theDate + ").");
        }
      }
      strResult.Append(h.endText());

      return strResult.ToString();
    }
    /// <summary>
    /// Builds an HTML table that ranks the investment series and each benchmark series by linked
    /// return, with a risk label and a description for each row. The investment's drawdown and
    /// downside deviation are computed once and reused for every benchmark comparison.
    /// </summary>
    public string buildPerformanceBenchmarkClassCompare(chartSeriesData perfData, string strClass, List<chartSeriesData> arybenchmarkData)
    {
      Dictionary<string, string> dicTheBench = new Dictionary<string, string>();

      // string is text, double is pct, string is the analysis, string is the benchmark name
      List<(string strInvestment, double dblPct, string strAnalysis, string strBenchmark)> aryColumns =
      new List<(string strInvestment, double dblPct, string strAnalysis, string strBenchmark)>();

      StringBuilder strResult = new StringBuilder("");

      htmlBuilder h = new htmlBuilder();
      strResult.Append(h.startText(""));

      // setup table
      List<htmlBuilder.column> aryTableColDef = new List<htmlBuilder.column>();

      // Four columns in order: name, return, risk label and description, matching the headers
      // appended below.
      aryTableColDef.Add(new htmlBuilder.column(200, htmlBuilder.textAlignment.left));
      aryTableColDef.Add(new htmlBuilder.column(95, htmlBuilder.textAlignment.right));
      aryTableColDef.Add(new htmlBuilder.column(45, htmlBuilder.textAlignment.left));
      aryTableColDef.Add(new htmlBuilder.column(200, htmlBuilder.textAlignment.left));

      strResult.Append(h.table(aryTableColDef));

      using (SQLiteConnection conn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(false)))
      {
        if (conn == null)
        {
          @global.logError("buildPerformanceBenchmarkClassCompare:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return strResult.ToString();
        }
        // investment return
        double dblInvestmentReturn = calcLinkedRateOfReturn(perfData);
        double dblInvestmentDrawdown = calcMaxDrawdown(perfData);
        double dblInvestmentDownsideDeviation = calcDownsideDeviation(perfData);
        // The investment row has no risk label, and its description column reads "your ...
        // investments".
        aryColumns.Add((strInvestment: strClass, dblPct: dblInvestmentReturn, strAnalysis: "", strBenchmark: "your " + strClass.ToLower() + " investments"));

        //read all benchmark titles and descriptions into a dictionary
        strSQL = "select name,information from benchmark order by name";
        using (DataTable dt = globalHelper.getData(conn, strSQL))
        {
          if (globalHelper.tableHasData(dt))
          {
            foreach (DataRow dr in dt.Rows)
            {
              var theName = globalHelper.getDBStringValue(dr["name"]);
              var theInfo = globalHelper.getDBStringValue(dr["information"]);


              // Using the indexer means a repeated name keeps the last description read instead of
              // throwing.
              dicTheBench[theName] = theInfo;
            }
          }
        }

        StringBuilder strAnalysis = new StringBuilder("");
        // Each series name must be a key from the benchmark table; the dictionary indexer throws
        // KeyNotFoundException for a name that is not there.
        foreach (chartSeriesData benchmarkData in arybenchmarkData)
        {
          //benchmark name
          string strBenchmarkDescription = dicTheBench[benchmarkData.theDate];

          //benchmark return
          double dblBenchmarkReturn = calcLinkedRateOfReturn(benchmarkData);

          //benchmark risk
          strAnalysis.Clear();
          // Passing null for the investment series makes calcRiskAgainstBenchmark use the
          // precomputed figures instead of recalculating them for each benchmark.
          var (drawdownLevelResult, drawdownLevelRiskLevelMultiple, downsideRisk) =
            calcRiskAgainstBenchmark(null, benchmarkData, dblInvestmentDrawdown, dblInvestmentDownsideDeviation);
          // Each result maps to a fixed label: higher is shown as a green "lower" and lower as a
          // red "higher"; notApplicable falls to "n/a".
          switch (drawdownLevelResult)
          {
            case riskResultEnum.equal:
            {
              strAnalysis.Append(h.textColored("equal", htmlBuilder.textColorENUM.neutral));
            }
            break;
            case riskResultEnum.higher:
            {
              strAnalysis.Append(h.textColored("lower", htmlBuilder.textColorENUM.green));
            }
            break;
            case riskResultEnum.lower:
            {
              strAnalysis.Append(h.textColored("higher", htmlBuilder.textColorENUM.red));
            }
            break;
            default:
            {
              strAnalysis.Append(h.textColored("n/a", htmlBuilder.textColorENUM.neutral));
            }
            break;
          }

          //store in the array to sort then output as html table
          aryColumns.Add((strInvestment: benchmarkData.theDate, dblPct: dblBenchmarkReturn, strAnalysis: (strAnalysis.ToString()), strBenchmark: strBenchmarkDescription));
        }

        strResult.Append(h.tableHeader("Name"));
        strResult.Append(h.tableHeader("Return"));
        strResult.Append(h.tableHeader("Risk"));
        strResult.Append(h.tableHeader("Description"));
        // Sorts all rows, investment included, from highest to lowest return, so the investment
        // row can land anywhere in the table.
        aryColumns = aryColumns.OrderByDescending(x => x.dblPct).ToList();
        foreach (var thisData in aryColumns)
        {
          // The investment row is found by name, so a benchmark whose name equals strClass would
          // also be shown in bold.
          if (thisData.strInvestment == strClass)
          {
            strResult.Append(h.field(h.bold(thisData.strInvestment), true) + h.field(h.bold(@global.percentToString(thisData.dblPct)), false));
            strResult.Append(h.field(thisData.strAnalysis, false));
            strResult.Append(h.field(h.bold(thisData.strBenchmark), false));
          }

          else
          {
            strResult.Append(h.field(thisData.strInvestment, true) + h.field(@global.percentToString(thisData.dblPct), false));
            strResult.Append(h.field(thisData.strAnalysis, false));
            strResult.Append(h.field(thisData.strBenchmark, false));
          }
        }

        strResult.Append(h.endText());
        return strResult.ToString();
      }
    }
  }
}
