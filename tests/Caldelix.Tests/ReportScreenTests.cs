using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Caldelix.Tests
{
  /// <summary>
  /// The screens' report calls on the sample portfolio (src/Database/demo.sql), made as each
  /// screen makes them; expected figures are worked out from its rows.
  /// </summary>
  public class ReportScreenTests
  {
    // every picker choice but ALL DAYS counts back from today and ends before the sample's dates
    static readonly string AllDays = global.timeframePickerToJulianAmount("ALL DAYS");

    public ReportScreenTests()
    {
      AppStart.Fresh();
      AppStart.ShowDemoWhenEmpty();
    }

    /// <summary>The HTML's text with the tags taken out and the spaces collapsed.</summary>
    internal static string Text(string html) => Regex.Replace(Regex.Replace(html, "<[^>]+>|&nbsp;?", " "), @"\s+", " ");

    [Fact]
    public void HoldingsByPosition()
    {
      // held on 2025-03-31, by name; SMEN (sold out) only in the full list
      Assert.Equal(new[] { "1", "5", "3", "2", "6" }, global.appDB.getInvestmentSelection(true).Select(x => x.strID));
      var note = global.appDB.getInvestmentSelection(true)[4];
      Assert.Equal(("6", "912828DM0"), (note.strID, note.strSymbolCusip));
      Assert.Equal(6, global.appDB.getInvestmentSelection(false).Count);

      // APXT: 40 at 145; behind BMIX 15925, the note 9900 and cash 8660; lifetime pl = unrealized 2300 + dividend 30
      var head = global.appDB.getPositionInfoHeading("1").Value;
      Assert.Equal((40.0, 145.0, 5800.0, 4, 2), (head.quantity.Value, head.price.Value, head.value.Value, head.numPortfolio.Value, head.numClass.Value));
      Assert.Equal(2330.0, head.cumPL);
      double pct = new[] { 600 / 2400.0, 300 / 3000.0, 400 / 4400.0, -200 / 4800.0, 600 / 4600.0, 400 / 5200.0, 430 / 5600.0, -200 / 6000.0 }
        .Aggregate(1.0, (a, x) => a * (1 + x)) - 1;
      Assert.Equal(pct, head.cumPerf.Value, 9);
      // prices, against the cost per unit on the first date (100 - 600 / 30; the purchase came later)
      Assert.Equal(new[] { 100.0, 110, 120, 115, 130, 140, 150, 145 }, head.aryPriceData[0].values);
      Assert.All(head.aryPriceData[1].values, x => Assert.Equal(80, x));
      var plGraph = global.appDB.getPositionInfoHeadingGraph("1", false);
      Assert.Equal(new[] { 600.0, 900, 1300, 1100, 1700, 2100, 2500, 2300 }, plGraph[0].values);
      Assert.All(plGraph[1].values, x => Assert.Equal(0, x));

      // NWHC: dividend 50; 40 sold at 57 on cost 45 = 480; unrealized 3720 - 2700
      string overview = Text(global.appDB.retrievePositionOverview("2").positionOverview);
      Assert.Contains("Dividends 50 Realized gains 480 Unrealized in position 1,020 Cumulative total 1,550", overview);

      // BMIX: the purchase in the IRA, then the two accounts' dividends of one day summed
      var activity = global.appDB.retrievePositionActivity("5");
      Assert.Equal((global.dbDateToPresentation("2024-09-16"), "Purchase", 15.0, 230.0, -3450.0), activity[0]);
      Assert.Equal((global.dbDateToPresentation("2024-06-20"), "Dividend", 100.0), (activity[1].tradeDate, activity[1].typeDescription, activity[1].cash));
      Assert.Equal(2, activity.Count);
    }

    [Fact]
    public void YearRecap()
    {
      // 2024: from 37250 (2023-12-31) to 48810; in 5000 + 3000, out 2000, interest 400, dividends 180
      var (text, series) = global.appDB.calcOverallSummary("2024");
      Assert.Equal(new[] { 43.45, 47.4, 49.41, 48.81 }, series.Select(x => x.Item1));
      Assert.Equal(new[] { 5.0, 3, 0, -2 }, series.Select(x => x.Item3));
      text = Text(text);
      Assert.Contains("You started the year with $37,250.", text);
      Assert.Contains("total change of $6,000.", text);
      Assert.Contains("$180 in dividends from your stocks and interest of $400", text);
      // 11560 - 6580
      Assert.Contains("gain of $4,980 for your portfolio.", text);
      Assert.Contains("ending balance of $48,810.", text);

      // ALL (the screen passes ""): from 34800 to 48405; interest 800
      (text, series) = global.appDB.calcOverallSummary("");
      Assert.Equal(8, series.Count);
      Assert.Equal((34.8, 0.0), (series[0].Item1, series[0].Item3));
      text = Text(text);
      Assert.Contains("On " + global.dbDateToPresentation("2023-06-30") + " you started with $34,800.", text);
      Assert.Contains("gain of $6,625 for your portfolio.", text);

      // two more contributions: 1000 in March beside the 5000, 1000 on the June valuation date,
      // which belongs to June's period only
      AppStart.Scalar(global.appDB.getDatabaseNameAndPath(), @"insert into activity(tradeDate, isPending, transactionType, typeDescription, cash)
        values ('2024-03-20', 0, 'FundTransfers', 'Contribution', 1000), ('2024-06-30', 0, 'FundTransfers', 'Contribution', 1000)");
      (_, series) = global.appDB.calcOverallSummary("2024");
      Assert.Equal(new[] { 6.0, 4, 0, -2 }, series.Select(x => x.Item3));
    }

    [Fact]
    public void ChartDatesOnTheFirstToTheNinthAreRead()
    {
      // the charts' category labels are presentation dates, which write such days with one digit
      Assert.Equal(new DateTime(2025, 3, 5), new globalHelper.chartSeriesDataWinDate(global.dbDateToPresentation("2025-03-05"), 0).theDateValue);
    }

    [Fact]
    public void YearRecapRefusesAnythingButAFourDigitYear()
    {
      Assert.ThrowsAny<Exception>(() => global.appDB.calcOverallSummary("24"));
      Assert.Contains(global.g_aryLog, x => x.errorDescription == "calcOverallSummary:Invalid year 24");
    }

    [Fact]
    public void ActivitySummaryAndDetail()
    {
      // eleven trade dates in activitySummary, newest first
      var days = global.appDB.getSummaryActivity(AllDays);
      Assert.Equal(11, days.Count);
      Assert.Equal(("2025-03-14", "2023-09-15"), (days[0].dbDate, days[10].dbDate));
      // 2024-03-15: the SMEN sale; dividend 50 and interest 200 under a subtotal of 250; SMEN closed
      string day = Text(days.Single(x => x.dbDate == "2024-03-15").theText);
      Assert.Matches("Trading .*Sale .*4,750.*Non-Trade .*Dividend .*50 .*Interest .*200 .*Subtotal .*250 .*Closed Positions .*SMEN", day);

      var detail = global.appDB.getTradeDateActivity("2024-03-15");
      Assert.Equal(new[] { "Sale", "Dividend", "Interest" }, detail.Select(x => x.transactionType));
      // all 50 of 50 sold, in the account and in the portfolio
      Assert.Equal(("SMEN : Summit Energy Co", -50.0, 4750.0, -100.0, -100.0, "DEMO-1001 (Individual Brokerage)"),
        (detail[0].assetName, detail[0].quantity, detail[0].cash, detail[0].pctAccount, detail[0].pctPortfolio, detail[0].account));
    }

    [Fact]
    public void PortfolioPerformanceAgainstItsBenchmark()
    {
      // the sample's accounts are Merrill's (brokerID 1): only pending contributions and settled
      // withdrawals count as flows, so the 2024 contributions show as gains
      var portfolio = global.appDB.getPortfolioPerformance(AllDays, null, null).Single(x => x.theDate == "portfolio");
      double[] totals = { 34800, 35500, 37250, 43450, 47400, 49410 };
      var expected = totals.Skip(1).Select((x, i) => (x - totals[i]) / totals[i] * 100)
        .Concat(new[] { 1400 / 47410.0 * 100, -405 / 48810.0 * 100 }).ToArray();
      Assert.Equal(7, portfolio.values.Count);
      for (int i = 0; i < 7; i++) Assert.Equal(expected[i], portfolio.values[i], 6);

      var benchmark = global.appDB.getBenchmarkPerformance(AllDays).Single(x => x.theDate == "Balanced 60/40");
      Assert.Equal(new[] { -2, 6.122449, 3.846154, 1.851852, 3.636364, -1.754386, 1.785714 }, benchmark.values);

      string text = Text(global.appDB.buildPerformanceDescription(portfolio, benchmark));
      double inv = (49410 / 34800.0 * 48405 / 47410 - 1) * 100;
      Assert.Contains("overall return of " + global.percentToString(inv), text);
      // the benchmark went from 50 to 57; the portfolio did as well or better on 5 of 7 dates
      Assert.Contains("beat the Balanced 60/40's overall return, which was 14%", text);
      Assert.Contains("more days, 71%", text);
    }

    [Fact]
    public void ClassPerformanceAgainstTheBenchmarks()
    {
      // equities per date: pl over (prior value + cash flow, or cost when new); the sold-out SMEN row has no quantity
      var equity = global.appDB.getPortfolioPerformance(AllDays, null, null).Single(x => x.theDate == "Equity");
      double[] expected = { 600 / 22000.0, 1550 / 23700.0, 650 / 20750.0, 1050 / 25150.0, 1610 / 27270.0, 1500 / 28880.0, -505 / 30350.0 };
      Assert.Equal(7, equity.values.Count);
      for (int i = 0; i < 7; i++) Assert.Equal(expected[i] * 100, equity.values[i], 6);

      // equities' linked return sits between Gold (180 to 280) and Communication Services (60 to 75)
      string text = Text(global.appDB.buildPerformanceBenchmarkClassCompare(equity, "Equity", global.appDB.getBenchmarkPerformance(AllDays)));
      string equityReturn = global.percentToString((expected.Aggregate(1.0, (a, x) => a * (1 + x)) - 1) * 100);
      Assert.Matches("Gold 55.56% .*Equity " + Regex.Escape(equityReturn) + " .*Communication Services Sector 25%", text);
    }

    [Fact]
    public void CompositionGraphData()
    {
      // 2024-09-30 by class: equities 28880, the note 10100, cash 10430 of 49410
      var timeline = global.appDB.retrieveTimeframeGraphData(AllDays, "Asset Type");
      Assert.Equal(8, timeline.Count);
      var sep = timeline.Single(x => x.dbDate == "2024-09-30");
      Assert.Equal(new[] { "Bond", "Cash", "Equity" }, sep.labels);
      double[] shares = { 10100 / 494.1, 10430 / 494.1, 28880 / 494.1 };
      for (int i = 0; i < 3; i++) Assert.Equal(shares[i], sep.values[i], 9);

      // sectors on the first and last dates: 3000/5000/4000 of 12000, then 5800/3720/4400 of 13920; the change first
      var pies = global.appDB.retrieveComparisonGraphData("2023-06-30", "2025-03-31", "Sector");
      Assert.Equal(3, pies.Count);
      Assert.Equal(new[] { "Energy", "Financials", "Health Care", "Information Technology" }, pies[0].labels);
      double[] start = { 4000 / 120.0, 0, 5000 / 120.0, 3000 / 120.0 }, end = { 0, 4400 / 139.2, 3720 / 139.2, 5800 / 139.2 };
      for (int i = 0; i < 4; i++)
      {
        Assert.Equal(start[i], pies[1].values[i], 9);
        Assert.Equal(end[i], pies[2].values[i], 9);
        Assert.Equal(end[i] - start[i], pies[0].values[i], 9);
      }
      // buildComparisonGraphDescription writes into a WPF TextBlock, which cannot be created here
    }

    [Fact]
    public void AnEmptyPeriodHasNoComposition()
    {
      // the last 30 days hold no position date
      Assert.Empty(global.appDB.retrieveTimeframeGraphData(global.timeframePickerToJulianAmount("LAST 30 DAYS"), "Sector"));
    }
  }
}
