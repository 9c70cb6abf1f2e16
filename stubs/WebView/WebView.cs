// Stand-in for the WPF WebView control (Microsoft.Toolkit.Wpf.UI.Controls.WebView).
// It renders no HTML; it keeps what it is given and raises the navigation events the app handles.
using System;
using System.Windows.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
  public class WebView : ContentControl
  {
    public event EventHandler<WebViewControlNavigationStartingEventArgs> NavigationStarting;
    public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;

    private Uri _source;
    public Uri Source
    {
      get => _source;
      set { _source = value; }
    }

    public string DocumentHtml { get; private set; }

    public void NavigateToString(string text)
    {
      DocumentHtml = text;
      NavigationStarting?.Invoke(this, new WebViewControlNavigationStartingEventArgs(new Uri("about:blank")));
      NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(new Uri("about:blank"), true));
    }
  }
}

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
  public class WebViewControlNavigationStartingEventArgs : EventArgs
  {
    public WebViewControlNavigationStartingEventArgs(Uri uri) { Uri = uri; }
    public Uri Uri { get; }
    public bool Cancel { get; set; }
  }

  public class WebViewControlNavigationCompletedEventArgs : EventArgs
  {
    public WebViewControlNavigationCompletedEventArgs(Uri uri, bool isSuccess) { Uri = uri; IsSuccess = isSuccess; }
    public Uri Uri { get; }
    public bool IsSuccess { get; }
  }
}
