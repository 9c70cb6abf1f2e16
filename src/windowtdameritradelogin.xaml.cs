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
        /// Stays empty unless a failed navigation yields a URI of at least 29 characters.
        /// </summary>
        public string tdAmeritradeRefreshCode = "";
        public WindowTDAmeritradeLogin()
        {
            InitializeComponent();

            // The redirect URI is local port 3017, so the page returned after sign-in ends as a
            // failed navigation.
            this.theWebView.Source = new System.Uri(@"https://auth.tdameritrade.com/auth?response_type=code&redirect_uri=http%3a%2f%2flocalhost%3a3017&client_id=YOUR_CLIENT_ID%40AMER.OAUTHAP");
        }

        private void theWebView_NavigationCompleted(object sender, WebViewControlNavigationCompletedEventArgs e)
        {
            try
            {
                // Only failed navigations are read, so successful page loads inside the sign-in
                // flow are ignored.
                if (!e.IsSuccess)
                {
                    string strUnescaped = e.Uri.ToString();
                    if (strUnescaped.Length < 29)
                    {
                        throw new Exception(string.Format("TD Ameritrade returned a uri that is less than 30 characters:{0}", e.Uri));
                    }
                    // The first 29 characters are dropped and the remainder is URL-decoded as the
                    // code.
                    strUnescaped = strUnescaped.Substring(29);
                    tdAmeritradeRefreshCode = System.Web.HttpUtility.UrlDecode(strUnescaped);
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
