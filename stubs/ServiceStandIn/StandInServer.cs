// Stand-in for two outside web services the importers call, answered from standin-data.json:
// - the security-data service (cloud.iexapis.com): company data and daily closing prices
//   (src/securityDataRetrieval.cs);
// - the broker's web API and sign-in page (api.tdameritrade.com, auth.tdameritrade.com): OAuth
//   code and tokens, accounts with balances and positions, transactions
//   (src/tdAmeritradeImporter.cs, src/windowtdameritradelogin.xaml.cs).
// Plain HTTP on the address given with --urls (default http://127.0.0.1:5080); the app is pointed
// at it through its App.config settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace ServiceStandIn
{
  public static class StandInServer
  {
    public static void Main(string[] args)
    {
      Create(args).Run();
    }

    /// <summary>
    /// Builds the server. Arguments: --urls (address to listen on), --data (the data file; default
    /// standin-data.json beside the program).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
      var builder = WebApplication.CreateBuilder(args);
      if (string.IsNullOrEmpty(builder.Configuration["urls"]))
      {
        builder.WebHost.UseUrls("http://127.0.0.1:5080");
      }
      string dataFile = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "standin-data.json");
      JsonObject data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
      var app = builder.Build();
      var broker = new Broker(data["broker"].AsObject(), Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "standin-refresh-tokens.txt"));
      var securities = data["securities"].AsObject();

      // ---- security data ----
      app.MapGet("/stable/stock/{symbol}/company", (string symbol, HttpRequest req) =>
      {
        // Any non-empty token is accepted here, on this route and the two chart routes below,
        // whereas the real service refuses a token it did not issue.
        if (string.IsNullOrEmpty(req.Query["token"])) { return Results.Unauthorized(); }
        if (securities[symbol.ToUpperInvariant()] is not JsonObject sec) { return Results.NotFound("Unknown symbol"); }
        // The company answer holds only these six fields, and each chart row below only a date and
        // a close, where the real service returns many more fields per item.
        return Results.Json(new
        {
          symbol = symbol.ToUpperInvariant(),
          companyName = (string)sec["companyName"],
          exchange = (string)sec["exchange"],
          industry = (string)sec["industry"],
          sector = (string)sec["sector"],
          issueType = (string)sec["issueType"]
        });
      });
      // A range such as 1m, 5d or 1y: the closes after that span back from today, up to today.
      app.MapGet("/stable/stock/{symbol}/chart/{range}", (string symbol, string range, HttpRequest req) =>
      {
        if (string.IsNullOrEmpty(req.Query["token"])) { return Results.Unauthorized(); }
        if (securities[symbol.ToUpperInvariant()] is not JsonObject sec) { return Results.NotFound("Unknown symbol"); }
        // Only a count of days, months or years is understood, so ranges such as ytd or max, which
        // the real service accepts, get 400 here; for example, 5d asked on the 10th keeps the
        // closes of the 6th to the 10th.
        Match m = Regex.Match(range, "^([0-9]+)([dmy])$");
        if (!m.Success) { return Results.BadRequest("unsupported range " + range); }
        int n = int.Parse(m.Groups[1].Value);
        DateTime today = DateTime.Today;
        DateTime from = m.Groups[2].Value == "d" ? today.AddDays(-n) : m.Groups[2].Value == "m" ? today.AddMonths(-n) : today.AddYears(-n);
        return Results.Json(Closes(sec, d => d > from && d <= today));
      });
      // One day's close (chartByDay=true); an empty array when the day has none.
      app.MapGet("/stable/stock/{symbol}/chart/date/{day}", (string symbol, string day, HttpRequest req) =>
      {
        if (string.IsNullOrEmpty(req.Query["token"])) { return Results.Unauthorized(); }
        if (securities[symbol.ToUpperInvariant()] is not JsonObject sec) { return Results.NotFound("Unknown symbol"); }
        if (!DateTime.TryParseExact(day, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
        {
          return Results.BadRequest("the date must be yyyyMMdd");
        }
        return Results.Json(Closes(sec, d => d == date));
      });

      // ---- broker sign-in and API ----
      app.MapGet("/auth", (HttpRequest req) =>
      {
        string redirect = req.Query["redirect_uri"];
        if (req.Query["response_type"] != "code" || string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(req.Query["client_id"]))
        {
          return Results.BadRequest("response_type=code, redirect_uri and client_id are required");
        }
        // No sign-in form is shown: any request with the three parameters is sent straight back to
        // redirect_uri with a new code, and the token route takes that code once.
        string code = broker.IssueCode();
        return Results.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + Uri.EscapeDataString(code));
      });
      app.MapPost("/v1/oauth2/token", async (HttpRequest req) =>
      {
        if (!req.HasFormContentType) { return Results.BadRequest("form body expected"); }
        var form = await req.ReadFormAsync();
        string grant = form["grant_type"];
        // Unlike the real service, client_id and redirect_uri in the form are not checked; only
        // the code or the refresh token is.
        bool valid = grant == "authorization_code" ? broker.UseCode(form["code"])
                   : grant == "refresh_token" && broker.IsRefreshToken(form["refresh_token"]);
        if (!valid) { return Results.Json(new { error = "invalid_grant" }, statusCode: 401); }
        var answer = new JsonObject
        {
          ["access_token"] = broker.IssueAccessToken(),
          ["token_type"] = "Bearer",
          ["expires_in"] = 1800,
          ["scope"] = "PlaceTrades AccountAccess MoveMoney"
        };
        // As with the real service, a refresh token comes back only for access_type=offline.
        if (form["access_type"] == "offline")
        {
          answer["refresh_token"] = broker.IssueRefreshToken();
          answer["refresh_token_expires_in"] = 7776000;
        }
        return Results.Json(answer);
      });
      app.MapGet("/v1/accounts", (HttpRequest req) =>
      {
        if (!broker.IsBearer(req)) { return Results.Unauthorized(); }
        bool withPositions = req.Query["fields"].ToString().Split(',').Contains("positions");
        return Results.Json(broker.Accounts.Select(a => new { securitiesAccount = broker.AccountJson(a, withPositions) }));
      });
      app.MapGet("/v1/accounts/{accountId}/transactions", (string accountId, HttpRequest req) =>
      {
        if (!broker.IsBearer(req)) { return Results.Unauthorized(); }
        JsonObject account = broker.Accounts.FirstOrDefault(a => (string)a["accountId"] == accountId);
        if (account == null) { return Results.NotFound("no such account"); }
        DateTime? start = ParseDay(req.Query["startDate"]);
        DateTime? end = ParseDay(req.Query["endDate"]);
        var rows = account["transactions"].AsArray().Where(t =>
        {
          DateTime day = DateTime.Parse(((string)t["transactionDate"]).Substring(0, 10), CultureInfo.InvariantCulture);
          return (start == null || day >= start) && (end == null || day <= end);
        });
        return Results.Json(rows);
      });
      return app;
    }

    static List<object> Closes(JsonObject sec, Func<DateTime, bool> keep)
    {
      return sec["closes"].AsObject()
        .Select(kv => (day: DateTime.ParseExact(kv.Key, "yyyy-MM-dd", CultureInfo.InvariantCulture), close: (double)kv.Value))
        .Where(c => keep(c.day))
        .OrderBy(c => c.day)
        .Select(c => (object)new { date = c.day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), close = c.close })
        .ToList();
    }

    static DateTime? ParseDay(string text)
    {
      return DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : null;
    }
  }

  /// <summary>The broker's accounts and the codes and tokens handed out.</summary>
  class Broker
  {
    readonly JsonObject data;
    readonly string refreshTokenFile;
    readonly ConcurrentDictionary<string, bool> codes = new ConcurrentDictionary<string, bool>();
    /// <summary>
    /// Access tokens live only in memory and never expire here, though the answer gives them 1800
    /// seconds; after a restart, every access token handed out before gets 401.
    /// </summary>
    readonly ConcurrentDictionary<string, bool> accessTokens = new ConcurrentDictionary<string, bool>();
    readonly object fileLock = new object();

    public Broker(JsonObject data, string refreshTokenFile)
    {
      this.data = data;
      this.refreshTokenFile = refreshTokenFile;
    }

    public IEnumerable<JsonObject> Accounts => data["accounts"].AsArray().Select(a => a.AsObject());

    static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

    public string IssueCode()
    {
      string code = NewToken();
      codes[code] = true;
      return code;
    }

    /// <summary>A code is good once.</summary>
    public bool UseCode(string code) => code != null && codes.TryRemove(code, out _);

    public string IssueAccessToken()
    {
      string token = NewToken();
      accessTokens[token] = true;
      return token;
    }

    // Refresh tokens are kept in a file beside the data file, so the one the app saved stays good
    // after the stand-in restarts (the app keeps it for 89 days).
    public string IssueRefreshToken()
    {
      string token = NewToken();
      lock (fileLock) { File.AppendAllLines(refreshTokenFile, new[] { token }); }
      return token;
    }

    /// <summary>
    /// Refresh tokens never expire here, though the token answer gives them 7776000 seconds, which
    /// is 90 days.
    /// </summary>
    public bool IsRefreshToken(string token)
    {
      lock (fileLock)
      {
        return !string.IsNullOrEmpty(token) && File.Exists(refreshTokenFile) && File.ReadLines(refreshTokenFile).Contains(token);
      }
    }

    public bool IsBearer(HttpRequest req)
    {
      string auth = req.Headers.Authorization;
      return auth != null && auth.StartsWith("Bearer ") && accessTokens.ContainsKey(auth.Substring(7));
    }

    /// <summary>The account in the API's shape: type, id, balances and (if asked) positions.</summary>
    public JsonObject AccountJson(JsonObject account, bool withPositions)
    {
      // Only these fields, and per position these six, are given, where the real account answer
      // carries many more.
      var json = new JsonObject
      {
        ["type"] = (string)account["type"],
        ["accountId"] = (string)account["accountId"],
        ["currentBalances"] = new JsonObject { ["cashBalance"] = (double)account["cashBalance"] }
      };
      if (withPositions)
      {
        json["positions"] = new JsonArray(account["positions"].AsArray().Select(p => (JsonNode)new JsonObject
        {
          ["longQuantity"] = (double)p["quantity"],
          ["averagePrice"] = (double)p["averagePrice"],
          ["marketValue"] = (double)p["marketValue"],
          ["instrument"] = new JsonObject
          {
            ["assetType"] = (string)p["assetType"],
            ["cusip"] = (string)p["cusip"],
            ["symbol"] = (string)p["symbol"]
          }
        }).ToArray());
      }
      return json;
    }
  }
}
