using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;

namespace Caldelix
{
  public partial class databaseInvestment
  {

    /// <summary>
    /// When theDB is supplied the caller owns it: this method neither opens nor closes it, so it
    /// can run inside the caller's current connection or transaction. Only a connection opened here
    /// is closed in the finally block.
    /// </summary>
    public bool resetSummaryRecord(string dbDate, bool isResetMonthly, bool isResetActivity, SQLiteConnection theDB)
    {
      //
      // reset the summary record for the supplied date and flag to indicate if the monthly recap and or YTD values should be reset, database NAS date format used for the date
      // added the connection to the DB to enable this function to be called within CURRENT transaction

      SQLiteConnection myDB;
      if (theDB != null)
        myDB = theDB;
      else
        myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath()));
      if (myDB == null)
      {
        @global.logError("resetSummaryRecord:Unable to open db to " + getDatabaseNameAndPath(), true);
        return false;
      }

      try
      {

        //
        // if requested, reset the YTD values which are a result of the recap on monthends
        if (isResetMonthly)
        {
          int? theMonth = null;
          int? theYear = null;
          (_, _, theMonth, theYear) = @global.dbDateToNSDateParts(dbDate);
          // If dbDate cannot be split into a month and year, the monthly reset is skipped silently
          // and the method still reports success.
          if (theMonth != null  &&   theYear != null)
          {
            // Month and year are nullable ints checked above, so concatenating them into the SQL
            // yields plain integers such as 3 and 2021.
            strSQL = @"
        update activitySummary
        set isMonthlyProcessed = null
        where cast(strftime('%m',Date(tradeDate)) as integer) = " + theMonth + @"
        and cast(strftime('%Y',Date(tradeDate)) as integer) = " + theYear + @"
        ";
            sqlResultBool = globalHelper.executeUpdate(myDB, strSQL);
            if (!sqlResultBool)
            {
              @global.logError("resetSummaryRecord:Unable to reset monthly processed flag: " + strSQL, true);
              return false;
            }
            @global.logActivity(String.Format("reset monthly recap for month {0} in year {1}", theMonth, theYear));
          }
        }

        //
        // if requested, reset the month end processing
        if (isResetActivity)
        {
          // The delete matches the exact stored tradeDate text, so dbDate must be in the same
          // database date format as the column.
          strSQL = "delete from activitySummary where tradeDate = @tradeDate";
          sqlArg.Clear();
          sqlArg.Add("@tradeDate", dbDate);
          sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            @global.logError("resetSummaryRecord:Unable to delete activity summary records: " + strSQL, true);
            return false;
          }
          @global.logActivity("removing the activity summaries for " + dbDate);
        }
      }
      catch
      {
        // Exceptions are rethrown unchanged; the finally block still closes a locally opened
        // connection first.
        throw;
      }
      finally
      {
        // close the db only when no connection was passed into this function
        if (theDB == null)
        {
          //
          // close the connection and validate that everything was closed
          myDB.Close();
          if (myDB.State != ConnectionState.Closed)
          {
            @global.logError("resetSummaryRecord:Unable to close db:", false);
          }
        }
      }

      // Returns true when neither flag is set, since nothing was attempted.
      return true;
    }


    /// <summary>
    /// Starts from defaults of empty benchmark names, 0.50 draw-down and 0 preferred return, which
    /// are returned unchanged when the db cannot be opened or the query finds no row.
    /// </summary>
    public userSettingStruct getUserSetting()
    {
      //
      // return the database user setting defined in the informationDatabase

      userSettingStruct mySetting = new userSettingStruct("", "", "", "", 0.50, 0);
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath())))
      {
        if (myDB == null)
        {
          @global.logError("getUserSetting:Unable to open db to " + getDatabaseNameAndPath(), true);
          return mySetting;
        }

        //
        // retrieve result from the database
        strSQL = @"
    select bport.name as benchmarkPortfolio , balt.name as benchmarkAlternative
    , bequ.name as benchmarkEquity , bfix.name as benchmarkBond , uset.riskDrawDownPct
    , uset.riskPreferredReturnPct
    from userSetting uset
    join benchmark bport on uset.benchmarkIDPortfolio = bport.ID
    join benchmark balt on uset.benchmarkIDAlternative = balt.ID
    join benchmark bequ on uset.benchmarkIDEquity = bequ.ID
    join benchmark bfix on uset.benchmarkIDBond = bfix.ID
    ";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            mySetting.benchmarkPortfolio = globalHelper.getDBStringValue(myTable.Rows[0]["benchmarkPortfolio"]);
            mySetting.benchmarkAlternative = globalHelper.getDBStringValue(myTable.Rows[0]["benchmarkAlternative"]);
            mySetting.benchmarkEquity = globalHelper.getDBStringValue(myTable.Rows[0]["benchmarkEquity"]);
            mySetting.benchmarkBond = globalHelper.getDBStringValue(myTable.Rows[0]["benchmarkBond"]);
            mySetting.dblDrawnDownPct = globalHelper.getDBDoubleValue(myTable.Rows[0]["riskDrawDownPct"]);
            mySetting.dblPreferredReturnPct = globalHelper.getDBDoubleValue(myTable.Rows[0]["riskPreferredReturnPct"]);
          }
          else
          {
            //
            // handle empty table (should never happen)
            @global.logError("getUserSetting:unable to retrieve user settings from database", false);
          }

          return mySetting;
        }
      }
    }


    /// <summary>
    /// Uses the application-side database (getDatabaseNameAndPath(true)), the same one
    /// retrieveUserSettingUsingDemo reads. The update has no where clause, so every userSetting row
    /// gets the flag.
    /// </summary>
    public bool saveUserSettingUsingDemo(bool isUsingDemo)
    {
      //
      // save the setting with the flag that indicates if DEMO data should be used instead of the REAL data of the database

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("saveUserSettingUsingDemo:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return false;
        }

        //
        // execute the DB update
        if (isUsingDemo)
        {
          strSQL = "update userSetting set usingDemo = 1";
        }
        else
        {
          strSQL = "update userSetting set usingDemo = 0";
        }
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("saveUserSettingUsingDemo:Unable to update the user setting usingDemo :" + strSQL, false);
          return false;
        }

        return true;
      }
    }


    /// <summary>
    /// Returns false when the db cannot be opened, the table is empty, or usingDemo is anything
    /// other than 1 (including null).
    /// </summary>
    public bool retrieveUserSettingUsingDemo()
    {
      //
      // retrieve the setting with the flag that indicates if DEMO data should be used instead of the REAL data of the database

      bool isUsingDemo = false;
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("retrieveUserSettingUsingDemo:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return false;
        }

        //
        // get the user setting
        strSQL = "select usingDemo from userSetting";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            if (globalHelper.getDBIntValue(myTable.Rows[0]["usingDemo"]) == 1)
            {
              isUsingDemo = true;
            }
          }

          return isUsingDemo;
        }
      }
    }


    /// <summary>
    /// whichBenchmark is matched case-insensitively against PORTFOLIO, ALTERNATIVE, EQUITY and
    /// BOND.
    /// </summary>
    public bool saveUserSettingbenchmark(string whichBenchmark, string theValue)
    {
      //
      // save the setting with the record in the beanchmark table that should be display throughout the application and in the reports
      //    whichBenchmark is a name like Portfolio, Alternative, Equity, Bond so we can determin what field from the userSetting table to retrieve
      //    theValue is the actual name of the security that is to be used as the benchmark

      // the record ID to retrieve from the userSetting table
      string dbFieldname = "";
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("saveUserSettingbenchmark:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }


        switch (whichBenchmark.ToUpper())
        {
          case "PORTFOLIO":
            dbFieldname = "benchmarkIDPortfolio";
            break;
          case "ALTERNATIVE":
            dbFieldname = "benchmarkIDAlternative";
            break;
          case "EQUITY":
            dbFieldname = "benchmarkIDEquity";
            break;
          case "BOND":
            dbFieldname = "benchmarkIDBond";
            break;
          // An unknown name is only logged; dbFieldname stays empty and the update below still
          // runs.
          default:
            @global.logError("saveUserSettingbenchmark:The benchmark '" + whichBenchmark + "' has not been associated with a dbFieldname", false);
            break;
        }

        //
        // execute the DB update
        strSQL = "update userSetting set " + dbFieldname + " = (select ID from benchmark where name = @benchmarkName )";
        sqlArg.Clear();
        sqlArg.Add("@benchmarkName", theValue);
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          @global.logError("saveUserSettingbenchmark:Unable to update the user setting benchmark :" + strSQL, false);
          return false;
        }

        return true;
      }
    }


    /// <summary>
    /// Only cost rules (isValuedAtCost = 1) are returned, ordered by account number and then asset
    /// type name. The ID is included so a selected rule can be passed to deleteSettingValueAtCost.
    /// </summary>
    public List<(string dbID, string accountNumber, string assetTypeName)> getSettingValueAtCost()
    {
      //
      // return a list of tupples of all the recrods in the valuation rule table, whereby all cost records are returned only
      //    we need to return the dbID because we will delete one of the records in the application

      // list to return, contains a tupble of (dbID,accountNumber,assetTypeName)
      List<(string dbID, string accountNumber, string assetTypeName)> aryReturn = new List<(string dbID, string accountNumber, string assetTypeName)>();
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("getSettingValueAtCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return aryReturn;
        }

        //
        // retrieve result from the database
        strSQL = @"select vrule.ID ,vrule.accountNumber ,aType.name as assetTypeName from valuationRule vrule join assetType aType on vrule.assetTypeID = aType.ID where vrule.isValuedAtCost = 1 order by vrule.accountNumber,aType.name";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              var dbID = globalHelper.getDBStringValue(item["ID"]);
              var whichAccount = globalHelper.getDBStringValue(item["accountNumber"]);
              var whichAssetType = globalHelper.getDBStringValue(item["assetTypeName"]);
              aryReturn.Add((dbID, whichAccount, whichAssetType));
            }
          }

          return aryReturn;
        }
      }
    }


    /// <summary>
    /// Takes account and asset type IDs, but the rule stores the account number looked up from the
    /// account table. Returns false both on a SQL failure and when a matching cost rule already
    /// exists, so false alone does not mean an error.
    /// </summary>
    public bool saveSettingValueAtCost(string strIDAccount, string strIDAssetType)
    {
      //
      // save a new cost valuation rule based on the account and asset provided

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("saveSettingValueAtCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }

        //
        // first make sure the setting does not already exist, a valuation rule that exists already is not a SQL error but rather a no save
        strSQL = @"
      select ID
      from valuationRule vrule
      where vrule.isValuedAtCost = 1 and vrule.accountNumber = (select accountNumber from account where ID = @accountID)
      and vrule.assetTypeID = @assetTypeID
      ";
        sqlArg.Clear();
        sqlArg.Add("@accountID", strIDAccount);
        sqlArg.Add("@assetTypeID", strIDAssetType);

        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {
          // valuation rule already exists, it was found in the previous sql statement
          if (globalHelper.tableHasData(myTable))
          {
            @global.logActivity("Cost valuation rule not created since it already exists for account and asset type.");
            return false;
          }


          //
          // insert the new setting
          strSQL = @"
      insert into valuationRule(assetTypeID, accountNumber, isValuedAtCost)
      select @assetTypeID, acct.accountNumber ,1
      from account acct
      where acct.ID = @accountID
      ";
          sqlArg.Clear();
          sqlArg.Add("@accountID", strIDAccount);
          sqlArg.Add("@assetTypeID", strIDAssetType);

          sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            @global.logError("saveSettingValueAtCost:Unable to insert the new valuation rule :" + strSQL, false);
            return false;
          }

          @global.logActivity("New value at cost valuation rule created");
          return true;
        }
      }
    }


    public void deleteSettingValueAtCost(string strRuleID)
    {
      //
      // delete the setting for the record in the valuationRule table that has been defined for the value at cost

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("deleteSettingValueAtCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return;
        }

        //
        // execute the DB delete
        strSQL = "delete from valuationRule where ID = @ruleID ";
        sqlArg.Clear();
        sqlArg.Add("@ruleID", strRuleID);
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          @global.logError("deleteSettingValueAtCost:Unable to delete the valuation rule :" + strSQL, false);
          return;
        }

        @global.logActivity("Value at cost valuation rule deleted");
      }
    }


    /// <summary>
    /// Each tuple is (description, ID), with the description built as accountNumber(accountName),
    /// for example 11111(Savings). Rows with a null accountName give a null description under
    /// SQLite concatenation rules.
    /// </summary>
    public List<(string accountDescription, string accountID)> getSettingAccount()
    {
      //
      // return a list of tupples (accountNumber+accountName, ID) used for the binding of the combobox in the settings window

      // list to return, contains a tupple ('11111(account)',account.ID)
      List<(string accountDescription, string accountID)> aryReturn = new List<(string accountDescription, string accountID)>();

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("getSettingAccount:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return aryReturn;
        }

        //
        // retrieve result from the database
        strSQL = @"
    select ID, accountNumber || '(' || accountName || ')' as description
    from account
    order by accountNumber
    ";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              var dbID = globalHelper.getDBStringValue(item["ID"]);
              var description = globalHelper.getDBStringValue(item["description"]);
              aryReturn.Add((description, dbID));
            }
          }

          return aryReturn;
        }
      }
    }


    /// <summary>
    /// Lists only user-added position rows, newest first. The date is converted to presentation
    /// format and the value to an amount string for display; the dbID is kept for deletion.
    /// </summary>
    public List<(string dbID, string positionDate, string accountNumber, string amount)> getSettingCashAdjustment()
    {
      //
      // return a list of tupples (account number, date, value) used for the setting to show the list of cash adjustments that have been made by the user

      // list to return, contains a tupple (dbID, positionDate, accountNumber, value)
      List<(string dbID, string positionDate, string accountNumber, string amount)> aryReturn = new List<(string dbID, string positionDate, string accountNumber, string amount)>();

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("getSettingCashAdjustment:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return aryReturn;
        }

        //
        // retrieve result from the database
        strSQL = @"
    select ID, positionDate, accountNumber, value
    from position
    where isUserAdded = 1
    order by date(positionDate) desc
    ";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              var dbID = globalHelper.getDBStringValue(item["ID"]);
              var positionDate = globalHelper.getDBStringValue(item["positionDate"]);
              var whichAccount = globalHelper.getDBStringValue(item["accountNumber"]);
              var dbValue = globalHelper.getDBDoubleValue(item["value"]);
              aryReturn.Add((dbID, @global.dbDateToPresentation(positionDate), whichAccount, @global.amountToString(dbValue)));
            }
          }

          return aryReturn;
        }
      }
    }

    /// <summary>
    /// Each tuple pairs the presentation form of a day with its raw first ten characters of
    /// errorDate. The raw value is what getSettingLogEntries expects as dbDate.
    /// </summary>
    public List<(string theDay, string errorDate)> getSettingLogDays()
    {
      //
      // return a list of distinct dates from the error log
      List<(string theDay, string errorDate)> aryReturn = new List<(string theDay, string errorDate)>();

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("getSettingErrorDays:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return aryReturn;
        }

        //
        // retrieve result from the database
        strSQL = @"
      select distinct substr(errorDate,1,10) as theDay
      from errorLog
      order by errorDate desc
      ";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              var dbDay = globalHelper.getDBStringValue(item["theDay"]);
              aryReturn.Add((@global.dbDateToPresentation(dbDay), dbDay));
            }
          }

          return aryReturn;
        }
      }
    }


    /// <summary>
    /// dbDate must be the raw ten-character day prefix of errorDate. Time is taken from position 12
    /// onward, skipping the separator character after the date. Entries are returned newest ID
    /// first.
    /// </summary>
    public List<errorLogClass> getSettingLogEntries(string dbDate, bool isOnlyInternal)
    {
      //
      // return a list of log entries for the date requested

      // list of log entries to return
      List<errorLogClass> aryReturn = new List<errorLogClass>();

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("getSettingLogForFilter:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return aryReturn;
        }

        if (isOnlyInternal)
        {
          strSQL = @"
      select substr(errorDate,1,10) as theDate,substr(errorDate, 12, length(errorDate) - 11) as theTime,*
          from errorLog
    
          where substr(errorDate, 1, 10) = @dbErrorDate
        and isInternal = 1
      order by ID desc
      ";
        }
        else
        {
          strSQL = @"
      select substr(errorDate,1,10) as theDate,substr(errorDate, 12, length(errorDate) - 11) as theTime,*
          from errorLog
    
          where substr(errorDate, 1, 10) = @dbErrorDate
        order by ID desc
      ";
        }
        sqlArg.Clear();
        sqlArg.Add("@dbErrorDate", dbDate);
        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {

          //
          // save the result into the setting object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              aryReturn.Add(new errorLogClass()
              {
                errorDate = globalHelper.getDBStringValue(item["theDate"]),
                errorTime = globalHelper.getDBStringValue(item["theTime"]),
                errorDescription = globalHelper.getDBStringValue(item["errorDescription"]),
                isError = globalHelper.getDBIntValue(item["isError"]),
                isInternal = globalHelper.getDBIntValue(item["isInternal"])

              });


            }
          }
        }
      }
      return aryReturn;

    }


    /// <summary>
    /// One amount fills quantity, cost, value and valueReported, with the price fixed at 1.
    /// </summary>
    public bool saveSettingCashAdj(double dbAmount, string strAccountID, string strDBDate)
    {
      //
      // save the new cash adjustment; first check if there is already an entry and then update it; if not, then create the new record

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("saveSettingCashAdj:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }

        //
        // determine if a record exists already
        strSQL = @"
    select ID
    from position pos
    where pos.isUserAdded = 1 and pos.assetID = -1 and accountID = @accountID and pos.positionDate = @positionDate
    ";
        sqlArg.Clear();
        sqlArg.Add("@accountID", strAccountID);
        sqlArg.Add("@positionDate", strDBDate);
        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {


          if (globalHelper.tableHasData(myTable))
          {
            //
            // save the existing record
            strSQL = @"
      update position
      set quantity = @amount
      ,cost = @amount
      ,value = @amount
      ,valueReported = @amount
      where ID = @ID
      ";
            sqlArg.Clear();
            sqlArg.Add("@amount", dbAmount);
            sqlArg.Add("@ID", globalHelper.getDBStringValue((myTable.Rows[0]["ID"])));
            sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              @global.logError("saveSettingCashAdj:Unable to update the existing cash adjustment :" + strSQL, false);
              return false;
            }
          }
          else
          {
            //
            // save the new record
            strSQL = @"
      insert into position(positionDate, quantity, cost, value, valueReported
      , accountNumber, symbol, assetName, accountName, accountID
      , price, unrealized, accruedInterest, cashFlow, isUserAdded, assetID)
      select @positionDate ,@amount ,@amount ,@amount ,@amount
      ,acct.accountNumber ,'CASH' ,'CASH:USER ADJ' ,acct.accountName ,acct.ID
      ,1 ,0 ,0 ,0 ,1 ,-1
      from account acct
      where acct.ID = @accountID
      ";
            sqlArg.Clear();
            sqlArg.Add("@accountID", strAccountID);
            sqlArg.Add("@positionDate", strDBDate);
            sqlArg.Add("@amount", dbAmount);
            sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              @global.logError("saveSettingCashAdj:Unable to insert the new cash adjustment :" + strSQL, false);
              return false;
            }

            @global.logActivity("New cash adjustment created for " + strDBDate);
          }

          return true;
        }
      }
    }


    /// <summary>
    /// The position date is read before the delete because the row, and with it the date, is gone
    /// afterwards.
    /// </summary>
    public void deleteSettingCashAdj(string strPositionID)
    {
      //
      // delete the setting fo the record in the position table that has been defined by the user
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("deleteSettingCashAdj:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return;
        }

        string whichDate = null;


        //
        // identify the setting being deleted so we can reset the ytd summaras after the delete has occured
        strSQL = @"
        select positionDate
        from position pos
        where ID = @positionID
       ";
        sqlArg.Clear();
        sqlArg.Add("@positionID", strPositionID);
        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(myTable))
          {
            whichDate = globalHelper.getDBStringValue(myTable.Rows[0]["positionDate"]);
          }

          //
          // execute the DB delete
          strSQL = "delete from position where ID = @positionID ";
          sqlArg.Clear();
          sqlArg.Add("@positionID", strPositionID);
          sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            @global.logError("deleteSettingCashAdj:Unable to delete the cash adjustment :" + strSQL, false);
            return;
          }
          @global.logActivity("Cash adjustment (user entered) was deleted");


          //
          // reset the YTD values that are a result of this data point only
          if (whichDate != null)
          {
            // The monthly recap flags are cleared on this same connection so they are recomputed
            // without the deleted adjustment; activity summaries are kept.
            resetSummaryRecord(whichDate, true, false, myDB);
          }

          return;
        }
      }
    }

    /// <summary>
    /// Stores dblBlend in riskDrawDownPct, the value getUserSetting returns as dblDrawnDownPct. The
    /// update has no where clause and so applies to every userSetting row.
    /// </summary>
    public bool saveSettingRiskMetricBlend(double dblBlend, double dblPreferredReturn)
    {
      //
      // save the blended risk value used in the risk metric calcualtion
      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("saveSettingRiskMetricBlend:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }

        //
        // save the new record
        strSQL = @"
    update userSetting
    set riskDrawDownPct = @blend
    , riskPreferredReturnPct = @preferredReturn
    ";
        sqlArg.Clear();
        sqlArg.Add("@blend", dblBlend);
        sqlArg.Add("@preferredReturn", dblPreferredReturn);
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          @global.logError("saveSettingRiskMetricBlend:Unable to update the user setting for the risk metric blend :" + strSQL, false);
          return false;
        }

        @global.logActivity("updated user settings for new risk metric blend");
        return true;
      }
    }

    /// <summary>
    /// Returns true only if the screen had already been recorded. On the first call for a screen it
    /// records the screen (unless justChecking is set) and returns false, so the hint shows exactly
    /// once. It also returns false when the db cannot be opened or the insert fails.
    /// </summary>
    public bool hasCoachmarkRun(string screenName, bool justChecking = false)
    {
      //
      // return the occurrence of the screen name from the coachmark table, adding it to the table if does not yet exist so that same will not be returned on next query
      //    the database where this check needs to occur is on the application side on the env based database, we'll check to make sure we are tappped into the right one

      bool isFound = false;

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("hasCoachmarkRun:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return false;
        }

        strSQL = @"select screenName from coachMark where screenName = @screenName";
        sqlArg.Clear();
        sqlArg.Add("@screenName", screenName);
        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(myTable))
          {
            isFound = true;
          }
          else
          {
            //
            // if we are checking the existence, do not add it to the database, because its just a check not an add functon
            if (justChecking == false)
            {
              //
              // insert the screenname record to the table indicating that the coachmark has been displayed once and should not show again
              strSQL = @"insert into coachMark(screenName) select @screenName";
              sqlArg.Clear();
              sqlArg.Add("@screenName", screenName);
              sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
              if (!sqlResultBool)
              {
                @global.logError("hasCoachmarkRun:Unable to update the coachmark table :" + strSQL, false);
                return false;
              }
            }
          }
          return isFound;
        }
      }
    }


    /// <summary>
    /// Deleting every coachMark row makes each one-time hint show again on its next check.
    /// </summary>
    public void resetCoachmark()
    {
      //
      // resetting the coachmark means we delete everything from the table, while previously the display would only occur 1 time, it will now occur

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("resetCoachmark:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return;
        }

        //
        // execute the delete
        strSQL = @"delete from coachMark";
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("resetCoachmark:Unable to delete records in the coachmark table :" + strSQL, false);
          return;
        }
      }
    }


    /// <summary>
    /// Replaces any existing rule for the asset: the delete runs first on its own connection, so if
    /// the later insert fails the asset is left without a rule.
    /// </summary>
    public bool saveLinkedPrice(string assetID, string strPriceSymbol, double dblCost, double dblBase, double? dblProfitFactor, double? dblLossLimit)
    {
      //
      // add the linked pricing asset cost and base which will be used to create valuations for this asset using a linked pricing symbol

      // delete existing link record before creating the new one
      if (deleteLinkedPrice(assetID) == false)
      {
        return false;
      }

      try
      {
        using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath())))
        {
          if (myDB == null)
          {
            @global.logError("saveLinkedPrice:Unable to open db to " + getDatabaseNameAndPath(), true);
            return false;
          }

          // the profit and loss factors are saved as either NULL or the value
          strSQL = @"
    insert into priceRule (assetID , priceSymbol, cost,base , profitFactor, lossLimit)
    values(@assetID, @priceSymbol, @cost, @base, @profitFactor, @lossLimit)
    ";
          sqlArg.Clear();
          sqlArg.Add("@assetID", assetID);
          sqlArg.Add("@priceSymbol", strPriceSymbol);
          sqlArg.Add("@cost", dblCost);
          sqlArg.Add("@base", dblBase);
          sqlArg.Add("@profitFactor", dblProfitFactor);
          sqlArg.Add("@lossLimit", dblLossLimit);
          sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            @global.logError("saveLinkedPrice:Unable to save in priceRule table :" + strSQL, false);
            return false;
          }
          return true;
        }
      }
      catch
      {
        throw;
      }
    }


    public bool deleteLinkedPrice(string assetID)
    {
      //
      // remove the pricing rule record

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(false))))
      {
        if (myDB == null)
        {
          @global.logError("deleteLinkedPrice:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }

        //
        // execute the delete
        strSQL = @"delete from priceRule where assetID = @assetID";
        sqlArg.Clear();
        sqlArg.Add("@assetID", assetID);
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          @global.logError("deleteLinkedPrice:Unable to delete record in priceRule table :" + strSQL, false);
          return false;
        }

        return true;

      }
    }


    /// <summary>
    /// Defaults are isRecordFound false, empty symbol, zero cost and base, and null factors.
    /// </summary>
    public thePriceRuleStruc retrieveLinkedPrice(string assetID)
    {
      //
      // look up any pricing rule attached to this asset
      thePriceRuleStruc thePriceRule = new thePriceRuleStruc(false, "", 0, 0, null, null);

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath())))
      {
        if (myDB == null)
        {
          @global.logError("retrieveLinkedPrice:Unable to open db to " + getDatabaseNameAndPath(), true);
          return thePriceRule;
        }

        //
        // execute the retrieve
        strSQL = @"select * from priceRule where assetID = @assetID";
        sqlArg.Clear();
        sqlArg.Add("@assetID", assetID);
        using (DataTable myTable = globalHelper.getData(myDB, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(myTable))
          {

            //
            // populate the return struct with the results
            thePriceRule.isRecordFound = true;
            thePriceRule.strPriceSymbol = globalHelper.getDBStringValue(myTable.Rows[0]["priceSymbol"]);
            thePriceRule.dblCost = globalHelper.getDBDoubleValue(myTable.Rows[0]["cost"]);
            thePriceRule.dblBase = globalHelper.getDBDoubleValue(myTable.Rows[0]["base"]);
            // A stored profit factor or loss limit of 0 is read back as null, the same as a
            // missing value, so a zero factor cannot be round-tripped.
            double tmpPF = globalHelper.getDBDoubleValue(myTable.Rows[0]["profitFactor"]);
            if (tmpPF != 0)
            {
              thePriceRule.dblProfitFactor = tmpPF;
            }
            double tmpLL = globalHelper.getDBDoubleValue(myTable.Rows[0]["lossLimit"]);
            if (tmpLL != 0)
            {
              thePriceRule.dblLossLimit = tmpLL;
            }
          }
          return thePriceRule;
        }
      }
    }


    /// <summary>
    /// Writes to the application-side database. A null dbTitle clears the column. The version
    /// update has no where clause.
    /// </summary>
    public void saveDBTitle()
    {
      //
      // save the name for the currently connected db

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("saveDBTitle:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return;
        }

        //
        // execute the DB Update
        sqlArg.Clear();
        if (@global.appDB.dbTitle != null)
        {
          strSQL = @"update version set dbTitle = @dbTitle";
          sqlArg.Add("@dbTitle", @global.appDB.dbTitle);
        }
        else
        {
          strSQL = @"update version set dbTitle = null";
        }
        // Success is logged even when the update failed, since the error is only logged and
        // execution continues.
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          @global.logError("saveDBTitle:Unable to update the db title :" + strSQL, false);
          // don't return in case the calling logic verifies the return status
        }
        @global.logActivity("Updated name of environment");
      }
    }


    /// <summary>
    /// false stores null rather than 0, so a reader must treat a null isPrimary as not primary.
    /// </summary>
    public void saveDBIsPrimary(bool isPrimary)
    {
      //
      // save the primary flag for the currently connected db

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath(true))))
      {
        if (myDB == null)
        {
          @global.logError("saveDBIsPrimary:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return;
        }

        //
        // execute the DB Update
        if (isPrimary == true)
        {
          strSQL = @"update version set isPrimary = 1";
        }
        else
        {
          strSQL = @"update version set isPrimary = null";
        }
        sqlResultBool = globalHelper.executeUpdate(myDB, strSQL);
        if (!sqlResultBool)
        {
          @global.logError("saveDBIsPrimary:Unable to update the db isPrimary flag :" + strSQL, false);
          // don't return in case the calling logic verifies the return status
        }

      }
    }


    /// <summary>
    /// The new file is always named investmentAppDB&lt;n&gt;.sqlite with the lowest n from 1 upward
    /// that has no existing file in dbDirectoryPath; the template is copied, never opened in place.
    /// A title is written into the copy only when strTitle is non-null; a failed title update is
    /// logged but still returns true, while any exception (missing template, copy failure) is
    /// logged and returns false.
    /// </summary>
    public bool createNewDB(string strTitle)
    {
      //
      // copy the original database template to a new database name; update accordingly


      //
      // create a file name in a registered system folder, find one not already used for a name
      try
      {
        // full name of the template i.e. full path name
        var strDBTemplateNameAndPath = dbApplicationPath + dbFileNameOriginal;

        // make it a unique name that's user friendly
        int i = 1;
        var dbFileNamePrefix = "investmentAppDB";
        var dbFileNameOnly = String.Format("{0}{1}.sqlite", dbFileNamePrefix, i);
        var dbFileNameAndPath = Path.Combine(dbDirectoryPath, dbFileNameOnly);
        while (File.Exists(dbFileNameAndPath))
        {
          i += 1;
          dbFileNameOnly = String.Format("{0}{1}.sqlite", dbFileNamePrefix, i);
          dbFileNameAndPath = Path.Combine(dbDirectoryPath, dbFileNameOnly);
        }
        // File.Copy without overwrite throws if the target appeared between the existence check
        // and the copy; the catch below turns that into a false return.
        File.Copy(strDBTemplateNameAndPath, dbFileNameAndPath);
        @global.logActivity("Created new environment:" + dbFileNameOnly);

        //
        // add the database to the potential bindings so there is no need to go get them again; add now since it was copied
        aryDatabases.Add(new databaseListingClass()
        {
          fileName = dbFileNameOnly,
          title = strTitle,
        }); ;


        //
        // when given a title, save it to the new database so it becomes choosable when the user next picks a database
        if (strTitle != null)
        {
          using (SQLiteConnection myDB = globalHelper.getConnection((dbFileNameAndPath)))
          {
            if (myDB == null)
            {
              @global.logError("createNewDB:Unable to open db to " + dbFileNameAndPath, true);
              return false;
            }

            //
            // execute the DB Update
            strSQL = @"update version set dbTitle = @dbTitle";
            sqlArg.Clear();
            sqlArg.Add("@dbTitle", strTitle);
            sqlResultBool = globalHelper.executeUpdate(myDB, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              @global.logError("createNewDB:Unable to save the name for the new db:" + strSQL, false);
            }
          }
        }

      }
      catch (Exception ex)
      {
        @global.logError("createNewDB", ex);
        return false;
      }

      return true;
    }


    /// <summary>
    /// Dates are returned as stored text, distinct and sorted by their text value.
    /// </summary>
    public List<string> getCostOverrideDate()
    {
      //
      // return a list of distinct dates that can be used to force a cost to be overridden and used in valuations and performance

      // list used to return the data to the caller
      List<string> aryReturn = new List<string>();

      using (SQLiteConnection myDB = globalHelper.getConnection((@global.appDB.getDatabaseNameAndPath())))
      {
        if (myDB == null)
        {
          @global.logError("getCostOverrideDate:Unable to open db to " + getDatabaseNameAndPath(), true);
          return aryReturn;
        }

        //
        // retrieve result from the database
        strSQL = @"
    select distinct dateCost
    from costOverride
    order by dateCost
    ";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {

          //
          // save the result into the return object
          if (globalHelper.tableHasData(myTable))
          {
            foreach (DataRow item in myTable.Rows)
            {
              aryReturn.Add(globalHelper.getDBStringValue(item["dateCost"]));
            }
          }

          return aryReturn;
        }
      }
    }

  }
}
