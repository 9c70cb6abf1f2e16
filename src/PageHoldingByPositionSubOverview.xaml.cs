using Microsoft.Toolkit.Wpf.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Caldelix {
    public partial class PageHoldingByPositionSubOverview : Page {
        private string assetID = "";

        public PageHoldingByPositionSubOverview() {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the three summary panes with the pages returned for this asset. It does no
        /// caching, so every call reads the database and reloads each web view.
        /// </summary>
        public void positionChanged(string newAssetID) {
            assetID = newAssetID;
            var aht = @global.appDB.retrievePositionOverview(assetID);
            string htmlIncome = aht.positionOverview;
            string htmlPerformance = aht.performance;
            string htmlBehavior = aht.behavior;

            WebViewIncome.NavigateToString(htmlIncome);
            WebViewPerformance.NavigateToString(htmlPerformance);
            WebViewBehavior.NavigateToString(htmlBehavior);
        }
    }
}
