/*
 * Lists each equity holding's performance against its sector for a chosen timeframe in a grid,
 * reloading whenever the timeframe combo changes. Selecting a row opens that asset once, guarded
 * by the last opened ID. That ID is reset on each reload and whenever the selection is cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;


namespace Caldelix
{
    /// <summary>
    /// Interaction logic for PagePerformanceEquityOverSector.xaml
    /// </summary>
    public partial class PagePerformanceEquityOverSector : mainWindowPageClass
    {
        #region initialization
        private performanceEquityOverSectorModelView theViewModel = new performanceEquityOverSectorModelView();
        /// <summary>
        /// The asset ID is a string on this page, unlike the int on the diversification page, so ""
        /// means no asset has been opened since the selection was last cleared or the grid reloaded.
        /// </summary>
        private string strLastAssetID = "";

        public PagePerformanceEquityOverSector()
        {
            InitializeComponent();

            try
            {
                // Set once; later reloads clear and refill the view model's collection in place.
                theGrid.DataContext = theViewModel;

                cboTimespan.ItemsSource = global.g_aryTimeFrame;

                if (global.g_appSetting.performancePortfolioTimeFrame != "")
                {
                    cboTimespan.SelectedValue = global.g_appSetting.performancePortfolioTimeFrame;
                }          

                // Called before the handler is attached, so applying the saved timeframe above
                // does not reload twice.
                reloadControllerData(true);

                cboTimespan.SelectionChanged += cboTimespan_selectionChanged;
            }
            catch (Exception ex)
            {
                global.logError("PagePerformanceEquityOverSector:initialize", ex);
            }
        }

        private void cboTimespan_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reloadControllerData(false);
        }
        #endregion // initialization

        #region overrides
        public override void reloadControllerData(bool isInitialization = false)
        {
            try
            {
                theViewModel.ColPerformanceEquityOverSector.Clear();
                // Reset along with the grid so the same asset can be opened again after the
                // reload.
                strLastAssetID = "";

                string strStartJulian = global.timeframePickerToJulianAmount((string)cboTimespan.SelectedValue);
                // No wait cursor is set here; if the query throws, the grid stays empty and the
                // exception is only logged.
                List<performanceEquityOverSectorClass> theData = global.appDB.getEquityPerformanceOverSector(strStartJulian);

                foreach (performanceEquityOverSectorClass item in theData)
                {
                    theViewModel.ColPerformanceEquityOverSector.Add(item);
                }
            }
            catch (Exception ex)
            {
                global.logError("reloadControllerData", ex);
            }
        }
        #endregion // overrides

        #region controller-isms
        /// <summary>
        /// Comparing with strLastAssetID keeps repeated selection events on one row from opening
        /// the asset again.
        /// </summary>
        private void theGrid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            try
            {
                performanceEquityOverSectorClass item = theGrid.SelectedItem as performanceEquityOverSectorClass;
                if (item != null)
                {
                    if (item.assetID != strLastAssetID)
                    {
                        // The ID is appended as is, so an ID of "17" gives about:17.
                        Uri assetUri = new Uri("about:"+item.assetID);
                        global.handleAssetReferenceClick(assetUri);

                        strLastAssetID = item.assetID;
                    }
                }
                else
                    strLastAssetID = "";
            }
            catch (Exception ex)
            {
                global.logError("theGrid_SelectedCellsChanged", ex);
            }
            finally
            {
            }
        }
        #endregion // controller-isms
    }
}
