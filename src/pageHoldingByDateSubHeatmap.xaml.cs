/*
 * Draws the positions held on one date as a heatmap and describes the selected tile in a label;
 * clicking the label opens that security. dateChanged clears the label, fetches the date's rows
 * and refills the collection the heatmap uses as its ItemsSource. Any row whose unrealized is zero
 * gets a diffPrice of zero. A selection change writes the tile's details to the label, and a
 * mouse-down on the label passes the selected asset's id to the shared asset-reference handler.
 * The click reads the heatmap's current selection, not the label text.
 */
using System;
using System.Collections.Generic;
using static Caldelix.databaseInvestment;
using System.Security.Cryptography;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeMap;
using System.Windows.Controls;
using System.Windows;
using Point = System.Windows.Point;
using Telerik.Windows.Controls.ChartView;
using System.Windows.Input;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for PageHoldingByDateSubHeatmap.xaml
    /// </summary>
    ///
    public partial class PageHoldingByDateSubHeatmap : Page {
        private HoldingPositionModelView positionData = new HoldingPositionModelView();
        private String dbDate = "";

        public PageHoldingByDateSubHeatmap() {
            InitializeComponent();
            heatmap.DataContext = positionData;
            // ItemsSource is set to the collection once, here. dateChanged clears and refills that
            // same collection, so the heatmap never has to be pointed at a new source.
            heatmap.ItemsSource = positionData.ColPosition;
        }

        public void dateChanged(String theDbDate) {
            try {
                dbDate = theDbDate;
                // Cleared so that the label does not keep describing a tile from the previous
                // date.
                lblPositionInfo.Content = "";


                List<databaseInvestment.posGridStruct> pos = global.appDB.retrievePosition(dbDate);
                positionData.ColPosition.Clear();
                foreach (posGridStruct row in pos) {
                    double posPriceDiff = 0;
                    // Only rows with a nonzero unrealized keep their price change. For example,
                    // unrealized 0 with diffPrice 1.5 is stored as 0, while unrealized 200 with
                    // diffPrice 1.5 keeps 1.5.
                    if (row.unrealized != 0) {
                        posPriceDiff = row.diffPrice;
                    }

                    positionData.ColPosition.Add(new HoldingPositionClass()
                        {
                            symbol = row.symbol,
                            assetName = row.assetName,
                            quantity = row.quantity,
                            price = row.price,
                            value = row.value,
                            diffAmount = row.diffAmount,
                            diffPercent = row.diffPercent,
                            assetClass = row.assetClass,
                            assetTypeName = row.assetTypeName,
                            unrealized = row.unrealized,
                            pctCategory = row.pctCategory,
                            pctPortfolio = row.pctPortfolio,
                            diffPrice = posPriceDiff,
                            interest = row.interest,
                            positionDate = row.positionDate,
                            assetID = row.assetID
                        }
                        );
                }

           } catch (Exception ex) {
                global.logError("dateChanged", ex);
            }
        }


        private void heatmap_SelectionChanged(object sender, SelectionChangedRoutedEventArgs e) {
           try {
                HoldingPositionClass hcls = heatmap.SelectedItem as HoldingPositionClass;
                if (hcls == null) {
                    // With no tile selected, the label is emptied.
                    lblPositionInfo.Content = "";
                } else { 
                    lblPositionInfo.Content = hcls.symbol + "-" + hcls.assetName + " (" + hcls.assetTypeName + ") valued " + global.amountToString(hcls.value) + " (" + hcls.pctPortfolioString + ") ";
                    // Rows whose diffPrice was zeroed in dateChanged because their unrealized was
                    // zero end up here and read "w/no price change".
                    if (hcls.diffPrice == 0) {
                        lblPositionInfo.Content = lblPositionInfo.Content.ToString() + "w/no price change";
                    } else {
                        lblPositionInfo.Content = lblPositionInfo.Content.ToString() + "w/price change:" + hcls.diffPriceString;

                    }
                }
            } catch(Exception ex) {
                 global.logError("heatmap_SelectionChanged", ex);
}
        }

        /// <summary>
        /// Click opens security details
        /// </summary>
        private void lblPositionInfo_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                HoldingPositionClass hcls = heatmap.SelectedItem as HoldingPositionClass;
                // When no tile is selected, the click does nothing.
                if (hcls != null) {
                    var location = new Uri($"about:{hcls.assetID}");
                    global.handleAssetReferenceClick(location);
                }
            } catch (Exception ex) {
                global.logError("", ex);
            }
        }
    }


}
