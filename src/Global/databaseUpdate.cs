using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Common;

using System.Web;

using System.Data.SQLite;

namespace Caldelix.Global
{
    public class databaseUpdate
    {
        private string strSQL = ""; //use to pass a stmt from an object to other methods

        /// <summary>
        /// Reads the stored version and returns the update that moves the schema up one version. It
        /// returns null when no further update applies or the database cannot be opened, which ends
        /// the loop in updateDatabaseVersion.
        /// </summary>
        private dbUpdate updateFactory()
        {
            //sqLite = database object
            // dbObject = our class containing the methods, source, sql, etc.
            // we check to see what version we are running, if there is another update
            // return it, otherwise return null so the calling logic knows it is finished.

            using (SQLiteConnection conn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (conn == null)
                {
                    @global.logError("updateFactory:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), false);
                    return null;
                }

                string theVersion = "";
                strSQL = "select versionNumber from version";
                using (DataTable dt = globalHelper.getData(conn, strSQL))
                {
                    if (globalHelper.tableHasData(dt))
                    {
                        theVersion = globalHelper.getDBStringValue(dt.Rows[0]["versionNumber"]);
                    }

                    // Each case moves exactly one version up; a version with no case, or a missing
                    // version row (empty string), stops the upgrade.
                    switch (theVersion)
                    {
                        //remember we set this up as if you were exporting from this version and importing into the latestversion
                        case "9":       //Upgrade to V10
                            return version10();

                        case "10":       //Upgrade to V11
                            return version11();

                        default:
                            return null;

                    }
                }//end using dt

            }//end using conn
        }

        //-------------------------------------------------
        private bool UpdateToNextVersion(dbUpdate theUpdate)
        {
            using (SQLiteConnection conn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (conn == null)
                {
                    @global.logError("UpdateToNextVersion:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), false);
                    return false;
                }

                bool shouldUpdate = true;
                int stepCt = 0;
                bool blnResult = true;

                foreach (updateStep theStep in theUpdate.aryStep)
                {
                    stepCt++;

                    #region check to see if this step needs to happen - this is optional - if there is no sqlTest then its always done
                    shouldUpdate = true;
                    // A step whose test query returns any rows is skipped, which lets a step run
                    // again without harm if an earlier attempt stopped partway.
                    if (theStep.sqlTest != null)
                    {
                        using (DataTable dt = globalHelper.getData(conn, theStep.sqlTest))
                        {
                            if (globalHelper.tableHasData(dt))
                            {
                                shouldUpdate = false;
                            }
                            else
                            {
                                shouldUpdate = true;
                            }
                        }//end using
                    }
                    #endregion

                    if (shouldUpdate)
                    {
                        blnResult = globalHelper.executeUpdate(conn, theStep.sqlUpdate);
                        if (!blnResult)
                        {
                            @global.logError(string.Format("  -- step {0} failed", stepCt));
                            return false;
                        }
                        @global.logActivity(string.Format("  -- step {0} complete for db:{1}", stepCt, @global.appDB.dbFileName));
                    }

                }//end foreach

                // at this point the update objects have been applied, we must update the version
                strSQL = string.Format("update version set versionNumber = {0} ", theUpdate.version);
                blnResult = globalHelper.executeUpdate(conn, strSQL);
                if (!blnResult)
                {
                    @global.logError("  -- version update number failed for db:" + @global.appDB.dbFileName);
                    return false;
                }
                @global.logActivity("  -- version update complete for for db:" + @global.appDB.dbFileName);
                return true;

            }//end using
        }


        //-------------------------------------------------
        public bool updateDatabaseVersion()
        {
            // this will update the database until we have run the latestversion db update procedures
            // we call update factory to see if there is an update, if there is
            // we call UpdateToNextVersion(dbUpdate) until we are up to date.

            dbUpdate theUpdate;

            bool blnResult = true;

            for (theUpdate = updateFactory(); theUpdate != null; theUpdate = updateFactory())
            {
                blnResult = UpdateToNextVersion(theUpdate);
                if (blnResult == false)
                {
                    return false;
                }
            }
            return true;
        }


        private class dbUpdate
        {
            public List<updateStep> aryStep { get => _aryStep; set => _aryStep = value; }
            List<updateStep> _aryStep = new List<updateStep>();
            public int version { get => _version; set => _version = value; }
            int _version = 0;
        }

        private class updateStep
        {
            public string sqlTest { get => _sqlTest; set => _sqlTest = value; }
            private string _sqlTest = null;
            public string sqlUpdate { get => _sqlUpdate; set => _sqlUpdate = value; }
            private string _sqlUpdate = "";
        }

        /// <summary>
        /// Rebuilds assetType with an autoincrement ID by renaming the old table, creating the new
        /// one, copying the rows, then dropping the old table. These steps have no tests, so they
        /// must run in this order.
        /// </summary>
        private dbUpdate version10()
        {
            dbUpdate theUpdate = new dbUpdate();
            theUpdate.version = 10;


            @global.logActivity($"updating database to version {theUpdate.version}");

            //--------------------------------------------------------------------------------
            strSQL = @"
    alter table assetType
    rename to assetTypeOld
    ";
            //we dont need a test here - it will always be done
            theUpdate.aryStep.Add(new updateStep() { sqlTest = null, sqlUpdate = strSQL });


            //--------------------------------------------------------------------------------
            strSQL = @"
    CREATE TABLE ""assetType"" (
      ""code""  TEXT,
      ""name""  TEXT,
      ""class""  TEXT,
      ""ID""  INTEGER,
      ""positionCategory""  TEXT,
      ""positionSort""  INTEGER,
      ""priceMultiplier""  NUMERIC,
      PRIMARY KEY(""ID"" AUTOINCREMENT)
    );
    ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = null, sqlUpdate = strSQL });

            //--------------------------------------------------------------------------------
            strSQL = @"
    insert into assetType(id, code, name,class,positionCategory,positionSort,priceMultiplier)
    select id, code, name,class,positionCategory,positionSort,priceMultiplier
      from assetTypeOld;
    ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = null, sqlUpdate = strSQL });

            //--------------------------------------------------------------------------------
            strSQL = @"drop table assetTypeOld;";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = null, sqlUpdate = strSQL });


            return theUpdate;

        }//end function

        /// <summary>
        /// Every step has a test, so any part already present is skipped.
        /// </summary>
        private dbUpdate version11()
        {

            dbUpdate theUpdate = new dbUpdate();
            theUpdate.version = 11;


            @global.logActivity($"updating database to version {theUpdate.version}");

            //--------------------------------------------------------------------------------
            string stmt = "";		//temp while we prepare the stmt

            //we can use this anywhere we need to run stmts to determine if we need to do an update. If this stmt returns rows then we 
            //bypass this update
            stmt = "SELECT name FROM sqlite_master WHERE type='table' AND name='importSetting';";			//we are testing here to see if this update is needed if no rows are found then we should do the update

            strSQL = @"
    CREATE TABLE ""importSetting"" (
      ""ID""  INTEGER,
      ""importType""  TEXT,
      ""token""  TEXT,
      ""tokenExpirationDateTime""  TEXT,
      ""directory""  TEXT,
      PRIMARY KEY(""ID"" AUTOINCREMENT)
    );
    ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = stmt, sqlUpdate = strSQL });
            //--------------------------------------------------------------------------------
            stmt = "select * from importSetting";			//we are testing here to see if this update is needed if no rows are found then we should do the update

            strSQL = @"
    insert into importSetting(importType)
    select 'merrill';
    insert into importSetting(importType)
    select 'quicken';
    insert into importSetting(importType)
    select 'tdameritrade';
    ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = stmt, sqlUpdate = strSQL });
            //--------------------------------------------------------------------------------
            stmt = "select * from asset where ID = -2";			//add cash account

            strSQL = @"insert into asset(name , assetTypeID, ID , symbol ,Cusip ,sector)
                 select 'CASH',4,-2 ,'' ,'' ,'';
    ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = stmt, sqlUpdate = strSQL });
            //--------------------------------------------------------------------------------
            stmt = @"SELECT * FROM pragma_table_info('activity') WHERE name='externalID'";			//we are testing here to see if this update is needed if no rows are found then we should do the update

            strSQL = @"alter table activity
                 add externalID TEXT;
                ";
            theUpdate.aryStep.Add(new updateStep() { sqlTest = stmt, sqlUpdate = strSQL });

            return theUpdate;
        } //end version11


    }
}
