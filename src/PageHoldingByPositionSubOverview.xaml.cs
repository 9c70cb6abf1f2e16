/*
 * Shows three HTML fragments for one position in three web views. positionChanged stores the asset
 * ID, reads the overview record from the application database once, and loads its income,
 * performance and behavior HTML into the matching views.
 */
using Microsoft.Toolkit.Wpf.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Caldelix {
    public partial class PageHoldingByPositionSubOverview : Page {
        private string assetID = "";

        public PageHoldingByPositionSubOverview() {
            InitializeComponent();
        }

        public void positionChanged(string newAssetID) {
            assetID = newAssetID;
            var overviewHtml = @global.appDB.retrievePositionOverview(assetID);
            string htmlIncome = overviewHtml.positionOverview;
            string htmlPerformance = overviewHtml.performance;
            string htmlBehavior = overviewHtml.behavior;

            WebViewIncome.NavigateToString(htmlIncome);
            WebViewPerformance.NavigateToString(htmlPerformance);
            WebViewBehavior.NavigateToString(htmlBehavior);
        }
    }
}
