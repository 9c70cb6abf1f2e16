using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Caldelix.Tests
{
  /// <summary>Starts the service stand-in on a free loopback port and points the app's settings at it.</summary>
  public sealed class StandInFixture : IDisposable
  {
    readonly WebApplication server;

    public StandInFixture()
    {
      server = ServiceStandIn.StandInServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
      server.StartAsync().GetAwaiter().GetResult();
      var address = new Uri(server.Urls.First());
      // Under the test host the app's settings are the test host's config file; the app's own
      // writer puts the address there.
      globalHelper.AddUpdateAppSettings("securityDataHost", address.Host);
      globalHelper.AddUpdateAppSettings("securityDataPort", address.Port.ToString());
      globalHelper.AddUpdateAppSettings("securityDataTls", "false");
    }

    public void Dispose()
    {
      server.StopAsync().GetAwaiter().GetResult();
    }
  }

  public class SecurityDataRetrievalTests : IClassFixture<StandInFixture>
  {
    public SecurityDataRetrievalTests(StandInFixture fixture) { }

    [Fact]
    public void EquitySecurityTypeMapsSectorAndIssueType()
    {
      var sec = new global.securityType { symbol = "AAPL" };
      Assert.True(new securityDataRetrieval().getEquitySecurityType(ref sec));
      Assert.Equal("Information Technology", sec.sector);
      Assert.Equal(global.assetType.commonStock, sec.type);
      Assert.Equal("Apple Inc", sec.name);

      // durable goods are discretionary spending, non-durables are staples
      var durable = new global.securityType { symbol = "F" };
      var nonDurable = new global.securityType { symbol = "PG" };
      Assert.True(new securityDataRetrieval().getEquitySecurityType(ref durable));
      Assert.True(new securityDataRetrieval().getEquitySecurityType(ref nonDurable));
      Assert.Equal(("Consumer Discretionary", "Consumer Staples"), (durable.sector, nonDurable.sector));
    }

    [Fact]
    public void ClosingPriceOfADate()
    {
      Assert.Equal(173.00, new securityDataRetrieval().getSecurityClosingPrice("AAPL", "2024-03-14"));

      // the service writes a decimal point, whatever the culture the app runs under
      CultureInfo culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Assert.Equal(172.62, new securityDataRetrieval().getSecurityClosingPrice("AAPL", "2024-03-15"));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
    }

    [Fact]
    public void ClosingPriceOnASundayIsFridaysClose()
    {
      Assert.Equal(172.62, new securityDataRetrieval().getSecurityClosingPrice("AAPL", "2024-03-17"));
    }
  }
}
