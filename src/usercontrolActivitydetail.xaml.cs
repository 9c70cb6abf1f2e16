/*
 * Lists one trade date's transactions in a grouped grid bound to a view model, which
 * refreshPositionInfo fills from the database. Selecting a row opens that asset through the shared
 * asset-link handler, or shows an alert for cash rows that have no asset. Exports go through
 * global PDF and Excel helpers, and record cells are coloured by transaction category during
 * export.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Caldelix
{
  public partial class UserControlActivityDetail : UserControl
  {
    /// <summary>
    /// Public so callers can reach the row collection; the grid binds to it from the constructor
    /// on.
    /// </summary>
    public activityGridDetailModelView theViewModel = new activityGridDetailModelView();

    public UserControlActivityDetail()
    {
      InitializeComponent();

      theGrid.DataContext = theViewModel;
    }
    public void refreshPositionInfo(string theTradeDate)
    {
      try
      {
        // Cleared first, so calling again for another date replaces the rows instead of appending
        // to them.
        theViewModel.ColActivityDetail.Clear();
        List<activityGridColumnClass> detailList = global.appDB.getTradeDateActivity(theTradeDate);

        foreach (var row in detailList)
          theViewModel.ColActivityDetail.Add(
            new activityGridColumnClass
            {
              assetName = row.assetName,
              quantity = row.quantity,
              cash = row.cash,
              transactionType = row.transactionType,
              positionEffect = row.positionEffect,
              account = row.account,
              pctPortfolio = row.pctPortfolio,
              pctAccount = row.pctAccount,
              settlementDate = row.settlementDate,
              transactionDescription = row.transactionDescription,
              anaIsTrade = row.anaIsTrade,
              anaEntirePortfolio = row.anaEntirePortfolio,
              price = row.price,
              assetID = row.assetID
            });
      }
      catch (Exception ex)
      {
        // On an error the collection may be left partly filled; the exception is only logged.
        global.logError("refreshPositionInfo", ex);
      }
    }
    private void theGrid_DataLoaded(object sender, EventArgs e)
    {
      // Runs after each data load, so every group shows expanded.
      theGrid.ExpandAllGroups();
    }
    private void exportToPdf_click(object sender, RoutedEventArgs e)
    {
      global.exportGridToPdf(theGrid);
    }

    private void exportToExcel_click(object sender, RoutedEventArgs e)
    {
      global.exportGridToExcel(theGrid);
    }

    private void theGrid_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
    {
      try
      {
        // Only the first added item is used; an empty selection or a non-numeric assetID throws
        // and is logged below.
        var item = e.AddedItems[0] as activityGridColumnClass;
        // assetID is text: for example, "0" takes the alert branch, and any positive number opens
        // the asset.
        if (long.Parse(item.assetID) > 0)
        {
          // Uses the same about: form as the summary links, for the shared handler.
          Uri uri = new Uri("about:" + item.assetID);
          global.handleAssetReferenceClick(uri);
        }
        else
          RadWindow.Alert(new DialogParameters { Content = "This cash transaction has no position details to display." });
      }
      catch (Exception ex)
      {
        global.logError("theGrid_SelectionChanged", ex);
      }
    }
    private void theGrid_ElementExporting(object sender, GridViewElementExportingToDocumentEventArgs e)
    {
      // Only data records are coloured; headers and other elements are left alone.
      if (e.Element == ExportElement.Record)
      {
        var item = e.Context.Current as activityGridColumnClass;
        // Categories are bit flags tested in order, so the first match wins: a record with both
        // the DividendOrInterest and Trade bits gets the dividend colour, and with no matching bit
        // the cell keeps its background.
        if (item != null && (item.transactionCategory & databaseInvestment.TransactionCategory.DividendOrInterest) == databaseInvestment.TransactionCategory.DividendOrInterest)
          e.Cell.Background = global.g_color_TransactionDividendOrInterest;
        else
        if (item != null && (item.transactionCategory & databaseInvestment.TransactionCategory.DepWitFee) == databaseInvestment.TransactionCategory.DepWitFee)
          e.Cell.Background = global.g_color_TransactionDepWitFee;
        else
        if (item != null && (item.transactionCategory & databaseInvestment.TransactionCategory.Trade) == databaseInvestment.TransactionCategory.Trade)
          e.Cell.Background = global.g_color_TransactionTrade;
      }
    }
  }
}
