using System.Collections.Generic;
using System.IO;

namespace Caldelix.Tests
{
  /// <summary>
  /// Starts the app as global.initializeApp does, stopping before the licence check, and switches
  /// to the sample data as MainWindow's constructor does.
  /// </summary>
  internal static class AppStart
  {
    public static string DataFolder => Path.Combine(TestHome.Home, "Documents");

    /// <summary>A new session on the files already in the data folder.</summary>
    public static bool Restart()
    {
      global.appDB = new databaseInvestment();
      global.g_aryLog.Clear();
      global.g_aryPositionDate.Clear();
      global.g_useDemoWhenDbEmpty = false;
      global.aryAssetClass = new List<string>();
      global.aryTimeFrameSummary = new List<string>();
      global.g_userSetting = default;

      global.logActivity("starting Caldelix session");
      if (global.appDB.initializeConnection() == false)
      {
        return false;
      }
      global.aryAssetClass = global.appDB.getAssetClass();
      global.initializeAppSettings();
      global.loadDataFromDatabase();
      return true;
    }

    /// <summary>A first session on an empty data folder.</summary>
    public static bool Fresh()
    {
      foreach (string file in Directory.GetFiles(DataFolder))
      {
        File.Delete(file);
      }
      return Restart();
    }

    /// <summary>MainWindow's constructor: an empty real file puts the sample data on display.</summary>
    public static void ShowDemoWhenEmpty()
    {
      if (global.appDB.isDatabasePopulated() == false)
      {
        global.appDB.isDemo = true;
        global.g_useDemoWhenDbEmpty = true;
        // processDatabaseSwitchToFromDemo(true) runs these two; its other branch needs the main window
        global.initializeAppSettings();
        global.loadDataFromDatabase();
      }
    }

    /// <summary>Runs one query on a data file and returns the first column of the first row.</summary>
    public static object Scalar(string dbPath, string sql)
    {
      using (var cn = globalHelper.getConnection(dbPath))
      using (var cmd = new System.Data.SQLite.SQLiteCommand(sql, cn))
      {
        return cmd.ExecuteScalar();
      }
    }
  }
}
