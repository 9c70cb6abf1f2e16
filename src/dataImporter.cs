/*
 * Runs a multi-stage import into the investment SQLite database, paced by a timer, and then
 * derives prices, performance, profit and loss and monthly narrative text from the imported
 * positions and activity. startImport shows the progress window and starts a dispatcher timer.
 * Each tick calls the subclass's processNextImportStage until it reports completion or the user
 * cancels, after which importDone reloads the application's data. Two public chains do the
 * database work: processPositions handles one position date's benchmark prices, rule-linked prices
 * and reported and prior-day values, and performImportAnalysis classifies activity, summarises
 * each trade date, computes position profit and loss and writes a recap per month. Each database
 * method opens its own connection, does its work in temporary tables on that connection, and
 * shares the strSQL, sqlArg and sqlResultBool scratch fields, returning false at the first failed
 * statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

using Microsoft.Win32;
using System.Diagnostics;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data.SQLite;

namespace Caldelix
{
  /// <summary>
  /// Base importer. A subclass supplies fileDialogFilter and processNextImportStage, and this class
  /// supplies the progress window, the stage timer and the SQL that turns imported rows into
  /// prices, performance and summaries. One instance keeps the stage state (intStage,
  /// strStageDescription, aryFileName) alive between timer ticks, so a run must use the same
  /// instance from startImport through importDone.
  /// </summary>
  public class dataImporter
  {
    /// <summary>
    /// Database object passed to the constructor. generateSummaryRecords uses it for performance
    /// series, linked rates of return and benchmark risk, while the SQL steps open their
    /// connections through global.appDB instead.
    /// </summary>
    protected databaseInvestment theAppDB;

    /// <summary>
    /// createActivitySummary filters on this same value, -1, written there as a literal, when it
    /// turns withdrawals against this asset into fee rows of the non-trade summary.
    /// </summary>
    public const Int64 ASSETID_CASHADJ = -1;
    public const Int64 ASSETID_CASH = -2;


    /// <summary>
    /// Scratch SQL text reused by every method. Each step overwrites it, so its value only holds
    /// until the next statement is built; ytdGainLossVerbiage also overwrites it while
    /// generateSummaryRecords is running.
    /// </summary>
    public String strSQL = "";
    /// <summary>
    /// Result of the most recent executeUpdate. Every step checks it immediately after the call and
    /// returns false (or logs and moves on) when it is false, so a stale value is never read.
    /// </summary>
    public Boolean sqlResultBool = false;
    /// <summary>
    /// Named parameters for the next statement. Every parameterized call clears it first, so a
    /// parameter left over from an earlier statement never reaches a later one, and the shared
    /// dictionary is not safe to use from two calls at once.
    /// </summary>
    public Dictionary<string, Object> sqlArg = globalHelper.newDBParameter();

    string _strStageDescription = "";
    /// <summary>
    /// Stage text shown to the user. Assigning it also writes the import window's status label, so,
    /// like any WPF control access, it has to happen on the thread that owns winImport; the timer
    /// ticks arrive there.
    /// </summary>
    public string strStageDescription
    {
      get
      {
        return _strStageDescription;
      }
      set
      {
        _strStageDescription = value;
        winImport.theStatusLabel.Content = _strStageDescription;
      }
    }
    /// <summary>
    /// Stage counter reset to 0 by initializeImport; how it advances is left to the subclass's
    /// processNextImportStage.
    /// </summary>
    public Int32 intStage = 0;
    public string pathDoc = "";
    /// <summary>
    /// Paths chosen in getFileToImport; stays an empty array until the user confirms the dialog.
    /// </summary>
    public string[] aryFileName = new string[0];

    /// <summary>
    /// Produces the wording in the monthly recaps and in the year-to-date sentence: synonyms,
    /// graded terms picked by a number, transition sentences and dependent clauses.
    /// </summary>
    nlGenerator textGenerator = new nlGenerator();

    /// <summary>
    /// Progress window created with the importer. initializeImport shows it, timerImport_Tick polls
    /// its isButtonClicked flag on every tick, and importDone swaps its Cancel and Done buttons.
    /// </summary>
    protected WindowImport winImport = new WindowImport();
    /// <summary>
    /// Paces the stages. A DispatcherTimer raises Tick on the dispatcher of the thread that created
    /// it, so stage work, status updates and window changes all run on the UI thread one at a time.
    /// </summary>
    DispatcherTimer timerImport = new DispatcherTimer();

    /// <summary>
    /// Keeps the database object. The window and timer already exist from the field initializers,
    /// so the importer has to be constructed on a thread that can own WPF windows.
    /// </summary>
    public dataImporter(databaseInvestment theDB)
    {
      theAppDB = theDB;
    }


    /// <summary>
    /// Prepares a run: resets the stage counter and status, logs the start, then centres, registers
    /// and shows the progress window. startImport only goes on to start the timer when this returns
    /// true, so an override can return false to cancel the run before any stage executes.
    /// </summary>
    public virtual Boolean initializeImport()
    {
      intStage = 0;
      strStageDescription = "starting import...";
      global.logActivity("starting import");

      winImport.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      // Registering the window with the menu manager lets the rest of the application list it
      // alongside its other open windows.
      global.theWindowMenuManager.addWindow(winImport);
      winImport.Show();

      return true;
    }


    /// <summary>
    /// Called once per timer tick with the timer paused. An override does one unit of work and
    /// returns true only when all stages are finished, which makes timerImport_Tick call
    /// importDone; false restarts the timer for another tick. The base version logs that it must be
    /// overridden and returns false.
    /// </summary>
    public virtual Boolean processNextImportStage()
    {
      global.logError("processNextImportStage MUST be overridden!!", true);

      return false;
    }

    /// <summary>
    /// Supplies the OpenFileDialog filter string used by getFileToImport. The base version logs an
    /// error and gives an empty filter.
    /// </summary>
    public virtual String fileDialogFilter()
    {
      global.logError("fileDialogFilter MUST be overridden!!", true);

      return "";
    }

    /// <summary>
    /// Runs the position steps for one date in a fixed order and stops at the first failure. Linked
    /// prices are written before reported values because updatePositionReportedValues copies
    /// position.value into any null valueReported, and that value is what updatePositionLinkedPrice
    /// has just recalculated.
    /// </summary>
    public Boolean processPositions(string positionDate)
    {
      if (!getBenchmarkPrices())
      {
        return false;
      }

      if (!updatePositionLinkedPrice(positionDate))
      {
        return false;
      }

      if (!updatePositionReportedValues(positionDate))
      {
        return false;
      }
      return true;

    }

    /// <summary>
    /// Fills valueReported and links each position on strPositionDate to the previous snapshot.
    /// Reported value comes from cost where a valuation rule says so and from value otherwise;
    /// these two updates touch every position with a null valueReported, not only those on
    /// strPositionDate. Then, when an earlier position date exists, positions on this date receive
    /// the prior date, prior reported value and prior price, holdings that vanished since then are
    /// re-added at zero value, and new positions get the prior date only.
    /// </summary>
    public Boolean updatePositionReportedValues(string strPositionDate)
    {
      // A fresh connection per call. The priorDay temporary table created below exists only on
      // this connection and disappears when the using block disposes it, so a later call can
      // create it again.
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError("updatePositionReportedValues:Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        // A position is valued at cost when its account and its asset's type both appear in one
        // valuationRule row flagged isValuedAtCost. Only rows whose valueReported is still null
        // change, so values already reported for a position are kept.
        string ruleSQL = @"update position set valueReported = position.cost " +
                  @"where valueReported is null " +
                  @"and position.ID  in (select pos.ID from position as pos " +
                                       @"inner join asset  as a on pos.assetID = a.ID " +
                                       @"inner join valuationRule as vRule on pos.accountNumber = vRule.accountNumber " +
                                                                          @"and a.assetTypeID =vRule.AssetTypeID " +
                                       @"where vRule.isValuedAtCost = 1) ";
        sqlResultBool = globalHelper.executeUpdate(theDB, ruleSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionReportedValue:Unable to update reported value using rules", false);
          return false;
        }

        // Every position still without a reported value takes its market value. Running after the
        // rule step means cost-valued rows are already filled and are not overwritten here.
        string remainingSQL = "update position set valueReported = position.value where valueReported is null ";
        sqlResultBool = globalHelper.executeUpdate(theDB, remainingSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionReportedValue:Unable to update remaining reported value", false);
          return false;
        }

        // Set the prior day values
        string priorDaySQL = "select max(DATE(position.positionDate)) as priorDay from position where position.positionDate < Date(" + sqlText(strPositionDate) + ")";
        // The prior day is the latest position date strictly before strPositionDate across all
        // accounts: with snapshots on days 3, 8 and 10 and strPositionDate on day 10 it is day 8.
        // With no earlier snapshot strPriorDay stays empty and every prior-day step below is
        // skipped.
        DataTable ptable = globalHelper.getData(theDB, priorDaySQL);
        String strPriorDay = "";
        if (globalHelper.tableHasData(ptable))
        {
          strPriorDay = globalHelper.getDBStringValue(ptable.Rows[0]["priorDay"]);
        }

        //Set value reported prior, current date
        if (strPriorDay != "")
        {
          // Holds the prior day's positions so they can be matched to this date's positions on
          // assetID and accountNumber.
          string createSQL = "create temporary table priorDay(assetID int ,accountNumber text, valueReported REAL, price REAL"
          + " ,securityNumber text ,symbol text ,cusip text ,assetName text , accountName text ,accountID int ) ";
          sqlResultBool = globalHelper.executeUpdate(theDB, createSQL);
          if (!sqlResultBool)
          {
            global.logError("updatePositionReportedValue:Unable to create temp table", false);
            return false;
          }
          // Copies the prior snapshot with accrued interest folded into valueReported (null
          // interest counts as 0), so the prior value compared against this date includes
          // interest: 10,000 reported plus 150 accrued is stored as 10,150.
          string insertSQL = "insert into priorDay(assetID,accountNumber, valueReported ,price ,securityNumber ,symbol ,cusip ,assetName, accountName ,accountNumber ,accountID)"
          + " select assetID,accountNumber, valueReported+ ifnull(accruedInterest,0) ,price ,securityNumber ,symbol ,cusip ,assetName, accountName ,accountNumber ,accountID from position"
          + " where  Date(positionDate) = Date(@priorDay) ";
          sqlArg.Clear();
          sqlArg.Add("@priorDay", strPriorDay);
          sqlResultBool = globalHelper.executeUpdate(theDB, insertSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("updatePositionReportedValue:Unable to insert prior day value into temp table", false);
            return false;
          }

            //update positions that were in the prior day
            string updateSQL = @"UPDATE position " +
                                  @"SET priorValueDate = DATE(@priorDay) " +
                                @"   ,valueReportedPrior = (SELECT valueReported " +
                                                              @"FROM priorDay " +
                                                             @"WHERE (position.assetID = priorDay.assetID) " +
                                                               @"AND (position.accountNumber = priorDay.accountNumber)) " +
                                @"   ,pricePrior = (SELECT price " +
                                                     @"FROM priorDay " +
                                                    @"WHERE (position.assetID = priorDay.assetID) " +
                                                      @"AND (position.accountNumber = priorDay.accountNumber)) " +
                                @"WHERE   Date(position.positionDate) = DATE(@positionDate) " +
                                        @"and EXISTS (SELECT * " +
                                                    @"FROM priorDay " +
                                                   @"WHERE (position.assetID = priorDay.assetID) " +
                                                     @"AND (position.accountNumber = priorDay.accountNumber)) ";
            // Positions on this date that also existed on the prior day, matched on the same
            // assetID and accountNumber, get priorValueDate, valueReportedPrior and pricePrior
            // from it. The EXISTS clause leaves unmatched positions untouched, so their prior
            // fields stay null for the new-position step further down.
            sqlArg.Clear();
            sqlArg.Add("@priorDay", strPriorDay);
            sqlArg.Add("@positionDate", strPositionDate);
            sqlResultBool = globalHelper.executeUpdate(theDB, updateSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("updatePositionReportedValue:Unable to the current day with the prior day values", false);
              return false;
            }

            //Remove positions still in the position table
            string delTempSQL = @"delete from priorDay " +
  @"WHERE EXISTS (SELECT * " +
                @"FROM position " +
                @"WHERE (priorDay.assetID = position.assetID) " +
                @"AND (priorDay.accountNumber = position.accountNumber) " +
                @"AND Date(position.positionDate) = DATE(@positionDate)) ";
            // After this delete, priorDay keeps only holdings that were present on the prior day
            // but are absent from this date's snapshot for the same asset and account.
            sqlArg.Clear();
            sqlArg.Add("@positionDate", strPositionDate);
            sqlResultBool = globalHelper.executeUpdate(theDB, delTempSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("updatePositionReportedValue:Unable to the remove temp records for securities still in position", false);
              return false;
            }

            //Add the records back for securities not in the position file
            string insertBackSQL = @"insert into position(securityNumber ,symbol ,cusip ,assetID ,assetName, accountName ,accountNumber, valueReported ,price ,positionDate , priorValueDate,valueReportedPrior ,pricePrior ,accountID) " +
@"select securityNumber ,symbol ,cusip ,assetID ,assetName, accountName ,accountNumber ,0 ,0 ,Date(@positionDate) , DATE(@priorDay) ,valueReported ,price ,accountID from priorDay where valueReported <> 0  ";
            // Each vanished holding with a nonzero prior value is re-added on this date with value
            // and price 0 and its prior value and price carried over, so profit and loss and the
            // monthly valuation change see a drop to zero instead of a holding that silently
            // disappears. Holdings that were already worth 0 on the prior day are not re-added.
            sqlArg.Clear();
            sqlArg.Add("@positionDate", strPositionDate);
            sqlArg.Add("@priorDay", strPriorDay);
            sqlResultBool = globalHelper.executeUpdate(theDB, insertBackSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("updatePositionReportedValue:Unable to the add remaining temp records for securities not in position", false);
              return false;
            }
          
          //new postition
          strSQL = @"
      update position
      set priorValueDate = Date(@priorDay)
      where positionDate = Date(@positionDate) and priorValueDate is null
      ";
          // Positions with no prior-day match are new on this date. They still receive
          // priorValueDate, because updatePositionPL only counts activity whose trade date is
          // after priorValueDate, and a null there would exclude all of their activity.
          sqlArg.Clear();
          sqlArg.Add("@priorDay", strPriorDay);
          sqlArg.Add("@positionDate", strPositionDate);
          sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("updatePositionReportedValue:Unable to update the prior day for new positions", false);
            return false;
          }
        }
        // Reached whether or not a prior day was found; without one, only the reported values were
        // filled.
        global.logActivity("Calculated reported value for positions on " + global.dbDateToMonthAndDay(strPositionDate));
        return true;
      }
    }

    /// <summary>
    /// Recomputes price, value and unrealized gain for positions on strPositionDate whose asset has
    /// a priceRule. The price follows a benchmark symbol's closing price relative to the rule's
    /// base, anchored on the rule's cost: gains are scaled by profitFactor percent, and losses can
    /// be absorbed up to lossLimit percent of the base. A missing closing price is logged and that
    /// rule skipped without failing the call.
    /// </summary>
    public Boolean updatePositionLinkedPrice(string strPositionDate)
    {
      Boolean benchmarkUtilized = false;

      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError("updatePositionLinkedPrice:Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        // Distinct rule rows whose asset is held on this date in any account; the date is quoted
        // through sqlText.
        strSQL = @"
    select distinct pRule.*
    from priceRule pRule inner
    join position pos on pRule.assetID = pos.assetID
    where pos.positionDate = Date(" + sqlText(strPositionDate) + @")
    ";
        DataTable dtbl = globalHelper.getData(theDB, strSQL);
        // Only when at least one rule applies does the method count the date as using linked
        // pricing.
        if (globalHelper.tableHasData(dtbl))
        {
          benchmarkUtilized = true;

          //Updated linked pricing data
          foreach (DataRow row in dtbl.Rows)
          {
            double newPrice = 0;
            double gain = 0;

            string assetID = globalHelper.getDBStringValue(row["assetID"]);
            string priceSymbol = globalHelper.getDBStringValue(row["priceSymbol"]);
            // anchor is the rule's cost: the price a position takes when the benchmark closes
            // exactly at baseNumber and the loss limit is absent or non-negative.
            double anchor = globalHelper.getDBDoubleValue(row["cost"]);
            double baseNumber = globalHelper.getDBDoubleValue(row["base"]);
            // A null profitFactor means 100 percent, passing benchmark gains through one for one;
            // a null lossLimit means losses pass through in full.
            double profitFactor = 100;
            double? lossLimit = null;


            if (Convert.IsDBNull(row["profitFactor"]) == false)
            {
              profitFactor = globalHelper.getDBDoubleValue(row["profitFactor"]);
            }
            if (Convert.IsDBNull(row["lossLimit"]) == false)
            {
              lossLimit = globalHelper.getDBDoubleValue(row["lossLimit"]);
            }


            // A retriever is created and a closing price fetched for each rule row, even when
            // several rules share one pricing symbol.
            securityDataRetrieval yQuery = new securityDataRetrieval();
            double? yPrice = yQuery.getSecurityClosingPrice(priceSymbol, strPositionDate);
            if (yPrice == null)
            {
              global.logError("updatePositionLinkedPrice:Unable to find price for pricing symbol:" + priceSymbol + " on " + global.dbDateToMonthAndDay(strPositionDate), false);
            }
            else
            {
              //'Calculate pricing
              gain = (Double)yPrice - baseNumber;
              // Gain branch example: base 100, benchmark close 110, profitFactor 50 and anchor 20
              // give gain 10, adjusted gain 5, and newPrice 5/100*20+20 = 21.
              if (gain > 0)
              {
                //'We're in a profit making situation
                double adjustedGain = gain * profitFactor / 100;
                newPrice = (adjustedGain / baseNumber) * anchor + anchor;
              }
              else
              {
                // A zero or negative gain lands here. lossLimit moves the loss up by that percent
                // of the base: base 100, close 97 and lossLimit 5 give -3+5 = 2, still positive,
                // so the price stays at the anchor; close 92 gives -8+5 = -3 and newPrice
                // 20-0.03*20 = 19.4 for anchor 20. Without a lossLimit the close of 92 gives
                // 20-0.08*20 = 18.4.
                if (lossLimit != null)
                {
                  gain = gain + baseNumber * (Double)lossLimit / 100;
                  if (gain > 0)
                  {
                    //We're gaining past the limit
                    newPrice = anchor;
                  }
                  else
                  {
                    //Losing but at a slower rate
                    newPrice = anchor + (gain / baseNumber) * anchor;
                  }
                }
                else
                {
                  //no loss limit specified
                  //'We're losing horribly, calculate loss
                  newPrice = anchor + (gain / baseNumber) * anchor;
                }
              }

              // Writes the new price into every account's position in this asset on this date,
              // with value and unrealized derived from each row's own quantity and cost: quantity
              // 50 at 21 gives value 1,050 and, on a cost of 1,000, unrealized 50. The price and
              // asset ID are formatted into the SQL text while the date is bound as a parameter.
              strSQL = string.Format(@"
      update position
      set price = {0}
      ,value = {1} * quantity
      ,unrealized = ({2} * quantity) -cost
      where assetID = {3} and positionDate = Date(@positionDate)
      ", newPrice, newPrice, newPrice, assetID);
              sqlArg.Clear();
              sqlArg.Add("@positionDate", strPositionDate);
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
              if (!sqlResultBool)
              {
                global.logError("updatePositionLinkedPrice:Unable to update the linked price new benchmark prices:" + strSQL, false);
                return false;
              }

            }
          }
        }
        // Logs when at least one rule applied to this date, even if every price lookup for those
        // rules failed.
        if (benchmarkUtilized)
        {
          global.logActivity("Updated securities with linked prices for positions on " + global.dbDateToMonthAndDay(strPositionDate));
        }

        // Missing benchmark closes do not make this false; only a failed connection or update
        // does.
        return true;
      }
    }

    /// <summary>
    /// Makes sure benchmarkPrice holds a closing price for every benchmark on every distinct
    /// position date, then fills pricePrior and pctReturn for dates whose return is still null.
    /// Pairs already priced are skipped, so a repeat run only fetches what is missing, and a close
    /// the retriever cannot find is simply tried again on the next call.
    /// </summary>
    public Boolean getBenchmarkPrices()
    {
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError("getBenchmarkPrices:Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        //create temp table with a Cartesian join between position-date in position and benchmarks
        strSQL = "CREATE temporary table missingPrice(benchmarkID int, positionDate text) ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("getBenchmarkPrices:Unable to create temporary table missingPrice ", true);
          return false;
        }

        // Pairs every benchmark with every position date in the whole position table, not only the
        // date being imported: 3 benchmarks and 40 dates give 120 candidate rows.
        strSQL = "insert into missingPrice(benchmarkID ,positionDate) select distinct benchmark.id,pos.positionDate from benchmark,position pos ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("getBenchmarkPrices:Unable to insert into temporary missingPrice table ", true);
          return false;
        }

        //Delete records from temp table that already have a price
        strSQL = "delete from missingPrice where EXISTS (SELECT * FROM benchmarkPrice WHERE (missingPrice.benchmarkID = benchmarkPrice.benchmarkID) and (missingPrice.positionDate = benchmarkPrice.positionDate)) ";
        // Drops pairs that benchmarkPrice already holds, comparing the positionDate text as
        // stored, so only missing prices go to the retriever.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("getBenchmarkPrices:Unable to delete existing prices from missingPrice table ", true);
          return false;
        }

        //Get remaining records
        strSQL = "select missingPrice.*,ben.pricingSymbol from missingPrice join benchmark ben on missingPrice.benchmarkID = ben.ID  order by pricingSymbol, positionDate";
        // Ordered by symbol and then date, so all requests for one symbol run one after another.
        DataTable dtbl = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(dtbl))
        {
          // One retriever serves every lookup in this call.
          securityDataRetrieval yQuery = new securityDataRetrieval();

          foreach (DataRow row in dtbl.Rows)
          {

            string thePricingSymbol = globalHelper.getDBStringValue(row["pricingSymbol"]);
            string thePositionDate = globalHelper.getDBStringValue(row["positionDate"]);

            double? theClosingPrice = yQuery.getSecurityClosingPrice(thePricingSymbol, thePositionDate);
            // A null close inserts nothing and logs nothing; the pair stays absent from
            // benchmarkPrice and is requested again the next time this method runs.
            if (theClosingPrice != null)
            {
              Int64 theBenchmarkId = globalHelper.getDBIntValue(row["benchmarkID"]);

              // The benchmark ID is formatted into the text, while the date and price are bound as
              // parameters.
              strSQL = "insert into benchmarkPrice(benchmarkID ,positionDate ,price) " +
                       String.Format("values({0}, @positionDate ,@price)", theBenchmarkId);
              sqlArg.Clear();
              sqlArg.Add("@positionDate", thePositionDate);
              sqlArg.Add("@price", theClosingPrice);
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
              if (!sqlResultBool)
              {
                global.logError("getBenchmarkPrices:Unable to add new benchmark prices:" + strSQL, false);
                return false;
              }
            }
          }
        }

        //prior day price
        strSQL = "create temporary table priorBench(benchmarkID integer ,price REAL)";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("getBenchmarkPrices:Unable to create temporary table priorBench", true);
          return false;
        }

        //do only for dates not populated
        strSQL = "select distinct positionDate from benchmarkPrice where pctReturn is null";
        // Only dates whose pctReturn is null are worked on, so finished dates are not
        // recalculated. A date whose return could not be computed stays null and is picked up
        // again on the next call.
        DataTable dtbl2 = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(dtbl2))
        {
          foreach (DataRow row2 in dtbl2.Rows)
          {
            string thePositionDate = globalHelper.getDBStringValue(row2["positionDate"]);

            // An aggregate without GROUP BY always yields one row; a null in it means no earlier
            // priced date exists, which is what the null test below detects.
            strSQL = "select max(positionDate) as priorDay from benchmarkPrice where Date(positionDate) < Date(" + sqlText(thePositionDate) + ") ";
            DataTable dtbl3 = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(dtbl3))
            {
              // priorBench is emptied for each date so one date's prior prices never carry into
              // the next date's calculation.
              strSQL = "delete from priorBench";
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError("getBenchmarkPrices:Unable to delete temporary table priorBench ", true);
                return false;
              }

              if (Convert.IsDBNull(dtbl3.Rows[0]["priorDay"]) == false)
              {
                string priorDay = globalHelper.getDBStringValue(dtbl3.Rows[0]["priorDay"]);

                // Prior prices come from the latest priced date before this one, taken across all
                // benchmarks; a benchmark that was not priced on that date gets no row here.
                strSQL = "insert into priorBench(benchmarkID ,price) select benchmarkID ,price from benchmarkPrice where Date(positionDate) = Date(@priorDay)";
                sqlArg.Clear();
                sqlArg.Add("@priorDay", priorDay);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError("getBenchmarkPrices:Unable to insert temporary table priorBench using priorDay '" + priorDay + "' ", true);
                  return false;
                }

                // Every benchmark row on this date is updated; a benchmark without a match in
                // priorBench receives a null pricePrior.
                strSQL = "UPDATE benchmarkPrice SET pricePrior = (SELECT price FROM priorBench WHERE (benchmarkPrice.benchmarkID = priorBench.benchmarkID))" +
                         " WHERE Date(benchmarkPrice.positionDate) = Date(@positionDate) ";
                sqlArg.Clear();
                sqlArg.Add("@positionDate", thePositionDate);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError("getBenchmarkPrices:Unable to update prior price for position date '" + thePositionDate + "' ", true);
                  return false;
                }

                // Return in percent: a price of 105 against a prior 100 gives 5.0. With a null
                // pricePrior the result is null, and SQLite also returns null for division by
                // zero, so such dates come back on the next call.
                strSQL = "UPDATE benchmarkPrice SET pctReturn = (price - pricePrior) / pricePrior * 100.0" +
                            " WHERE Date(benchmarkPrice.positionDate) = Date(@positionDate) ";
                sqlArg.Clear();
                sqlArg.Add("@positionDate", thePositionDate);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError("getBenchmarkPrices:Unable to update prior price for position date '" + thePositionDate + "' ", true);
                  return false;
                }
              }
              else
              {
                // The earliest priced date has no prior date, so its return is recorded as 0
                // rather than left null, which also stops it being selected again.
                strSQL = "update benchmarkPrice " +
                                 " set pctReturn = 0 where positionDate = @positionDate";
                sqlArg.Clear();
                sqlArg.Add("@positionDate", thePositionDate);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError("getBenchmarkPrices:Unable to set benchmark return to null for day with no prior price ", true);
                  return false;
                }
              }
            }
            else
            {
              // A missing aggregate row aborts the whole call with false.
              global.logError("getBenchmarkPrices:Unable to retrieve positionDate", true);
              return false;
            }
            global.logActivity("Updated benchmark prices and performance for " + global.dbDateToMonthAndDay(thePositionDate));
          }
        }
        return true;

      }
    }

    /// <summary>
    /// Runs the analysis chain in the order its steps depend on: analyzeActivity sets the ana*
    /// classification and position cashFlow that createActivitySummary and updatePositionPL read,
    /// and generateSummaryRecords turns the resulting activitySummary rows into monthly text. The
    /// null arguments mean nothing already summarised is reset. Stops at the first step that
    /// returns false.
    /// </summary>
    public Boolean performImportAnalysis()
    {
      if (!analyzeActivity())
      {
        return false;
      }

      //Create the activity summary data
      if (!createActivitySummary(null))
      {
        return false;
      }

      //update position to indicate change in cash flow
      if (!updatePositionPL())
      {
        return false;
      }
      //generate monthly activity info
      if (!generateSummaryRecords(null))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Classifies each activity row whose anaIsTrade is null and fills position cashFlow. Cash and
    /// zero-quantity rows become non-trades; for every other row it reconstructs the holding just
    /// before the trade, in its own account and across the portfolio, then tags the row new, closed
    /// or changed. Rows classified on an earlier run keep their values, because each update only
    /// touches rows where anaIsTrade is still null.
    /// </summary>
    public Boolean analyzeActivity()
    {
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError("analyzeActivity:Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        //'-- Set cash as a non-trade
        strSQL = "UPDATE activity SET anaIsTrade = 0 WHERE assetID in (SELECT a.ID" +
          "                   from asset a join assetType atype on a.assetTypeID = atype.ID" +
          "                   where atype.class = 'Cash') and anaIsTrade is null ";
        // Any asset whose type has class 'Cash' is marked a non-trade, whatever its quantity,
        // before the holding reconstruction below.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update cash transactions: " + strSQL, false);
          return false;
        }

        //'-- Set zero quantity transactions as a non-trade
        strSQL = "UPDATE activity SET anaIsTrade = 0 WHERE quantity = 0 and anaIsTrade is null ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update zero quantity transactions: " + strSQL, false);
          return false;
        }

        double quantityMasterNum = 0;
        double quantityPortfolioNum = 0;
        // Ordered by trade date and then ID, the same order used below to decide which same-day
        // rows come after the current one.
        strSQL = "select act.* from activity act where act.anaIsTrade is null order by Date(act.tradeDate), act.ID ";
        DataTable tblRemaining = globalHelper.getData(theDB, strSQL);

        Int64 actID = 0;
        Int64 astID = 0;
        string tDate = "";
        string accountNum = "";
        if (globalHelper.tableHasData(tblRemaining))
        {
          foreach (DataRow row in tblRemaining.Rows)
          {
            actID = globalHelper.getDBIntValue(row["ID"]);
            astID = globalHelper.getDBIntValue(row["assetID"]);
            if (Convert.IsDBNull(row["tradeDate"]) == false)
            {
              tDate = globalHelper.getDBStringValue(row["tradeDate"]);
            }
            else
            {
              // A null trade date is logged and the row still processed with an empty date, which
              // makes the date comparisons below match nothing.
              tDate = "";
              global.logError(string.Format("unable to get tradeDate for activity id:{0}", actID), true);
            }
            if (Convert.IsDBNull(row["accountNumber"]) == false)
            {
              accountNum = globalHelper.getDBStringValue(row["accountNumber"]);
            }
            else
            {
              accountNum = "";
              global.logError(string.Format("unable to get accountNumber for activity id:{0}", actID), true);
            }

            // A row whose ID or asset ID reads as 0 is logged and gets no prior quantities; it
            // stays unclassified here and ends up as 'changed' further down.
            if (actID == 0 || astID == 0)
            {
              global.logError(nameof(analyzeActivity) + String.Format(":Unable to analyze activity recID:{0}", actID), false);
            }
            else
            {
              //Get the prior day's position for this security
              quantityMasterNum = 0;
              quantityPortfolioNum = 0;
              // The snapshot used, stored in priorPositionDate, is the earliest position date on
              // or after the trade date; the holding right after the trade is worked back from it.
              strSQL = "select min(Date(positionDate)) as positionDate from position where Date(positionDate) >= Date(" + sqlText(tDate) + ") ";
              DataTable tblPriorPos = globalHelper.getData(theDB, strSQL);
              // When no snapshot exists on or after the trade date, both running totals stay at
              // zero and only the later same-day rows are subtracted.
              if (globalHelper.tableHasData(tblPriorPos))
              {
                if (Convert.IsDBNull(tblPriorPos.Rows[0]["positionDate"]) == false)
                {
                  string priorPositionDate = globalHelper.getDBStringValue(tblPriorPos.Rows[0]["positionDate"]);

                  // Portfolio-wide total and this account's share of the asset on that snapshot;
                  // the account number is quoted through sqlText and the asset ID formatted in.
                  strSQL = "select sum(quantity) as quantityPortfolio " +
                                  ",sum(case when accountNumber = " + sqlText(accountNum) + " then quantity else 0 end) as quantity " +
                              String.Format("from position where Date(positionDate) = Date({0}) and  assetID = {1}", sqlText(priorPositionDate), astID);
                  DataTable tblPosition = globalHelper.getData(theDB, strSQL);
                  if (globalHelper.tableHasData(tblPosition))
                  {
                    quantityMasterNum = quantityMasterNum + globalHelper.getDBDoubleValue(tblPosition.Rows[0]["quantity"]);
                    quantityPortfolioNum = quantityPortfolioNum + globalHelper.getDBDoubleValue(tblPosition.Rows[0]["quantityPortfolio"]);
                  }

                  //'Add in transactions that took place during since the prior day's position

                  strSQL = "select sum(quantity) as quantityPortfolio " +
                                  ",sum(case when accountNumber = " + sqlText(accountNum) + " then quantity else 0 end) as quantity " +
                          String.Format(@"from activity where Date(tradeDate) <= Date({0}) and Date(tradeDate) > Date({1}) and  assetID = {2}", sqlText(priorPositionDate), sqlText(tDate), astID);
                  // Activity after the trade date up to and including the snapshot date is already
                  // reflected in the snapshot, so it is subtracted to roll the holding back to the
                  // end of the trade date.
                  DataTable tblTransActivity = globalHelper.getData(theDB, strSQL);
                  if (globalHelper.tableHasData(tblTransActivity))
                  {
                    quantityMasterNum = quantityMasterNum - globalHelper.getDBDoubleValue(tblTransActivity.Rows[0]["quantity"]);
                    quantityPortfolioNum = quantityPortfolioNum - globalHelper.getDBDoubleValue(tblTransActivity.Rows[0]["quantityPortfolio"]);
                  }
                }
              }
              //Add in transactions that took place today for this security but prior to ths transaction
              strSQL = "select sum(quantity) as quantityPortfolio " +
                              ",sum(case when accountNumber = " + sqlText(accountNum) + " then quantity else 0 end) as quantity " +
                String.Format("from activity where Date(tradeDate) = Date({0}) and  assetID = {1} and ID > {2}", sqlText(tDate), astID, actID);
              // Same-day rows with a larger ID came after this one and are subtracted too, leaving
              // the holding right after this row. Example: a snapshot two days later shows 150, a
              // +30 purchase falls between, and a +20 same-day row has a higher ID: 150-30-20 =
              // 100.
              DataTable tblTodayActivity = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(tblTodayActivity))
              {
                quantityMasterNum = quantityMasterNum - globalHelper.getDBDoubleValue(tblTodayActivity.Rows[0]["quantity"]);
                quantityPortfolioNum = quantityPortfolioNum - globalHelper.getDBDoubleValue(tblTodayActivity.Rows[0]["quantityPortfolio"]);
              }

              //'Set prior quantity
              strSQL = "update activity " +
                         "set anaPriorQuantity = @quantity - quantity " +
                         "   ,anaPRiorQuantityPort = @quantityPortfolio - quantity " +
                         String.Format(" where ID = {0}", actID);
              // The row's own quantity is removed in SQL from the after-trade figures, giving the
              // holding before it: continuing the example, a +50 purchase yields anaPriorQuantity
              // 100-50 = 50. anaPRiorQuantityPort does the same with the portfolio-wide sum.
              sqlArg.Clear();
              sqlArg.Add("@quantity", quantityMasterNum);
              sqlArg.Add("@quantityPortfolio", quantityPortfolioNum);
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
              if (!sqlResultBool)
              {
                global.logError(String.Format("{0}:Unable to update prior quantity to transaction,id#{1}: {2}", nameof(analyzeActivity), actID, strSQL), true);
                return false;
              }
            }
          }
        }

        //'--new positions, quantity difference = positive combination of asset and trade date
        strSQL = "create temporary table newPosition(tradeDate text,assetID integer)";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to create temp table newPosition: " + strSQL, true);
          return false;
        }

        // A buy into an asset the whole portfolio held none of beforehand. Storing date and asset
        // lets every buy of that asset on that date be tagged new, not only the first: with two
        // same-day buys of 100, the second has a portfolio prior of 100 but is still included.
        strSQL = @"insert into newPosition(tradeDate,assetID) select distinct tradeDate,assetID from activity where anaIsTrade is null and quantity > 0 and anaPriorQuantityPort = 0 ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to insert into temp table newPosition: " + strSQL, true);
          return false;
        }
        // Portfolio-wide new runs before the account-level step. In the other order the account
        // step would claim these rows first, and anaEntirePortfolio would never be set for them.
        strSQL = @"UPDATE activity SET anaIsTrade = 1
    ,anaType = 'new'
    ,anaEntirePortfolio = 1
WHERE EXISTS (SELECT *
              FROM newPosition
              WHERE (activity.tradeDate = newPosition.tradeDate)
              AND (activity.assetID = newPosition.assetID)) and anaIsTrade is null and quantity > 0 ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update the analysis fields for new portfolio positions: " + strSQL, true);
          return false;
        }

        // Account-level new: this account held none before while other accounts did, so
        // anaEntirePortfolio stays unset and createActivitySummary leaves the row out of its list
        // of new and closed positions.
        strSQL = @"UPDATE activity SET anaIsTrade = 1 
    ,anaType = 'new'
WHERE anaIsTrade is null and quantity > 0 and anaPriorQuantity = 0 ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update the analysis fields for new account positions:" + strSQL, true);
          return false;
        }

        strSQL = @"create temporary table closedPosition(tradeDate text,assetID integer)";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to create temp table closedPosition:" + strSQL, true);
          return false;
        }

        // Exits use the same pattern: a sale whose size equals the portfolio holding before it
        // empties the asset, for example a holding of 100 and a quantity of -100.
        strSQL = @"insert into closedPosition(tradeDate,assetID) select distinct tradeDate,assetID from activity "
        + " where anaIsTrade is null and quantity < 1 and anaPriorQuantityPort = - quantity ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to insert into temp table closedPosition: " + strSQL, true);
          return false;
        }

        // Every unclassified sale of that asset on that date is tagged closed for the whole
        // portfolio, which covers a holding sold down in several same-day pieces where only the
        // last piece empties it.
        strSQL = @"UPDATE activity SET anaIsTrade = 1
    ,anaType = 'closed'
    ,anaEntirePortfolio = 1
WHERE EXISTS (SELECT *             
              FROM closedPosition  
              WHERE (activity.tradeDate = closedPosition.tradeDate)        
              AND (activity.assetID = closedPosition.assetID)) and anaIsTrade is null and quantity < 0 ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update the analysis fields for closed portfolio positions: " + strSQL, true);
          return false;
        }

        // Account-level closed: this account is emptied while other accounts may still hold the
        // asset.
        strSQL = @"UPDATE activity SET anaIsTrade = 1 
    ,anaType = 'closed'
WHERE anaIsTrade is null and quantity < 0 and anaPriorQuantity = -quantity ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update the analysis fields for closed account positions:" + strSQL, true);
          return false;
        }
        //Changed to remaining
        strSQL = @"UPDATE activity SET anaIsTrade = 1 
    ,anaType = 'changed'
WHERE anaIsTrade is null ";
        // Everything left, including rows skipped above for a zero ID, becomes 'changed', so once
        // this succeeds no activity row has a null anaIsTrade.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update the analysis fields for changed positions: " + strSQL, true);
          return false;
        }

        //'Set the cashflow effect, positive means money left the position.
        strSQL = "create temporary table posCashFlow(positionID int, cashFlow REAL)";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to create temp table posCashFlow: " + strSQL, true);
          return false;
        }

        //Take all the activities between the priorValueDate (when set) and the positionDate
        strSQL = @"
    insert into posCashFlow(positionID, cashFlow)
    select pos.ID, sum(act.cash) as cashFlow
    from position pos
    inner join activity act on pos.assetID = act.assetID
                           and pos.accountNumber = act.accountNumber
    where Date(act.tradeDate) <= Date(pos.positionDate)
    and Date(act.tradeDate) > ifnull(Date(pos.priorValueDate), 0)
    and trim(act.typeDescription) in ('Sale', 'Purchase', 'Redemption')
    and pos.cashFlow is null
    group by pos.ID
    ";

        // Only positions whose cashFlow is still null are summed, so each position is done once.
        // With no priorValueDate the lower bound becomes 0, and since SQLite orders any text value
        // above any number, every earlier trade counts. Only sales, purchases and redemptions
        // count; other activity types are ignored.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to insert cashflow info into temp table posCashFlow:" + strSQL, true);
          return false;
        }

        // The sign is flipped when stored: a purchase with cash -500 gives cashFlow 500.
        strSQL = @"UPDATE position SET cashFlow = (SELECT - cashFlow 
                FROM posCashFlow 
                WHERE (position.ID = posCashFlow.positionID))
WHERE EXISTS (SELECT * FROM posCashFlow WHERE (position.ID = posCashFlow.positionID)) ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to update cashflow info in position table:" + strSQL, true);
          return false;
        }

        //'--set no trading cashflow to be 0 to make calcualtions easier
        strSQL = @"UPDATE position SET cashFlow = 0 WHERE cashFlow is null";
        // Zero-filling also marks every remaining position as handled, so the null filter above
        // skips them on later calls.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("analyzeActivity:Unable to set default cashflow in position table:" + strSQL, true);
          return false;
        }

        return true;
      }

    }

    /// <summary>
    /// Fills profit and loss columns for positions whose plUnrealized is still null, reusing one
    /// temporary table, plIncome, emptied before each category: realized sales, dividends,
    /// reinvested dividends, stock dividends, interest, then unrealized. Activity counts for a
    /// position when it is in the same asset and account with a trade date after priorValueDate and
    /// on or before positionDate. Unrealized is written last because setting plUnrealized removes
    /// the position from every filter here on later calls.
    /// </summary>
    public Boolean updatePositionPL()
    {
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError("updatePositionPL:Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        //'===========================================
        //'-------- Realized info
        //'===========================================

        strSQL = @"
    create temporary table IF NOT EXISTS  plIncome(positionID int, income REAL, price REAL, quantity REAL, pricePrior REAL, costPerShare REAL);
    ";
        // IF NOT EXISTS plus the delete below let this run even if the table is already present on
        // the connection.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to create temp table plIncome:" + strSQL, false);
          return false;
        }

        //Defensive deletion of older temp records
        strSQL = @"
                 delete from  plIncome;
                ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to defensively delete old  temp table plIncome records:" + strSQL, false);
          return false;
        }

        // One row per position that had sales in its period: average sale price, total shares sold
        // in absolute terms, the position's prior price and its cost per share. A null
        // priorValueDate makes the join condition null, so such positions get nothing here.
        strSQL = @"
                insert into plIncome(positionID, price, quantity, pricePrior, costPerShare)
                select pos.ID
                     , avg(act.price)
                     , sum(abs(act.quantity))
                     ,avg(pos.pricePrior)
                     ,avg(pos.cost / pos.quantity)
                from activity act
                inner
                join position pos on act.assetID = pos.assetID and act.tradeDate > pos.priorValueDate  and act.tradeDate <= pos.positionDate and act.accountNumber = pos.accountNumber
                where upper(trim(act.typeDescription)) = 'SALE'
                and pos.plUnrealized is null
                group by pos.ID;
            ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to add realized records to plIncome:" + strSQL, true);
          return false;
        }

        // Realized gain is shares sold times the gap between average sale price and prior price,
        // or cost per share when there is no prior price: 10 shares at 55 against a prior 50 give
        // 50.
        strSQL = @"
                  UPDATE position
                  SET plrealized = (SELECT(price - ifnull(pricePrior, costPerShare)) *quantity
                  FROM plIncome
                  WHERE(position.ID = plIncome.positionID))
                  WHERE EXISTS(SELECT*
                  FROM plIncome
                  WHERE (position.ID = plIncome.positionID));
              ";

        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update quantity adjustment for realized from plIncome:" + strSQL, true);
          return false;
        }

        //'===========================================
        //'-------- Dividend
        //'===========================================

        strSQL = @"
                 delete from plIncome;
               ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove old records from plIncome(dividend):" + strSQL, true);
          return false;
        }

        // Dividend cash received per position over its period, stored as plDividend.
        strSQL = @"
                insert into plIncome(positionID, income)
                select pos.ID
                     , sum(act.cash) as totalDividend
                from activity act
                inner
                join position pos on act.assetID = pos.assetID and act.tradeDate > pos.priorValueDate and act.tradeDate <= pos.positionDate and act.accountNumber = pos.accountNumber
                where upper(trim(act.typeDescription)) = 'DIVIDEND'
                and pos.plUnrealized is null
                group by pos.ID;
            ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to add dividend records to plIncome:" + strSQL, false);
          return false;
        }

        strSQL = @"
                UPDATE position
                SET plDividend = (SELECT income
                FROM plIncome
                WHERE(position.ID = plIncome.positionID))
                WHERE EXISTS(SELECT*
                FROM plIncome
                WHERE (position.ID = plIncome.positionID));
            ";
        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update dividend pl from plIncome:" + strSQL, false);
          return false;
        }


        //'===========================================
        //'-------- Dividend reinvest
        //'===========================================

        strSQL = @"
                    delete from plIncome;
                ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove old records from plIncome(div reinvest):" + strSQL, false);
          return false;
        }

        // Reinvestments are negated because their cash goes out of the account into more shares.
        // The match is a LIKE on typeDescription, which in SQLite ignores case for ASCII letters
        // by default.
        strSQL = @"
              insert into plIncome(positionID, income)
              select pos.ID
                   ,-sum(act.cash)
              from activity act
              inner
              join position pos on act.assetID = pos.assetID and act.tradeDate > pos.priorValueDate and act.tradeDate <= pos.positionDate and act.accountNumber = pos.accountNumber
              where typeDescription like '%Reinvestment%'
              and pos.plUnrealized is null
              group by pos.ID;
          ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to add dividend reinvest records to plIncome:" + strSQL, false);
          return false;
        }

        // Added on top of the cashFlow set by analyzeActivity, null counting as 0: an existing 0
        // and a 120 reinvestment give 120.
        strSQL = @"
                  UPDATE position
                  SET cashflow = ifnull(position.cashflow, 0) +(SELECT income
                  FROM plIncome
                  WHERE(position.ID = plIncome.positionID))
                  WHERE EXISTS(SELECT*
                  FROM plIncome
                  WHERE (position.ID = plIncome.positionID));
              ";

        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update dividend reinvest records from plIncome: " + strSQL, false);
          return false;
        }

        //'===========================================
        //'-------- Stock Dividends
        //'===========================================

         strSQL = @"
                  delete from plIncome;
              ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove old records from plIncome(stock dividends):" + strSQL, true);
          return false;
        }

        // Stock dividends are summed in shares, not cash, and stored below as quantityAdjustment,
        // which later selects the unrealized formula.
        strSQL = @"
                  insert into plIncome(positionID, income)
                  select pos.ID
                       , sum(act.quantity) as totalDividend
                  from activity act
                  inner
                  join position pos on act.assetID = pos.assetID and act.tradeDate > pos.priorValueDate and act.tradeDate <= pos.positionDate and act.accountNumber = pos.accountNumber
                  where upper(trim(act.typeDescription)) = 'STOCK DIVIDEND'
                  and pos.plUnrealized is null
                  group by pos.ID;
              ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to add stock dividend adjustment records to plIncome:" + strSQL, true);
          return false;
        }

        strSQL = @"
                  UPDATE position
                  SET quantityAdjustment = (SELECT income
                  FROM plIncome
                  WHERE(position.ID = plIncome.positionID))
                  WHERE EXISTS(SELECT*
                  FROM plIncome
                  WHERE (position.ID = plIncome.positionID));
              ";

        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update quantity adjustment for stock dividends from plIncome:" + strSQL, true);
          return false;
        }

        //'Deal with reinvest dividends 
        strSQL = @"
                  update position
                  set flagExcludePerformance = 1
                  where valueReportedPrior is null and cashflow = plDividend;
              ";
        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        // The flag marks positions with no prior reported value whose cash flow exactly equals the
        // dividend booked, meaning their only inflow matches the dividend. The test needs
        // plDividend and the reinvestment cashflow written by the steps above.
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update flag for reinvest positions:" + strSQL, false);
          return false;
        }

        //'===========================================
        //'-------- Interest
        //'===========================================

        strSQL = @"
                    delete from plIncome;
                ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove old records from plIncome(interest):" + strSQL, false);
          return false;
        }

        // Interest cash per position, stored as plInterest.
        strSQL = @"
                    insert into plIncome(positionID, income)
                    select pos.ID
                         , sum(act.cash) as totalDividend
                    from activity act
                    inner
                    join position pos on act.assetID = pos.assetID and act.tradeDate > pos.priorValueDate and act.tradeDate <= pos.positionDate and act.accountNumber = pos.accountNumber
                    where upper(trim(act.typeDescription)) = 'INTEREST'
                    and pos.plUnrealized is null
                    group by pos.ID;
                ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to insert interest records into temp table plIncome: " + strSQL, false);
          return false;
        }

        strSQL = @"
                    UPDATE position
                    SET plInterest = (SELECT income
                    FROM plIncome
                    WHERE(position.ID = plIncome.positionID))
                    WHERE EXISTS(SELECT*
                    FROM plIncome
                    WHERE (position.ID = plIncome.positionID));
                ";

        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update interest pl in position records:" + strSQL, false);
          return false;
        }

        //===========================================
        //'-------- Unrealized
        //===========================================

        //Defensive deletion
        strSQL = @"
                    delete from plIncome;
                ";

        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove old records from plIncome(unrealized):" + strSQL, false);
          return false;
        }

        // Unrealized for positions without a stock dividend. Positions whose reported value equals
        // cost get 0. Otherwise, with a nonzero prior price, it is quantity times the asset type's
        // priceMultiplier times the price change: 100 units, multiplier 1, price moving from 50 to
        // 52 give 200. Without a prior price it is reported value less cost.
        strSQL = @"
                insert into plIncome(positionID, income)
                select pos.ID
                      ,case when pos.valueReported<> pos.cost
                            then case when ifnull(pricePrior,0) <> 0
                                      then round(pos.quantity* atype.priceMultiplier* (pos.price -pos.pricePrior) ,2)
                                      else valueReported - cost
                                  end
                          else 0
                           end
                from position pos
                inner join asset a on pos.assetID = a.ID
                inner join assetType atype on a.assetTypeID = atype.ID
                where pos.plUnrealized is null
                and quantityAdjustment is null;
            ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove add unrealized records to plIncome:" + strSQL, false);
          return false;
        }

        // With a stock dividend the prior price is scaled by quantity/(quantity-adjustment): 110
        // units after a 10-unit dividend give 10/100+1 = 1.1, so a prior 55 becomes 50 and a price
        // of 52 yields 110*2 = 220. Positions at cost take the change in reported value instead of
        // 0.
        strSQL = @"
                  insert into plIncome(positionID, income)
                  select pos.ID
                        ,case when pos.valueReported<> pos.cost
                            then case when ifnull(pricePrior,0) <> 0
                                      then round(pos.quantity* atype.priceMultiplier* (pos.price -(pos.pricePrior / (quantityAdjustment / (quantity - quantityAdjustment) +1))) ,2)
                                      else valueReported - cost
                                  end
                          else round(valueReported - ifnull(valueReportedPrior, 0), 2)
                           end
                  from position pos
                  inner join asset a on pos.assetID = a.ID
                  inner join assetType atype on a.assetTypeID = atype.ID
                  where pos.plUnrealized is null
                  and quantityAdjustment is not null;
              ";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to remove add unrealized records to plIncome:" + strSQL, false);
          return false;
        }

        // Writes each plIncome row into plUnrealized; once non-null, the position is no longer
        // selected by any step of this method.
        strSQL = @"
                  UPDATE position
                  SET plUnrealized = (SELECT income
                  FROM plIncome
                  WHERE(position.ID = plIncome.positionID))
                  WHERE EXISTS(SELECT*
                  FROM plIncome
                  WHERE (position.ID = plIncome.positionID));
              ";

        //Update position table
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError("updatePositionPL:Unable to update unrealized PL from plIncome: " + strSQL, false);
          return false;
        }

        return true;
      }
    }

    /// <summary>
    /// Adds activitySummary rows for each activity trade date that has none yet: trade totals by
    /// type, non-trade totals including fees from asset -1 withdrawals, new and closed portfolio
    /// positions, and changed positions whose net trading moved the prior holding by more than the
    /// user's significance percentage. A non-null resetDate first deletes summaries dated after it
    /// so those dates are built again.
    /// </summary>
    public Boolean createActivitySummary(string resetDate)
    {
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError(nameof(createActivitySummary) + ":Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }

        //Reset summary records if required
        if (resetDate != null)
        {
          strSQL = "delete from activitySummary where tradeDate > @resetDate ";
          sqlArg.Clear();
          sqlArg.Add("@resetDate", resetDate);
          sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError(nameof(createActivitySummary) + ":Unable to delete activity summary records:" + strSQL, true);
            return false;
          }

          // A reset date of "0" is logged as removing all summaries; any other value is logged as
          // a cut-off.
          if (resetDate == "0")
          {
            global.logActivity("removing all activity summaries");
          }
          else
          {
            global.logActivity("removing activity summaries through " + resetDate + ".");
          }
        }
        //Get user specification for significant trading
        Double tradePctSignificant = 25;
        // Significance threshold in percent, 25 unless the first userSetting row supplies one.
        strSQL = @"select tradePctSignificant from userSetting";
        DataTable userSetting = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(userSetting))
        {
          tradePctSignificant = globalHelper.getDBDoubleValue(userSetting.Rows[0]["tradePctSignificant"]);
        }

        //Temp table used for analyzing more significant trades
        strSQL = @"create temp table sigTrade(minID int, quantity REAL, sector text ,symbolCusip text ,name text, priorQuantity REAL ,assetID text);";
        // sigTrade holds one row per asset for the current date, with its net traded quantity and
        // the portfolio holding before the day's first trade in it.
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError(nameof(createActivitySummary) + ":Unable to create temp table sigTrade:" + strSQL, true);
          return false;
        }

        strSQL = "create temporary table activitySummaryTemp(number int, cash float,category text)";
        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
        if (!sqlResultBool)
        {
          global.logError(nameof(createActivitySummary) + ":Unable to create temp table activitySummaryTemp:" + strSQL, true);
          return false;
        }

        //Find all activity records not in the activity summary table.  We want to ensure we process all records

        strSQL = @"select distinct tradeDate from activity where tradeDate not in (select distinct tradeDate from activitySummary) order by tradeDate";
        // Dates with at least one summary row are skipped entirely, while a date that produced no
        // rows at all is examined again on every call.
        DataTable tblDates = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(tblDates))
        {
          foreach (DataRow rowDate in tblDates.Rows)
          {
            string activityDate = globalHelper.getDBStringValue(rowDate["tradeDate"]);
            //Summarize all trades, positions held not all positions.  If an indiv ends trade on an account that still has a position, then this 
            //wont flag trend
            strSQL = "select count(*) as number,sum(cash) as cash ,upper(trim(typeDescription)) as category " +
            "from activity where Date(tradeDate) = Date(" + sqlText(activityDate) + ") and anaIsTrade = 1 " +
              "group by typeDescription order by case when upper(trim(typeDescription)) in ('PURCHASE','SALE','REDEMPTION') then 1 else 2 end;";
            // Trade rows grouped by type, with purchases, sales and redemptions first: three
            // purchases totalling -9,000 cash become one 'trade' row with number 3 and cash -9000,
            // the category passed through mixedCaseString.
            DataTable dtblActivity = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(dtblActivity))
            {
              foreach (DataRow rowActivity in dtblActivity.Rows)
              {
                Double amt = globalHelper.getDBDoubleValue(rowActivity["cash"]);
                Double num = globalHelper.getDBDoubleValue(rowActivity["number"]);
                string cat = global.mixedCaseString(globalHelper.getDBStringValue(rowActivity["category"]));

                strSQL = "insert into activitySummary(tradeDate, category ,cash ,number ,section) values(@tradeDate ,@category ,@cash ,@number ,'trade')";
                sqlArg.Clear();
                sqlArg.Add("@tradeDate", activityDate);
                sqlArg.Add("@category", cat);
                sqlArg.Add("@cash", amt);
                sqlArg.Add("@number", num);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError(nameof(createActivitySummary) + ":Unable to insert trade informating into activitySummary for trade date " + activityDate + ":" + strSQL, true);
                  return false;
                }

              }
            }
            //Collect all non-trading transaction information
            strSQL = "delete from activitySummaryTemp";
            // activitySummaryTemp is reused by every date in the loop, so it is emptied first.
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to delete activitySummaryTemp (non-trade):" + strSQL, true);
              return false;
            }

            // Non-trade totals for every type except Withdrawal, grouped on the trimmed
            // description.
            strSQL = @"
                    insert into activitySummaryTemp(number, cash, category)
                    select count(*) as number,sum(cash) as cash
                    ,trim(typeDescription) as category
                    from activity
                    where Date(tradeDate) = Date(@activityDate)
                    and anaIsTrade = 0
                    and typeDescription<> 'Withdrawal'
                    group by trim(typeDescription)
                    ";
            sqlArg.Clear();
            sqlArg.Add("@activityDate", activityDate);
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to add activitySummaryTemp (non-trade):" + strSQL, true);
              return false;
            }

            //the withdrawal by assetID -1 refers to the amount of fees paid as reported by Fiserv. it is nonsensical to add it as a withdrawal
            //we do preserve the fee data in the activity summary the following code calculates the fees
            strSQL = @"
                  insert into activitySummaryTemp(number, cash, category)
                  select count(*) as number,-sum(abs(cash)) as cash
                  ,trim(typeDescription) as category
                  from activity
                  where Date(tradeDate) = Date(@activityDate)
                  and anaIsTrade = 0
                  and typeDescription = 'Withdrawal'
                  and assetID = -1
                  group by trim(typeDescription)
                  ";
            // Only withdrawals against asset -1 are kept, always as a negative amount whatever
            // sign the cash had: rows of -40 and 40 give -80. Withdrawals against any other asset
            // are not summarised at all.
            sqlArg.Clear();
            sqlArg.Add("@activityDate", activityDate);
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to add activitySummaryTemp (withdrawals): " + strSQL, true);
              return false;
            }

            strSQL = "select * from activitySummaryTemp order by category";
            DataTable dtblNT = globalHelper.getData(theDB, strSQL);
            // Lets the progress log get one line per date, written on the first non-trade row
            // stored for it.
            string logDate = "";
            if (globalHelper.tableHasData(dtblNT))
            {
              foreach (DataRow rowNT in dtblNT.Rows)
              {
                Double amt = globalHelper.getDBDoubleValue(rowNT["cash"]);
                Double num = globalHelper.getDBDoubleValue(rowNT["number"]);
                string cat = global.mixedCaseString(globalHelper.getDBStringValue(rowNT["category"]));

                strSQL = "insert into activitySummary(tradeDate, category ,cash ,number ,section) values(@tradeDate ,@category ,@cash ,@number ,'nontrade')";
                sqlArg.Clear();
                sqlArg.Add("@tradeDate", activityDate);
                sqlArg.Add("@category", cat);
                sqlArg.Add("@cash", amt);
                sqlArg.Add("@number", num);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError(nameof(createActivitySummary) + ":Unable to insert non-trade informating into activitySummary for trade date " + activityDate + ":" + strSQL, true);
                  return false;
                }

                //update the descriptive text of the update if the date has changed
                if (activityDate != logDate)
                {
                  global.logActivity("creating activity summary info for " + global.dbDateToPresentation(activityDate));
                  logDate = activityDate;
                }
              }
            }

            //Process position information

            strSQL = @"
                    select act.anaType as section
                    ,case when a.sector != '' then act.symbolCusip || ' : ' || substr(a.name, 0, 25) || ' (' || a.sector || ')'
                    else act.symbolCusip || ' : ' || substr(a.name, 0, 30) end as category
                    ,case when a.sector != '' then "" <a href = '"" || a.id || ""' > "" || act.symbolCusip || ' : ' || substr(a.name, 0, 25) || ' (' || a.sector || ')</a>'
                    else ""<a href='"" || a.id ||  ""'>"" || act.symbolCusip || ' : ' || substr(a.name, 0, 30) || '</a>' end as categoryHTML
                    ,max(abs(quantity)) as number
                    from activity act
                    join asset a on act.assetID = a.ID
                    where Date(act.tradeDate) = Date(" + sqlText(activityDate) + @")
                    and act.anaEntirePortfolio = 1
                    group by act.anaType, a.sector ,act.symbolCusip, a.name
                    order by case when act.anaType = 'new' then 1 else 2 end, symbolCusip
                    ";
            // Portfolio-level new and closed positions on this date, one row per asset with the
            // largest single quantity as number. category reads 'symbol : name (sector)' and
            // categoryHTML wraps the same text in a link whose target is the asset ID.
            DataTable dtblPos = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(dtblPos))
            {
              foreach (DataRow rowPos in dtblPos.Rows)
              {
                // Position rows carry no cash; their section is the anaType, which for
                // portfolio-wide rows is 'new' or 'closed'.
                Double amt = 0;
                Double num = globalHelper.getDBDoubleValue(rowPos["number"]);
                string cat = globalHelper.getDBStringValue(rowPos["category"]);
                string catHTML = globalHelper.getDBStringValue(rowPos["categoryHTML"]);
                string sctn = globalHelper.getDBStringValue(rowPos["section"]);

                strSQL = "insert into activitySummary(tradeDate, category ,cash ,number ,section ,categoryHTML) values(@tradeDate ,@category ,@cash ,@number ,@section ,@categoryHTML)";
                sqlArg.Clear();
                sqlArg.Add("@tradeDate", activityDate);
                sqlArg.Add("@category", cat);
                sqlArg.Add("@cash", amt);
                sqlArg.Add("@number", num);
                sqlArg.Add("@section", sctn);
                sqlArg.Add("@categoryHTML", catHTML);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError(nameof(createActivitySummary) + ":Unable to insert position information into activitySummary for trade date " + activityDate + ":" + strSQL, true);
                  return false;
                }
              }
            }

            // sigTrade is emptied for each date.
            strSQL = " delete from sigTrade";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to delete old records in temp table sigTrade:" + strSQL, true);
              return false;
            }

            // Net quantity of each asset's 'changed' purchases, sales and redemptions on the date.
            // minID is its earliest such row, and, with rows processed in ID order by
            // analyzeActivity, that row's anaPriorQuantityPort is the portfolio holding before the
            // day's trading.
            strSQL = @"
                    insert into sigTrade(minID, quantity, sector, symbolCusip, name, assetID)
                    select min(act.ID) ,sum(quantity) , a.sector ,act.symbolCusip, a.name ,a.ID
                    from activity act
                    join asset a on act.assetID = a.ID
                    where anaType = 'changed' and upper(typeDescription) in ('PURCHASE', 'SALE', 'REDEMPTION')
                    and Date(act.tradeDate) = Date(@activityDate)
                    group by a.sector ,act.symbolCusip, a.name ,a.ID
                    ";
            sqlArg.Clear();
            sqlArg.Add("@activityDate", activityDate);
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to insert new records in temp table sigTrade:" + strSQL, true);
              return false;
            }

            strSQL = @"
                    UPDATE sigTrade
                    SET priorQuantity = (SELECT anaPriorQuantityPort
                    FROM activity
                    WHERE(sigTrade.minID = activity.ID))
                    WHERE EXISTS(SELECT*
                    FROM activity
                    WHERE (sigTrade.minID = activity.ID));
                        ";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to update prior quantity in temp table sigTrade:" + strSQL, true);
              return false;
            }

            // Rows with a zero prior holding are removed before the ratio below divides by it.
            strSQL = "delete from sigTrade where priorQuantity = 0";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(createActivitySummary) + ":Unable to remove records with 0 prior quantity in temp table sigTrade:" + strSQL, true);
              return false;
            }
            // Net change as a percentage of the prior holding, truncated to an integer by the
            // cast: a prior 200 and net -60 give -30, which passes a threshold of 25 because the
            // filter uses the absolute value.
            strSQL = String.Format(@"
                    select cast((quantity / priorQuantity) *100.0 as int) as pctDiff
                    ,case when sector != '' then symbolCusip || ' : ' || substr(name, 0, 25) || ' (' || sector || ')'
                    else symbolCusip || ' : ' || substr(name, 0, 30) end as category
                    ,case when sector != '' then '<a href=' || assetID || '>' || symbolCusip || ' : ' || substr(name, 0, 25) || ' (' || sector || ')</a>'
                    else '<a href=' || assetID || '>' || symbolCusip || ' : ' || substr(name, 0, 30) || '</a>' end as categoryHTML
                    from sigTrade
                    where abs(quantity / priorQuantity) * 100.0 > {0}
                    order by symbolCusip
                    ", tradePctSignificant);
            DataTable dtblTrade = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(dtblTrade))
            {
              foreach (DataRow rowTrade in dtblTrade.Rows)
              {
                Double amt = 0;
                Double num = globalHelper.getDBDoubleValue(rowTrade["pctDiff"]);
                string cat = globalHelper.getDBStringValue(rowTrade["category"]);
                string catHTML = globalHelper.getDBStringValue(rowTrade["categoryHTML"]);

                // A failed insert here is logged and the loop moves on instead of returning false.
                strSQL = "insert into activitySummary(tradeDate, category ,cash ,number ,section ,categoryHTML) values(@tradeDate, @category ,@cash , @number ,'changed' , @categoryHTML)";
                sqlArg.Clear();
                sqlArg.Add("@tradeDate", activityDate);
                sqlArg.Add("@category", cat);
                sqlArg.Add("@cash", amt);
                sqlArg.Add("@number", num);
                sqlArg.Add("@categoryHTML", catHTML);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError(nameof(createActivitySummary) + ":Unable to insert significant trade information into activitySummary for trade date " + activityDate + ":" + strSQL, true);
                }
              }
            }
          }

        }
        // True once every pending date has been walked, including when there were none.
        return true;
      }
    }

    /// <summary>
    /// Writes one summaryText row per month that has unprocessed activitySummary rows. Each month
    /// compares its last position snapshot with the last one before it, adds cash-flow,
    /// year-to-date and benchmark sentences, lists opened, closed and significantly changed
    /// holdings, totals dividends, interest and fees, then replaces that month's summaryText and
    /// marks its activitySummary rows processed. A non-null resetDate first clears the processed
    /// flag after that date so those months are redone.
    /// </summary>
    public Boolean generateSummaryRecords(string resetDate)
    {
      htmlBuilder aHTML = new htmlBuilder();
      Boolean firstRecordMonth = true;
      String month;
      String year;
      using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath()))
      {
        if (theDB == null)
        {
          global.logError(nameof(generateSummaryRecords) + ":Unable to open db to " + global.appDB.getDatabaseNameAndPath(), true);
          return false;
        }
        //Reset previous period records if necessary 
        if (resetDate != null)
        {
          strSQL = "update activitySummary set isMonthlyProcessed = null where tradeDate > @resetDate;";
          sqlArg.Clear();
          sqlArg.Add("@resetDate", resetDate);
          sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError(nameof(generateSummaryRecords) + ":Unable to reset monthly processed flag:" + strSQL, true);
            return false;

          }

          if (resetDate == "0")
          {
            global.logActivity("removing all monthly recaps");
          }
          else
          {
            global.logActivity("removing monthly recaps through " + resetDate);
          }
        }


        //Get month and year where we need to update summary infomation
        firstRecordMonth = true;
        month = null;
        year = null;

        // Months come back as zero-padded text from strftime, ordered by year and then month.
        strSQL = @"select DISTINCT strftime('%m',tradeDate) as month ,strftime('%Y',tradeDate) as year from activitySummary where isMonthlyProcessed is null order by year,month ";
        DataTable resultSetMonths = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(resultSetMonths))
        {
          foreach (DataRow row in resultSetMonths.Rows)
          {
            StringBuilder textBuilderTop = new StringBuilder("");
            StringBuilder textBuilderBottom = new StringBuilder("");
            string strGainLossDescription = "";
            string strTextGainLoss = "";
            Double numPosition = 100;

            //Init temp table
            if (firstRecordMonth)
            {
              // The three temporary tables are created once per call, on the first month, and only
              // emptied for later months, because creating an existing table again on the same
              // connection would fail.
              firstRecordMonth = false;
              //Temp table of activitySummary ID's
              strSQL = "create temporary table summaryDateID(activitySummaryID int) ";
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to create temp table summaryDateID:" + strSQL, false);
                return false;

              }

              // Per-asset comparison between the month's last snapshot and the one before it.
              strSQL = "create temporary table valuationChange(assetID int, positionDate text ,priorValueDate text, amountCurrent REAL "
                + " ,amountPrior REAL ,unrealizedCurrent REL ,unrealizedPrior REAL ,changeAmount REAL ,changeUnrealized REAL ,sector text "
                + " ,assetClass text)";
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to create temporary table valuationChange:" + strSQL, true);
                return false;

              }

              //Temp table for trade summary info
              strSQL = "create TEMPORARY table summaryTrade(category text, section text , amount REAL)";
              // summaryTrade gathers the lines of the trading section before they are rendered.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to create temp table summaryTrade:" + strSQL, true);
                return false;

              }
            }

            //Clear temp tables
            strSQL = "delete from summaryDateID";
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(generateSummaryRecords) + ":Unable to delete from temp table summaryDateID:" + strSQL, false);
              return false;

            }

            // A month or year that reads as null is logged and the month skipped; its rows stay
            // unprocessed.
            if (Convert.IsDBNull(row["month"]) || Convert.IsDBNull(row["year"]))
            {
              global.logError(nameof(generateSummaryRecords) + ":Unable to get month/year from resultsetMonths", true);
            }
            else
            {
              month = globalHelper.getDBStringValue(row["month"]);
              year = globalHelper.getDBStringValue(row["year"]);

              //Fill temp table with activity summary records
              strSQL = "insert into summaryDateID(activitySummaryID) select ID from activitySummary where strftime('%m',tradeDate) ='" + month + "' and strftime('%Y',tradeDate) ='" + year + "'";
              // summaryDateID holds the IDs of every activitySummary row in the month, processed
              // or not, and scopes the month-level queries below.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to insert into summaryDateID:" + strSQL, true);
                return false;

              }

              string priorPosition = "";
              string currentPosition = "";
              StringBuilder valueChangeText = new StringBuilder("<br/>" + "\n");
              // First day of the month as text, built from the zero-padded month so it compares
              // correctly with Date(positionDate).
              string strMonthStart = year + "-" + month + "-01";
              // Last snapshot before the month. When there is none, no position row matches it and
              // the prior amounts below come out as 0.
              strSQL = "select max(positionDate) as priorPosition from position where Date(positionDate) < '" + strMonthStart + "' ";
              DataTable resultSetDates = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(resultSetDates))
              {
                priorPosition = globalHelper.getDBStringValue(resultSetDates.Rows[0]["priorPosition"]);
              }

              // Last snapshot inside the month. Without one the valuation block is skipped, the
              // top text stays empty, and numPosition keeps its default.
              strSQL = "select max(positionDate) currentPosition from position where strftime('%m',positionDate) = '" + month + "' and strftime('%Y',positionDate) ='" + year + "' ";
              DataTable resultSetDates2 = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(resultSetDates2))
              {
                currentPosition = globalHelper.getDBStringValue(resultSetDates2.Rows[0]["currentPosition"]);
              }

              Double valueTotal = 0;
              Double pctTotal = 0;
              Double amountChange = 0;
              string criteria = "";
              string strGainLossAmt = "";
              //IMPORT MONTH START
              if (currentPosition != "")
              {
                strSQL = "delete from valuationChange";
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                if (!sqlResultBool)
                {
                  global.logError(nameof(generateSummaryRecords) + ":Unable to delete old records from temporary table valuationChange:" + strSQL, true);
                  return false;

                }

                // Per asset, sums value plus accrued interest and unrealized gain separately for
                // the current and the prior snapshot dates, across all accounts.
                strSQL = "insert into valuationChange(assetID ,positionDate ,priorValueDate ,sector ,assetClass "
                           + " ,amountCurrent ,amountPrior  ,unrealizedCurrent ,unrealizedPrior ) "
                           + "select pos.assetID ,@currentPosition ,@priorPosition ,a.sector ,aType.class "
                           + ",sum(case when pos.positionDate = @currentPosition then pos.valueReported + accruedInterest else 0 end) "
                           + ",sum(case when pos.positionDate = @priorPosition then pos.valueReported + accruedInterest else 0 end) "
                           + ",sum(case when pos.positionDate = @currentPosition then unrealized else 0 end) "
                           + ",sum(case when pos.positionDate = @priorPosition then pos.unrealized else 0 end) "
                           + " from position pos inner join asset a on pos.assetID = a.ID inner "
                           + "join assetType aType on a.assetTypeID = aType.ID "
                           + "where pos.positionDate in (@currentPosition,@priorPosition) group by pos.assetID ,a.sector ,aType.class ";
                sqlArg.Clear();
                sqlArg.Add("@currentPosition", currentPosition);
                sqlArg.Add("@priorPosition", priorPosition);
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                  global.logError(nameof(generateSummaryRecords) + ":Unable to insert into temporary table valuationChange:" + strSQL, true);
                  return false;
                }

                // A missing side counts as 0, so an asset present only in the current snapshot
                // shows its whole value as change.
                strSQL = "update valuationChange set changeAmount = ifnull(amountCurrent,0) - ifnull(amountPrior,0) "
                    + ",changeUnrealized = ifnull(unrealizedCurrent,0) - ifnull(unrealizedPrior,0)";
                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                if (!sqlResultBool)
                {
                  global.logError(nameof(generateSummaryRecords) + ":Unable to update change values in temporary table valuationChange:" + strSQL, true);
                  return false;
                }

                // Totals: a prior 200,000 and a current 210,000 give amountTotal 210000,
                // amountChange 10000 and pctTotal 5.0.
                strSQL = "select round(sum(amountCurrent),0) as amountTotal "
                              + ",round(sum(changeAmount),0) as amountChange "
                             + ",round(sum(changeAmount) / sum(amountPrior) * 100.0,2) as pctTotal "
                    + "from valuationChange";
                DataTable resultSetValue = globalHelper.getData(theDB, strSQL);
                if (globalHelper.tableHasData(resultSetValue))
                {
                  valueTotal = globalHelper.getDBDoubleValue(resultSetValue.Rows[0]["amountTotal"]);
                  pctTotal = globalHelper.getDBDoubleValue(resultSetValue.Rows[0]["pctTotal"]);
                  amountChange = globalHelper.getDBDoubleValue(resultSetValue.Rows[0]["amountChange"]);
                }


                //=================================================
                //'Get position count
                strSQL = "select count(*) as numPosition from valuationChange ";
                // numPosition counts assets across both snapshots. It stays 100 when the month has
                // no snapshot, and it is the divisor both for the share of gaining or losing
                // positions and for the trading-intensity term.
                DataTable resultSetValue2 = globalHelper.getData(theDB, strSQL);
                if (globalHelper.tableHasData(resultSetValue2))
                {
                  numPosition = globalHelper.getDBDoubleValue(resultSetValue2.Rows[0]["numPosition"]);
                }

                //=================================================
                //Check for cash events surrunding the universe of transations that we are ingesting.  If contributions happened, we need to
                //be welcoming to the client because they provided more money to the portfoio

                string cashActivityMessage = "";
                Double cashActivityAmount = 0;

                // Contributions: typeDescription CONTRIBUTION, not pending, with a trade date in
                // the month.
                strSQL = @"
            select round(sum(cash),0) as cashIn
            from activity
            where upper(typeDescription) = 'CONTRIBUTION' and isPending = 0
            and strftime('%m',tradeDate) = '" + month + @"'
            and strftime('%Y',tradeDate) = '" + year + @"'
            ";

                DataTable resultSetCashIn = globalHelper.getData(theDB, strSQL);
                if (globalHelper.tableHasData(resultSetCashIn))
                {
                  cashActivityAmount = cashActivityAmount + globalHelper.getDBDoubleValue(resultSetCashIn.Rows[0]["cashIn"]);
                }

                // Outflows: FUNDTRANSFERS transactions with negative cash, not pending; added to
                // the contributions to give a net figure.
                strSQL = @"
            select round(sum(cash),0) as cashOut
            from activity
            where upper(transactionType) = 'FUNDTRANSFERS' and cash< 0 and isPending = 0
            and strftime('%m',tradeDate) = '" + month + @"'
            and strftime('%Y',tradeDate) = '" + year + @"'
            ";

                DataTable resultSetCashOut = globalHelper.getData(theDB, strSQL);
                if (globalHelper.tableHasData(resultSetCashOut))
                {
                  cashActivityAmount = cashActivityAmount + globalHelper.getDBDoubleValue(resultSetCashOut.Rows[0]["cashOut"]);
                }

                if (cashActivityAmount != 0)
                {
                  // The sign of the net picks the wording: 5,000 in and 2,000 out give 3,000 and
                  // the contribution sentence, while a net of exactly 0 adds no sentence.
                  switch (Math.Sign(cashActivityAmount))
                  {
                    case -1:
                      cashActivityMessage = "  This change includes cash activity resulting in a net withdrawal of $" + global.amountToString(cashActivityAmount) + ".";
                      break;
                    case 1:
                      cashActivityMessage = "  This change includes cash activity resulting in a net contribution of $" + global.amountToString(cashActivityAmount) + ".";
                      break;
                  }

                }

                string strStartDate = year + "-" + month + "-01";
                string strEndDate = "";
                // Exclusive end of the month: month 12 rolls into January of the next year, while
                // other months add one and are padded back to two digits by {1:00}, so month 04
                // gives 05.
                if (month == "12")
                {
                  strEndDate = string.Format("{0}-01-01", long.Parse(year) + 1);
                }
                else
                {
                  strEndDate = string.Format("{0}-{1:00}-01", year, long.Parse(month) + 1);
                }

                // Performance series for the month from the database object; the portfolio series
                // is the one whose theDate is "portfolio".
                List<databaseInvestment.chartSeriesData> portfolioPerformance = theAppDB.getPortfolioPerformance("", strStartDate, strEndDate);
                List<databaseInvestment.chartSeriesData> benchmarkPerformance = theAppDB.getBenchmarkPerformance("", strStartDate, strEndDate);

                List<databaseInvestment.chartSeriesData> portfolioByAccount = new List<databaseInvestment.chartSeriesData>();
                if (portfolioPerformance.Count > 0)
                {
                  portfolioByAccount = portfolioPerformance.Where(x => x.theDate == "portfolio").ToList();
                }
                List<databaseInvestment.chartSeriesData> benchmarkByAccount = new List<databaseInvestment.chartSeriesData>();
                if (benchmarkPerformance.Count > 0)
                {
                  // The user's chosen benchmark series when one is set, otherwise the first series
                  // returned.
                  if (global.g_userSetting.benchmarkPortfolio != "")
                  {
                    benchmarkByAccount = benchmarkPerformance.Where(x => x.theDate == global.g_userSetting.benchmarkPortfolio).ToList();
                  }
                  else
                  {
                    benchmarkByAccount.Add(benchmarkPerformance[0]);
                  }
                }

                Double? portfolioLinkedRateOfReturn = null;
                Double? benchmarkLinkedRateOfReturn = null;
                databaseInvestment.riskResultEnum? riskAgainstBenchmarkResult = null;
                // Rates of return and downside risk are computed only when both series exist;
                // otherwise they stay null and the benchmark sentence is left out.
                if (portfolioByAccount.Count > 0 && benchmarkByAccount.Count > 0)
                {
                  portfolioLinkedRateOfReturn = theAppDB.calcLinkedRateOfReturn(portfolioByAccount[0]);
                  benchmarkLinkedRateOfReturn = theAppDB.calcLinkedRateOfReturn(benchmarkByAccount[0]);
                  riskAgainstBenchmarkResult = theAppDB.calcRiskAgainstBenchmark(portfolioByAccount[0], benchmarkByAccount[0]).Item1;
                }

                //Verbage
                if (amountChange == valueTotal)
                {
                  //' If There's a contribution on the first day, this messaging doesn't make any sense.
                  if (valueTotal != 0)
                  {
                    // Change equal to total means the prior snapshot contributed nothing, as
                    // happens when there is no earlier snapshot, so no gain or loss is claimed.
                    valueChangeText.Append("The value of your " + textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.INVESTMENTS)
                        + " had an ending value of $" + global.amountToString(valueTotal) + "." + cashActivityMessage
                        + " There is no position information for a prior month so the application is unable to determine gains or losses for the month."
                        + "  Future months will show this information." + "<br/>" + "\n");
                  }
                }
                else
                {
                  if (amountChange > 0)
                  {
                    // Gain wording: a synonym, the INCOME_CHANGE term graded on the fraction
                    // (pctTotal 5.0 passes 0.05), the dollar and percent change, the cash message
                    // and the year-to-date sentence. It ends open with 'The monthly gains were '
                    // for the position count appended below.
                    string strIncomeChange = textGenerator.capitalizeSentence(textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.OUTCOME_GOOD)
                        + " the value of your " + textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.INVESTMENTS) + " "
                        + textGenerator.qDict.getTerm(quantDictionary.conceptEnum.INCOME_CHANGE, pctTotal / 100.0) + " for the month by $" + global.amountToString(amountChange)
                        + " or " + global.percentToString(pctTotal) + " for an ending value of $" + global.amountToString(valueTotal) + "."
                        + cashActivityMessage + "  " + ytdGainLossVerbiage(theDB, year, month) + " The monthly gains were ");
                    valueChangeText.Append(strIncomeChange);

                    // Positions count as gainers when their unrealized change is at least 1
                    // percent of their absolute prior amount.
                    criteria = " >= 1.0 ";
                    strGainLossDescription = "increased by 1.0 or greater";
                  }

                  if (amountChange < 0)
                  {
                    string strIncomeChange = textGenerator.capitalizeSentence(textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.OUTCOME_BAD)
                        + " the value of the " + textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.INVESTMENTS) + " "
                        + textGenerator.qDict.getTerm(quantDictionary.conceptEnum.INCOME_CHANGE, pctTotal / 100.0) + " for the month by $" + global.amountToString(amountChange)
                        + " or " + global.percentToString(pctTotal) + " for an ending value of $" + global.amountToString(valueTotal) + "."
                        + cashActivityMessage + "  " + ytdGainLossVerbiage(theDB, year, month) + " The monthly losses were ");
                    valueChangeText.Append(strIncomeChange);

                    // Positions count as losers when their unrealized change falls by 1 percent or
                    // more of their absolute prior amount.
                    criteria = " <= -1.0 ";
                    strGainLossDescription = "decreased by -1.0% or greater";
                  }

                  //'Determine number of positions that gain/lost
                  strSQL = "select count(*) as numPosition from valuationChange where changeUnrealized / abs(amountPrior) * 100.0 " + criteria + " ";
                  // An asset with a zero or null prior amount makes the ratio null and is never
                  // counted.
                  DataTable resultSetValue3 = globalHelper.getData(theDB, strSQL);
                  Double numGainLossPosition;

                  if (globalHelper.tableHasData(resultSetValue3))
                  {
                    numGainLossPosition = globalHelper.getDBDoubleValue(resultSetValue3.Rows[0]["numPosition"]);
                    //'posit if no positions gaining during the month 
                    if (numGainLossPosition == 0)
                    {
                      valueChangeText.Append($"across the whole portfolio since no position {strGainLossDescription}.");
                    }
                    else
                    {
                      // Share of all positions, for example 12 of 40 gives 0.3, turned into a
                      // graded phrase and followed by the rounded count.
                      string strNumberDescription = textGenerator.qDict.getTerm(quantDictionary.conceptEnum.PORTFOLIO_PCT, numGainLossPosition / numPosition);
                      //String.Format handles the rounding to the nearest whole number.
                      valueChangeText.Append(String.Format("{0} ({1} {2}) that {3}.",strNumberDescription,Math.Round(numGainLossPosition),textGenerator.qDict.getSynonym(quantDictionary.synonymEnum.INVESTMENTS),strGainLossDescription));
                    }
                  }

                  //' Add performance information        

                  //'Relationship to benchmark
                  if (portfolioLinkedRateOfReturn.HasValue && benchmarkLinkedRateOfReturn.HasValue)
                  {
                    // Gap scaled by the size of the portfolio's own return: portfolio 2.0 and
                    // benchmark 1.5 give 0.25, a positive value meaning the portfolio did better.
                    double portfolioVariance = (portfolioLinkedRateOfReturn.Value - benchmarkLinkedRateOfReturn.Value) / Math.Abs(portfolioLinkedRateOfReturn.Value);

                    var sentenceBuilder = new StringBuilder("");
                    sentenceBuilder.Append(textGenerator.transitioningSentence(
                      "your portfolio's performance for the month "
                        + textGenerator.qDict.getTerm(quantDictionary.conceptEnum.COMPARISON, portfolioVariance)
                      + " its benchmark",
                      nlGenerator.transitionEnum.ADDITION_WITH_SENTIMENT,
                      portfolioVariance
                    ));

                    // The risk clause is added only for a real comparison; a missing result or
                    // notApplicable leaves the sentence as built.
                    if (riskAgainstBenchmarkResult.HasValue && riskAgainstBenchmarkResult != databaseInvestment.riskResultEnum.notApplicable)
                    {
                      sentenceBuilder.Remove(sentenceBuilder.Length - 1, 1); // Removes the period of previous string
                      switch (riskAgainstBenchmarkResult)
                      {
                        case databaseInvestment.riskResultEnum.equal:
                          sentenceBuilder.Append(" with downside risk equal to the benchmark.");
                          break;
                        case databaseInvestment.riskResultEnum.higher:
                          sentenceBuilder.Append(textGenerator.addDependantClause("with higher downside risk than the benchmark", nlGenerator.dependantClauseTypeEnum.DETAIL, portfolioVariance, -1));
                          break;
                        case databaseInvestment.riskResultEnum.lower:
                          sentenceBuilder.Append(textGenerator.addDependantClause("with lower downside risk than the benchmark", nlGenerator.dependantClauseTypeEnum.DETAIL, portfolioVariance, 1));
                          break;
                        default:
                          sentenceBuilder.Append("");
                          break;
                      }
                      sentenceBuilder.Append(".");

                    }
                    // Two line breaks separate the benchmark sentence from the gain or loss
                    // paragraph.
                    valueChangeText.Append("<br/>" + "\n" + "<br/>" + "\n" + sentenceBuilder);
                  }

                  //'Identify top and bottom performers
                  (string strTextPct, string strTextAmt) = global.appDB.getTopBottomPositions(theDB, priorPosition, currentPosition);

                  // Top and bottom performer texts between the two snapshots, stored in
                  // summaryText as textPerformPct and textPerformAmt.
                  strTextGainLoss = strTextPct;
                  strGainLossAmt = strTextAmt;
                }

                textBuilderTop.Append(valueChangeText);
              }
              //IMPORT MONTH END
              //Text about trading activity 
              StringBuilder tradingTextExtraLine = new StringBuilder(aHTML.bold("Trading") + "<br/>" + "\n" + "<br/>" + "\n");
              // The trading section is built even when the month has no snapshot. The count uses
              // the month's 'trade' rows for purchases, sales and redemptions, whose number holds
              // per-type counts.
              strSQL = "select sum(number) as theCount from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID where section = 'trade' and category in ('Purchase', 'Sale','Redemption')";
              DataTable resultSetTrade = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(resultSetTrade))
              {
                Double tradeCount = globalHelper.getDBDoubleValue(resultSetTrade.Rows[0]["theCount"]);
                if (tradeCount == 0)
                {
                  tradingTextExtraLine.Append("There was no active trading done during the month." + "<br/>" + "\n");
                }
                else
                {
                  // Trading intensity is trades per position: 20 trades over 40 positions give 0.5
                  // for the QUANTITY term.
                  string strTradeDescription = textGenerator.qDict.getTerm(quantDictionary.conceptEnum.QUANTITY, tradeCount / numPosition);
                  tradingTextExtraLine.Append("There was " + strTradeDescription + " trading done during the month");

                  //'Get some actual numbers
                  strSQL = @"select count(distinct symbolCusip) as countSymbol,count(distinct accountNumber) as countAccount,count(*) as countTrade from activity where trim(typeDescription) in ('Purchase', 'Sale','Redemption') "
                                          + "and strftime('%m',tradeDate) ='" + month + "' and strftime('%Y',tradeDate) = '" + year + "' ";
                  // Exact counts come from the activity table for the month, whatever the rows'
                  // classification.
                  DataTable resultSetTrade2 = globalHelper.getData(theDB, strSQL);
                  if (globalHelper.tableHasData(resultSetTrade2))
                  {
                    Int64 numSymbol = globalHelper.getDBIntValue(resultSetTrade2.Rows[0]["countSymbol"]);
                    Int64 numAccount = globalHelper.getDBIntValue(resultSetTrade2.Rows[0]["countAccount"]);
                    Int64 numTrade = globalHelper.getDBIntValue(resultSetTrade2.Rows[0]["countTrade"]);
                    // Details are added only when there is more than one trade.
                    if (numTrade > 1)
                    {
                      tradingTextExtraLine.Append(String.Format(" ({0} trades of {1} different securities across {2} accounts).  ", numTrade, numSymbol, numAccount));
                    }
                    else
                    {
                      tradingTextExtraLine.Append(".  ");
                    }

                  }
                }
              }


              //Create list of trade Information
              strSQL = "delete from summaryTrade";
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to delete from temp table summaryTrade:" + strSQL, true);
                return false;

              }

              //Add new and significant positions
              strSQL = @"
            insert into summaryTrade(category, section, amount)
            select distinct coalesce(act.categoryHTML, act.category) ,act.section,null
            from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID
            where act.section = 'new' or(act.section = 'closed' and act.number > 1)
            ";
              // New positions, plus closed ones whose largest quantity exceeded 1, in their HTML
              // form when available; amount is null for these.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to insert new/closed positions into summaryTrade:" + strSQL, true);
                return false;

              }

              //Add changed positions that were ultimately sold
              strSQL = @"
            insert into summaryTrade(category, section, amount)
            select coalesce(act.categoryHTML, act.category) ,'closed',null
            from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID
            where act.section = 'changed'
            and act.category not in (select category from summaryTrade)
            and act.category in (select actInner.category from activitySummary actInner join summaryDateID idTbl on actInner.ID = idTbl.activitySummaryID
            where actInner.section = 'closed' and actInner.number <= 1)
            group by act.category
            ";
              // A 'changed' asset that also has a closed row with number 1 or less is listed as
              // closed instead, once per category.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to insert changed positions that were ultimately sold into summaryTrade:" + strSQL, true);
                return false;

              }

              //Add changed positions from activity summary
              strSQL = @"
            insert into summaryTrade(category, section, amount)
            select coalesce(act.categoryHTML, act.category) ,act.section,sum(number)
            from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID
            where act.section = 'changed'
            and act.category not in (select category from summaryTrade)
            group by act.category ,act.section
            ";
              // The remaining changed assets, with their percentage moves summed across the
              // month's dates: 30 on one day and -40 on another give -10.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to insert changed positions into summaryTrade:" + strSQL, true);
                return false;

              }

              //Add the new and closed positions to the text first
              strSQL = @"
            select* from summaryTrade
           where section in ('closed', 'new')
            order by section, category
            ";
              // Closed rows sort before new ones because the ordering is by section text.
              DataTable dtblST = globalHelper.getData(theDB, strSQL);
              Boolean firstTradeRecord = true;
              if (globalHelper.tableHasData(dtblST))
              {
                foreach (DataRow rowST in dtblST.Rows)
                {
                  if (firstTradeRecord)
                  {
                    tradingTextExtraLine.Append("The following list are postions that were opened or closed during the month:" + "<br/>" + "\n");
                    firstTradeRecord = false;
                  }
                  string newOrClosedCat = globalHelper.getDBStringValue(rowST["category"]);
                  string newOrClosedSection = globalHelper.getDBStringValue(rowST["section"]);

                  tradingTextExtraLine.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");
                  tradingTextExtraLine.Append(newOrClosedCat + " (" + newOrClosedSection + ")" + "<br/>" + "\n");
                }
              }

              // An empty new and closed list still gets a line break, keeping the spacing before
              // the next list.
              if (firstTradeRecord)
              {
                tradingTextExtraLine.Append("<br/>" + "\n");
              }

              //Add the significantly traded positions
              strSQL = @"
            select* from summaryTrade
            where section in ('changed')
            order by category
            ";
              DataTable dtblST2 = globalHelper.getData(theDB, strSQL);
              firstTradeRecord = true;
              if (globalHelper.tableHasData(dtblST2))
              {
                foreach (DataRow rowST2 in dtblST2.Rows)
                {
                  if (firstTradeRecord)
                  {
                    tradingTextExtraLine.Append("<br/>" + "\nThe following list are postions that were significantly changed during the month:" + "<br/>" + "\n");
                    firstTradeRecord = false;
                  }
                  string tradeCat = globalHelper.getDBStringValue(rowST2["category"]);
                  Double tradeAmt = globalHelper.getDBDoubleValue(rowST2["amount"]);

                  tradingTextExtraLine.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");
                  tradingTextExtraLine.Append(tradeCat + " (");
                  // The summed percentage is rendered by amountColored.
                  tradingTextExtraLine.Append(aHTML.amountColored(tradeAmt, true));
                  tradingTextExtraLine.Append(")" + "<br/>" + "\n");

                }
              }

            textBuilderBottom.Append(tradingTextExtraLine);

            //Text about income and advisory fees                
            StringBuilder incomeFeeExtraLine = new StringBuilder(aHTML.bold("<br/>\n" + "Income and Fees<br/>\n" + "<br/>\n"));

            // Dividend count and cash for the month come from summary rows whose category is
            // exactly 'Dividend'.
            strSQL = "select sum(number) as totalNumber,round(sum(cash),0) as totalCash from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID where category = 'Dividend' ";
            DataTable resultSetDiv = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(resultSetDiv))
            {
              Int64 numDiv = globalHelper.getDBIntValue(resultSetDiv.Rows[0]["totalNumber"]);
              Double valueDiv = globalHelper.getDBDoubleValue(resultSetDiv.Rows[0]["totalCash"]);
              String strFormattedAmt = global.amountToString(valueDiv);
              incomeFeeExtraLine.Append(String.Format("There were {0} positions that returned dividends for the month, totaling ${1}.", numDiv, strFormattedAmt));
              // Reinvested amount is the negated cash of the month's Reinvestment categories.
              strSQL = "select round(sum(-cash),0) as totalCash from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID where category like 'Reinvestment%'";
              DataTable resultSetDivRe = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(resultSetDivRe))
              {
                Double valueDivRe = globalHelper.getDBDoubleValue(resultSetDivRe.Rows[0]["totalCash"]);
                // Equal totals give the all-reinvested sentence; otherwise a share is shown, for
                // example 100 reinvested of 400 gives 25 percent.
                if (valueDiv == valueDivRe)
                {
                  incomeFeeExtraLine.Append("  All of those dividends were reinvested back into the positions." + "<br/>" + "\n" + "<br/>" + "\n");
                }
                else
                {
                  Double valueDivrePct = valueDivRe / valueDiv * 100;
                  incomeFeeExtraLine.Append("  Of those dividends, " + global.percentToString(valueDivrePct) + " were reinvested back into the positions." + "<br/>" + "\n" + "<br/>" + "\n");
                }
              }
            }

            strSQL = "select sum(number) as totalNumber,round(sum(cash),0) as totalCash from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID where category = 'Interest' ";
            DataTable resultSetInterest = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(resultSetInterest))
            {
              Int64 numInt = globalHelper.getDBIntValue(resultSetInterest.Rows[0]["totalNumber"]);
              Double valueInt = globalHelper.getDBDoubleValue(resultSetInterest.Rows[0]["totalCash"]);
              String strFormattedAmt = global.amountToString(valueInt);
              incomeFeeExtraLine.Append(String.Format("There were {0} bonds that made interest payments totaling ${1}.{2}{3}", numInt, strFormattedAmt, "<br/>" + "\n", "<br/>" + "\n"));
            }

            // Fees are any category ending in 'fee', summed as absolute amounts.
            strSQL = "select round(sum(abs(cash)),0) as totalCash from activitySummary act join summaryDateID idTbl on act.ID = idTbl.activitySummaryID where category like '%fee' ";
            DataTable resultSetFee = globalHelper.getData(theDB, strSQL);
            if (globalHelper.tableHasData(resultSetFee))
            {
              Double valueFee = globalHelper.getDBDoubleValue(resultSetFee.Rows[0]["totalCash"]);
              string strFormattedAmt = global.amountToString(valueFee);

              //Calculate YTD fees
              string strFeeYtd = strFormattedAmt;

              // Year to date reads activitySummary directly rather than the month scope: same year
              // and month text up to this one, which compares correctly because strftime pads
              // months to two digits.
              strSQL = "select round(sum(abs(cash)),0) as totalCash from activitySummary act " +
                       " where category like '%fee' " +
                         "  and strftime('%Y',tradeDate) = '" + year + "' " +
                         "  and strftime('%m',tradeDate) <= '" + month + "' ";


              DataTable resultSetFeeYMTD = globalHelper.getData(theDB, strSQL);
              if (globalHelper.tableHasData(resultSetFeeYMTD))
              {
                Double valueYmtd = globalHelper.getDBDoubleValue(resultSetFeeYMTD.Rows[0]["totalCash"]);
                strFeeYtd = global.amountToString(valueYmtd);
              }

              incomeFeeExtraLine.Append("The advisory fees paid for the month were $" + strFormattedAmt + ".  The year to date fees total $" + strFeeYtd + "." + "<br/>" + "\n" + "<br/>" + "\n");

            }

            textBuilderBottom.Append(incomeFeeExtraLine);
            //Finally, insert summary text

            strSQL = "delete from summaryText where month = '" + month + "' and year ='" + year + "'";
            // The month's old text is deleted first so rerunning a month replaces it; if the
            // delete fails, the month is logged, left unmarked and the loop goes on.
            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
            if (!sqlResultBool)
            {
              global.logError(nameof(generateSummaryRecords) + ":Unable to delete old summaryText record for month " + month + " year " + year + ":" + strSQL, true);
            }
            else
            {
              // Month, year and the two amounts are written into the SQL text, while the four text
              // blocks are bound as parameters.
              strSQL = @"
            insert into summaryText(month, year, textTop, textBottom, textPerformPct, textPerformAmt, amountChange, amountValue)
            values('" + month + "', '" + year + "', @textTop ,@textBottom ,@textPerformPct ,@textPerformAmt ," + amountChange + " ," + valueTotal + @")
            ";
              sqlArg.Clear();
              sqlArg.Add("@textTop", textBuilderTop);
              sqlArg.Add("@textBottom", textBuilderBottom);
              sqlArg.Add("@textPerformPct", strTextGainLoss);
              sqlArg.Add("@textPerformAmt", strGainLossAmt);
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to insert new summaryText record for month " + month + " year " + year + ":" + strSQL, true);
                return false;

              }

              //'Mark activity summary month as processed
              strSQL = "UPDATE activitySummary SET isMonthlyProcessed =  1 WHERE EXISTS (SELECT * FROM summaryDateID WHERE (activitySummary.ID = summaryDateID.activitySummaryID)) ";
              // Marks every row in summaryDateID, so the month is not selected again until a reset
              // clears the flag.
              sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
              if (!sqlResultBool)
              {
                global.logError(nameof(generateSummaryRecords) + ":Unable to update processing flag on activitySummary table for month " + month + " year " + year + ":" + strSQL + " ", true);
                return false;

              }

              global.logActivity("created new summary record for month " + month + " year " + year);
            }
            }
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Quotes a value as an SQL string literal, doubling embedded single quotes: it's becomes
    /// 'it''s', and null becomes ''.
    /// </summary>
    private static string sqlText(string value)
    {
      return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    /// <summary>
    /// Builds the year-to-date sentence for the recap of strMonth, comparing value at the start of
    /// the year with value at the last snapshot of strMonth. The start is the last snapshot of the
    /// previous year or, when there is none, the first snapshot of this year, described as a
    /// partial year. Returns an empty string when no start is found or when the start snapshot's
    /// month equals strMonth. Overwrites the shared strSQL field.
    /// </summary>
    private string ytdGainLossVerbiage(SQLiteConnection theDB, string strYear, string strMonth)
    {
      string strText = "";
      // Marker meaning no start date has been found yet.
      string strStartDate = "0000-00-00";
      Double valueBegin = 0;
      Boolean isFirstOfYear = false;

      // Previous year parsed from strYear; a non-numeric year makes long.Parse throw.
      long priorYear = long.Parse(strYear) - 1;
      strSQL = @"select sum(valueReported + accruedInterest) theValue,positionDate from position where positionDate = (select max(pos.positionDate) " +
      String.Format(@"                      from position pos where strftime('%Y',pos.positionDate) = '{0}')", priorYear);
      DataTable dtblYmtd1 = globalHelper.getData(theDB, strSQL);
      if (globalHelper.tableHasData(dtblYmtd1))
      {
        strStartDate = globalHelper.getDBStringValue(dtblYmtd1.Rows[0]["positionDate"]);
        valueBegin = globalHelper.getDBDoubleValue(dtblYmtd1.Rows[0]["theValue"]);
      }

      // No snapshot in the previous year: fall back to the first snapshot of this year.
      if (strStartDate == "0000-00-00" || strStartDate == "")
      {
        isFirstOfYear = true;
        strSQL = "select sum(valueReported + accruedInterest) theValue,positionDate from position where positionDate = (select min(pos.positionDate) " +
            "                      from position pos where strftime('%Y',pos.positionDate) = '" + strYear + "')";
        DataTable dtblYmtd2 = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(dtblYmtd2))
        {
          strStartDate = globalHelper.getDBStringValue(dtblYmtd2.Rows[0]["positionDate"]);
          valueBegin = globalHelper.getDBDoubleValue(dtblYmtd2.Rows[0]["theValue"]);
        }

      }
      // The start month is the second dash-separated part of the date: a first snapshot in month
      // 03 with strMonth 03 gives no sentence, as the span would only cover this month.
      if (strStartDate == "" || strStartDate.Split("-")[1] == strMonth)
      {
        return "";
      }
      else
      {
        Double valueEnd = 0;

        strSQL = @"select sum(valueReported + accruedInterest) theValue,positionDate from position where positionDate = (select max(pos.positionDate) " +
              "                      from position pos where strftime('%Y',pos.positionDate) = '" + strYear + "'" +
              "                          and strftime('%m',pos.positionDate) = '" + strMonth + "'  )";
        DataTable dtblYmtd3 = globalHelper.getData(theDB, strSQL);
        if (globalHelper.tableHasData(dtblYmtd3))
        {
          valueEnd = globalHelper.getDBDoubleValue(dtblYmtd3.Rows[0]["theValue"]);
        }

        // The partial wording tells the reader the start value is this year's first snapshot
        // rather than the previous year-end.
        if (isFirstOfYear)
        {
          strText = "the partial year to date ";
        }
        else
        {
          strText = "the year to date ";
        }

        // A start of 100,000 and an end of 108,000 give 8,000, the ratio 0.08 for the
        // PROFITS_LOSSES term and 8 percent in the text.
        Double valueYmtd = valueEnd - valueBegin;
        strText = textGenerator.transitioningSentence(strText + " " + textGenerator.qDict.getTerm(quantDictionary.conceptEnum.PROFITS_LOSSES, valueYmtd / valueBegin)
            + " of $" + global.amountToString(Math.Round(valueYmtd)) + " or " + global.percentToString(valueYmtd / valueBegin * 100),
            nlGenerator.transitionEnum.ANALYSIS);

        return strText;

      }
    }

    /// <summary>
    /// Shows a multi-select file dialog filtered by the subclass; on OK it stores the chosen paths
    /// in aryFileName and returns true. Cancel or closing leaves aryFileName as it was and returns
    /// false, as does any exception, which is logged.
    /// </summary>
    public Boolean getFileToImport()
    {
      Boolean functionReturnValue = false;
      try
      {
        OpenFileDialog fileDialog = new OpenFileDialog();
        fileDialog.Filter = fileDialogFilter();
        fileDialog.Multiselect = true;
        // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
        bool? result = fileDialog.ShowDialog();
        if (result == true)
        {
          aryFileName = fileDialog.FileNames;
          functionReturnValue = true;
        }
        else
        {
          functionReturnValue = false;
        }
        return functionReturnValue;
      }
      catch (Exception e)
      {
        global.logError( nameof(getFileToImport) , e);
        return false;
      }
    }

    /// <summary>
    /// Begins a run: wait cursor, initializeImport, then a 250 ms timer that drives
    /// processNextImportStage. If initializeImport returns false, the run ends at once through
    /// importDone. An exception is logged and the cursor restored.
    /// </summary>
    public void startImport()
    {
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;
        Boolean isInProcess = initializeImport();
        if (!isInProcess)
        {
          strStageDescription = "import cancelled";
          importDone();
          return;
        }
        // The importers write to the real file, getDatabaseNameAndPath(true); leaving demo mode
        // here makes every stage, the analysis included, work on that same file.
        global.appDB.isDemo = false;

        timerImport.Interval = TimeSpan.FromMilliseconds(250);
        timerImport.Tick += timerImport_Tick;
        timerImport.Start();
      }
      catch (Exception e)
      {
        Mouse.OverrideCursor = null;
        global.logError(nameof(startImport), e);
      }
    }

    /// <summary>
    /// Ends a run however it ended: stops the timer, shows Done instead of Cancel, saves the error
    /// log and reloads data into the UI. If demo data had been shown over an empty database, it
    /// switches the display back to the database instead of reloading. The cursor is restored in
    /// finally even when a step throws.
    /// </summary>
    void importDone()
    {
      try
      {
        timerImport.Stop();
        winImport.btnCancel.Visibility = System.Windows.Visibility.Hidden;
        winImport.btnDone.Visibility = System.Windows.Visibility.Visible;
        // The error log is saved before reloading, so errors logged by the stages are kept even if
        // the reload fails.
        global.appDB.saveErrorLog();
        if (global.g_useDemoWhenDbEmpty == false)
        {
          global.loadDataFromDatabase();
        }
        else
        {
          //Demo was loaded into Blank database, switch display back to blank database
          global.g_useDemoWhenDbEmpty = false;
          global.processDatabaseSwitchToFromDemo(false);
        }

        global.theMainWindow.refreshMainWindowPage();

      }
      catch (Exception e)
      {
        global.logError(nameof(importDone),  e);
      }
      finally
      {
        Mouse.OverrideCursor = null;
      }
    }

    /// <summary>
    /// Each tick first honours the window's cancel button, then runs one stage.
    /// </summary>
    private void timerImport_Tick(object sender, EventArgs e)
    {
      try
      {
        if (winImport.isButtonClicked)
        {
          global.logActivity("user terminated import.");
          importDone();
          return;
        }

        // A true result means all stages are finished. The timer pauses while a stage runs, so a
        // stage that shows a modal window (the broker login) is not entered again meanwhile.
        timerImport.Stop();
        if (processNextImportStage())
        {
          importDone();
          return;
        }
        // Restarted only after an unfinished stage returns, so ticks never overlap.
        timerImport.Start();

      }
      catch (Exception error)
      {
        global.logError(nameof(timerImport_Tick), error);
        // An exception from a stage ends the run instead of retrying on the next tick.
        importDone();
      }
    }

    /// <summary>
    /// Deletes an import file and logs it by its description; returns false and logs the path when
    /// deletion throws. File.Delete does not throw for a file that is already gone, so that case
    /// still logs the file as deleted and returns true.
    /// </summary>
    public Boolean cleanUpImportFile(string theFile, string theFileDescription)
    {
      //' delete the temporary file
      try
      {
        File.Delete(theFile);
        global.logActivity("the " + theFileDescription + " was deleted.");
        return true;

      }
      catch (Exception e)
      {
        global.logActivity("the file " + theFile + " could not be deleted.");
        global.logError(nameof(cleanUpImportFile), e);
        return false;
      }
    }
  }
}
