/*
 * Walks the app through startup and restart on a fresh data folder: file creation and default
 * settings, switching to the sample data, and environment choices that must persist.
 * AppStart.Fresh and AppStart.Restart reset and reload the static state in global, and each test
 * then reads that state or queries the data file directly. Some tests write a setting, restart,
 * and check that it was read back from the file, not left over in memory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Caldelix.Tests
{
  public class StartTests
  {
    [Fact]
    public void FirstStartMakesTheDataFileAndShowsTheSampleData()
    {
      Assert.True(AppStart.Fresh());
      string realFile = global.appDB.getDatabaseNameAndPath(true);
      Assert.Equal(Path.Combine(AppStart.DataFolder, "investmentAppDB.sqlite"), realFile);
      // A new data file is created with version row 11 and stays unpopulated until sample data is
      // chosen.
      Assert.Equal(11L, AppStart.Scalar(realFile, "select versionNumber from version"));
      Assert.Equal("My portfolio", global.appDB.dbTitle);
      Assert.Equal(new[] { "Alternative", "Bond", "Equity" }, global.aryAssetClass);
      Assert.Equal("S&P 500", global.g_userSetting.benchmarkEquity);
      Assert.False(global.appDB.isDatabasePopulated());

      AppStart.ShowDemoWhenEmpty();

      // the title reads "Caldelix (sample)" while isDemo is set
      Assert.True(global.appDB.isDemo);
      // While isDemo is set, the call without an argument points at the sample file, not the real
      // one.
      Assert.NotEqual(realFile, global.appDB.getDatabaseNameAndPath());
      Assert.Equal(8, global.g_aryPositionDate.Count);
      Assert.Equal("Last 6 months", global.g_appSetting.graphTimeFrame);
    }

    [Fact]
    public void DemoChoiceSurvivesARestartAndTheWelcomePageShowsItsLastDate()
    {
      AppStart.Fresh();
      global.appDB.isDemo = true;
      Assert.True(global.appDB.saveUserSettingUsingDemo(global.appDB.isDemo));

      Assert.True(AppStart.Restart());

      Assert.True(global.appDB.isDemo);
      // After the restart isDemo holds from the saved choice, while the empty-file fallback flag
      // reads false.
      Assert.False(global.g_useDemoWhenDbEmpty);
      var last = global.g_aryPositionDate[global.g_aryPositionDate.Count - 1];
      Assert.Equal("2025-03-31", last.dbDate);
      Assert.Equal(global.dbDateToPresentation("2025-03-31"), last.presentationDate);
    }

    [Fact]
    public void RenamedAndNewEnvironmentsAreListedAndThePickedOneStartsNextTime()
    {
      AppStart.Fresh();
      global.appDB.dbTitle = "Retirement";
      global.appDB.saveDBTitle();
      Assert.True(global.appDB.createNewDB("College"));
      Assert.True(global.appDB.createNewDB("Work"));
      Assert.True(File.Exists(Path.Combine(AppStart.DataFolder, "investmentAppDB2.sqlite")));

      // as the environment list does when Work is picked
      global.appDB.saveDBIsPrimary(false);
      global.appDB.dbTitle = "Work";
      global.appDB.dbFileName = "investmentAppDB2.sqlite";
      global.appDB.saveDBIsPrimary(true);

      Assert.True(AppStart.Restart());
      Assert.Equal("investmentAppDB2.sqlite", global.appDB.dbFileName);
      Assert.Equal("Work", global.appDB.dbTitle);
      Assert.Equal(new[] { "Retirement", "College", "Work" }, global.appDB.aryDatabases.Select(x => x.title));
    }

    [Fact]
    public void ImportedDataIsDeletedFromTheChosenDateOn()
    {
      AppStart.Fresh();
      global.appDB.isDemo = true;
      // The sample file's path is taken while isDemo is set, then the flag is cleared so the copy
      // targets the real file.
      string sampleFile = global.appDB.getDatabaseNameAndPath();
      global.appDB.isDemo = false;
      // a restore puts a file holding imported data in place of the real file, then starts again
      File.Copy(sampleFile, global.appDB.getDatabaseNameAndPath(true), true);
      Assert.True(AppStart.Restart());
      Assert.True(global.appDB.isDatabasePopulated());

      global.appDB.deleteImportedData("2024-07-01");

      // The position date list is reloaded before checking, so the last date reflects the delete.
      Assert.True(global.appDB.retrievePositionDates());
      Assert.Equal("2024-06-30", global.g_aryPositionDate.Last().dbDate);
      Assert.Equal(0L, AppStart.Scalar(global.appDB.getDatabaseNameAndPath(true), "select count(*) from activity where tradeDate >= '2024-07-01'"));
    }

    [Fact]
    public void SavedLogEntriesComeBackOnceEach()
    {
      AppStart.Fresh();
      global.logActivity("imported positions file");
      global.appDB.saveErrorLog();
      Assert.Empty(global.g_aryLog);
      // The log was emptied by the first save, so this second save adds nothing and each entry
      // appears only once.
      global.appDB.saveErrorLog();

      var days = global.appDB.getSettingLogDays();
      // DateTime.Now is local time, matching the day the log saved under.
      string today = DateTime.Now.ToString("yyyy-MM-dd");
      Assert.Equal(today, Assert.Single(days).errorDate);
      var entries = global.appDB.getSettingLogEntries(today, false);
      var entry = Assert.Single(entries, x => x.errorDescription == "imported positions file");
      Assert.Matches(@"^\d\d:\d\d", entry.errorTime);
    }
  }
}
