/*
 * Shows the positions held on one date in a grid, and a selected row opens that security's
 * details. dateChanged gets the rows for the given date from the application database, clears the
 * bound collection and refills it with one HoldingPositionClass per row. Because the grid is bound
 * through its DataContext, it then shows only that date. When the grid is exported, each record is
 * tinted by the sign of its change. A selection passes the asset id to the shared asset-reference
 * handler.
 */
using System;
using System.Collections.Generic;
using static Caldelix.databaseInvestment;
using System.Security.Cryptography;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using System.Windows;
using Point = System.Windows.Point;
using Telerik.Windows.Controls.ChartView;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for PageHoldingByDateSubGrid.xaml
    /// </summary>
    ///
    public partial class PageHoldingByDateSubGrid : Page {
        /// <summary>
        /// Set as the grid's DataContext in the constructor. dateChanged refills its ColPosition in
        /// place, and the object itself is never replaced.
        /// </summary>
        private HoldingPositionModelView positionData = new HoldingPositionModelView();
        private String dbDate = "";

        public PageHoldingByDateSubGrid() {
            InitializeComponent();
            theGrid.DataContext = positionData;
        }

        public void dateChanged(String theDbDate) {
            try {
                dbDate = theDbDate;

                List<databaseInvestment.posGridStruct> pos = global.appDB.retrievePosition(dbDate);
                // The database call runs before this clear. If that call throws, the catch logs it
                // and the rows from the previous date stay in the grid.
                positionData.ColPosition.Clear();
                foreach (posGridStruct row in pos)  {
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
                            diffPrice = row.diffPrice,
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


        /// <summary>
        /// Colours exported records by the day's change: gains green, losses red.
        /// </summary>
        private void theGrid_ElementExporting(object sender, GridViewElementExportingToDocumentEventArgs e) {
            if (e.Element == ExportElement.Record && e.Context.Current is HoldingPositionClass item) {
                // A change of exactly zero sets no background, so unchanged records keep the
                // export's default colour.
                if (item.diffAmount > 0)
                    e.Cell.Background = global.g_color_green;
                else if (item.diffAmount < 0)
                    e.Cell.Background = global.g_color_red;
            }
        }

        /// <summary>
        /// Selection opens security details
        /// </summary>
        private void theGrid_SelectionChanged(object sender, SelectionChangeEventArgs e) {
            try {
                // The event can fire with nothing added, for example on deselection. Returning
                // here avoids reading index 0 of an empty list.
                if (e.AddedItems.Count == 0) {
                    return;
                }
                HoldingPositionClass selItem = e.AddedItems[0] as HoldingPositionClass;
                // An assetID of zero or below counts as having no details. For example, assetID 42
                // builds the URI about:42 and hands it to the global handler, while assetID 0
                // shows an alert instead.
                if (selItem.assetID > 0) {
                    var location = new Uri($"about:{selItem.assetID}");
                    global.handleAssetReferenceClick(location);
                } else {
                    DialogParameters dp = new DialogParameters
                    {
                        Content = "This security has no position details to display."
                    };
                    RadWindow.Alert(dp);
                }
    } catch (Exception ex) {
                global.logError("theGrid_SelectionChanged",ex);
    }
}
    }
}
