/*
 * Runs the settings windows' database calls against the sample data and checks both what they
 * return and what lands in the tables. The constructor resets the app and switches it to the
 * sample file before every test, so each test starts from unmodified sample rows even though tests
 * update and delete them. Values are read back two ways: through the same global.appDB getters the
 * windows use, and through raw SQL on the sample file via AppStart.Scalar. A second class builds
 * its own rows in the real data file and traces average cost across two dates.
 */
using System.Globalization;
using System.Linq;
using Xunit;

namespace Caldelix.Tests
{
  /// <summary>
  /// The settings windows' loads, saves and deletes through global.appDB, on the sample data on
  /// display (src/Database/demo.sql), as each window calls them.
  /// </summary>
  public class SettingsTests
  {
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one, and no test
    /// sees another's writes.
    /// </summary>
    public SettingsTests()
    {
      AppStart.Fresh();
      AppStart.ShowDemoWhenEmpty();
    }

    /// <summary>
    /// Once ShowDemoWhenEmpty has set isDemo, the call without an argument gives the sample file's
    /// path, so raw queries read the same rows the app uses.
    /// </summary>
    static string Demo => global.appDB.getDatabaseNameAndPath();

    /// <summary>
    /// Casts the scalar straight to double, so the query must match exactly one row with a non-null
    /// cost; no row or a null cost fails the cast.
    /// </summary>
    static double PositionCost(string date, int assetID, int accountID) => (double)AppStart.Scalar(Demo,
      $"select cost from position where positionDate = '{date}' and assetID = {assetID} and accountID = {accountID}");

    [Fact]
    public void InvestmentInfoListsFiltersAndSaves()
    {
      // the window's "only missing info" filter
      const string onlyMissing = "(a.assetTypeID = -1 or (a.assetTypeID = 1 and ifnull(a.sector,'') = ''))";
      // A null filter lists every investment: the sample data holds six, and none of them matches
      // the missing-information filter.
      Assert.Equal(6, global.appDB.getSettingInvestment(null).Count);
      Assert.Empty(global.appDB.getSettingInvestment(onlyMissing));
      // The first asset type is the unknown placeholder with value "-1", the same ID the filter
      // treats as missing information.
      Assert.Equal(("-1", "UNK", "<unknown>"), global.appDB.getAssetType().Select(x => (x.ValueMember, x.Code, x.DisplayMember)).First());
      Assert.Contains(("6", "Health Care"), global.appDB.getSector());
      Assert.Equal(("1", "US", "United States"), global.appDB.getCountry()[0]);

      // BMIX saved as a common stock with no sector and no country: now it lacks information
      global.appDB.updateSettingInvestmentInfo(5, "Broad Market Index ETF", "BMIX", null, 1, null);
      // With type 1 but null sector and null country, the row matches the filter's second branch;
      // it reads back with sector "" and countryID "-1".
      var bmix = global.appDB.getSettingInvestment(onlyMissing).Single();
      Assert.Equal(("5", "BMIX", "", "1", "Common Stock", "Equity", "-1"),
        (bmix.id, bmix.SymbolCusip, bmix.sector, bmix.assetTypeID, bmix.type, bmix.assetClass, bmix.countryID));
    }

    [Fact]
    public void CostOverrideChangesCostAfterRecalculation()
    {
      // The sample data starts with no overrides and nothing pending, so the flag checks below
      // show effects of the calls alone.
      Assert.Empty(global.appDB.getSettingCostOverride(null));
      Assert.False(global.appDB.getSettingCostNeedsRecalculation());
      // a position whose cost is missing is listed by its date and account
      AppStart.Scalar(Demo, "update position set flagCostEmpty = 1 where positionDate = '2024-12-31' and assetID = 1");
      var missing = global.appDB.getSettingCostMissing().Single();
      // The date comes back converted for display, so it is compared through the same conversion
      // rather than a fixed string.
      Assert.Equal(("APXT", global.dbDateToPresentation("2024-12-31"), "DEMO-1001"), (missing.symbolCusip, missing.Item8.positionDate, missing.Item8.accountNumber));

      Assert.True(global.appDB.updateSettingCost("1", "1", "2024-09-30", 4000, "Apex Technologies Inc"));
      var ovr = global.appDB.getSettingCostOverride(null).Single();
      Assert.Equal(("DEMO-1001", "APXT", "1", "1", "2024-09-30"), (ovr.account, ovr.symbol, ovr.accountID, ovr.Item8.assetID, ovr.Item8.dateCost));
      Assert.True(global.appDB.getSettingCostNeedsRecalculation());

      // Recalculation clears both the pending flag and the empty-cost flag set above, so the
      // missing list is empty again.
      Assert.True(global.appDB.recalcPositionCost());
      Assert.False(global.appDB.getSettingCostNeedsRecalculation());
      Assert.Empty(global.appDB.getSettingCostMissing());
      // the override on its date, then carried as 100 a unit to the next date (value 6000)
      Assert.Equal(4000, PositionCost("2024-09-30", 1, 1));
      Assert.Equal(4000, PositionCost("2024-12-31", 1, 1));
      // Unrealized is value minus cost: 6000 − 4000 = 2000. The expected value is written as a
      // double because the scalar is a boxed double.
      Assert.Equal(2000.0, AppStart.Scalar(Demo, "select unrealized from position where positionDate = '2024-12-31' and assetID = 1"));
      // the rest of the date averaged as before: BMIX in the IRA (5700 + 3450) / 45 * 45
      Assert.Equal(9150, PositionCost("2024-09-30", 5, 2));

      // Removing the override marks recalculation pending again; until recalcPositionCost runs,
      // stored costs still reflect the override.
      Assert.True(global.appDB.deleteSettingCostOverride(ovr.id, "APXT", ovr.Item8.dateCost, ovr.accountID, ovr.Item8.assetID));
      Assert.Empty(global.appDB.getSettingCostOverride(null));
      Assert.True(global.appDB.getSettingCostNeedsRecalculation());
      global.appDB.recalcPositionCost();
      // Without the override the later date falls back to averaged cost from the sample data, 3500
      // instead of 4000.
      Assert.Equal(3500, PositionCost("2024-12-31", 1, 1));
    }

    [Fact]
    public void CashAdjustmentAddReplaceDelete()
    {
      // saved under a culture that writes a decimal comma
      var culture = CultureInfo.CurrentCulture;
      // Under de-DE a double formats as "250,5", so these saves show the amounts reach the
      // database independent of the current culture.
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Assert.True(global.appDB.saveSettingCashAdj(250.5, "1", "2024-09-30"));
        // A second save for the same account and date replaces the first, leaving one adjustment
        // that holds the later amount.
        Assert.True(global.appDB.saveSettingCashAdj(100.25, "1", "2024-09-30"));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
      var adj = global.appDB.getSettingCashAdjustment().Single();
      // The amount is compared through amountToString, so the check does not depend on the display
      // format.
      Assert.Equal((global.dbDateToPresentation("2024-09-30"), "DEMO-1001", global.amountToString(100.25)), (adj.positionDate, adj.accountNumber, adj.amount));
      // The adjustment is stored as a position row with assetID -1, and its raw value shows no
      // culture formatting crept in.
      Assert.Equal(100.25, AppStart.Scalar(Demo, $"select valueReported from position where ID = {adj.dbID} and assetID = -1"));

      global.appDB.deleteSettingCashAdj(adj.dbID);
      Assert.Empty(global.appDB.getSettingCashAdjustment());
      // the delete resets the month's recap: September's 5 summary rows, and only those
      Assert.Equal(5L, AppStart.Scalar(Demo, "select count(*) from activitySummary where isMonthlyProcessed is null"));
      Assert.Equal(0L, AppStart.Scalar(Demo, "select count(*) from activitySummary where tradeDate like '2024-09-%' and isMonthlyProcessed = 1"));
    }

    [Fact]
    public void LinkedPriceSaveReadClear()
    {
      // saved under a culture that writes a decimal comma
      var culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        // Asset 5 is BMIX; the null last argument must read back as a null loss limit, not zero.
        Assert.True(global.appDB.saveLinkedPrice("5", "SPY", 100.5, 2000, 1.5, null));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
      var rule = global.appDB.retrieveLinkedPrice("5");
      Assert.Equal((true, "SPY", 100.5, 2000.0, (double?)1.5, (double?)null), (rule.isRecordFound, rule.strPriceSymbol, rule.dblCost, rule.dblBase, rule.dblProfitFactor, rule.dblLossLimit));
      // the window's "only linked" filter
      Assert.Equal("BMIX", global.appDB.getSettingInvestment("(a.ID in (select assetID from priceRule))").Single().SymbolCusip);

      Assert.True(global.appDB.deleteLinkedPrice("5"));
      Assert.False(global.appDB.retrieveLinkedPrice("5").isRecordFound);
    }

    [Fact]
    public void BenchmarksAndRiskOptionsSavedAndReadBack()
    {
      var names = global.appDB.getBenchmarkName();
      // The benchmark list holds fifteen names; each of the four categories below is saved under
      // its own key.
      Assert.Equal(15, names.Count);
      Assert.Equal("Balanced 60/40", names[0]);
      Assert.True(global.appDB.saveUserSettingbenchmark("PORTFOLIO", "S&P 500"));
      Assert.True(global.appDB.saveUserSettingbenchmark("ALTERNATIVE", "Real Estate Sector"));
      Assert.True(global.appDB.saveUserSettingbenchmark("EQUITY", "Energy Sector"));
      Assert.True(global.appDB.saveUserSettingbenchmark("BOND", "Balanced 60/40"));
      // The two values read back as dblDrawnDownPct and dblPreferredReturnPct, in that order.
      Assert.True(global.appDB.saveSettingRiskMetricBlend(0.25, 3));

      var setting = global.appDB.getUserSetting();
      Assert.Equal(("S&P 500", "Real Estate Sector", "Energy Sector", "Balanced 60/40", 0.25, 3.0),
        (setting.benchmarkPortfolio, setting.benchmarkAlternative, setting.benchmarkEquity, setting.benchmarkBond, setting.dblDrawnDownPct, setting.dblPreferredReturnPct));
    }

    [Fact]
    public void ValueAtCostAddOnceAndDelete()
    {
      Assert.Empty(global.appDB.getSettingValueAtCost());
      Assert.True(global.appDB.saveSettingValueAtCost("2", "8"));
      // Saving the same account and asset type pair again returns false and adds no row.
      Assert.False(global.appDB.saveSettingValueAtCost("2", "8"));
      var rule = global.appDB.getSettingValueAtCost().Single();
      // IDs "2" and "8" come back resolved to the account number and asset type name.
      Assert.Equal(("DEMO-2002", "Treasury Bond"), (rule.accountNumber, rule.assetTypeName));

      global.appDB.deleteSettingValueAtCost(rule.dbID);
      Assert.Empty(global.appDB.getSettingValueAtCost());
    }
  }

  /// <summary>calcPositionCost, as the Quicken import calls it, on a real data file.</summary>
  public class PositionCostTests
  {
    [Fact]
    public void AverageCostFromPriorDateAndPurchases()
    {
      AppStart.Fresh();
      // Passing true gives the real data file rather than the sample, so the rows inserted below
      // are the only data present.
      string db = global.appDB.getDatabaseNameAndPath(true);
      AppStart.Scalar(db, @"
insert into account(ID, accountNumber, accountName, brokerID) values (1, 'A-1', 'Brokerage', 1);
insert into asset(ID, symbol, cusip, name, sector, assetTypeID) values (1, 'AAA', '', 'Aaa Inc', 'Energy', 1), (2, 'BBB', '', 'Bbb Inc', 'Energy', 1), (3, 'CCC', '', 'Ccc Inc', 'Energy', 1);
insert into position(positionDate, assetID, accountID, accountNumber, quantity, price, cost, value) values
 ('2024-01-31', 1, 1, 'A-1', 10, 100, null, 1000), ('2024-01-31', 2, 1, 'A-1', 10, 50, null, 500), ('2024-01-31', -2, 1, 'A-1', 300, 1, null, 300),
 ('2024-02-29', 1, 1, 'A-1', 15, 130, null, 1950), ('2024-02-29', 2, 1, 'A-1', 6, 60, null, 360), ('2024-02-29', -2, 1, 'A-1', 80, 1, null, 80),
 ('2024-02-29', 3, 1, 'A-1', 7, 110, 700, 770);
insert into activity(tradeDate, accountID, accountNumber, typeDescription, quantity, price, cash, assetID) values
 ('2024-02-10', 1, 'A-1', 'Purchase', 5, 120, -600, 1), ('2024-02-12', 1, 'A-1', 'Sale', -4, 55, 220, 2);");

      // the first date has no prior: cost is the value
      Assert.True(global.appDB.calcPositionCost("2024-01-31", false));
      // With no earlier date, each cost equals its value, so unrealized sums to zero.
      Assert.Equal(0.0, AppStart.Scalar(db, "select sum(unrealized) from position where positionDate = '2024-01-31'"));

      Assert.True(global.appDB.calcPositionCost("2024-02-29", false));
      // AAA (1000 + 600) / (10 + 5) * 15; BBB 500 / 10 * 6 after the sale; cash at its value
      Assert.Equal((1600.0, 350.0), ((double)AppStart.Scalar(db, "select cost from position where positionDate = '2024-02-29' and assetID = 1"),
        (double)AppStart.Scalar(db, "select unrealized from position where positionDate = '2024-02-29' and assetID = 1")));
      Assert.Equal(300.0, AppStart.Scalar(db, "select cost from position where positionDate = '2024-02-29' and assetID = 2"));
      Assert.Equal(80.0, AppStart.Scalar(db, "select cost from position where positionDate = '2024-02-29' and assetID = -2"));
      // CCC came in without a purchase or a prior date: its cost as reported
      Assert.Equal(700.0, AppStart.Scalar(db, "select cost from position where positionDate = '2024-02-29' and assetID = 3"));
    }
  }
}
