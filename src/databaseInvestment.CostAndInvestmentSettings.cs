/*
 * Reads and writes the investment settings data in a SQLite database: cost overrides, asset
 * attributes, lookup lists, imported data and the per-date cost of positions. Every method opens
 * its own connection through globalHelper and builds its SQL in the strSQL and sqlArg members.
 * When the connection can't be opened, each method logs and returns an empty list, false, or
 * nothing. Saving or deleting a cost override sets flagCostChange on positions from the override
 * date forward. getSettingCostNeedsRecalculation reports such rows, and recalcPositionCost runs
 * calcPositionCost for each flagged date in ascending order. Because strSQL and sqlArg are members
 * rather than locals, calls on one instance should not run concurrently.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Caldelix
{
  //this object is an interface that provides all database selects, inserts, updates, and deletes, that relate to Settings-Investments
  public partial class databaseInvestment
  {
    //   - investment needed for accounts that have been imported since the last update.
    public List<(string accountNumber, string id)> getSettingCostAccount(string? strFilterDate, bool isOnlyMissing)
    {
      // Returns (accountNumber, id) pairs for each distinct account that holds at least one
      // position matching the optional filters. The list is empty when the database can't be
      // opened or nothing matches.
      List<(string accountNumber, string id)> costAccount = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSettingCostAccount:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return costAccount;
        }

        // The open parenthesis starts a subquery on position that stays open while conditions are
        // appended, and 'where 1 = 1' lets each optional condition begin with 'and'. With a filter
        // date and isOnlyMissing, the text ends as '... where 1 = 1 and positionDate = @filterDate
        // and flagCostEmpty = 1 ) order by accountNumber'.
        strSQL = @"
    select distinct id,accountNumber from account where id in (select accountID from position where 1 = 1
    ";
        // sqlArg is shared with every other method here, so it must be cleared before this query's
        // parameters are added; with a null strFilterDate it stays empty.
        sqlArg.Clear();
        // A null date lets positions on every date count.
        if (!(strFilterDate is null))
        {
          strSQL = strSQL + " and positionDate = @filterDate ";
          sqlArg.Add("@filterDate", strFilterDate);
        }
        // Restricts to positions still marked as lacking a cost; calcPositionCost sets
        // flagCostEmpty to null when it stores a computed unit cost.
        if (isOnlyMissing)
        {
          strSQL += " and flagCostEmpty = 1 ";
        }
        // Closes the subquery opened above; without it the statement is malformed.
        strSQL += @" ) order by accountNumber ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            // The select returns id before accountNumber, but each tuple stores accountNumber
            // first.
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String strAccountNumber = globalHelper.getDBStringValue(dataRow["accountNumber"]);
              String strIDCB = globalHelper.getDBStringValue(dataRow["id"]);
              costAccount.Add((strAccountNumber, strIDCB));
            }
          }
          return costAccount;
        }
      }
    }


    //=================== create list of Missing cost and bring in all the fields for display
    public List<(string id
                , string symbolCusip
                , string name
                , string sector
                , string assetTypeID
                , string type
                , string asset_class
                , (string positionDate, string accountNumber))> getSettingCostMissing()
    {
      // Lists every position flagged with flagCostEmpty = 1, joined to its asset and account, so
      // one asset appears once per flagged position date and account rather than once overall.
      List<(string id
                , string symbolCusip
                , string name
                , string sector
                , string assetTypeID
                , string type
                , string asset_class
                , (string positionDate, string accountNumber))> settingCostMissing = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSettingCostMissing:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return settingCostMissing;
        }
        // symbolCusip falls back to cusip when symbol is null or empty, since nullif turns '' into
        // null before ifnull. The left join keeps assets without a matching assetType; their type
        // shows as '<unknown>' and their class is null.
        strSQL = @"
    select a.id, ifnull(nullif(a.symbol,''),a.cusip) as symbolCusip,a.name,a.sector
    ,a.assetTypeID,ifnull(atype.name, '<unknown>') as type,atype.class as class,pos.positionDate ,acct.accountNumber
    from asset a 
       join position pos on a.ID = pos.assetID
       join account acct on acct.ID = pos.accountID
       left join assetType aType on a.assetTypeID = aType.ID
    where pos.flagCostEmpty = 1
    order by a.name
    ";

        // No parameters are used, but the shared sqlArg may still hold another method's values, so
        // it is cleared before being passed.
        sqlArg.Clear();

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg))
        {

          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String id = globalHelper.getDBStringValue(dataRow["id"]);
              String strSymbol = globalHelper.getDBStringValue(dataRow["symbolCusip"]);
              String name = globalHelper.getDBStringValue(dataRow["name"]);
              String sector = globalHelper.getDBStringValue(dataRow["sector"]);
              String assetTypeID = globalHelper.getDBStringValue(dataRow["assetTypeID"]);
              String type = globalHelper.getDBStringValue(dataRow["type"]);
              String asset_class = globalHelper.getDBStringValue(dataRow["class"]);
              // The position date is converted from database form to display form here; the
              // account number passes through unchanged, and both are nested as the last tuple
              // element.
              var positionDate = global.dbDateToPresentation(globalHelper.getDBStringValue(dataRow["positionDate"]));
              var accountNumber = globalHelper.getDBStringValue(dataRow["accountNumber"]);
              settingCostMissing.Add((id, strSymbol, name, sector, assetTypeID, type, asset_class, (positionDate, accountNumber)));
            }
          }
          return settingCostMissing;
        }
      }
    }

    // =============================== Save data from edit
    public bool updateSettingCost(string strAssetID, string strAccountID, string strDateCost, double dblCost, string strDescription)
    {
      // Records the override cost for one asset in one account on one date, then marks positions
      // from that date on for recalculation. The label becomes 'Replaced' when an override already
      // existed and is used only in the activity log.
      string strOperation = "Added";

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("updateSettingCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }
        //remove existing like cost override
        strSQL = @"select * from costOverride where dateCost = @DateCost and accountID = @AccountID  and assetID = @AssetID";
        sqlArg.Clear();
        sqlArg.Add("@DateCost", strDateCost);
        sqlArg.Add("@AccountID", strAccountID);
        sqlArg.Add("@AssetID", strAssetID);

        // Deleting matching rows before the insert keeps this path from leaving two overrides for
        // the same date, account and asset, which are exactly the three columns calcPositionCost
        // matches overrides on.
        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            strOperation = "Replaced";

            strSQL = @"delete from costOverride where dateCost = @DateCost and accountID = @AccountID  and assetID = @AssetID";
            sqlArg.Clear();
            sqlArg.Add("@DateCost", strDateCost);
            sqlArg.Add("@AccountID", strAccountID);
            sqlArg.Add("@AssetID", strAssetID);
            // executeUpdate's result goes to the shared sqlResultBool; on false the method returns
            // at once and none of the later steps run.
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("updateSettingCost:" + "Unable to delete the existing cost override:" + strSQL, false);
              return false;
            }
          }
          //add cost override
          strSQL = @"
    insert into costOverride(dateCost , accountID, assetID, cost)
    values(@DateCost ,@AccountID ,@AssetID ,@Cost)
    ";
          // The insert is rebuilt with a fresh parameter set that adds @Cost; the select's
          // arguments were cleared.
          sqlArg.Clear();
          sqlArg.Add("@DateCost", strDateCost);
          sqlArg.Add("@AccountID", strAccountID);
          sqlArg.Add("@AssetID", strAssetID);
          sqlArg.Add("@Cost", dblCost);
          // Each step runs as its own statement, so if the insert fails after a delete, false is
          // returned with the earlier override already removed.
          sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("updateSettingCost:" + "Unable to add the cost override:" + strSQL, false);
            return false;
          }

          //flag position for recalculation
          strSQL = @"
    update position
    set flagCostChange = 1
    where assetID = @AssetID and accountID = @AccountID and positionDate >= @DateCost
    ";
          // positionDate >= @DateCost flags the override date and every later position of this
          // asset in this account. calcPositionCost derives each date's cost from the previous
          // date's position costs, so for an override on date D, positions on D and each later
          // date are flagged.
          sqlArg.Clear();
          sqlArg.Add("@DateCost", strDateCost);
          sqlArg.Add("@AccountID", strAccountID);
          sqlArg.Add("@AssetID", strAssetID);
          sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("updateSettingCost:" + "Unable to update the cost change flag on the position table:" + strSQL, false);
            return false;
          }

          // Logged only after all three statements succeed; strDescription comes from the caller
          // and appears only in this message.
          global.logActivity(strOperation + " cost override for " + strDescription);

          return true;
        }
      }
    }

    //  ==================== get Cost Override Data
    public List<(string id
               , string theDate
               , string account
               , string symbol
               , string securityName
               , string amount
               , string accountID
               , (string assetID, string dateCost))> getSettingCostOverride(string? strFilterDate)
    {
      // Returns each cost override joined to its account number and asset, optionally limited to
      // one date, sorted by date, account and symbol-or-cusip.
      List<(string id
               , string theDate
               , string account
               , string symbol
               , string securityName
               , string amount
               , string accountID
               , (string assetID, string dateCost))> settingCostOverride = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSettingCostOverride:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return settingCostOverride;
        }
        // ovr.* supplies the id, dateCost, accountID, assetID and cost read below. The inner joins
        // drop any override whose account or asset row is absent.
        strSQL = @"
    select ovr.*, acct.accountNumber , coalesce(nullif(ass.symbol, ''), ass.cusip) as symbolCusip ,ass.name as assetName
    from costOverride ovr
    join account acct on ovr.accountID = acct.ID
    join asset ass on ovr.assetID = ass.ID
    where 1 = 1
    ";
        sqlArg.Clear();
        // strFilterDate is compared directly to dateCost, so it must be in the stored database
        // form, not the presentation form.
        if (!(strFilterDate is null))
        {
          strSQL = strSQL + " and dateCost = @filterDate ";
          sqlArg.Add("@filterDate", strFilterDate);
        }
        strSQL += " order by dateCost,accountNumber,coalesce(nullif(ass.symbol,''),ass.cusip)  ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String strAccount = globalHelper.getDBStringValue(dataRow["accountNumber"]);
              String strIDCB = globalHelper.getDBStringValue(dataRow["id"]);
              String strSymbolCusip = globalHelper.getDBStringValue(dataRow["symbolCusip"]);
              String strSecurityName = globalHelper.getDBStringValue(dataRow["assetName"]);
              String strOverrideDate = globalHelper.getDBStringValue(dataRow["dateCost"]);
              String accountID = globalHelper.getDBStringValue(dataRow["accountID"]);
              String investmentID = globalHelper.getDBStringValue(dataRow["assetID"]);
              // cost is read as a double and formatted for display, so callers receive text rather
              // than a number.
              String strCost = global.amountToString(globalHelper.getDBDoubleValue(dataRow["cost"]));
              // Both forms of the date are kept: the display form as the second tuple element and
              // the raw dateCost in the nested pair, which deleteSettingCostOverride needs to flag
              // positions by date.
              String strDateCost = global.dbDateToPresentation(strOverrideDate);
              settingCostOverride.Add((strIDCB, strDateCost
                                        , strAccount
                                        , strSymbolCusip
                                        , strSecurityName, strCost, accountID, (investmentID, strOverrideDate)));
            }
          }
          return settingCostOverride;
        }
      }
    }

    // ============================== Delete a cost override
    public bool deleteSettingCostOverride(string strID,string strDescription, string dateCost, string accountID, string assetID)
    {

      // Removes one override by ID after flagging its positions for recalculation. dateCost,
      // accountID and assetID must describe the same override as strID, because the flag uses them
      // while the delete uses only the ID.
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("deleteSettingCostOverride:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }
        //flag position for recalculation
        strSQL = @"
    update position
    set flagCostChange = 1
    where assetID = @assetID and accountID = @accountID and positionDate >= @dateCost
    ";
        // Flagging comes first: if it fails, the override is left in place and false is returned,
        // so this method only deletes an override after its positions have been flagged.
        sqlArg.Clear();
        sqlArg.Add("@assetID", assetID);
        sqlArg.Add("@accountID", accountID);
        // dateCost must be in the database form, such as the raw date from getSettingCostOverride,
        // for the >= comparison to select the right positions.
        sqlArg.Add("@dateCost", dateCost);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("deleteSettingCostOverride:" + "Unable to update the cost change flag on the position table:" + strSQL, false);
          return false;
        }
        // delete the override record
        strSQL = @"delete from costOverride where ID = @strID";
        sqlArg.Clear();
        sqlArg.Add("@strID", strID);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("deleteSettingCostOverride:" + "Unable to delete the cost override:" + strSQL, false);
          return false;
        }
        
        global.logActivity("Deleted cost override " + strDescription + ".");

        return true;
      }
    }

    // ======================== Get Basis basis needs to be recalculated
    public bool getSettingCostNeedsRecalculation()
    {

      // Returns true when any position carries flagCostChange = 1, as set by updateSettingCost or
      // deleteSettingCostOverride and cleared by calcPositionCost. A failed connection also
      // returns false, which callers can't tell apart from no pending work.
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSettingCostNeedsRecalculation:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }
        strSQL = @"
    select ID from position where flagCostChange = 1
    ";

        // The query has no parameters, so sqlArg is neither used nor cleared here.
        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
    }

    // ============================== Recalc position cost
    public bool recalcPositionCost()
    {
      // Recomputes cost for every date that has a flagged position by calling calcPositionCost
      // once per date. Returns false if the connection fails or any date's calculation fails.
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("recalcPositionCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }
        List<string> positionDates = new();
        bool isSuccess = true;
        // Dates are taken in ascending order because calcPositionCost builds a date's cost from
        // the latest earlier date's position costs. With flagged dates A before B and no positions
        // between them, B reads the costs just written for A.
        strSQL = "select distinct positionDate from position where flagCostChange = 1 order by positionDate ";
        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              var positionDate = globalHelper.getDBStringValue(dataRow["positionDate"]);
              positionDates.Add(positionDate);
            }
          }
          // The dates are gathered first and this connection is closed before the loop, since each
          // calcPositionCost call opens its own connection.
          globalHelper.closeDatabaseConnection(dbconnection,"recalcPositionCost");
          foreach (var positionDate in positionDates)
          {
            // The call is placed before '&& isSuccess' so short-circuiting never skips a date
            // after an earlier failure; isSuccess stays false once any date fails.
            isSuccess = this.calcPositionCost(positionDate, true) && isSuccess;
          }
        }
        return isSuccess;
      }
    }


    //====================  get investment sector
    public List<(string ValueMember, string DisplayMember)> getSector()
    {
      // Builds (id, name) pairs for a selection list. ifnull(sortID,1) treats a missing sortID as
      // 1, so a row with sortID 0 sorts first, and rows with null or 1 are then ordered together
      // by name.
      List<(string ValueMember, string DisplayMember)> sector = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSector:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return sector;
        }
        strSQL = "select id,name from sector order by ifnull(sortID,1),name ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String id = globalHelper.getDBStringValue(dataRow["id"]);
              String name = globalHelper.getDBStringValue(dataRow["name"]);
              sector.Add((id, name));
            }
          }
          return sector;
        }
      }
    }

    //====================  get country
    public List<(string ValueMember, string Code, string DisplayMember)> getCountry()
    {
      // Follows the same pattern as getSector with the country code added; the tuple holds (id,
      // code, name), a different order from the select list.
      List<(string ValueMember, string Code, string DisplayMember)> country = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getCountry:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return country;
        }
        strSQL = "select id,name,code from country order by ifnull(sortID,1),name ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String id = globalHelper.getDBStringValue(dataRow["id"]);
              String name = globalHelper.getDBStringValue(dataRow["name"]);
              String code = globalHelper.getDBStringValue(dataRow["code"]);
              country.Add((id, code, name));
            }
          }
          return country;
        }
      }
    }

    //====================  get asset type
    public List<(string ValueMember, string Code, string DisplayMember, string assetClass)> getAssetType()
    {
      // Returns asset types with the 'UNK' code sorted ahead of all others, then by name. Each
      // tuple carries the type's class, the same column calcPositionCost tests for 'Cash'.
      List<(string ValueMember, string Code, string DisplayMember, string assetClass)> assetType = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getAssetType:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return assetType;
        }
        strSQL = "select ID,code,name,class from assetType order by case when code = 'UNK' then 0 else 1 end,name ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String id = globalHelper.getDBStringValue(dataRow["id"]);
              String name = globalHelper.getDBStringValue(dataRow["name"]);
              String code = globalHelper.getDBStringValue(dataRow["code"]);
              String assetClass = globalHelper.getDBStringValue(dataRow["class"]);
              assetType.Add((id, code, name, assetClass));
            }
          }
          return assetType;
        }
      }
    }

    // ==================== create list for display and bring in all fields so they can be available for selections
    public List<(string id
                , string SymbolCusip
                , string name
                , string sector
                , string assetTypeID
                , string type
                , string assetClass
                , string countryID)> getSettingInvestment(string? strFilter)
    {
      // Lists assets for display with symbol-or-cusip, a type label and class, and countryID
      // reported as -1 when the asset has none; only rows with ID > 0 are included.
      List<(string id
                , string SymbolCusip
                , string name
                , string sector
                , string assetTypeID
                , string type
                , string assetClass
                , string countryID)> settingInvestment = new();

      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("getSettingInvestment:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return settingInvestment;
        }
        strSQL = @"
    select a.id, ifnull(nullif(a.symbol,''),a.cusip) as symbolCusip,a.name,a.sector
    ,a.assetTypeID,ifnull(atype.name, '<unknown>') as type,atype.class as class,ifnull(a.countryID, -1) as countryID
    from asset a left
    join assetType aType on a.assetTypeID = aType.ID
    where a.ID > 0
    ";
        // strFilter is appended verbatim after 'and', so it must be a complete SQL condition
        // written against the aliases a and aType. No parameters are bound for it, so any value
        // has to be part of the condition text.
        if (!(strFilter is null))
        {
          strSQL = strSQL + " and " + strFilter;
        }
        strSQL += " order by a.name ";

        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL))
        {
          if (globalHelper.tableHasData(dataTable))
          {
            foreach (DataRow dataRow in dataTable.Rows)
            {
              String id = globalHelper.getDBStringValue(dataRow["id"]);
              String strSymbol = globalHelper.getDBStringValue(dataRow["symbolCusip"]);
              String name = globalHelper.getDBStringValue(dataRow["name"]);
              String sector = globalHelper.getDBStringValue(dataRow["sector"]);
              String assetTypeID = globalHelper.getDBStringValue(dataRow["assetTypeID"]);
              String type = globalHelper.getDBStringValue(dataRow["type"]);
              String assetClass = globalHelper.getDBStringValue(dataRow["class"]);
              String countryID = globalHelper.getDBStringValue(dataRow["countryID"]);
              settingInvestment.Add((id, strSymbol, name, sector, assetTypeID, type, assetClass
                  , countryID));
            }
          }
          return settingInvestment;
        }
      }
    }

    //  ==================================== update investment info
    public bool updateSettingInvestmentInfo(long investmentID
                                            , string strAssetName, string strSymbolCusip
                                            , string strSector, long assetTypeID, long? countryID)
    {
      // Updates only the sector, countryID and assetTypeID of one asset; strAssetName and
      // strSymbolCusip are used only in the activity log line.
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("updateSettingInvestmentInfo:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }
        strSQL = @"update asset
                 set sector = @sectorParam
                   , countryID = @countryParam
                   , assetTypeID = @assetTypeParam
                  where ID = @investmentIDParam
                ";

        sqlArg.Clear();
        // A null sector is stored as an empty string rather than null.
        sqlArg.Add("@sectorParam", strSector ?? "");
        sqlArg.Add("@countryParam", countryID);
        sqlArg.Add("@assetTypeParam", assetTypeID);
        sqlArg.Add("@investmentIDParam", investmentID);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("updateSettingInvestmentInfo:" + "Unable to update the investment :" + strSQL, false);
          return false;
        }
        global.logActivity("updated investment information for " + strSymbolCusip + ":" + strAssetName);
        return true;
      }
    }

    //======================================= delete all imported data from specified date forward
    public void deleteImportedData(string dbDate)
    {
      // Removes activity, summarized activity and positions dated on or after dbDate, in that
      // order, stopping at the first failing delete. The method returns nothing, so callers learn
      // of a failure only through the error log.
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("deleteImportedData:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return;
        }

        // >= includes dbDate itself; dbDate must match the stored date form for the comparison to
        // pick the intended rows.
        strSQL = "delete from activity where tradeDate >= @dbDate";
        sqlArg.Clear();
        sqlArg.Add("@dbDate", dbDate);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("deleteImportedData:" + "Unable to delete the imported activity :" + strSQL, false);
          return;
        }

        strSQL = "delete from activitySummary where tradeDate >= @dbDate";
        sqlArg.Clear();
        sqlArg.Add("@dbDate", dbDate);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("deleteImportedData:" + "Unable to delete the related summarized activity :" + strSQL, false);
          return;
        }

        strSQL = "delete from position where positionDate >= @dbDate";
        sqlArg.Clear();
        sqlArg.Add("@dbDate", dbDate);
        sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
        if (!sqlResultBool)
        {
          global.logError("deleteImportedData:" + "Unable to delete the related positions :" + strSQL, false);
          return;
        }
        global.logActivity("Deleted imported activity and positions from " + dbDate + " forward.");
      }
    }

    // ============================ calc position cost on an existing day (activity already imported)
    public bool calcPositionCost(string dbDate, bool bOnlyFlagged)
    {
      // Sets cost and unrealized for every position on dbDate. When an earlier position date
      // exists, it averages that date's cost with purchases made since, per asset and account;
      // otherwise it sets cost to value. Cost overrides for dbDate then replace computed costs,
      // and unrealized becomes value minus cost.
      global.logActivity("calculating cost for positions on " + global.dbDateToPresentation(dbDate));
      using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
      {
        if (dbconnection is null)
        {
          global.logError("calcPositionCost:Unable to open db to " + getDatabaseNameAndPath(false), true);
          return false;
        }

        // DATE() yields a YYYY-MM-DD string that is later matched with '=' against positionDate,
        // so positionDate must be stored in that form for the prior rows to be found. With no
        // earlier date, priorDay comes back empty and the else branch runs.
        strSQL = @"select max(DATE(position.positionDate)) as priorDay from position where position.positionDate < Date(@dbDate)";
        sqlArg.Clear();
        sqlArg.Add("@dbDate", dbDate);
        using (DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg))
        {
          string priorDate = "";
          if (globalHelper.tableHasData(dataTable))
          {
            priorDate = globalHelper.getDBStringValue(dataTable.Rows[0]["priorDay"]);
          }
          if (priorDate != "")
          {
            // unitCost collects the rows to be summed: one per asset and account from the prior
            // date's positions and one from purchases since. As a temporary table, it belongs to
            // this connection only.
            strSQL = @"
      create temporary table unitCost(assetID int , accountNumber text, cost REAL, quantity REAL)
      ";
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:Unable to create temp table: " + strSQL, true);
              return false;
            }
            strSQL = @"
      insert into unitCost(assetID, accountNumber, cost, quantity)
      select assetID, accountNumber, sum(cost), sum(quantity)
      from position
      where positionDate = @priorDate
      group by assetID,accountNumber
      ";
            sqlArg.Clear();
            sqlArg.Add("@priorDate", priorDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:Unable to retrieve prior positions" + strSQL, false);
            }

            // Purchases after the prior date and up to and including dbDate add their cash as
            // positive cost through abs(cash), and add their quantity. Only rows typed 'Purchase'
            // enter the average.
            strSQL = @"
      insert into unitCost(assetID, accountNumber, cost, quantity)
      select assetID, accountNumber, sum(abs(cash)) , sum(quantity)
      from activity
      where typeDescription in ('Purchase') and tradeDate > @priorDate and tradeDate <= @dbDate
      group by assetID ,accountNumber
      ";
            sqlArg.Clear();
            sqlArg.Add("@priorDate", priorDate);
            sqlArg.Add("@dbDate", dbDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:Unable to retrieve additive transactions:" + strSQL, false);
              return false;
            }

            // Summing unitCost per asset and account merges the prior holding with the purchases.
            // For example, a prior cost of 1000 for quantity 10 plus a purchase of 5 for cash -550
            // gives cost 1550 and quantity 15.
            strSQL = @"create temporary table totalUnitCost as select assetID, accountNumber,sum(cost) as cost,sum(quantity) as quantity from unitCost group by assetID,accountNumber";
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:Unable to create totalUnitCost table:" + strSQL, false);
              return false;
            }

            // This first pass stores a per-unit cost in cost (1550 / 15 = 103.3333 in the example,
            // or 0 when total quantity is 0) and clears flagCostEmpty. It touches only non-cash
            // positions on dbDate that have a totalUnitCost row; other positions keep their
            // current cost and flagCostEmpty.
            strSQL = @"
      UPDATE position
      SET flagCostEmpty = null
      , cost = (SELECT case when quantity<> 0 then cast(cost as float) / cast(quantity as float) else 0 end
      FROM totalUnitCost
      WHERE(position.assetID = totalUnitCost.assetID)
      AND(position.accountNumber = totalUnitCost.accountNumber))
      WHERE EXISTS(SELECT*
      FROM totalUnitCost
      WHERE (position.assetID = totalUnitCost.assetID)
      AND(position.accountNumber = totalUnitCost.accountNumber))
      and assetID not in (select ID from asset where assetTypeID in (select ID from assetType where class= 'Cash'))
      and positionDate = @dbDate
      ";
            sqlArg.Clear();
            sqlArg.Add("@dbDate", dbDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:Unable to update unit costs for positions: " + strSQL, false);
              return false;
            }

            // multiply the unit costs by quantity; a position with no unit cost keeps its cost
            strSQL = @"
      UPDATE position
      SET cost = case when EXISTS(SELECT * FROM totalUnitCost WHERE (position.assetID = totalUnitCost.assetID) AND (position.accountNumber = totalUnitCost.accountNumber))
      then round(quantity * cost,2) else cost end
      ,flagCostChange = null
      where assetID not in (select ID from asset where assetTypeID in (select ID from assetType where class= 'Cash'))
      and positionDate = @dbDate
      ";
            // This pass must follow the first, and its EXISTS test repeats the first pass's match
            // because only those rows now hold a per-unit value. With quantity 12 on dbDate, the
            // example becomes round(12 * 103.3333, 2) = 1240.00. flagCostChange is cleared for
            // every non-cash position on dbDate, matched or not.
            sqlArg.Clear();
            sqlArg.Add("@dbDate", dbDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:" + "Unable to multiply unit costs by quantity for positions: " + strSQL, false);
              return false;
            }

            // update cost of cash accounts
            strSQL = @"
      update position
      set cost = value
      , flagCostChange = null
      where positionDate = @dbDate
      and assetID in (select ID from asset where assetTypeID in (select ID from assetType where class= 'Cash'))
      ";
            // Cash-class assets take their value as cost, so their unrealized comes out as 0 in
            // the final step.
            sqlArg.Clear();
            sqlArg.Add("@dbDate", dbDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:" + "Unable to update cost of cash positions: " + strSQL, false);
            }
          }
          else
          {
            // update cost when no prior exist
            strSQL = @"
      update position
      set cost = value
      , unrealized = 0
      , flagCostChange = null
      where positionDate = @dbDate
      ";
            // Without a prior date there is nothing to average, so every position on dbDate, cash
            // or not, gets cost = value. The unrealized = 0 set here is recomputed later as value
            // - cost, which stays 0 unless an override applies.
            sqlArg.Clear();
            sqlArg.Add("@dbDate", dbDate);
            sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
            if (!sqlResultBool)
            {
              global.logError("calcPositionCost:" + "Unable to update cost of positions when no prior date was found: " + strSQL, false);
            }
          }

          //update with existing cost overrides
          strSQL = @"
        UPDATE position
        SET cost = (SELECT cost
        FROM costOverride
        WHERE (position.assetID = costOverride.assetID)
        AND(position.positionDate = costOverride.dateCost)
        AND(position.accountID = costOverride.accountID))
        WHERE position.positionDate = @dbDate
        AND EXISTS (SELECT*
        FROM costOverride
        WHERE (position.assetID = costOverride.assetID)
        AND(position.positionDate = costOverride.dateCost)
        AND(position.accountID = costOverride.accountID));
    ";
          // Overrides are applied after both branches, so an override for dbDate replaces whatever
          // cost was computed. The match is on positionDate = dateCost exactly and uses accountID,
          // whereas the averaging above groups by accountNumber. An override on an earlier date
          // reaches this date only through the prior date's cost that gets averaged in.
          sqlArg.Clear();
          sqlArg.Add("@dbDate", dbDate);
          sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("calcPositionCost:" + "Unable to update cost with existing cost overrides for positions: " + strSQL, false);
            return false;
          }

          // update unrealized
          strSQL = @"
    update position
    set unrealized = value - cost
    where positionDate = @dbDate
    ";
          // Runs last so that it reflects any override; a position worth 1300 with cost 1240 gets
          // 60.
          sqlArg.Clear();
          sqlArg.Add("@dbDate", dbDate);
          sqlResultBool = globalHelper.executeUpdate(dbconnection, strSQL, sqlArg);
          if (!sqlResultBool)
          {
            global.logError("calcPositionCost:" + "Unable to update unrealized for positions: " + strSQL, false);
            return false;
          }
          return true;
        }
      }
    }

    //------------------------------- import setting structure
    public (bool sqlSuccess, importSettingStruct importSetting) importSettingRetrieve(string theImportType)
    {
      // These defaults are returned on any failure: an empty token and directory, with the expiry
      // set to now. Unlike the other methods, this one opens the database chosen by
      // getDatabaseNameAndPath(true).
      var theSetting = new importSettingStruct("", DateTime.Now, "");
      try
      {
        using (SQLiteConnection? dbconnection = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true)))
        {
          if (dbconnection is null)
          {
            global.logError("importSettingRetrieve:Unable to open db to " + getDatabaseNameAndPath(true), true);
            return (false, theSetting);
          }
          strSQL = "select * from importSetting where importType = @importType";
          sqlArg.Clear();
          sqlArg.Add("@importType", theImportType);
          DataTable dataTable = globalHelper.getData(dbconnection, strSQL, sqlArg);
          // Only the first row is read when several share the import type. A missing row becomes
          // an exception so that it takes the same logged, false-returning path as any other
          // error.
          if (globalHelper.tableHasData(dataTable))
          {
            theSetting.token = globalHelper.getDBStringValue(dataTable.Rows[0]["token"]);
            var dbDateTimeAsString = globalHelper.getDBStringValue(dataTable.Rows[0]["tokenExpirationDateTime"]);
            // An empty expiry keeps the DateTime.Now default. A value DateTime.Parse can't read
            // throws and lands in the catch, which returns false.
            if (dbDateTimeAsString != "")
            {
              theSetting.tokenExpiration = DateTime.Parse(dbDateTimeAsString);
            }
            theSetting.directory = globalHelper.getDBStringValue(dataTable.Rows[0]["directory"]);
          }
          else
            throw new Exception("no import setting found for '" + theImportType + "'");
          return (true, theSetting);
        }
      }
      catch (Exception ex)
      {
        // Errors from opening, querying or parsing all end here; the returned setting may already
        // hold a token read before the failure.
        global.logError("importSettingRetrieve", ex);

        return (false, theSetting);
      }
    }
  }
}
