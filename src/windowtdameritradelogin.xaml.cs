using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;
using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for WindowTDAmeritradeLogin.xaml
    /// </summary>
    public partial class WindowTDAmeritradeLogin : RadWindow
    {
        /// <summary>
        /// Stays empty unless a failed navigation yields a URI with a code parameter.
        /// </summary>
        public string tdAmeritradeRefreshCode = "";
        public WindowTDAmeritradeLogin()
        {
            InitializeComponent();

            // The redirect URI is local port 3017, so the page returned after sign-in ends as a
            // failed navigation. The sign-in address comes from the app settings (App.config).
            this.theWebView.Source = new System.Uri((globalHelper.ReadAppSetting("brokerSignInUrl") ?? "https://auth.tdameritrade.com/auth") + @"?response_type=code&redirect_uri=http%3a%2f%2flocalhost%3a3017&client_id=YOUR_CLIENT_ID%40AMER.OAUTHAP");
        }

        private void theWebView_NavigationCompleted(object sender, WebViewControlNavigationCompletedEventArgs e)
        {
            try
            {
                // Only failed navigations are read, so successful page loads inside the sign-in
                // flow are ignored.
                if (!e.IsSuccess)
                {
                    // The code query parameter, URL-decoded, is the code.
                    tdAmeritradeRefreshCode = System.Web.HttpUtility.ParseQueryString(e.Uri.Query)["code"] ?? "";
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                
                // Errors are logged and the window stays open, leaving the code unchanged.
                global.logError("theWebView_NavigationCompleted", ex);
            }
        }

    }
}
