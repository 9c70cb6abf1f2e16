// Stand-in for the WPF WebView control (Microsoft.Toolkit.Wpf.UI.Controls.WebView).
// It renders no HTML. A page given to NavigateToString shows as a plain list of its links; a click on one
// raises NavigationStarting with "about:" + href, as the control does for the relative links the app writes.
// An address set through Source is fetched for real with HttpClient, redirects followed step by step,
// off the UI thread, and its navigation events are raised back on the control's Dispatcher.
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
  public class WebView : ContentControl
  {
    private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    private static readonly Regex linkPattern = new Regex(
      @"<a\b[^>]*?\bhref\s*=\s*(?:'(?<href>[^']*)'|""(?<href>[^""]*)""|(?<href>[^\s>]+))[^>]*>(?<text>.*?)</a\s*>",
      RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private const int maxRedirects = 20;

    public event EventHandler<WebViewControlNavigationStartingEventArgs> NavigationStarting;
    public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;

    private Uri _source;
    private int _navigation;  // bumped by every navigation, so a superseded Source fetch stops raising events
    public Uri Source
    {
      get => _source;
      set
      {
        _source = value;
        int navigation = ++_navigation;
        if (value != null)
        {
          Task.Run(() => followAsync(value, navigation));
        }
      }
    }

    public void NavigateToString(string text)
    {
      _navigation++;
      showLinks(text);
      NavigationStarting?.Invoke(this, new WebViewControlNavigationStartingEventArgs(new Uri("about:blank")));
      NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(new Uri("about:blank"), true));
    }

    // One line per link of the page, each a clickable Hyperlink with the link's text.
    private void showLinks(string html)
    {
      StackPanel list = new StackPanel();
      foreach (Match link in linkPattern.Matches(html ?? ""))
      {
        string href = WebUtility.HtmlDecode(link.Groups["href"].Value);
        string linkText = WebUtility.HtmlDecode(Regex.Replace(link.Groups["text"].Value, "<[^>]*>", "")).Trim();
        Hyperlink hyperlink = new Hyperlink(new Run(linkText == "" ? href : linkText));
        hyperlink.Click += (sender, e) => followLink(href);
        list.Children.Add(new TextBlock(hyperlink));
      }
      Content = new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    // A relative href resolves against the about:blank page to "about:" + href. Unless a handler
    // cancels it, the control then leaves the page for that address, which has nothing to show.
    private void followLink(string href)
    {
      var starting = new WebViewControlNavigationStartingEventArgs(new Uri("about:" + href));
      NavigationStarting?.Invoke(this, starting);
      if (starting.Cancel) return;
      _navigation++;
      Content = null;
      NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(starting.Uri, false));
    }

    // Fetches the address, raising NavigationStarting for it and each redirect, then NavigationCompleted with
    // the last address: a failure where nothing answers (e.g. connection refused) or where the server reports
    // an error status, a success otherwise.
    private async Task followAsync(Uri address, int navigation)
    {
      for (int step = 0; step <= maxRedirects; step++)
      {
        bool superseded = true;
        onUiThread(navigation, () =>
        {
          superseded = false;
          NavigationStarting?.Invoke(this, new WebViewControlNavigationStartingEventArgs(address));
        });
        if (superseded) return;
        HttpResponseMessage response;
        try
        {
          response = await client.GetAsync(address);
        }
        catch (Exception)
        {
          complete(navigation, address, false);
          return;
        }
        using (response)
        {
          int status = (int)response.StatusCode;
          if (status >= 300 && status < 400 && response.Headers.Location != null)
          {
            address = new Uri(address, response.Headers.Location);
            continue;
          }
          complete(navigation, address, response.IsSuccessStatusCode);
          return;
        }
      }
      complete(navigation, address, false);
    }

    private void complete(int navigation, Uri address, bool isSuccess)
    {
      onUiThread(navigation, () =>
      {
        Content = new TextBlock { Text = address.ToString(), TextWrapping = System.Windows.TextWrapping.Wrap };
        NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(address, isSuccess));
      });
    }

    // Runs the action on the control's thread, unless a later navigation has replaced this one.
    private void onUiThread(int navigation, Action action)
    {
      Dispatcher.Invoke(() =>
      {
        if (navigation == _navigation) action();
      });
    }
  }
}

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
  public class WebViewControlNavigationStartingEventArgs : EventArgs
  {
    internal WebViewControlNavigationStartingEventArgs(Uri uri) { Uri = uri; }
    public Uri Uri { get; }
    public bool Cancel { get; set; }
  }

  public class WebViewControlNavigationCompletedEventArgs : EventArgs
  {
    internal WebViewControlNavigationCompletedEventArgs(Uri uri, bool isSuccess) { Uri = uri; IsSuccess = isSuccess; }
    public Uri Uri { get; }
    public bool IsSuccess { get; }
  }
}
