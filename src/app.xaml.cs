/*
 * Runs global initialization at startup and quits when it fails; on exit it logs the exit and
 * saves the database error log.
 */
using System;
using System.Windows;

namespace Caldelix
{
  public partial class App : Application
  {
    public App()
    {
      InitializeComponent();
    }

    private void Application_startup(object sender, StartupEventArgs e)
    {
      if (global.initializeApp() == false)
      {
        System.Windows.MessageBox.Show("An error occurred trying to start Caldelix.");
        Environment.Exit(0);
      }
    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {
      global.logActivity("exiting Caldelix");
      // The exit entry is written first, so it is made before the error log is saved.
      global.appDB.saveErrorLog();
    }
  }
}
