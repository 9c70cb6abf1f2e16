// Stands in for Chilkat.Rest: REST requests to one host, handed on to HttpClient (synchronous calls).
// Query params and headers stay on the object across requests, as they do in the library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;

namespace Chilkat
{
  public class Rest
  {
    private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    private string _baseUrl;
    private readonly List<KeyValuePair<string, string>> _queryParams = new List<KeyValuePair<string, string>>();
    private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

    public bool LastMethodSuccess { get; private set; }
    public string LastErrorText { get; private set; } = "";
    // 0 success, 1 empty host, 2 DNS lookup failed, 5 other failure, 6 timed out, 7 connection refused.
    public int ConnectFailReason { get; private set; }
    public int ResponseStatusCode { get; private set; }
    public string ResponseHeader { get; private set; } = "";

    // Checks that host:port accepts a TCP connection and remembers it as the base of later requests.
    public bool Connect(string hostname, int port, bool tls, bool autoReconnect)
    {
      _baseUrl = null;
      ConnectFailReason = 0;
      LastErrorText = "";
      if (string.IsNullOrEmpty(hostname))
      {
        return connectFailed(1, "No hostname given.");
      }
      try
      {
        using (TcpClient tcp = new TcpClient())
        {
          tcp.Connect(hostname, port);
        }
      }
      catch (SocketException ex)
      {
        int reason;
        switch (ex.SocketErrorCode)
        {
          case SocketError.HostNotFound:
          case SocketError.NoData:
          case SocketError.TryAgain: reason = 2; break;
          case SocketError.TimedOut: reason = 6; break;
          case SocketError.ConnectionRefused: reason = 7; break;
          default: reason = 5; break;
        }
        return connectFailed(reason, $"Failed to connect to {hostname}:{port}: {ex.Message}");
      }
      _baseUrl = (tls ? "https" : "http") + "://" + hostname + ":" + port;
      LastMethodSuccess = true;
      return true;
    }

    private bool connectFailed(int reason, string error)
    {
      ConnectFailReason = reason;
      LastErrorText = error;
      LastMethodSuccess = false;
      return false;
    }

    // Adds the param, or replaces the value of one already added under the same name.
    public bool AddQueryParam(string name, string value)
    {
      setPair(_queryParams, name, value, StringComparison.Ordinal);
      return true;
    }

    public bool ClearAllQueryParams()
    {
      _queryParams.Clear();
      return true;
    }

    // Adds the header, or replaces the value of one already added under the same name.
    public bool AddHeader(string name, string value)
    {
      setPair(_headers, name, value, StringComparison.OrdinalIgnoreCase);
      return true;
    }

    private static void setPair(List<KeyValuePair<string, string>> list, string name, string value, StringComparison comparison)
    {
      int i = list.FindIndex(p => string.Equals(p.Key, name, comparison));
      var pair = new KeyValuePair<string, string>(name, value ?? "");
      if (i >= 0) list[i] = pair; else list.Add(pair);
    }

    // Sends a request without a body; the query params are added to any query already in uriPath.
    public string FullRequestNoBody(string httpVerb, string uriPath)
    {
      string url = uriPath ?? "";
      if (_queryParams.Count > 0)
      {
        string query = string.Join("&", _queryParams.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        url += (url.Contains("?") ? "&" : "?") + query;
      }
      return send(httpVerb, url, null);
    }

    // Sends the query params as an application/x-www-form-urlencoded body.
    public string FullRequestFormUrlEncoded(string httpVerb, string uriPath)
    {
      return send(httpVerb, uriPath ?? "", new FormUrlEncodedContent(_queryParams));
    }

    private string send(string httpVerb, string uriPath, HttpContent content)
    {
      LastMethodSuccess = false;
      LastErrorText = "";
      ResponseStatusCode = 0;
      ResponseHeader = "";
      if (_baseUrl == null)
      {
        LastErrorText = "Not connected: call Connect first.";
        return null;
      }
      try
      {
        using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpVerb), _baseUrl + uriPath))
        {
          request.Content = content;
          foreach (var header in _headers)
          {
            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && content != null)
            {
              content.Headers.Remove(header.Key);
              content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
          }
          using (HttpResponseMessage response = client.Send(request))
          {
            ResponseStatusCode = (int)response.StatusCode;
            StringBuilder head = new StringBuilder();
            foreach (var h in response.Headers.Concat(response.Content.Headers))
            {
              head.Append(h.Key).Append(": ").Append(string.Join(", ", h.Value)).Append("\r\n");
            }
            ResponseHeader = head.ToString();
            string body;
            using (StreamReader reader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8))
            {
              body = reader.ReadToEnd();
            }
            LastMethodSuccess = true;
            return body;
          }
        }
      }
      catch (Exception ex)
      {
        LastErrorText = httpVerb + " " + _baseUrl + uriPath + " failed: " + ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : "");
        return null;
      }
    }
  }
}
