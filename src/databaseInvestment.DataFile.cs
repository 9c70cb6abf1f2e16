using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Caldelix
{
  public partial class databaseInvestment
  {
    /// <summary>
    /// When set, the data on display (getDatabaseNameAndPath() and (false)) comes from the sample
    /// file; the real file (true) is unchanged.
    /// </summary>
    public bool isDemo { get => _isDemo; set => _isDemo = value; }

    /// <summary>
    /// Display title of the current environment, version.dbTitle of its file. May be null.
    /// </summary>
    public string dbTitle = null;

    /// <summary>
    /// The blank database in the install folder (dbApplicationPath) that new environments are
    /// copied from; made from the shipped schema script when missing.
    /// </summary>
    public string dbFileNameOriginal = "investmentTemplate.sqlite";

    /// <summary>
    /// The sample data file, kept in the data folder because settings are saved into it while it
    /// is on display. Its name does not match the environment files (investmentAppDB*.sqlite).
    /// </summary>
    private string dbFileNameDemo = "investmentDemo.sqlite";

    private const string dbScriptFolder = "Database";
    private const string dbScriptSchema = "schema.sql";
    private const string dbScriptDemo = "demo.sql";


    /// <summary>
    /// true: the current environment's real file. false (the default): the file on display, which
    /// is the sample file while isDemo is set and otherwise the real file. No I/O.
    /// </summary>
    public string getDatabaseNameAndPath(bool isApplicationDB = false)
    {
      if (!isApplicationDB && isDemo)
      {
        return Path.Combine(dbDirectoryPath, dbFileNameDemo);
      }
      return Path.Combine(dbDirectoryPath, dbFileName);
    }


    /// <summary>
    /// Makes sure the data folder, the template, the sample file and an environment file exist,
    /// lists the environments, picks the primary one (the current file when it is primary, else
    /// the first primary file) and brings it up to the current schema. Runs again on restore.
    /// </summary>
    public bool initializeConnection()
    {
      try
      {
        Directory.CreateDirectory(dbDirectoryPath);

        //
        // the template and the sample file are (re)made when missing or older than their script
        string scriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dbScriptFolder);
        string templatePath = dbApplicationPath + dbFileNameOriginal;
        if (!createDBFromScript(templatePath, Path.Combine(scriptPath, dbScriptSchema)))
        {
          return false;
        }
        if (!createDBFromScript(Path.Combine(dbDirectoryPath, dbFileNameDemo), Path.Combine(scriptPath, dbScriptSchema), Path.Combine(scriptPath, dbScriptDemo)))
        {
          return false;
        }

        //
        // list the environments; with none yet, the current one is made from the template
        List<string> aryFile = Directory.GetFiles(dbDirectoryPath, "investmentAppDB*.sqlite").Select(x => Path.GetFileName(x)).OrderBy(x => x, StringComparer.Ordinal).ToList();
        if (aryFile.Count == 0)
        {
          File.Copy(templatePath, getDatabaseNameAndPath(true));
          @global.logActivity("Created data file " + dbFileName);
          aryFile.Add(dbFileName);
        }

        aryDatabases.Clear();
        string primaryFile = null;
        string primaryTitle = null;
        string currentTitle = null;
        foreach (string fileName in aryFile)
        {
          (string title, bool isPrimary) = readVersion(Path.Combine(dbDirectoryPath, fileName));
          aryDatabases.Add(new databaseListingClass() { fileName = fileName, title = title });
          if (fileName == dbFileName)
          {
            currentTitle = title;
          }
          if (isPrimary && (primaryFile == null || fileName == dbFileName))
          {
            primaryFile = fileName;
            primaryTitle = title;
          }
        }

        //
        // no primary flag: stay on the current file if it is listed, else take the first
        if (primaryFile == null)
        {
          primaryFile = aryFile.Contains(dbFileName) ? dbFileName : aryFile[0];
          primaryTitle = aryFile.Contains(dbFileName) ? currentTitle : aryDatabases[0].title;
        }
        dbFileName = primaryFile;
        dbTitle = primaryTitle;

        return new Global.databaseUpdate().updateDatabaseVersion();
      }
      catch (Exception ex)
      {
        @global.logError("initializeConnection", ex);
        return false;
      }
    }


    /// <summary>
    /// Runs a shipped SQL script into a new file when the file is missing or older than the
    /// script. The file is written under a temporary name first so a failed script leaves no
    /// half-made database behind.
    /// </summary>
    private bool createDBFromScript(string dbPath, params string[] scriptPaths)
    {
      string scriptPath = scriptPaths[scriptPaths.Length - 1];
      if (File.Exists(dbPath) && scriptPaths.All(x => File.GetLastWriteTimeUtc(dbPath) >= File.GetLastWriteTimeUtc(x)))
      {
        return true;
      }
      string tempPath = dbPath + ".new";
      if (File.Exists(tempPath)) { File.Delete(tempPath); }
      using (SQLiteConnection myDB = globalHelper.getConnection(tempPath))
      {
        if (myDB == null)
        {
          @global.logError("createDBFromScript:Unable to open db to " + tempPath, true);
          return false;
        }
        sqlResultBool = globalHelper.executeUpdate(myDB, string.Join("\n", scriptPaths.Select(File.ReadAllText)));
      }
      if (!sqlResultBool)
      {
        File.Delete(tempPath);
        @global.logError("createDBFromScript:Unable to run " + scriptPath, false);
        return false;
      }
      File.Move(tempPath, dbPath, true);
      @global.logActivity("Created " + Path.GetFileName(dbPath) + " from " + Path.GetFileName(scriptPath));
      return true;
    }


    /// <summary>
    /// The title and primary flag kept in an environment file's version row.
    /// </summary>
    private (string title, bool isPrimary) readVersion(string dbPath)
    {
      using (SQLiteConnection myDB = globalHelper.getConnection(dbPath))
      {
        if (myDB == null)
        {
          @global.logError("readVersion:Unable to open db to " + dbPath, true);
          return (null, false);
        }
        strSQL = "select dbTitle, isPrimary from version";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {
          if (!globalHelper.tableHasData(myTable))
          {
            return (null, false);
          }
          string title = Convert.IsDBNull(myTable.Rows[0]["dbTitle"]) ? null : globalHelper.getDBStringValue(myTable.Rows[0]["dbTitle"]);
          return (title, globalHelper.getDBIntValue(myTable.Rows[0]["isPrimary"]) == 1);
        }
      }
    }


    /// <summary>
    /// True when the real file (not the sample) holds imported positions, so there is at least one
    /// position date to show.
    /// </summary>
    public bool isDatabasePopulated()
    {
      using (SQLiteConnection myDB = globalHelper.getConnection(getDatabaseNameAndPath(true)))
      {
        if (myDB == null)
        {
          @global.logError("isDatabasePopulated:Unable to open db to " + getDatabaseNameAndPath(true), true);
          return false;
        }
        strSQL = "select count(*) as numPosition from position";
        using (DataTable myTable = globalHelper.getData(myDB, strSQL))
        {
          return globalHelper.tableHasData(myTable) && globalHelper.getDBIntValue(myTable.Rows[0]["numPosition"]) > 0;
        }
      }
    }


    /// <summary>
    /// Moves the session log (global.g_aryLog) into errorLog of the real file; saved entries are
    /// removed from the list so each is stored once. Failures are ignored: logging them would add
    /// another entry and open an error window.
    /// </summary>
    public void saveErrorLog()
    {
      try
      {
        int numEntry = @global.g_aryLog.Count;
        if (numEntry == 0)
        {
          return;
        }
        using (SQLiteConnection myDB = new SQLiteConnection("Data Source=" + getDatabaseNameAndPath(true) + ";FailIfMissing=True"))
        {
          myDB.Open();
          using (SQLiteTransaction myTransaction = myDB.BeginTransaction())
          using (SQLiteCommand myCommand = new SQLiteCommand(@"insert into errorLog(errorDate, errorDescription, isError, isInternal)
            values(@errorDate, @errorDescription, @isError, @isInternal)", myDB, myTransaction))
          {
            foreach (globalHelper.logStruct entry in @global.g_aryLog.Take(numEntry))
            {
              myCommand.Parameters.Clear();
              myCommand.Parameters.AddWithValue("@errorDate", entry.errorDateTime);
              myCommand.Parameters.AddWithValue("@errorDescription", entry.errorDescription);
              myCommand.Parameters.AddWithValue("@isError", entry.errorFlag ? 1 : 0);
              myCommand.Parameters.AddWithValue("@isInternal", entry.internalFlag ? 1 : 0);
              myCommand.ExecuteNonQuery();
            }
            myTransaction.Commit();
          }
        }
        @global.g_aryLog.RemoveRange(0, numEntry);
      }
      catch (Exception)
      {
        // the entries stay in the list and are tried again on the next save
      }
    }
  }
}
