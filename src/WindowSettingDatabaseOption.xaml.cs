using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Windows.Input;

namespace Caldelix
{
    /// <summary>
    /// Interaction logic for WindowSettingDatabaseOption.xaml
    /// </summary>

    public partial class WindowSettingDatabaseOption : RadWindow
    {
        public WindowSettingDatabaseOption()
        {
            InitializeComponent();
            txtEnvironmentName.Text = global.appDB.dbTitle;
            btnUseDemo.IsChecked = global.appDB.isDemo;
            btnChangeName.Visibility = Visibility.Hidden;
            btnCreate.Visibility = Visibility.Hidden;
            btnRemove.Visibility = Visibility.Hidden;

            // When the app falls back to demo data because nothing has been imported, the toggle
            // is locked so the user cannot switch to an empty real database from here.
            if (global.g_useDemoWhenDbEmpty == true)
            {
                textUseDemoWarning.Visibility = Visibility.Visible;
                btnUseDemo.IsEnabled = false;
            }

            //show list of environments (databases)          
            cboEnvironment.ItemsSource = global.appDB.aryDatabases;
            // Subscribed after ItemsSource is set so that filling the list does not fire a switch
            // while the window opens.
            cboEnvironment.SelectionChanged += cboEnvironment_selectionChanged;
        }

        private void txtEnvironmentName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Renaming to an empty title is blocked only by hiding the button; the handler itself
            // does not check.
            if (txtEnvironmentName.Text != "")
            {
                btnChangeName.Visibility = Visibility.Visible;
            }
            else
            {
                btnChangeName.Visibility = Visibility.Hidden;
            }
        }

        private void txtNewEnvironment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtNewEnvironment.Text != "")
            {
                btnCreate.Visibility = Visibility.Visible;
            }
            else
            {
                btnCreate.Visibility = Visibility.Hidden;
            }
        }

        private void btnUseDemo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnUseDemo.IsChecked == true)
                {
                    global.logActivity("switching to demo database");
                }
                else
                {
                    global.logActivity("switching from demo to real database");
                }
                // The flag is set and saved before the switch runs, because the switch reads the
                // stored setting to pick which file to load.
                global.appDB.isDemo = btnUseDemo.IsChecked == true;
                global.appDB.saveUserSettingUsingDemo(global.appDB.isDemo);
                global.processDatabaseSwitchToFromDemo(false);
            }
            catch (Exception exc)
            {
                global.logError("", exc);
            }
        }

        private void btnResetTutorial_Click(object sender, RoutedEventArgs e)
        {
            //clears out the array so coachmarks can come back up on same screen without restarting app
            try { 
                global.appDB.resetCoachmark();
                // Clearing the in-memory list lets coachmarks show again on screens already
                // visited in this session; resetting only the database would wait for a restart.
                global.aryCoachmarkScreenChecked.Clear();
                global.logActivity("reset tutorial for all screens");
            } 
            catch (Exception exc) { global.logError("btnResetTutorial", exc); }
        }

        private void btnChangeName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                global.appDB.dbTitle = txtEnvironmentName.Text;
                global.appDB.saveDBTitle();

                btnChangeName.Visibility = Visibility.Hidden;

                //update the visible list
                int indexOfArray = global.appDB.aryDatabases.FindIndex(x => x.fileName == global.appDB.dbFileName);
                if (indexOfArray >= 0)
                {
                    databaseInvestment.databaseListingClass row = global.appDB.aryDatabases[indexOfArray];
                    row.title = global.appDB.dbTitle;
                    // Writing the row back through the indexer raises a change for the list, so
                    // the combo box shows the new title.
                    global.appDB.aryDatabases[indexOfArray] = row;
                }

                global.setApplicationTitle();
            }
            catch (Exception exc) { global.logError("btnChangeName_Click", exc); }
        }

        private void cboEnvironment_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //selection may be null when list items change

                databaseInvestment.databaseListingClass rowSelected = (databaseInvestment.databaseListingClass)cboEnvironment.SelectedItem;
                // The selection is null when the list items are replaced, and switching then would
                // save the current database as not primary with nothing to replace it.
                if (rowSelected == null)
                {
                    return;
                }

                //save the database that we were just on as not primary
                global.appDB.saveDBIsPrimary(false);

                //move to the next database
                global.appDB.dbTitle = rowSelected.title;
                global.appDB.dbFileName = rowSelected.fileName;
                // Picking an environment from the list always leaves demo mode.
                global.appDB.isDemo = false;

                //load up everything because the new environment is set as current
                global.initializeAppSettings();
                global.loadDataFromDatabase();
                global.theMainWindow.refreshMainWindowPage();
                global.setApplicationTitle();

                // Marked primary only after loading succeeds; if loading throws, no database is
                // left flagged as primary.
                global.appDB.saveDBIsPrimary(true);
                global.logActivity("changed environment");
            }

            catch (Exception exc) { global.logError("cboEnvironment_selectionChanged", exc); }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            //copies the current sqlite db to another location

            try
            {
                SaveFileDialog saveFileDialogWindow = new SaveFileDialog();
                saveFileDialogWindow.FileName = global.appDB.dbFileName;
                saveFileDialogWindow.InitialDirectory = global.appDB.dbDirectoryPath;

                if (saveFileDialogWindow.ShowDialog() == true)
                {
                    //allow for a wait indicator because copying a large database can take some time
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    string fileExport = saveFileDialogWindow.FileName;
                    // The copy goes to a temporary file that then replaces the target, so a failed
                    // copy, or an export onto the current database file itself (the dialog's
                    // default), leaves the existing file as it was.
                    File.Copy(global.appDB.getDatabaseNameAndPath(true), fileExport + ".new", true);
                    File.Move(fileExport + ".new", fileExport, true);

                    global.logActivity("exported " + global.appDB.dbTitle + " database to " + fileExport);
                }
            }

            catch (Exception exc) { global.logError("btnExport_Click", exc); }
            finally { Mouse.OverrideCursor = null; }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            //copies a sqlite database to our database location

            try
            {
                //choose a file
                OpenFileDialog openFileDialogWindow = new OpenFileDialog();
                openFileDialogWindow.Filter = "caldelix databases (*.sqlite)|*.sqlite";

                if (openFileDialogWindow.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    //copy, then replace
                    string fileToCopyFrom = openFileDialogWindow.FileName;
                    // The current database file is replaced in place, so the same path is still
                    // current and initializeApp reloads from the restored copy. The copy goes to a
                    // temporary file first, so a failed copy, or a restore from the current file
                    // itself, leaves the current file as it was.
                    File.Copy(fileToCopyFrom, global.appDB.getDatabaseNameAndPath(true) + ".new", true);
                    File.Move(global.appDB.getDatabaseNameAndPath(true) + ".new", global.appDB.getDatabaseNameAndPath(true), true);

                    //reload everything
                    global.initializeApp();
                    global.theMainWindow.refreshMainWindowPage();
                    global.setApplicationTitle();
                    global.logActivity("restored database file " + fileToCopyFrom);
                }
            }

            catch (Exception exc) { global.logError("btnRestore_Click", exc); }
            finally { Mouse.OverrideCursor = null; }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // No try block here, so a failure while creating propagates out of the click handler.
            global.appDB.createNewDB(txtNewEnvironment.Text);
            txtNewEnvironment.Text = "";
        }

        private void btnRecreateSummary_Click(object sender, RoutedEventArgs e)
        {
            //in the unlikely event that the summary does not match all the transactions, this recreates the transaction summary file
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                fileImporter fileImporter = new fileImporter(global.appDB);

                // "0" is passed as it stands to both calls; the records are regenerated only when
                // the summary is built without error, and the forced update flag makes the rest of
                // the app reload.
                bool success = fileImporter.createActivitySummary("0");
                if (success == true)
                {
                    fileImporter.generateSummaryRecords("0");
                    global.g_forceDatabaseUpdate = true;
                }
            }
            catch (Exception exc) { global.logError("btnRecreateSummary_Click", exc); }
            finally { Mouse.OverrideCursor = null; }
        }

        private void datePickerRemove_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (datePickerRemove.SelectedDate == null)
            {
                btnRemove.Visibility = Visibility.Hidden;
            }
            else
            {
                btnRemove.Visibility = Visibility.Visible;
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //delete all data sources created on or later than the passed-in import value

                DateTime? selectedDate = datePickerRemove.SelectedDate;
                // The Remove button is hidden until a date is chosen, but the date can be cleared
                // after that, so it is checked again.
                if (selectedDate == null) { return; }

                // The date is changed to the database's text form so deleteImportedData compares
                // it with stored import dates; rows imported on that day or later are removed.
                string importDateTimeToDeleteFrom = global.DateToDBDate(selectedDate.Value);
                global.appDB.deleteImportedData(importDateTimeToDeleteFrom);

                global.theMainWindow.refreshMainWindowPage();
            }
            catch (Exception exc) { global.logError("", exc); }
        }
    }
}
