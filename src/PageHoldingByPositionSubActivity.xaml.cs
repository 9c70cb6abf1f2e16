/*
 * Lists the trades recorded for one asset. positionChanged asks the application database for that
 * asset's activity, where each row is a tuple of trade date, trade type, units, price and cash. It
 * clears the collection the grid is bound to and adds one HoldingByPositionActivityClass per
 * tuple.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Telerik.Windows.Controls;

namespace Caldelix {
    /// <summary>
    /// Interaction logic for PageHoldingByPositionSubActivity.xaml
    /// </summary>
    ///
    public partial class PageHoldingByPositionSubActivity : Page {
        /// <summary>
        /// Bound as the grid's DataContext in the constructor. positionChanged clears and refills
        /// its ColPositionActivity instead of replacing the object.
        /// </summary>
        public HoldingByPositionActivityModelView activityData = new HoldingByPositionActivityModelView();
        private String assetID = "";

        public PageHoldingByPositionSubActivity() {
            InitializeComponent();
            theGrid.DataContext = activityData;

        }

        public void positionChanged(String theAssetID) {
            try {
                assetID = theAssetID;

                // This fetch runs before the clear, so if it throws, the error is logged and the
                // previous asset's rows stay on screen.
                List<(String tradeDate, String tradeType, double units, double price, double cash)> pos = global.appDB.retrievePositionActivity(assetID);
                activityData.ColPositionActivity.Clear();
                foreach ((String tradeDate, String tradeType, double units, double price, double cash) row in pos)  {
                    activityData.ColPositionActivity.Add(new HoldingByPositionActivityClass()
                        {
                            tradeDate = row.tradeDate,
                            tradeType = row.tradeType,
                            units = row.units,
                            price = row.price,
                            cash = row.cash
                        }
                        );
                }

            } catch (Exception ex) {
                global.logError("positionChanged", ex);
            }
        }

    }
}
