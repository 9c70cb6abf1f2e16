/*
 * Shows the log entries of one chosen day in a grid bound to an errorLogModelView. The constructor
 * binds the grid, fills the date combo with the days global.appDB reports, selects the first and
 * loads it; the selection-changed handler reloads on later changes. refreshGrid empties the view
 * model's collection and refills it with copies of the entries read for the selected day and
 * filter, and the export buttons hand the grid to shared PDF and Excel helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for UserControlLog.xaml
    /// </summary>
    public partial class UserControlLog : UserControl
    {
        public utility.errorLogModelView theViewModel = new utility.errorLogModelView();
        public List<logDate> aryLogDate = new List<logDate>();

        public UserControlLog()
        {
            InitializeComponent();

            theGrid.DataContext = theViewModel;

            List<(string presentationDate, string dbDate)> days = global.appDB.getSettingLogDays();
            foreach(var day in days)
                aryLogDate.Add(new logDate() { presentationDate = day.presentationDate, dbDate = day.dbDate });

            cboDate.ItemsSource = aryLogDate;
            cboDate.SelectedIndex = 0;

            refreshGrid();
        }
        private void cbo_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
             refreshGrid();
        }

        public void refreshGrid()
        {
            try
            {
                // With no day selected the grid keeps its current rows, since this returns before
                // the clear.
                if (cboDate.SelectedItem == null)
                    return;

                theViewModel.ColErrorLog.Clear();

                bool bInternalsOnly = false;
                // Only filter index 0 asks for internal entries only; any other index, including
                // -1 when nothing is selected, passes false.
                if (cboFilter.SelectedIndex == 0)
                    bInternalsOnly = true;

                List<errorLogClass> entries = global.appDB.getSettingLogEntries((cboDate.SelectedItem as logDate).dbDate, bInternalsOnly);

                foreach (errorLogClass entry in entries)
                {
                    theViewModel.ColErrorLog.Add(new errorLogClass()
                    {
                        errorDate = entry.errorDate,
                        errorTime = entry.errorTime,
                        errorDescription = entry.errorDescription,
                        isError = entry.isError,
                        isInternal = entry.isInternal,
                    });
                }
            }
            catch (Exception error)
            {
                // An exception after the clear leaves the grid holding only the entries copied so
                // far.
                global.logError("refreshGrid", error);
            }
        }

        private void exportToPdf_click(object sender, RoutedEventArgs e)
        {
            global.exportGridToPdf(theGrid);
        }
        private void exportToExcel_click(object sender, RoutedEventArgs e)
        {
            global.exportGridToExcel(theGrid);
        }
    }
    public class logDate
    {
        public string presentationDate { get => _presentationDate; set => _presentationDate = value; }
        public string dbDate { get => _dbDate; set => _dbDate = value; }

        private string _presentationDate = "";
        private string _dbDate = "";
    }
}
