using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Caldelix.Tests
{
  /// <summary>
  /// The report members on the sample portfolio (src/Database/demo.sql); expected figures are
  /// worked out from its rows.
  /// </summary>
  public class ReportTests
  {
    public ReportTests()
    {
      AppStart.Fresh();
      AppStart.ShowDemoWhenEmpty();
    }

    [Fact]
    public void PositionDatesOldestFirst()
    {
      Assert.True(global.appDB.retrievePositionDates());
      Assert.Equal(8, global.g_aryPositionDate.Count);
      Assert.Equal("2023-06-30", global.g_aryPositionDate[0].dbDate);
      Assert.Equal("2025-03-31", global.g_aryPositionDate[7].dbDate);
    }

    [Fact]
    public void TotalAgainstPriorDateAndYearStart()
    {
      // 2024-09-30: 5600+3480+4200+4800+10800+10100+9220+1210; prior 2024-06-30 = 47400; baseline 2023-12-31 = 37250
      var total = global.appDB.retrievePositionTotal("2024-09-30").Value;
      Assert.Equal(49410, total.valueReported, 6);
      Assert.Equal(2010, total.diffAmount, 6);
      Assert.Equal(2010.0 / 47400 * 100, total.diffPercent, 6);
      Assert.Equal(12160, total.ytdChangeValue, 6);
      Assert.Equal(12160.0 / 37250 * 100, total.ytdChangePct, 6);
      // the year's totals so far: 43450 (Mar), 47400 (Jun), 49410 (Sep)
      Assert.Equal(("2024", 49410.0, 43450.0), (global.g_YTDWatermark.strYear, global.g_YTDWatermark.ytdHighWatermark, global.g_YTDWatermark.ytdLowWatermark));
      Assert.Equal(global.dbDateToPresentation("2023-12-31"), global.g_YTDWatermark.ytdDate);
    }

    [Fact]
    public void FirstDateHasNoPriorAndIsItsOwnBaseline()
    {
      var total = global.appDB.retrievePositionTotal("2023-06-30").Value;
      Assert.Equal(34800, total.valueReported, 6);
      Assert.Equal((0.0, "", 0.0), (total.diffAmount, total.priorDate, total.ytdChangeValue));
      Assert.Null(global.appDB.retrievePositionTotal("2024-05-01"));
    }

    [Fact]
    public void PositionsOfADaySumAnAssetHeldInTwoAccounts()
    {
      var rows = global.appDB.retrievePosition("2024-09-30");
      Assert.Equal(6, rows.Count);
      var bmix = rows.Single(x => x.symbol == "BMIX");
      // 20 + 45 units; 4800 + 10800 against 4600 + 6900; equities 28880 of 49410
      Assert.Equal((65.0, 15600.0, 4100.0, 10.0), (bmix.quantity, bmix.value, bmix.diffAmount, bmix.diffPrice));
      Assert.Equal(15600.0 / 28880 * 100, bmix.pctCategory, 6);
      Assert.Equal(15600.0 / 49410 * 100, bmix.pctPortfolio, 6);

      var history = global.appDB.retrievePosition(null, "5");
      Assert.Equal(8, history.Count);
      Assert.Equal(("2023-06-30", 10000.0), (history[0].positionDate, history[0].value));
    }

    [Fact]
    public void RecapYearsAndMonths()
    {
      Assert.Equal(new[] { "ALL", "2025", "2024", "2023" }, global.appDB.getSummaryYears());
      var months = global.appDB.getSummaryRecords("2024");
      Assert.Equal(new[] { "12", "09", "06", "03" }, months.Select(x => x.theMonth));
      Assert.Equal(-600, months[0].dbChange);
      // 49410 in September is the year's high, 43450 in March its low
      Assert.Equal(new[] { 0, 1, 0, -1 }, months.Select(x => x.highLowIndicator));
      Assert.Equal(7, global.appDB.getSummaryRecords("").Count);

      // the month list's high and low glyphs; none for an empty or absent one
      var glyph = new StringToGlyphConverter();
      Assert.Equal('\ue017', glyph.Convert("&#xe017;", typeof(object), null, null));
      Assert.Null(glyph.Convert("", typeof(object), null, null));
      Assert.Null(glyph.Convert(null, typeof(object), null, null));
    }

    [Fact]
    public void PositionHistoryReadsThePerformanceTable()
    {
      // HRBF: pl 200 on base 3800 (cost, no prior), 200 on 4000, 300 on 4200, -100 on 4500
      var rows = global.appDB.retrievePositionHistory("3");
      Assert.Equal(new[] { -100.0, 300, 200, 200 }, rows.Select(x => x.pl));
      Assert.Equal(-100.0 / 4500 * 100, rows[0].pct, 6);
      Assert.Equal(3800, rows[3].basePL, 6);
    }

    [Fact]
    public void EquityAgainstSector()
    {
      string days = ((DateTime.Now - new DateTime(2024, 6, 1)).Days).ToString();
      var rows = global.appDB.getEquityPerformanceOverSector(days);
      Assert.Equal(new[] { "APXT", "HRBF", "NWHC" }, rows.Select(x => x.symbol).OrderBy(x => x));
      var hrbf = rows.Single(x => x.symbol == "HRBF");
      double inv = ((1 + 200.0 / 3800) * 1.05 * (1 + 300.0 / 4200) * (1 - 100.0 / 4500) - 1) * 100;
      double sector = ((1.02439024) * 1.01190476 * 1.01176471 * (1 - 0.01162791) - 1) * 100;
      Assert.Equal(inv, hrbf.perfInv, 4);
      Assert.Equal(sector, hrbf.perfSector, 4);
      Assert.Equal(inv - sector, hrbf.perfDiff, 4);
    }

    [Fact]
    public void ATableOpenedWhileARowIsOpenClosesTheRow()
    {
      var h = new htmlBuilder();
      var columns = new System.Collections.Generic.List<htmlBuilder.column> { new htmlBuilder.column(100), new htmlBuilder.column(100, htmlBuilder.textAlignment.right) };
      string html = h.startText() + h.table(columns) + h.field("a") + h.table(columns) + h.field("b") + h.tableClose();
      // the second table's first cell starts its own row in the first column
      Assert.Contains("<td  class=\"leftColumn\">a</td></tr>\n</table>", html);
      Assert.Contains("</colgroup>\n<tr><td  class=\"leftColumn\">b</td></tr>\n</table>", html);
      // after a table left at its header row, the next table's cells share one row
      html = h.table(columns) + h.tableHeader("x") + h.table(columns) + h.field("a") + h.field("b");
      Assert.EndsWith("<tr><td  class=\"leftColumn\">a</td><td  class=\"rightColumn\">b</td>", html);
    }

    [Fact]
    public void CorrelationBothForms()
    {
      var (list, summary) = global.appDB.calcCorrelation("", "2023-06-30", "2025-04-01");
      Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, list.Select(x => x.assetID).OrderBy(x => x));
      Assert.All(list, x => Assert.InRange(x.correlationPortfolio, -1, 1));
      Assert.Contains("portfolio", summary.Keys);
      Assert.Contains("Equity", summary.Keys);
      // a start without an end is refused: logged, and the error window cannot open here
      Assert.ThrowsAny<Exception>(() => global.appDB.calcCorrelation("", "2023-06-30"));
      Assert.Contains(global.g_aryLog, x => x.errorDescription.StartsWith("calcCorrelation:start date and end date"));
    }

    [Fact]
    public void NarrativeHelpersOnSignedAndMissingFigures()
    {
      // the larger figure decides the sign, whatever the signs of the two
      Assert.Equal(1.5, databaseInvestment.performanceRiskMultiple(-12, 8));
      Assert.Equal(-8 / 6.0, databaseInvestment.performanceRiskMultiple(6, -8), 6);
      // an amount with no value is logged: the error window cannot open here
      Assert.ThrowsAny<Exception>(() => global.amountToString(null));
      Assert.Contains(global.g_aryLog, x => x.errorDescription.StartsWith("anyToDouble:Error converting to double"));
    }
  }
}
