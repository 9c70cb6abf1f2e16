/*
 * Lists the history rows of one asset. positionChanged fetches them from the application database
 * as tuples, each pairing a posGridStruct with the values pl, perfBase, perfPct and cashFlow. It
 * then clears the bound collection and adds one HoldingPositionClass per tuple, holding the row's
 * fields plus those four values. It uses the same model-view type as the date grid and fills the
 * four extra properties that the date grid leaves unset.
 */
using static Caldelix.databaseInvestment;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Telerik.Windows.Controls;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for PageHoldingByPositionSubHistory.xaml
    /// </summary>
    ///
    public partial class PageHoldingByPositionSubHistory : Page {
        /// <summary>
        /// Bound as the grid's DataContext in the constructor. positionChanged clears and refills
        /// its ColPosition instead of replacing the object.
        /// </summary>
        public HoldingPositionModelView positionData = new HoldingPositionModelView();
        private String assetID = "";

        public PageHoldingByPositionSubHistory() {
            InitializeComponent();
            theGrid.DataContext = positionData;

        }

        public void positionChanged(String theAssetID) {
            try {
                assetID = theAssetID;

                List<(posGridStruct pos, Double pl, Double perfBase, Double perfPct, Double cashFlow)> poss = global.appDB.retrievePositionHistory(assetID);
                // The history is fetched before this clear, so a failed fetch is logged and leaves
                // the previous asset's rows in place.
                positionData.ColPosition.Clear();
                // The tuple is split into locals named like the HoldingPositionClass properties.
                // In the initializer below, the left side names the property and the right side
                // names the local, so pl = pl copies the tuple's pl into the item and pos.symbol
                // reads from the position row.
                foreach ((posGridStruct pos, Double pl, Double perfBase, Double perfPct, Double cashFlow) in poss)  {
                    positionData.ColPosition.Add(new HoldingPositionClass()
                        {
                            symbol = pos.symbol,
                            assetName = pos.assetName,
                            quantity = pos.quantity,
                            price = pos.price,
                            value = pos.value,
                            diffAmount = pos.diffAmount,
                            diffPercent = pos.diffPercent,
                            assetClass = pos.assetClass,
                            assetTypeName = pos.assetTypeName,
                            unrealized = pos.unrealized,
                            pctCategory = pos.pctCategory,
                            pctPortfolio = pos.pctPortfolio,
                            diffPrice = pos.diffPrice,
                            interest = pos.interest,
                            positionDate = pos.positionDate,
                            assetID = pos.assetID,
                            pl = pl,
                            perfBase = perfBase,
                            perfPct = perfPct,
                            cashFlow = cashFlow
                        }
                        );
                }

            } catch (Exception ex) {
                global.logError("positionChanged", ex);
            }
        }

    }
}
