/*
 * Builds report data for investment positions from a SQLite database: HTML rankings of the best
 * and worst positions, asset pick lists, a heading summary and chart series for one asset, its
 * activity list and its dated position history with profit and loss. Most methods open their own
 * connection from getDatabaseNameAndPath(false) and dispose it. getPositionInfoHeading passes its
 * open connection to getPositionInfoHeadingGraph, which then leaves it open. Each query text is
 * assigned to the class member strSQL just before it runs, and the "current" position date is
 * always the maximum positionDate across the whole position table. retrievePositionHistory calls
 * buildDBPerformancePL before it reads topBottomPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Data.SQLite;
using Telerik.Windows.Controls;


namespace Caldelix
{
  public partial class databaseInvestment
  {

    /// <summary>
    /// Returns two HTML fragments built from cumulative P&amp;L for every asset in the date range
    /// (the null argument applies no asset filter). Each fragment holds up to six best and up to
    /// six worst entries. With fewer than twelve assets, the same asset can show in both halves.
    /// With an empty dictionary, both strings are empty.
    /// </summary>
    public (string byPercent,string byProfit) getTopBottomPositions(SQLiteConnection theDB, string dbDateStart
      , string dbDateEnd)
    {

      htmlBuilder hb = new htmlBuilder();
      StringBuilder byPercent = new StringBuilder("");
      StringBuilder byProfit = new StringBuilder("");

      Dictionary<long, cumulativePositionPLStruct> dictCumulativePL = getCumulativePositionPL(theDB,  dbDateStart
      , dbDateEnd, null);

      // Sorts a list snapshot of the dictionary by fractional return, highest first; LINQ orderby
      // is stable, so ties keep dictionary enumeration order.
      IOrderedEnumerable<KeyValuePair<long, cumulativePositionPLStruct>> sorted = from kp in dictCumulativePL.ToList() orderby kp.Value.pct descending select kp;

      int counter = 0;

      foreach (KeyValuePair<long, cumulativePositionPLStruct> keyValuePair in sorted)
      {
        if (counter == 0)
        {
          // The heading is written inside the loop on the first entry, so it is absent when there
          // are no positions.
          byPercent.Append($"The best positions are:<br/>\n");
        }

        byPercent.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");  // significantly small bullet 
        // pct is a fraction and is scaled to percent before formatting, e.g. 0.125 becomes 12.5.
        // The link's href carries only the assetID.
        byPercent.Append($"{global.percentToString(keyValuePair.Value.pct * 100)} " +
          $"<a href='{keyValuePair.Value.assetID}'>{keyValuePair.Value.symbolCusip}:{keyValuePair.Value.name}&nbsp;");
        // With a sector, the parentheses read "assetClass:sector"; with an empty sector, only the
        // asset class is shown.
        if (keyValuePair.Value.sector != "")
        {
          byPercent.Append(" (" + keyValuePair.Value.assetClass + ":" + keyValuePair.Value.sector + ")</a><br/>\n");
        }
        else
        {
          byPercent.Append(" (" + keyValuePair.Value.assetClass + ")</a><br/>\n");
        }

        // Pre-increment then compare stops the loop right after the sixth appended entry.
        if (++counter == 6) break;

      }

      // Re-sorts the same dictionary ascending, so the lowest return is listed first.
      sorted = from kp in dictCumulativePL.ToList() orderby kp.Value.pct ascending select kp;

      counter = 0;

      foreach (KeyValuePair<long, cumulativePositionPLStruct> keyValuePair in sorted)
      {
        if (counter == 0)
        {
          // Starts the worst section on the same builder as the best one, so "byPercent" holds both
          // rankings by percentage return and "byProfit" holds both rankings by profit.
          byPercent.Append("<br/>\nThe worst positions are:<br/>\n");
        }

        byPercent.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");
        byPercent.Append($"{global.percentToString(keyValuePair.Value.pct * 100)} " +
          $"<a href='{keyValuePair.Value.assetID}'>{keyValuePair.Value.symbolCusip}:{keyValuePair.Value.name}");
        if (keyValuePair.Value.sector != "")
        {
          byPercent.Append(" (" + keyValuePair.Value.assetClass + ":" + keyValuePair.Value.sector + ")</a><br/>\n");
        }
        else
        {
          byPercent.Append(" (" + keyValuePair.Value.assetClass + ")</a><br/>\n");
        }

        if (++counter == 6) break;

      }

      // top bottom P&L 

      sorted = from kp in dictCumulativePL.ToList() orderby kp.Value.pl descending select kp;

      counter = 0;
      // Reused by both profit loops to hold the rounded figure for the current entry.
      double pl = 0.0;

      foreach (KeyValuePair<long, cumulativePositionPLStruct> keyValuePair in sorted)
      {
        if (counter == 0)
        {
          byProfit.Append("The best positions are:<br/>\n");
        }

        byProfit.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");
        // Rounds to whole currency units with .NET's default midpoint-to-even rule, e.g. 1234.56
        // becomes 1235 and 2.5 becomes 2.
        pl = Math.Round(keyValuePair.Value.pl, 0);
        // The first "$" makes the string interpolated and the second is a literal dollar sign
        // placed before the formatted amount.
        byProfit.Append($"${global.amountToString(pl)} " +
          $"<a href='{keyValuePair.Value.assetID}'>{keyValuePair.Value.symbolCusip}:{keyValuePair.Value.name}");
        if (keyValuePair.Value.sector != "")
        {
          byProfit.Append(" (" + keyValuePair.Value.assetClass + ":" + keyValuePair.Value.sector + ")</a><br/>\n");
        }
        else
        {
          byProfit.Append(" (" + keyValuePair.Value.assetClass + ")</a><br/>\n");
        }

        if (++counter == 6) break;

      }

      // Ascending by absolute profit, so the largest loss comes first.
      sorted = from kp in dictCumulativePL.ToList() orderby kp.Value.pl ascending select kp;

      counter = 0;

      foreach (KeyValuePair<long, cumulativePositionPLStruct> keyValuePair in sorted)
      {
        if (counter == 0)
        {
          byProfit.Append("<br/>\nThe worst positions are:<br/>\n");
        }

        byProfit.Append("&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp");
        pl = Math.Round(keyValuePair.Value.pl, 0);
        byProfit.Append($"${global.amountToString(pl)} " +
          $"<a href='{keyValuePair.Value.assetID}'>{keyValuePair.Value.symbolCusip}:{keyValuePair.Value.name}");
        if (keyValuePair.Value.sector != "")
        {
          byProfit.Append(" (" + keyValuePair.Value.assetClass + ":" + keyValuePair.Value.sector + ")</a><br/>\n");
        }
        else
        {
          byProfit.Append(" (" + keyValuePair.Value.assetClass + ")</a><br/>\n");
        }

        if (++counter == 6) break;

      }

      // The tuple order matches the method signature: percentage rankings first, then profit
      // rankings.
      return (byPercent.ToString(), byProfit.ToString());

    }

    /// <summary>
    /// Returns (id, symbol-or-cusip, name) for assets with ID &gt; 0, ordered by name. Returns null
    /// if the connection fails and an empty list if there are no rows. With onlyCurrentPosition,
    /// only assets that have a row on the latest positionDate of the whole position table are
    /// listed.
    /// </summary>
    public  List<(string strID, string strSymbolCusip, string strName)> getInvestmentSelection(bool onlyCurrentPosition = false)
    {

      List<(string strID, string strSymbolCusip, string strName)> lstInvestSelection = new List<(string strID, string strSymbolCusip, string strName)>();

      using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
      {

        if (theDB == null)
        {
          global.logError($"getInvestmentSelection:Unable to open db to {getDatabaseNameAndPath(false)}", true);
          return null;
        }

        if (onlyCurrentPosition)
        {
          // ifnull(nullif(symbol,''),cusip) uses the symbol unless it is null or empty, and falls
          // back to the cusip otherwise. The left join keeps assets that have no asset type.
          strSQL = $@"
      select a.id,ifnull(nullif(a.symbol, ''), a.cusip) as symbolCusip,a.name,a.sector
      ,a.assetTypeID,ifnull(atype.name, '<unknown>') as type,atype.class as class,ifnull(a.countryID, -1) as countryID
      from asset a left
      join assetType aType on a.assetTypeID = aType.ID
      where a.ID > 0 and a.id in (select distinct assetID from position where positionDate = (select max(positionDate) from position))
      ";
        }
        else
        {
          strSQL = $@"
      select a.id,ifnull(nullif(a.symbol, ''), a.cusip) as symbolCusip,a.name,a.sector
      ,a.assetTypeID,ifnull(atype.name, '<unknown>') as type,atype.class as class,ifnull(a.countryID, -1) as countryID
      from asset a left
      join assetType aType on a.assetTypeID = aType.ID
      where a.ID > 0
      ";

        }

        // The ordering is appended after either where clause, so neither branch may end with its
        // own order by.
        strSQL = strSQL + " order by a.name ";

        DataTable dtSelect = globalHelper.getData(theDB, strSQL);

        if (globalHelper.tableHasData(dtSelect))
        {
          foreach (DataRow dtRowSelect in dtSelect.Rows)
          {
            // Only id, symbolCusip and name are read, although the query also selects sector,
            // type, class and countryID.
            string id = globalHelper.getDBStringValue(dtRowSelect["id"]);
            string symbolCusip  = globalHelper.getDBStringValue(dtRowSelect["symbolCusip"]);
            string assetName = globalHelper.getDBStringValue(dtRowSelect["name"]);

            lstInvestSelection.Add((id, symbolCusip, assetName));

          }
        }

        return lstInvestSelection;

      }

    }

    /// <summary>
    /// Gathers one asset's heading over a single connection: descriptive fields, latest-date
    /// totals, lifetime P&amp;L, rank by value, chart series and price-rule text. Returns null only
    /// when the connection fails. An unknown asset yields empty strings, a null sector and null
    /// numbers.
    /// </summary>
    public positionInfoHeadingStruct? getPositionInfoHeading(string strAssetID, bool isGraphBasedOnPrice = true)
    {

      string cusipSymbol = "";
      string name = "";
      string sector = null;
      string assetType = "";
      string activeType = "";
      double? quantity = null;
      double? price = null;
      double? value = null;
      double? interest = null;
      double? totalPL = null;
      double? totalPLpct = null;
      int? rankRowThisPosition = null;
      int? rankRowThisPositionType = null;
      var lstChartSeriesData = new List<chartSeriesData>();
      var priceRuleInfo = "";


      using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
      {

        if (theDB == null)
        {
          global.logError($"getPositionInfoHeading:Unable to open db to {getDatabaseNameAndPath(false)}", true);
          return null;
        }

        // header info
        strSQL = $@"
      select a.id, ifnull(nullif(a.symbol,''),a.cusip) as symbolCusip,a.name,a.sector
      ,a.assetTypeID,ifnull(atype.name, '<unknown>') as type,atype.class as class
       from asset a left join assetType aType on a.assetTypeID = aType.ID
      ";

        strSQL = strSQL + "where a.ID = @assetID";

        var headerParams = globalHelper.newDBParameter();
        headerParams.Add("@assetID", strAssetID);

        using DataTable dtSelect = globalHelper.getData(theDB, strSQL, headerParams);

        // If several rows match, the loop keeps the values of the last one.
        if (globalHelper.tableHasData(dtSelect))
        {
          foreach (DataRow dtRowSelect in dtSelect.Rows)
          {

            cusipSymbol = globalHelper.getDBStringValue(dtRowSelect["symbolCusip"]);
            name = globalHelper.getDBStringValue(dtRowSelect["name"]);
            sector = globalHelper.getDBStringValue(dtRowSelect["sector"]);
            // activeType holds the asset type's class and is compared later against the class
            // column of the ranking query.
            activeType = globalHelper.getDBStringValue(dtRowSelect["class"]);
            assetType = globalHelper.getDBStringValue(dtRowSelect["type"]);

          }

        }


        // position summary
        strSQL = $@"
      select sum(quantity) as quantity, max(price) as price, sum(valueReported) as value, sum(accruedInterest) as interest
      from position where assetID =  @assetID  and positionDate = (select max(positionDate) from position)
      ";

        // The summary covers the latest positionDate across all assets, not this asset's own
        // latest date. An aggregate without group by returns one row even when the asset is absent
        // that day.
        var positionParams = globalHelper.newDBParameter();
        positionParams.Add("@assetID", strAssetID);

        using DataTable dtPosition = globalHelper.getData(theDB, strSQL, positionParams);

        if (globalHelper.tableHasData(dtPosition))
        {
          foreach (DataRow dtRowPos in dtPosition.Rows)
          {

            quantity = globalHelper.getDBDoubleValue(dtRowPos["quantity"]);
            price = globalHelper.getDBDoubleValue(dtRowPos["price"]);
            value = globalHelper.getDBDoubleValue(dtRowPos["value"]);
            interest = globalHelper.getDBDoubleValue(dtRowPos["interest"]);

          }
        }

        // The 1970 to 2100 range spans the whole history. Because the call is filtered to this
        // asset, the first dictionary entry is taken as its total, and the totals stay null when
        // the dictionary is empty.
        var dictPL = getCumulativePositionPL(theDB, "1970-01-01", "2100-01-01", strAssetID);
        if (dictPL.Count() > 0)
        {
          totalPL = dictPL.ElementAt(0).Value.pl;
          totalPLpct = dictPL.ElementAt(0).Value.pct;
        }

        // rank position, rank position by asset type
        if (value != null && value != 0)
        {

          // Ranking runs only for a non-zero current value. It orders every asset on the latest
          // date by valueReported plus accruedInterest, descending. The inner joins leave out
          // assets without an asset type.
          strSQL = $@"
        select assetID, atype.class,sum(valueReported + accruedInterest) as total
        from position pos
        join asset a on pos.assetID = a.ID
        join assetType atype on a.assetTypeID = atype.ID
        where pos.positionDate = (select max(positionDate) from position)
        group by assetID, atype.class
        order by sum(valueReported + accruedInterest) DESC
        ";

          using DataTable dtRank = globalHelper.getData(theDB, strSQL);

          // Ranks start at 1 and count the rows above the target. Example: if the target is the
          // third row and one row above it shares its class, the overall rank is 3 and the type
          // rank is 2. If the target is never found, the ranks end one past the rows counted.
          int rowCount = 1;
          int rowCountActiveType = 1;

          if (globalHelper.tableHasData(dtRank))
          {
            foreach (DataRow dtRankRow in dtRank.Rows)
            {
              string assetIdInRow = globalHelper.getDBStringValue(dtRankRow["assetID"]);
              // The match is a string comparison, so the database id text must equal strAssetID
              // exactly.
              if (assetIdInRow == strAssetID)
              {
                break;
              }

              string activeClassInRow = globalHelper.getDBStringValue(dtRankRow["class"]);
              if (activeClassInRow == activeType)
                rowCountActiveType++;

              rowCount++;

            }

          }

          rankRowThisPosition = rowCount;
          rankRowThisPositionType = rowCountActiveType;
        }

        // price chart
        var lstChart = getPositionInfoHeadingGraph(strAssetID, isGraphBasedOnPrice, theDB);

        // price rule and info text
        strSQL = $@"
      select* from priceRule where assetID = @assetID
      ";

        // Only the first priceRule row for the asset is used.
        var dbParams = globalHelper.newDBParameter();
        dbParams.Add("@assetID", (strAssetID));

        using DataTable dtPriceRule = globalHelper.getData(theDB, strSQL, dbParams);

        if (globalHelper.tableHasData(dtPriceRule))
        {
          string priceSymbol = globalHelper.getDBStringValue(dtPriceRule.Rows[0]["priceSymbol"]);
          double priceBase = globalHelper.getDBDoubleValue(dtPriceRule.Rows[0]["base"]);
          string priceBaseString = priceBase.ToString();
          // priceBase is reused to read profitFactor, so the base text must be captured on the
          // line before this one.
          priceBase = globalHelper.getDBDoubleValue(dtPriceRule.Rows[0]["profitFactor"]);
          string factorString = priceBase.ToString();
          // Produces, for instance, "...priced based upon X with a base of 100 and a profit factor
          // of 1.5."; both numbers are formatted with double.ToString in the current culture.
          priceRuleInfo = "The security is priced based upon " + priceSymbol + " with a base of " + priceBaseString + " and a profit factor of " + factorString + ".";
        }


        return new positionInfoHeadingStruct(cusipSymbol, name, sector, assetType, activeType
          , quantity, price, value, interest, totalPL, totalPLpct, rankRowThisPosition, rankRowThisPositionType
          , lstChart, priceRuleInfo);

      }

    }

    /// <summary>
    /// Returns two series that share date categories: "prices" holds the average price or the
    /// unrealized P&amp;L per date, and "initial" is a flat reference line. It uses the caller's
    /// connection when one is given; otherwise it opens its own and returns null if that open
    /// fails.
    /// </summary>
    public List<chartSeriesData> getPositionInfoHeadingGraph(string strAssetID, bool isGraphBasedOnPrice = true, SQLiteConnection dbConn = null)
    {

      var lstChartSeriesData = new List<chartSeriesData>();

      // Defaults to true so that the finally block leaves a caller's connection open; it is set to
      // false only when the connection is opened here.
      bool isConnectionPassedIn = true;
      SQLiteConnection theDB = null;

      try
      {
        if (dbConn == null)
        {
          isConnectionPassedIn = false;
          theDB = globalHelper.getConnection(getDatabaseNameAndPath(false));
          if (theDB == null)
          {
            global.logError($"getPositionInfoHeadingGraph:Unable to open db to {getDatabaseNameAndPath(false)}", true);
            return null;
          }
        }
        else
        {
          theDB = dbConn;
        }


        List<double> listPriceOrPL = new List<double>();
        List<string> categories = new List<string>();
        string firstPositionDate = "";
        double firstPositionPrice = 0.0;

        // get the price & pl, & positions
        strSQL = $@"
    select positionDate, avg(price) as price , sum(abs(quantity)) as quantity , sum(unrealized) as unrealized
    from position
    where assetID = @assetID and price <> 0
    group by positionDate
    order by positionDate
    ";

        // The query skips rows with zero price and, per date, averages the price, sums absolute
        // quantities and sums unrealized P&L.
        var priceParams = globalHelper.newDBParameter();
        priceParams.Add("@assetID", strAssetID);

        using DataTable dtPrice = globalHelper.getData(theDB, strSQL, priceParams);

        // An empty result is only logged; the rows loop then adds nothing, so both series come
        // back empty.
        if (!globalHelper.tableHasData(dtPrice))
        {
          global.logError($"getPositionInfoHeadingGraph:error retrieving price & unrealized for position:" + strSQL, true);
        }


        foreach (DataRow dtRow in dtPrice.Rows)
        {

          // Categories hold presentation-formatted dates, while firstPositionDate keeps the raw
          // database text for the SQL comparison below.
          string posDate = global.dbDateToPresentation(globalHelper.getDBStringValue(dtRow["positionDate"]));
          categories.Add(posDate);

          if (isGraphBasedOnPrice)
          {
            listPriceOrPL.Add(globalHelper.getDBDoubleValue(dtRow["price"]));

            if (firstPositionDate == "")
            {
              firstPositionDate = globalHelper.getDBStringValue(dtRow["positionDate"]);
              firstPositionPrice = globalHelper.getDBDoubleValue(dtRow["price"]);

              // we neutralise here the unrealized P/L as otherwise the initial price is way out
              double quantity = globalHelper.getDBDoubleValue(dtRow["quantity"]);
              // Example: a price of 50, unrealized P&L of 200 and quantity of 20 give 50 - 200/20
              // = 40. The zero check avoids dividing by zero.
              if (quantity != 0)
              {
                double unrealized = globalHelper.getDBDoubleValue(dtRow["unrealized"]);
                firstPositionPrice = firstPositionPrice - unrealized / quantity;
              }

            }
          }
          else
          {
            listPriceOrPL.Add(globalHelper.getDBDoubleValue(dtRow["unrealized"]));
          }

        }

        chartSeriesData series1 = new chartSeriesData(listPriceOrPL, categories, "prices", null);
        lstChartSeriesData.Add(series1);

        List<double> listInitialPrice = new List<double>();

        // Copying the values gives the reference list the same length as the data list, so the
        // index assignments below stay in range.
        listInitialPrice.AddRange(listPriceOrPL);

        if (isGraphBasedOnPrice)
        {
          // lets build the initial price i.e. price on the first buy 

          strSQL = $@"
      select price
      from activity
      where tradeDate = (select min(tradeDate) from activity where upper(typeDescription) = 'PURCHASE' and assetID = @assetID)
      and upper(typeDescription) = 'PURCHASE' and assetID = @assetID
      and tradeDate < @firstPositionDate
      ";

          // Looks up the price on the earliest PURCHASE trade date, matched case-insensitively
          // through upper(). It is used only when that date falls before the first position date,
          // and only Rows[0] is taken if several purchases share the date. Otherwise the
          // neutralised first price stays.
          var initialParams = globalHelper.newDBParameter();
          initialParams.Add("@assetID", strAssetID);
          initialParams.Add("@firstPositionDate", firstPositionDate);

          DataTable dtInitialPrice = globalHelper.getData(theDB, strSQL, initialParams);

          if (dtInitialPrice == null)
          {
            global.logError($"getPositionInfoHeadingGraph:error retrieving initial price for position:" + strSQL, true);
          }

          if (globalHelper.tableHasData(dtInitialPrice))
          {
            firstPositionPrice = globalHelper.getDBDoubleValue(dtInitialPrice.Rows[0]["price"]);
          }

          // Every point gets the same value, so the "initial" series draws as a horizontal line.
          for (int x = 0; x < listPriceOrPL.Count(); x++)
          {
            listInitialPrice[x] = firstPositionPrice;
          }

        }
        else
        {
          // use zero for the profit/loss chart. If using initial non zero, the graph is all over the place and unreadable

          for (int x = 0; x < listPriceOrPL.Count(); x++)
          {
            // Zero is used as the reference line for the profit/loss chart.
            listInitialPrice[x] = 0;
          }


        }

        chartSeriesData series2 = new chartSeriesData(listInitialPrice, categories, "initial", null);
        lstChartSeriesData.Add(series2);

        return lstChartSeriesData;
      }
      finally
      {
        // The finally block also runs on the early null return; the null check covers a failed
        // open.
        if (!isConnectionPassedIn && theDB != null)
        {
          theDB.Close();

          if (theDB.State != System.Data.ConnectionState.Closed)
          {
            global.logError($"getPositionInfoHeadingGraph:Unable to close db, connection state is:" + theDB.State, false);
          }
        }
      }


    }

    /// <summary>
    /// Returns this asset's activity grouped by type and trade date, newest first, with dates
    /// formatted for display. An empty id or a failed connection gives an empty list rather than
    /// null.
    /// </summary>
    public List<(string tradeDate, string typeDescription, double quantity, double price, double cash)> retrievePositionActivity(string strAssetID)
    {

      List<(string tradeDate, string typeDescription, double quantity, double price, double cash)> lstRetVal = new List<(string tradeDate, string typeDescription, double quantity, double price, double cash)>();

      if (strAssetID == "") return lstRetVal;

      using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
      {

        if (theDB == null)
        {
          global.logError($"retrievePositionActivity:Unable to open db to {getDatabaseNameAndPath(false)}", true);
          return lstRetVal;
        }

        strSQL = $@"
    select typeDescription, tradeDate, sum(quantity) as quantity, avg(price) as price, sum(cash) as cash
    from activity
    where assetID = @assetID and upper(trim(typeDescription)) not in ('REINVESTMENT SHARE(S)')
    group by typeDescription, tradeDate
    order by tradeDate desc
    ";

        var activityParams = globalHelper.newDBParameter();
        activityParams.Add("@assetID", strAssetID);

        using DataTable dtActivity = globalHelper.getData(theDB, strSQL, activityParams);

        if (globalHelper.tableHasData(dtActivity))
        {

          foreach (DataRow row in dtActivity.Rows)
          {

            var tradeDate = globalHelper.getDBStringValue(row["tradeDate"]);
            var typeDescription = globalHelper.getDBStringValue(row["typeDescription"]);
            var quantity = globalHelper.getDBDoubleValue(row["quantity"]);
            var price = globalHelper.getDBDoubleValue(row["price"]);
            var cash = globalHelper.getDBDoubleValue(row["cash"]);

            lstRetVal.Add((global.dbDateToPresentation(tradeDate), typeDescription, quantity, price, cash));
          }
        }

        return lstRetVal;
      }

    }

    /// <summary>
    /// Pairs each dated position row with that date's P&amp;L, base, percent and cash flow, newest
    /// first. An empty id, a failed connection or a failed P&amp;L build gives an empty list.
    /// </summary>
    public List<(posGridStruct position, double pl, double basePL, double pct, double cashFlow)> retrievePositionHistory(string strAssetID)
    {

      List<(posGridStruct position, double pl, double basePL, double pct, double cashFlow)> lstRetVal = new List<(posGridStruct position, double pl, double basePL, double pct, double cashFlow)>();

      if (strAssetID == "") return lstRetVal;

      var lstPosHist = retrievePosition(null, strAssetID);

      Dictionary<string, posGridStruct> dictPosDate = new Dictionary<string, posGridStruct>();

      foreach (posGridStruct row in lstPosHist)
      {
        // Keyed by positionDate; a later row with the same date replaces an earlier one.
        dictPosDate[row.positionDate] = row;
      }

      using (SQLiteConnection theDB = globalHelper.getConnection(getDatabaseNameAndPath(false)))
      {

        if (theDB == null)
        {
          global.logError($"retrievePositionHistory:Unable to open db to {getDatabaseNameAndPath(false)}", true);
          return lstRetVal;
        }

        // Runs before the topBottomPosition query on the same connection. That query has no asset
        // filter, so its rows are taken as belonging to this asset after this call.
        if (!buildDBPerformancePL(theDB, "1970-01-01", "2100-01-01", strAssetID))
        {
          return lstRetVal;
        }

        strSQL = $@"
    select* from topBottomPosition order by positionDate desc
    ";

        using DataTable dtPL = globalHelper.getData(theDB, strSQL);

        if (globalHelper.tableHasData(dtPL))
        {

          foreach (DataRow row in dtPL.Rows)
          {

            var positionDate = globalHelper.getDBStringValue(row["positionDate"]);
            var pl = globalHelper.getDBDoubleValue(row["pl"]);
            var basePL = globalHelper.getDBDoubleValue(row["base"]);
            // Converts the fraction to percent, e.g. 0.0425 becomes 4.25.
            var pct = globalHelper.getDBDoubleValue(row["pct"]) * 100; // percent
            var cashFlow = globalHelper.getDBDoubleValue(row["cashFlow"]);

            // P&L rows whose date has no position row are dropped.
            if (dictPosDate.ContainsKey(positionDate))
            {
              lstRetVal.Add((dictPosDate[positionDate], pl,basePL,pct,cashFlow));
            }
          }

        }

        // Used only when positions exist but no P&L row matched: positions are returned in
        // retrievePosition order with all figures set to zero.
        if (lstPosHist.Count > 0 && lstRetVal.Count == 0)
        {
          // no profit/loss, just position values
          foreach (posGridStruct row in lstPosHist)
          {
            lstRetVal.Add((row, 0, 0, 0, 0));
          }
        }

        return lstRetVal;
      }

    }




  }

}
