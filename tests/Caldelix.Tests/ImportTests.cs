using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Caldelix.Tests
{
  /// <summary>
  /// Each import's own stages on a new data file, with input of the test's own and the service
  /// stand-in for security data and closing prices.
  /// </summary>
  public class ImportTests : IClassFixture<StandInFixture>
  {
    static readonly string AllDays = global.timeframePickerToJulianAmount("ALL DAYS");

    public ImportTests(StandInFixture fixture)
    {
      AppStart.Fresh();
    }

    /// <summary>
    /// The importer without its window and timer, which the test host cannot make: the other
    /// fields get what their initializers set.
    /// </summary>
    static T Importer<T>(params string[] files) where T : dataImporter
    {
      var importer = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
      for (Type t = typeof(T); t != typeof(object); t = t.BaseType)
      {
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (f.FieldType == typeof(string)) f.SetValue(importer, "");
          else if (f.Name != "winImport" && f.Name != "timerImport" && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(importer, Activator.CreateInstance(f.FieldType));
        }
      }
      typeof(dataImporter).GetField("theAppDB", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(importer, global.appDB);
      importer.aryFileName = files.Select(x => Path.Combine(TestHome.Home, x)).ToArray();
      return importer;
    }

    /// <summary>
    /// Runs the stages as the import timer does, up to the given one. The even stages only set the
    /// window's status text; where that throws here, the stage is stepped past.
    /// </summary>
    static void RunStages(dataImporter importer, int lastStage)
    {
      while (importer.intStage < lastStage)
      {
        try
        {
          Assert.False(importer.processNextImportStage());
        }
        catch (TypeInitializationException) when (importer.intStage % 2 == 0)
        {
          importer.intStage++;
        }
      }
    }

    static string Input(string name, params string[] lines)
    {
      File.WriteAllLines(Path.Combine(TestHome.Home, name), lines);
      return name;
    }

    static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

    /// <summary>
    /// A service stand-in with the given broker accounts and a close of 100.5 for every security on
    /// each of the last seven days, answering both services; the refresh token "T" is good there.
    /// </summary>
    static WebApplication Broker(string name, string accounts)
    {
      JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "standin-data.json"))).AsObject();
      foreach (var security in data["securities"].AsObject())
      {
        for (int d = 0; d < 7; d++) security.Value["closes"][Day(-d)] = 100.5;
      }
      data["broker"] = JsonNode.Parse("{\"accounts\": [" + accounts + "]}");
      string file = Path.Combine(TestHome.Home, name + ".json");
      File.WriteAllText(file, data.ToJsonString());
      File.WriteAllText(Path.Combine(TestHome.Home, "standin-refresh-tokens.txt"), "T\n");
      WebApplication server = ServiceStandIn.StandInServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", file });
      server.StartAsync().GetAwaiter().GetResult();
      foreach (string service in new[] { "securityData", "brokerApi" })
      {
        globalHelper.AddUpdateAppSettings(service + "Port", new Uri(server.Urls.First()).Port.ToString());
        globalHelper.AddUpdateAppSettings(service + "Host", "127.0.0.1");
        globalHelper.AddUpdateAppSettings(service + "Tls", "false");
      }
      return server;
    }

    /// <summary>
    /// Runs a broker import from its second stage on, up to the given one: the first stage signs in
    /// through a window that the test host cannot make, so the access token for the refresh token
    /// "T" is asked for here.
    /// </summary>
    static dataImporter ImportFromBroker(WebApplication server, int lastStage = 18)
    {
      using var http = new HttpClient();
      var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "refresh_token", ["refresh_token"] = "T" });
      string answer = http.PostAsync(server.Urls.First() + "/v1/oauth2/token", form).Result.Content.ReadAsStringAsync().Result;
      var importer = Importer<tdAmeritradeImporter>();
      typeof(tdAmeritradeImporter).GetField("m_accessToken", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(importer, (string)JsonNode.Parse(answer)["access_token"]);
      importer.intStage = 2;
      RunStages(importer, lastStage);
      return importer;
    }

    /// <summary>The activity summaries' text, newest first.</summary>
    static string SummaryText() => ReportScreenTests.Text(string.Join(" ", global.appDB.getSummaryActivity(AllDays).Select(x => x.theText)));

    [Fact]
    public void MerrillFilesImport()
    {
      string header = string.Join("\t", Enumerable.Range(1, 16).Select(x => "col" + x));
      string holdings = Input("Holdings0315.dnl", header,
        "3/15/24\t1\tAAPL\t037833100\tAPPLE INC\t--\tIndividual\t123-45678\t15\t172.62\t2,589.30\t229.30\t--\t--\t--\t0",
        "3/15/24\t2\tMSFT\t594918104\tMICROSOFT CORP\t--\tIndividual\t123-45678\t5\t416.42\t2,082.10\t(17.90)\t--\t--\t--\t0");
      string activity = Input("PendingActivity0315.dnl", string.Join("\t", Enumerable.Range(1, 13).Select(x => "col" + x)),
        "3/13/24\t3/13/24\t\t\tIndividual\t123-45678\tFundReceipts\tDeposit\tACH DEPOSIT\t--\t0\t0\t5,000.00",
        "3/14/24\t3/18/24\t\t\tIndividual\t123-45678\tSecurityTransactions\tPurchase\tBOUGHT APPLE INC\tAAPL\t10\t150.00\t(1,500.00)",
        "3/14/24\t3/18/24\t\t\tIndividual\t123-45678\tSecurityTransactions\tPurchase\tBOUGHT MICROSOFT CORP\tMSFT\t5\t420.00\t(2,100.00)",
        // on the holdings' date, so already in them when the earlier AAPL buy is weighed
        "3/15/24\t3/19/24\t\t\tIndividual\t123-45678\tSecurityTransactions\tPurchase\tBOUGHT APPLE INC\tAAPL\t5\t172.00\t(860.00)");

      var importer = Importer<fileImporter>(holdings, activity);
      RunStages(importer, (int)fileImporter.importStageEnum.completed);

      // the file's first security is numbered 1 and listed; both buys of Mar 14 are new positions
      Assert.Equal(("1", "AAPL"), global.appDB.getInvestmentSelection(true).Select(x => (x.strID, x.strSymbolCusip)).First());
      Assert.StartsWith(" Mar 15, 2024 Cash # Trades Trading &#9679; Purchase -860 1 Positions Significantly Changed &#9679; AAPL : APPLE INC (Information Technology) 50% View individual transactions >" +
        " Mar 14, 2024 Cash # Trades Trading &#9679; Purchase -3,600 2 New Positions &#9679; AAPL : APPLE INC (Information Technology) &#9679; MSFT : MICROSOFT CORP", SummaryText());
    }

    [Fact]
    public void MerrillMonthAfterFebruary()
    {
      // February's holdings, priced, are the file's first
      string db = global.appDB.getDatabaseNameAndPath(true);
      AppStart.Scalar(db, "insert into position(positionDate, symbol, cusip, assetName, accountName, accountNumber, quantity, price, cost, value, unrealized, accruedInterest) " +
        "values('2024-02-29', 'AAPL', '037833100', 'APPLE INC', 'Individual', '123-45678', 10, 180, 1500, 1800, 300, 0)");
      AppStart.Scalar(db, "insert into benchmarkPrice(benchmarkID, positionDate, price) select ID, '2024-02-29', 100 from benchmark");
      string holdings = Input("Holdings0315.dnl", string.Join("\t", Enumerable.Range(1, 16).Select(x => "col" + x)),
        "3/15/24\t1\tAAPL\t037833100\tAPPLE INC\t--\tIndividual\t123-45678\t5\t172.62\t863.10\t113.10\t--\t--\t--\t0");
      string activity = Input("PendingActivity0315.dnl", string.Join("\t", Enumerable.Range(1, 13).Select(x => "col" + x)),
        "3/8/24\t3/11/24\t\t\tIndividual\t123-45678\tSecurityTransactions\tSale\tSOLD APPLE INC\tAAPL\t-5\t175.00\t875.00",
        "3/12/24\t3/12/24\t\t\tIndividual\t123-45678\tDividendAndInterest\tDividend\tAPPLE INC DIVIDEND\tAAPL\t0\t0\t2.40");
      RunStages(Importer<fileImporter>(holdings, activity), (int)fileImporter.importStageEnum.completed);

      // the dividend reaches the March position beside the sale's realized P&L
      Assert.Equal(2.4, AppStart.Scalar(db, "select plDividend from position where positionDate = '2024-03-15'"));
      // with no snapshot of the prior year, the year to date runs from February's
      Assert.Contains("partial year to date", (string)AppStart.Scalar(db, "select textTop from summaryText where month = '03'"));
    }

    [Fact]
    public void QuickenFileImports()
    {
      string qfx = Input("statement.qfx", @"OFXHEADER:100
DATA:OFXSGML
VERSION:102

<OFX>
<INVSTMTMSGSRSV1><INVSTMTTRNRS><TRNUID>1<STATUS><CODE>0<SEVERITY>INFO</STATUS>
<INVSTMTRS><DTASOF>20240315160000.000[-5:EST]<CURDEF>USD
<INVACCTFROM><BROKERID>ml.com<ACCTID>87654321</INVACCTFROM>
<INVTRANLIST><DTSTART>20240301<DTEND>20240315
<INVBANKTRAN><STMTTRN><TRNTYPE>DEP<DTPOSTED>20240311<TRNAMT>5000.00<FITID>Q1<MEMO>ACH DEPOSIT</STMTTRN><SUBACCTFUND>CASH</INVBANKTRAN>
<INVBANKTRAN><STMTTRN><TRNTYPE>DEBIT<DTPOSTED>20240312<TRNAMT>-25.00<FITID>Q3<MEMO>WIRE OUT</STMTTRN><SUBACCTFUND>CASH</INVBANKTRAN>
<INVBANKTRAN><STMTTRN><TRNTYPE>DIV<DTPOSTED>20240312<TRNAMT>3.10<FITID>Q4<MEMO>MONEY FUND DIVIDEND</STMTTRN><SUBACCTFUND>CASH</INVBANKTRAN>
<BUYSTOCK><INVBUY><INVTRAN><FITID>Q2<DTTRADE>20240313<DTSETTLE>20240315<MEMO>BUY MICROSOFT CORP</INVTRAN>
<SECID><UNIQUEID>594918104<UNIQUEIDTYPE>CUSIP</SECID><UNITS>4<UNITPRICE>415.10<COMMISSION>0<TOTAL>-1660.40<SUBACCTSEC>CASH<SUBACCTFUND>CASH</INVBUY><BUYTYPE>BUY</BUYSTOCK>
</INVTRANLIST>
<INVPOSLIST>
<POSSTOCK><INVPOS><SECID><UNIQUEID>594918104<UNIQUEIDTYPE>CUSIP</SECID><HELDINACCT>CASH<POSTYPE>LONG<UNITS>4<UNITPRICE>416.42<MKTVAL>1665.68<DTPRICEASOF>20240315</INVPOS></POSSTOCK>
</INVPOSLIST>
</INVSTMTRS></INVSTMTTRNRS></INVSTMTMSGSRSV1>
<SECLISTMSGSRSV1><SECLIST>
<STOCKINFO><SECINFO><SECID><UNIQUEID>594918104<UNIQUEIDTYPE>CUSIP</SECID><SECNAME>MICROSOFT CORP<TICKER>MSFT</SECINFO></STOCKINFO>
</SECLIST></SECLISTMSGSRSV1>
</OFX>");

      var importer = Importer<xmlImporter>(qfx);
      typeof(xmlImporter).GetField("m_strOrig", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(importer, File.ReadAllText(importer.aryFileName[0]));
      RunStages(importer, 24);

      Assert.Equal(("1", "MSFT"), global.appDB.getInvestmentSelection(true).Select(x => (x.strID, x.strSymbolCusip)).Single());
      Assert.StartsWith(" Mar 13, 2024 Cash # Trades Trading &#9679; Purchase -1,660 1 New Positions &#9679; 594918104 : MICROSOFT CORP", SummaryText());
      // a bank debit is money out and a bank dividend a dividend
      Assert.Equal("FundTransfers:Withdrawal,DividendAndInterest:Dividend", AppStart.Scalar(global.appDB.getDatabaseNameAndPath(true),
        "select group_concat(transactionType || ':' || typeDescription) from (select * from activity where tradeDate = '2024-03-12' order by ID)"));
    }

    [Fact]
    public void BrokerImport()
    {
      string securityPort = globalHelper.ReadAppSetting("securityDataPort");
      string db = global.appDB.getDatabaseNameAndPath(true);
      string deposit = $$"""{ "type": "ACH_RECEIPT", "transactionDate": "{{Day(-2)}}T00:00:00+0000", "settlementDate": "{{Day(-2)}}", "netAmount": 1000.5, "description": "DEPOSIT", "transactionId": 1 }""";
      string cashOnly = $$"""{ "accountId": "111", "type": "CASH", "cashBalance": 1000.5, "positions": [], "transactions": [{{deposit}}] }""";
      string aapl = """{ "assetType": "EQUITY", "cusip": "037833100", "symbol": "AAPL" }""";
      string newAccount = $$"""
        { "accountId": "222", "type": "MARGIN", "cashBalance": 0,
          "positions": [{ "symbol": "AAPL", "cusip": "037833100", "assetType": "EQUITY", "quantity": 10, "averagePrice": 90, "marketValue": 1000 }],
          "transactions": [
            { "type": "TRADE", "transactionDate": "{{Day(-20)}}T14:00:00+0000", "settlementDate": "{{Day(-18)}}", "netAmount": -900, "description": "BUY TRADE", "transactionId": 2,
              "transactionItem": { "instruction": "BUY", "amount": 10, "price": 90, "instrument": {{aapl}} } },
            { "type": "DIVIDEND_OR_INTEREST", "transactionDate": "{{Day(-10)}}T00:00:00+0000", "settlementDate": "{{Day(-10)}}", "netAmount": 2.5, "description": "ORDINARY DIVIDEND", "transactionId": 3,
              "transactionItem": { "instrument": {{aapl}} } }] }
        """;
      CultureInfo culture = CultureInfo.CurrentCulture;
      try
      {
        // an account with cash and no holdings, under a culture with a decimal comma
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        using (WebApplication server = Broker("cash-only", cashOnly))
        {
          dataImporter importer = ImportFromBroker(server, 13);
          // saving no holdings shows an error window, and the app goes on after it
          Assert.Throws<TypeInitializationException>(() => importer.processNextImportStage());
          importer.intStage = 14;
          RunStages(importer, 18);
        }
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(1000.5, AppStart.Scalar(db, "select sum(cash) from activity where accountNumber = '111'"));
        Assert.Equal(1000.5, AppStart.Scalar(db, $"select value from position where accountNumber = '111' and positionDate = '{Day(0)}'"));

        // a new account with a zero cash balance, older trades and a dividend; imported twice today
        using (WebApplication server = Broker("new-account", cashOnly + "," + newAccount))
        {
          ImportFromBroker(server);
          ImportFromBroker(server);
        }
        Assert.Equal("Purchase Dividend", AppStart.Scalar(db, "select group_concat(typeDescription, ' ') from (select typeDescription from activity where accountNumber = '222' order by tradeDate)"));
        Assert.Equal(1L, AppStart.Scalar(db, $"select count(*) from position where accountNumber = '222' and positionDate = '{Day(0)}'"));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
        globalHelper.AddUpdateAppSettings("securityDataPort", securityPort);
      }
    }
  }
}
