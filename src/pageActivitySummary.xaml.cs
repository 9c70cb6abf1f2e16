/*
 * Shows a timeframe-filtered activity summary as generated HTML in a web view, with one white
 * block per summary row whose link carries that row's date. Changing the timeframe rebuilds the
 * page. A link click is caught while the view navigates: the date is cut from the about: URI, and
 * a detail window for that date is opened and registered with the window menu manager.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Caldelix
{
  public partial class PageActivitySummary : mainWindowPageClass
  {
    public PageActivitySummary()
    {
      InitializeComponent();
      cboTimeframe.ItemsSource = global.g_aryTimeFrame;
      cboTimeframe.SelectedValue = global.g_appSetting.activityViewTimeFrame;
      reloadControllerData();
      // Subscribed after the first load, so setting the initial SelectedValue above does not cause
      // a second reload.
      cboTimeframe.SelectionChanged += cboTimeframe_selectionChanged;
    }

    public override void reloadControllerData(bool isInitialization = false)
    {
      try
      {
        var htmlWork = new StringBuilder();
        var html = new htmlBuilder();
        htmlWork.Append(html.startText($"background-color:rgb({global.g_color_pageBackground.R},{global.g_color_pageBackground.G},{global.g_color_pageBackground.B});"));

        // The picker's text becomes the amount string passed to the summary query.
        string julian = global.timeframePickerToJulianAmount((string)cboTimeframe.SelectedValue);
        var summaryActivity = global.appDB.getSummaryActivity(julian);
        foreach (var activity in summaryActivity)
        {
          htmlWork.Append(html.div(null, "background-color:white;margin-top:10px;padding:10px"));
          // The href holds the row's dbDate; navigationStarting expects the resulting URI as
          // "about:" followed by that value.
          htmlWork.Append($"<a href='{activity.dbDate}'>");
          htmlWork.Append(activity.theText);
          htmlWork.Append("</a>");
          htmlWork.Append(html.divClose());
        }
        htmlWork.Append(html.endText());
        theWebView.NavigateToString(htmlWork.ToString());
      }
      catch (Exception ex)
      {
        // Any failure while building or loading the page is logged, not rethrown.
        global.logError("reloadControllerData", ex);
      }
    }
    private void cboTimeframe_selectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      reloadControllerData();
    }
    private void theWebView_navigationStarting(object sender, WebViewControlNavigationStartingEventArgs e)
    {
      try
      {
        if (e.Uri != null)
        {
          var url = e.Uri.ToString();
          // "about:blank" is the page's own load and passes through; other about: URIs are summary
          // links.
          if (url.StartsWith("about:") && url != "about:blank")
          {
            // Drops the six characters of "about:", e.g. "about:abc" gives "abc".
            string theTradeDate = url.Substring(6, url.Length - 6);
            // the summary stays on show while the detail window opens
            e.Cancel = true;

            Mouse.OverrideCursor = Cursors.Wait;
            var theActivityDetail = new UserControlActivityDetail();
            theActivityDetail.refreshPositionInfo(theTradeDate);

            RadWindow window = new RadWindow();
            window.Width = 1200;
            window.Height = 700;
            window.Content = theActivityDetail;
            window.Header = global.dbDateToPresentation(theTradeDate) + " Activity Details";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Mouse.OverrideCursor = null;
            window.Show();
            // Registering lets the window menu list the new window.
            global.theWindowMenuManager.addWindow(window);
          }
        }
      }
      catch (Exception ex)
      {
        global.logError("theWebView_navigationStarting", ex);
      }
    }
  }
}
