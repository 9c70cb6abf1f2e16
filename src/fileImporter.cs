/*
 * Imports a broker's tab-delimited holdings and activity export files into the SQLite investment
 * database as a series of stages that the base importer drives. Each call to
 * processNextImportStage runs one stage and advances intStage: a stage that only sets the progress
 * text comes first, and the call after it does the work (importPosition, then importActivity, then
 * performImportAnalysis). Both import methods take the first file in aryFileName that
 * isImportableFile classifies as the wanted type. They parse its rows into nested position or
 * activity objects through the three getXFromFileData helpers, then save them and link the rows to
 * asset and account records, creating any that are missing. Two fields carry state from the
 * holdings stage to the activity stage: strPositionDateMax, the latest holdings date, and
 * hasPendingTrades. saveActivityInfo uses both to add a cash adjustment for unsettled trades, so
 * holdings must be imported before activity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.IO;



namespace Caldelix
{
    /// <summary>
    /// Importer for one broker's ".dnl" export files. intStage, strStageDescription, aryFileName,
    /// winImport, sqlArg, strSQL and sqlResultBool are not declared here and act as shared scratch
    /// state: every parameterized statement clears sqlArg before adding its own parameters, so a
    /// leftover value from an earlier statement is never reused.
    /// </summary>
    public class fileImporter : dataImporter
    {
        /// <summary>
        /// Result kind of isImportableFile; none is returned for every name that matches neither
        /// prefix/extension pair.
        /// </summary>
        public enum importableFileTypeEnum
        {
            holding,
            activity ,
            none
        }
        /// <summary>
        /// Stage numbers compared against intStage by casting, so members are 0 through 6 in
        /// declaration order. Reordering or inserting members changes which case in
        /// processNextImportStage runs for a given intStage. Each work stage follows a stage that
        /// only sets the progress text, so the message is shown before the next call starts the
        /// slow work.
        /// </summary>
        public enum importStageEnum
        {
            import_position,
            import_position_complete,
            import_activity,
            import_activity_complete,
            analyze,
            analyze_complete,
            completed
        }

        /// <summary>
        /// Both prefixes are exactly eight characters, matching the Substring(0, 8) taken in
        /// isImportableFile; a prefix of any other length could never match.
        /// </summary>
        const string filePrefix_holding = "Holdings";
        const string filePrefix_activity = "PendingA";
        /// <summary>
        /// Compared against the three characters after the file name's last dot, without the dot
        /// itself.
        /// </summary>
        const string fileExtension = "dnl";
        /// <summary>
        /// Field separator used by line.Split when parsing both file types.
        /// </summary>
        const string tabCharacter = "\t";

        /// <summary>
        /// Latest holdings date seen, as YYYY-MM-DD text; stays "" when no holdings row was parsed.
        /// saveActivityInfo later uses it as the date of the pending-trade cash adjustment rows.
        /// </summary>
        string strPositionDateMax = "";

        /// <summary>
        /// Set to true while parsing the activity file as soon as any row is marked pending;
        /// nothing in this class sets it back to false.
        /// </summary>
        bool hasPendingTrades = false;

        /// <summary>
        /// The database object is handed to the base importer unchanged.
        /// </summary>
        public fileImporter(databaseInvestment theDB) : base(theDB) { }

        /// <summary>
        /// Open-dialog filter in the "description|pattern" form, limited to the .dnl extension.
        /// </summary>
        public override string fileDialogFilter()
        {
            return "Merrill Tab Delimited Spreadsheet (*.dnl)|*.dnl";
        }
        /// <summary>
        /// Returns false when base initialization fails or getFileToImport reports no file, and
        /// true only when both succeed. The window header gets a suffix naming the file source.
        /// </summary>
        public override bool initializeImport()
        {
            if (base.initializeImport() == false)
            {
                return false;
            }

            strStageDescription = "starting file import...";
            // The ?. makes a null Header become just the suffix text rather than throwing.
            winImport.Header = winImport.Header?.ToString() + " (Merrill Lynch files)";

            if (getFileToImport() == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Return value means "stop calling": true on the completed stage, on any failed stage and
        /// on an unknown stage number, and false to ask for the next call. Example: intStage 0 sets
        /// the holdings message and becomes 1; the next call runs importPosition and, if it
        /// succeeds, moves to 2. A failing stage sets an error message and returns true without
        /// advancing, so intStage stays on the stage that failed.
        /// </summary>
        public override bool processNextImportStage()
        {
            switch (intStage)
            {
                // Message-only stage; the holdings import itself runs on the following call.
                case (int)importStageEnum.import_position:
                    strStageDescription = "Importing holdings file...";
                    break;
                case (int)importStageEnum.import_position_complete:
                    // importPosition also returns true when no holdings file is present, so only a
                    // parse, read or database failure stops the import here.
                    if (importPosition() == false)
                    {
                        strStageDescription = "An error occurred importing the holdings file.";
                        return true;
                    }
                    break;

                case (int)importStageEnum.import_activity:
                    strStageDescription = "Importing activity file...";
                    break;
                // Activity depends on strPositionDateMax and the linked accounts from the holdings
                // stage, which is why it comes after it in the enum.
                case (int)importStageEnum.import_activity_complete:
                    if (importActivity() == false)
                    {
                        strStageDescription = "An error occurred importing the activity file.";
                        return true;
                    }
                    break;

                case (int)importStageEnum.analyze:
                    strStageDescription = "Analyzing imported data...";
                    break;
                case (int)importStageEnum.analyze_complete:
                    // performImportAnalysis is not declared in this class; only its bool result is
                    // used here.
                    if (performImportAnalysis() == false)
                    {
                        strStageDescription = "An error occurred performing the analysis.";
                        return true;
                    }
                    break;

                case (int)importStageEnum.completed:
                    // Set only after every earlier stage has succeeded (demo mode ended when the
                    // import started).
                    global.appDB.refreshDateTime = DateTime.Now;

                    // Returning true here ends the loop with intStage left on completed.
                    strStageDescription = "Import completed successfully.";
                    return true;
                default:
                    // Any intStage outside 0..6 is logged and stops the import instead of
                    // advancing.
                    global.logError(String.Format("{0}:unsupported import stage number:{1}", "processNextImportStage", intStage), false);
                    return true;
            }

            // Reached only by message stages and by work stages that succeeded.
            intStage = intStage + 1;
            return false;
        }

        /// <summary>
        /// Classifies a path by its file name alone (FileInfo.Name drops the folder),
        /// case-sensitively. Names of eight characters or fewer never match. Example:
        /// "Holdings20240331.dnl" gives prefix "Holdings" and extension "dnl", so (holding, broker)
        /// is returned; "holdings20240331.dnl" returns (none, unknown).
        /// </summary>
        public (importableFileTypeEnum fileType, databaseInvestment.brokerEnum broker) isImportableFile(string strName)
        {
            FileInfo f = new FileInfo(strName);
            strName = f.Name;

            if (strName.Length > 8)
            {
                string prefix = strName.Substring(0, 8);
                int lastDot = strName.LastIndexOf(".");
                // Only the three characters after the last dot are compared, so a longer extension
                // that begins with "dnl" also matches.
                string extension = strName.Substring(lastDot + 1, 3);

                if (prefix == filePrefix_holding && extension == fileExtension)
                {
                    return (importableFileTypeEnum.holding, databaseInvestment.brokerEnum.Merrill);
                }
                else if (prefix == filePrefix_activity && extension == fileExtension)
                {
                    return (importableFileTypeEnum.activity, databaseInvestment.brokerEnum.Merrill);
                }
            }

            return (importableFileTypeEnum.none, databaseInvestment.brokerEnum.unknown);
        }

        /// <summary>
        /// Normalizes a text field: null becomes "", every apostrophe becomes a backtick, and the
        /// file's "--" placeholder becomes "". The "--" test runs before Trim, so only a field that
        /// is exactly "--" is blanked.
        /// </summary>
        private string getStringFromFileData(string strValue)
        {
            if(strValue == null)
            {
                return "";
            }

            string strResult = strValue.Replace("'", "`");
            if(strResult == "--")
            {
                strResult = "";
            }
            return strResult.Trim();
        }
        /// <summary>
        /// Converts a numeric field, treating the accounting form "(x)" as negative. Example:
        /// "(1,234.50)" loses its comma, then its parentheses, and becomes "-1234.50", which parses
        /// to -1234.5. Null and exact "--" give 0.
        /// </summary>
        private double getDoubleFromFileData(string strValue)
        {
            if (strValue == null)
            {
                return 0;
            }

            string strResult = strValue.Replace(",", "");
           
            if (strResult == "--")
            {
                return 0;
            }

            if (strResult.StartsWith("("))
            {
                strResult = strResult.Replace("(", "");
                strResult = strResult.Replace(")", "");

                strResult = "-" + strResult;

            }
            // double.Parse uses the current culture and throws FormatException for text such as ""
            // or "N/A"; both import methods call this inside their try blocks, so such a value
            // fails the whole file.
            return double.Parse(strResult);
        }

        /// <summary>
        /// Turns M/D/YY or M/D/YYYY text into YYYY-MM-DD, padding month and day to two digits.
        /// Example: "3/7/24" gives month "03", remainder "7/24", day "07" and year "2024", so
        /// "2024-03-07". When either slash is missing, alternativeDate is returned if given;
        /// otherwise the problem is logged and "" is returned.
        /// </summary>
        private string getDateStringFromFileData(string strValue, string? alternativeDate = null)
        {
            string strMonth = "";
            string strDay = "";
            string strYear = "";

            if (strValue == null)
            {
                return "";
            }

            int indexMonthDivide = strValue.IndexOf("/");
            if (indexMonthDivide != -1)
            {
                strMonth = strValue.Substring(0, indexMonthDivide);
                if (strMonth.Length < 2)
                {
                    strMonth = "0" + strMonth;
                }

                int indexDaystart = indexMonthDivide + 1;
                // Everything after the first slash, so the second IndexOf finds the day/year
                // slash.
                string strDayAndYear = strValue.Substring(indexDaystart, strValue.Length - indexDaystart);

                int indexYearDivide = strDayAndYear.IndexOf("/");
                if (indexYearDivide != -1)
                {
                    strDay = strDayAndYear.Substring(0, indexYearDivide);
                    if (strDay.Length < 2)
                    {
                        strDay = "0" + strDay;
                    }
                }
                else
                {
                    if (alternativeDate != null)
                    {
                        return alternativeDate;
                    }
                    global.logError("unable to find 2nd slash in date value:" + strValue, false);
                    return "";
                }
            }
            else
            {
                if (alternativeDate != null)
                {
                    return alternativeDate;
                }
                global.logError("unable to find 1st slash in date value:" + strValue, false);
                return "";
            }

            // The year is always the last two characters prefixed with "20", so "3/7/2024" and
            // "3/7/24" both give 2024.
            strYear = "20" + strValue.Substring(strValue.Length - 2, 2);

            return strYear + "-" + strMonth + "-" + strDay;
        }

        /// <summary>
        /// Holdings stage. Only the first holdings file in aryFileName is read; the break after it
        /// leaves any later holdings files untouched. Every non-empty line, header included, must
        /// have exactly 16 tab-separated fields or the method returns false without saving
        /// anything. Rows are saved with savePositionInfo, then processPositions runs for the
        /// file's date, and only after both succeed is the file handed to cleanUpImportFile.
        /// </summary>
        private bool importPosition()
        {
            int numFileFields = 16;
            List<position> positions = new List<position>();
            const int dateCol = 0;
            const int secNumberCol = 1;
            const int symbolCol = 2;
            const int cusipCol = 3;
            const int descriptionCol = 4;
            const int accountNameCol = 6;
            const int accountNumberCol = 7;
            const int quantityCol = 8;
            const int priceCol = 9;
            const int valueCol = 10;
            const int unrealizedCol = 11;
            const int accruedInterestCol = 15;
            // Holds the broker of the last name examined; after the break that is the file
            // actually parsed. It is used only when positions were found, which means a holdings
            // file was matched.
            databaseInvestment.brokerEnum broker = databaseInvestment.brokerEnum.unknown;
            string foundFileName = "";
            try
            {

                importableFileTypeEnum foundType = importableFileTypeEnum.none;
                foreach (string strFileName in aryFileName)
                {
                    var typeBroker = isImportableFile(strFileName);
                    foundType = typeBroker.fileType;
                    broker = typeBroker.broker;

                    if (foundType != importableFileTypeEnum.holding)
                    {
                        continue;
                    }

                    string[] allLines = File.ReadAllLines(strFileName);

                    //Parse the file
                    int lineCounter = 1;
                    foreach (string line in allLines)
                    {
                        // Only non-empty lines are counted by lineCounter, so the line numbers in
                        // the error message skip blank lines.
                        string[] fileFields = new string[0];

                        if (line == "")
                        {
                            continue;
                        }

                        fileFields = line.Split(tabCharacter);
                        // A mismatch aborts the whole import of this file, not just the bad line.
                        if (fileFields.Length != numFileFields)
                        {
                            global.logError(string.Format("{0}: error importing holdings file:line: {1} has {2} fields but should have {3}", "importPosition", lineCounter, fileFields.Length, numFileFields), false);
                            return false;
                        }
                        //Skip header row
                        if (lineCounter > 1)
                        {
                            // A date without slashes becomes "" (logged by the helper) and the row
                            // is still added.
                            string positionDate = getDateStringFromFileData(fileFields[dateCol]);
                            string secNumber = getStringFromFileData(fileFields[secNumberCol]);
                            string symbol = getStringFromFileData(fileFields[symbolCol]);
                            string cusip = getStringFromFileData(fileFields[cusipCol]);
                            string description = getStringFromFileData(fileFields[descriptionCol]);
                            string accountName = getStringFromFileData(fileFields[accountNameCol]);
                            string accountNumber = getStringFromFileData(fileFields[accountNumberCol]);
                            double quantity = getDoubleFromFileData(fileFields[quantityCol]);
                            double price = getDoubleFromFileData(fileFields[priceCol]);
                            double value = getDoubleFromFileData(fileFields[valueCol]);
                            double unrealized = getDoubleFromFileData(fileFields[unrealizedCol]);
                            double accruedInterest = getDoubleFromFileData(fileFields[accruedInterestCol]);

                            position p = new position
                            {
                                positionDate = positionDate,
                                secNumber = secNumber,
                                symbol = symbol,
                                CUSIP = cusip,
                                description = description,
                                accountName = accountName,
                                accountNumber = accountNumber,
                                quantity = quantity,
                                price = price,
                                value = value,
                                unrealized = unrealized,
                                accruedInterest = accruedInterest
                            };
                            positions.Add(p);

                            // Dates are fixed-width YYYY-MM-DD, so text comparison orders them by
                            // date, and "" never replaces a real date.
                            if (string.Compare(positionDate, strPositionDateMax) > 0)
                            {
                                strPositionDateMax = positionDate;
                            }
                        }
                        lineCounter = lineCounter + 1;

                    }

                    foundFileName = strFileName;

                    global.logActivity(string.Format("Position file found with {0} lines.", lineCounter));

                    break;
                }

                //Quit if no files or only header line
                if (positions.Count > 0)
                {

                    if (!savePositionInfo(positions, broker))
                    {
                        return false;
                    }
                }
                else
                {
                    global.logActivity("No position file found; moving on with next import task.");
                    return true;
                }

                // processPositions is called with the first row's date only after the rows are
                // stored.
                if (!processPositions(positions[0].positionDate))
                {
                    return false;
                }

                cleanUpImportFile(foundFileName, "position file");
                return true;
            }
            catch (Exception ex)
            {

                global.logError("importPosition", ex);
                return false;
            }

        }

        /// <summary>
        /// Replaces the stored holdings for the file's date and links them to asset and account
        /// rows. Steps, in order: delete positions on that date, delete activity summaries from
        /// that date on, insert every row, flag the month's summaries for reprocessing, link assets
        /// by symbol plus CUSIP, create and relink assets still missing, link accounts by number
        /// plus broker, then create and relink accounts still missing. Each statement runs on its
        /// own through globalHelper.executeUpdate and no transaction is opened here, so a failure
        /// returns false with the earlier steps already applied.
        /// </summary>
        private bool savePositionInfo(List<position> thePositions, databaseInvestment.brokerEnum broker)
        {
            // The connection is disposed when the using block ends, on every return path.
            using (SQLiteConnection con = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true)))
            {
                if (con == null)
                {
                    global.logError("savePositionInfo:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                    return false;
                }

                if (thePositions.Count < 0)
                {
                    global.logError("savePositionInfo:no positions found in the position array", false);
                    return true;
                }

                //delete any positions on the same date
                string strSQL1 = "delete from position where positionDate = @positionDate";
                sqlArg.Clear();
                // The first row's date stands for the whole file, so rerunning the same file
                // deletes its earlier copy before the new rows go in.
                sqlArg.Add("@positionDate", thePositions[0].positionDate);

                bool bResult1 = globalHelper.executeUpdate(con, strSQL1, sqlArg);
                if (bResult1 == false)
                {
                    global.logError("savePositionInfo:Unable to remove old positions: " + strSQL1, false);
                    return false;
                }

                //delete activity summaries needed for a new position
                strSQL = "delete from activitySummary where tradeDate >= @tradeDate ";
                sqlArg.Clear();
                // The >= removes summaries on the position date as well as after it; with position
                // date 2024-03-31, summaries dated 2024-03-31 and later are deleted.
                sqlArg.Add("@tradeDate", thePositions[0].positionDate);
                sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                    global.logError("savePositionInfo:Unable to delete activity summary records: " + strSQL, true);
                    return false;
                }
                global.logActivity("removing activity summaries through " + thePositions[0].positionDate + ".");


                //put in the new positions

                int insertCounter = 0;
                // cost is never read from the file: the value and unrealized setters of the
                // position class derive it, so p.cost here is value minus unrealized.
                foreach (position p in thePositions)
                {
                    string strSQL2 = "insert into position(positionDate ,securityNumber ,symbol ,cusip, assetName, accountName ,accountNumber ,quantity " +
                                    " ,price ,cost ,value ,unrealized ,accruedInterest) " +
                                    " values(@positionDate ,@securityNumber ,@symbol ,@cusip ,@assetName ,@accountName ,@accountNumber ,@quantity" +
                                    " ,@price ,@cost ,@value ,@unrealized ,@accruedInterest )";
                    sqlArg.Clear();
                    sqlArg.Add("@positionDate", p.positionDate);
                    sqlArg.Add("@securityNumber", p.secNumber);
                    sqlArg.Add("@symbol", p.symbol);
                    sqlArg.Add("@cusip", p.CUSIP);
                    sqlArg.Add("@assetName", p.description);
                    sqlArg.Add("@accountName", p.accountName);
                    sqlArg.Add("@accountNumber", p.accountNumber);
                    sqlArg.Add("@quantity", p.quantity);
                    sqlArg.Add("@price", p.price);
                    sqlArg.Add("@cost", p.cost);
                    sqlArg.Add("@value", p.value);
                    sqlArg.Add("@unrealized", p.unrealized);
                    sqlArg.Add("@accruedInterest", p.accruedInterest);

                    bool bResult2 = globalHelper.executeUpdate(con, strSQL2, sqlArg);
                    if (bResult2 == false)
                    {
                        global.logError("savePositionInfo:Unable to add new positions: " + strSQL2, false);
                        return false;
                    }
                    insertCounter++;
                }

                // insertCounter equals thePositions.Count at this point, because any failed insert
                // has already returned.
                global.logActivity(string.Format("added {0} positions for {1}", insertCounter, global.dbDateToMonthAndDay(thePositions[0].positionDate)));
                //Update any activity summaries to reprocess that might have been effected by the new position file
                string[] aryPositionDate = thePositions[0].positionDate.Split("-");
                strSQL = @"update activitySummary set isMonthlyProcessed = null where strftime('%Y',tradeDate) = @year 
                          and strftime('%m',tradeDate) = @month";
                sqlArg.Clear();
                sqlArg.Add("@year", aryPositionDate[0]);
                sqlArg.Add("@month", aryPositionDate[1]);

                sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);
                if (!sqlResultBool)
                {
                    global.logError("savePositionInfo:Unable to update processing flag: " + strSQL, false);
                    return false;
                }

                //Correct the references from holdings to new asset records
                string strSQLAssetUpdateReference = @"UPDATE position
                SET assetID =
                (SELECT ID
                FROM asset
                WHERE (position.symbol = asset.symbol)
                  AND (position.cusip = asset.cusip))
                WHERE EXISTS
                (SELECT *
                FROM asset
                WHERE (position.symbol = asset.symbol)
                  AND (position.cusip = asset.cusip))
                AND position.assetID is null; ";

                // Fills assetID only for positions whose assetID is null and whose symbol and
                // CUSIP both match an asset; the EXISTS clause keeps rows without a match out of
                // the update. When several assets match, the scalar subquery takes whichever row
                // SQLite returns first.
                sqlResultBool = globalHelper.executeUpdate(con, strSQLAssetUpdateReference);
                if (!sqlResultBool)
                {
                    global.logError("savePositionInfo:Unable to add new positions: " + strSQLAssetUpdateReference, false);
                    return false;
                }

                //Correct positions with no asset found
                strSQL = "select distinct symbol, cusip ,assetName from position where assetID is null";

                // Covers every position in the table still without an asset, not only the rows
                // just inserted.
                DataTable dTable = globalHelper.getData(con, strSQL);

                List<global.securityType> nonMatchedSecurities = new List<global.securityType>();
                if (globalHelper.tableHasData(dTable))
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        // Starts each unmatched security as unknown type with an empty sector,
                        // carrying the symbol, CUSIP and name from the position row.
                        global.securityType mysec = new global.securityType
                        {
                            symbol = globalHelper.getDBStringValue(row["symbol"]),
                            CUSIP = globalHelper.getDBStringValue(row["cusip"]),
                            name = globalHelper.getDBStringValue(row["assetName"]),
                            type = global.assetType.unknown,
                            sector = ""
                        };

                        nonMatchedSecurities.Add(mysec);
                    }

                }

                if (nonMatchedSecurities.Count > 0)
                {
                    //call asset downloader to get identifying information
                    securityDataRetrieval secDataRetrieval = new securityDataRetrieval();
                    // The list is passed by ref; whatever symbol, CUSIP, name, sector and type it
                    // holds after this call are what get inserted below.
                    secDataRetrieval.getSecurityType(ref nonMatchedSecurities);

                    foreach (global.securityType security in nonMatchedSecurities)
                    {
                        string strInsert = @"insert into asset(symbol ,cusip ,name ,sector ,assetTypeID) 
                                      values(@symbol, @cusip ,@name ,@sector ,@assetTypeID)";
                        sqlArg.Clear();
                        // Null strings become "" and the type is stored as its enum's int value.
                        sqlArg.Add("@symbol", security.symbol ?? "");
                        sqlArg.Add("@cusip", security.CUSIP ?? "");
                        sqlArg.Add("@name", security.name ?? "");
                        sqlArg.Add("@sector", security.sector ?? "");
                        sqlArg.Add("@assetTypeID", (int)security.type);
                        
                        bResult1 = globalHelper.executeUpdate(con, strInsert, sqlArg);
                        if (bResult1 == false)
                        {
                            global.logError("savePositionInfo:Unable to add new securities: " + strInsert, false);
                            return false;
                        }
                    }

                    global.logActivity(string.Format("added {0} new securities", nonMatchedSecurities.Count));

                    // Same linking statement as before, now able to match the assets just
                    // inserted.
                    if (!globalHelper.executeUpdate(con, strSQLAssetUpdateReference))
                    {
                        global.logError("savePositionInfo:Unable to add reference for new securities in positions: " + strSQLAssetUpdateReference, false);
                        return false;
                    }


                }

                //Correct the AccountRecords references
                strSQL = @"UPDATE position
                                    SET accountID =
                                    (SELECT ID
                                FROM account
                                WHERE (position.accountNumber = account.accountNumber) " +
                                $@" AND (account.brokerID = {(int)broker})) " +
                                @"WHERE EXISTS
                                (SELECT *
                               FROM account
                               WHERE (position.accountNumber = account.accountNumber) " +
                                $@"AND (account.brokerID = {(int)broker})) " +
                                @"AND position.accountID is null; ";


                // Accounts are matched on both account number and broker ID, so the same number at
                // another broker is a different account. The broker is written into the SQL text
                // as its enum int rather than passed as a parameter.
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("savePositionInfo:Unable to update account references: " + strSQL, false);

                    return false;
                }

                //Check for new accounts
                strSQL = @"select distinct accountNumber , accountName from position where accountID is null ";

                // Rows that are still unlinked after the update are account numbers with no
                // account for this broker.
                DataTable dTableA = globalHelper.getData(con, strSQL);
                int numNewAccts = 0;
                if (globalHelper.tableHasData(dTableA))

                {
                    numNewAccts = dTableA.Rows.Count;
                }

                if (numNewAccts > 0)
                {
                    // The logged count is the number of distinct number-and-name pairs; a number
                    // listed under two names counts twice.
                    global.logActivity(String.Format("added {0} new brokerage accounts", numNewAccts));

                    //insert new accounts 
                    strSQL = @"insert into account(accountNumber, accountName ,brokerID) " +
                         $@"select distinct accountNumber , accountName, {(int)broker} " +
                         @"from position where accountID is null ";

                    // Inserts from every position still lacking an account, tagging each new
                    // account with the current broker's ID.
                    sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                    if (!sqlResultBool)
                    {
                        global.logError("savePositionInfo:Unable to add new accounts: " + strSQL, false);
                        return false;
                    }

                    //re-update references
                    strSQL = @"UPDATE position
                        SET accountID =
                        (SELECT ID
                        FROM account
                        WHERE (position.accountNumber = account.accountNumber) " +
                            $@" AND (account.brokerID = {(int)broker})) " +
                            @"WHERE EXISTS
                        (SELECT *
                        FROM account
                        WHERE (position.accountNumber = account.accountNumber) " +
                          $@"AND (account.brokerID = {(int)broker})) " +
                          @"AND position.accountID is null; ";


                    // Second pass of the same linking update so the newly created accounts are
                    // referenced.
                    sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                    if (!sqlResultBool)
                    {
                        global.logError("savePositionInfo:Unable to update account references for the new accounts: " + strSQL, false);
                        return false;
                    }


                }



                return true;
            }
        }

        /// <summary>
        /// Activity stage. As with holdings, it reads only the first activity file found, requires
        /// exactly 13 tab-separated fields on every non-empty line including the header, and skips
        /// the first non-empty line as the header. Parsing sits inside the try block, but
        /// saveActivityInfo is called after it, so an exception thrown during the save leaves this
        /// method instead of being logged here. The file goes to cleanUpImportFile only after a
        /// successful save.
        /// </summary>
        private bool importActivity()
        {
            string foundFileName  = "";
            List<activity> activityList = new List<activity>();
            const int tradeDateCol = 0;
            const int settlementDateCol = 1;
            const int isPendingCol = 2;
            const int accountNameCol = 4;
            const int accountNumberCol = 5;
            const int transTypeCol = 6;
            const int typeDescriptionCol = 7;
            const int transactionDescriptionCol = 8;
            const int symbolCusipCol = 9;
            const int quantityCol = 10;
            const int priceCol = 11;
            const int cashCol = 12;
            // Taken from the last name examined; after the break it is the broker of the parsed
            // file, and it is used only when rows were found.
            databaseInvestment.brokerEnum broker = databaseInvestment.brokerEnum.unknown;
            try
            {
                importableFileTypeEnum foundType = importableFileTypeEnum.none;
                foreach (string strFileName in aryFileName)
                {
                    var typeBroker = isImportableFile(strFileName);
                    foundType = typeBroker.fileType;
                    broker = typeBroker.broker;

                    if (foundType != importableFileTypeEnum.activity)
                    {
                        continue;
                    }

                    string[] allLines = File.ReadAllLines(strFileName);

                    //Parse the file
                    int lineCounter = 1;
                    foreach (string line in allLines)
                    {
                        string[] fileFields = new string[0];

                        if (line == "")
                        {
                            continue;
                        }

                        fileFields = line.Split(tabCharacter);
                        // Columns 3 and beyond 12 are not read; the count still has to be exactly
                        // 13.
                        var numFileFields = 13;
                        if (fileFields.Length != numFileFields)
                        {
                            global.logError(string.Format("{0}: error importing activity file:line: {1} has {2} fields but should have {3}", "importActivity", lineCounter, fileFields.Length, numFileFields), false);

                            return false;
                        }
                        //Skip header row
                        if (lineCounter > 1)
                        {
                            string tradeDate = getDateStringFromFileData(fileFields[tradeDateCol]);
                            // A settlement date with no slashes falls back to the converted trade date.
                            string settlementDate = getDateStringFromFileData(fileFields[settlementDateCol], tradeDate);
                            // Lower-cased before comparison, so "Pending" and "PENDING" both mark
                            // the row pending and set the class-level flag used later by
                            // saveActivityInfo.
                            string strIsPending = getStringFromFileData(fileFields[isPendingCol]).ToLower();
                            int isPending;
                            if (strIsPending == "pending")
                            {
                                isPending = 1;
                                hasPendingTrades = true;
                            }
                            else
                            {
                                isPending = 0;

                            }

                            string accountName = getStringFromFileData(fileFields[accountNameCol]);
                            string accountNumber = getStringFromFileData(fileFields[accountNumberCol]);
                            string transType = getStringFromFileData(fileFields[transTypeCol]);
                            string typeDescription = getStringFromFileData(fileFields[typeDescriptionCol]);
                            // Case-sensitive and removes the text anywhere in the value, so
                            // "Pending Purchase" becomes "Purchase" and pending rows share
                            // descriptions with settled ones.
                            typeDescription = typeDescription.Replace("Pending ", "");
                            string transactionDescription = getStringFromFileData(fileFields[transactionDescriptionCol]);
                            string symbolCusip = getStringFromFileData(fileFields[symbolCusipCol]);
                            double quantity = getDoubleFromFileData(fileFields[quantityCol]);
                            double price = getDoubleFromFileData(fileFields[priceCol]);
                            double cash = getDoubleFromFileData(fileFields[cashCol]);

                            activity myActivity = new activity
                            {
                                tradeDate = tradeDate,
                                settlementDate = settlementDate,
                                isPending = isPending,
                                accountName = accountName,
                                accountNumber = accountNumber,
                                transactionType = transType,
                                typeDescription = typeDescription,
                                transactionDescription = transactionDescription,
                                symbolCusip = symbolCusip,
                                quantity = quantity,
                                price = price,
                                cash = cash
                            };
                            activityList.Add(myActivity);

                        }
                        lineCounter = lineCounter + 1;

                    }

                    // Recorded only after the whole file parsed, so cleanUpImportFile below always
                    // gets the file that was read.
                    foundFileName = strFileName;
                    global.logActivity(string.Format("activity file found with {0} lines.", lineCounter));

                    break;
                }



            }
            catch (Exception ex)
            {
                global.logError("importActivity", ex);
                return false;
            }

            //Quit if no files 
            if (activityList.Count > 0)
            {

                // An empty list means no activity file or a header-only one; the else branch
                // returns true so the analysis stage still runs.
                global.logActivity("saving activity transactions");

                if (!saveActivityInfo(activityList, broker))
                {
                    return false;
                }

            }
            else
            {
                global.logActivity("No activity file found; moving on with next import task.");
                return true;
            }

            cleanUpImportFile(foundFileName, "activity file");

            return true;

        }

        /// <summary>
        /// Saves parsed activity in steps: each row is adjusted to the common transaction types and
        /// staged in a temporary table; only rows dated after the newest stored trade are copied to
        /// activity; rows are linked to assets (cash for blank identifiers, then symbol, then
        /// CUSIP, then newly looked-up securities); finally, if any row was pending, a cash
        /// adjustment is added to the holdings. The temporary table belongs to this connection and
        /// disappears when it closes.
        /// </summary>
        private bool saveActivityInfo(List<activity> theActivity, databaseInvestment.brokerEnum broker)
        {
            using (SQLiteConnection con = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true)))
            {
                if (con == null)
                {
                    global.logError("saveActivityInfo:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                    return false;
                }

                if (theActivity.Count < 0)
                {
                    global.logError("saveActivityInfo:no activity found in the activity array", false);
                    return true;
                }

                //stage the imported rows so only newer transactions are added
                strSQL = "create temporary table tmpActivity as select * from activity where tradeDate is null";
                // CREATE TABLE ... AS SELECT copies activity's column layout, giving tmpActivity
                // the same columns the final insert reads back.
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to create tmpActivity table: " + strSQL, false);
                    return false;
                }

                foreach (activity act in theActivity)
                {
                    //adjust the broker's transaction types to the common ones
                    switch (broker)
                    {
                        case databaseInvestment.brokerEnum.Merrill:
                            // A withdrawal keeps its original type description; only the
                            // transaction type changes.
                            if (act.transactionType.ToUpper() == "OTHER" && act.typeDescription.ToUpper() == "WITHDRAWAL")
                            {
                                act.transactionType = "FundTransfers";
                            }
                            else if (act.transactionType.ToUpper() == "CHECKING")
                            {
                                act.transactionType = "FundTransfers";
                            }
                            else if (act.transactionType.ToUpper() == "FUNDTRANSFERS" && act.cash > 0)
                            {
                                if (act.isPending == 1)
                                {
                                    act.typeDescription = "Contribution Pending";
                                }
                                else
                                {
                                    act.typeDescription = "Contribution";
                                }
                            }
                            else if (act.transactionType.ToUpper() == "FUNDRECEIPTS" && act.cash > 0)
                            {
                                act.transactionType = "FundTransfers";
                                if (act.isPending == 1)
                                {
                                    act.typeDescription = "Contribution Pending";
                                }
                                else
                                {
                                    act.typeDescription = "Contribution";
                                }
                            }
                            else if (act.transactionType.ToUpper() == "DIVIDENDANDINTEREST" && act.typeDescription.ToUpper() == "FOREIGN DIVIDEND")
                            {
                                act.transactionDescription = act.typeDescription + ":" + act.transactionDescription;
                                act.transactionType = "DividendAndInterest";
                                act.typeDescription = "Dividend";
                            }
                            else if (act.transactionType.ToUpper() == "OTHER" && (act.typeDescription.ToUpper() == "FOREIGN TAX WITHHOLDING" || act.typeDescription.ToUpper() == "DEPOSITORY BANK (ADR) FEE"))
                            {
                                act.transactionDescription = act.typeDescription + ":" + act.transactionDescription;
                                act.transactionType = "DividendAndInterest";
                                act.typeDescription = "Dividend";
                            }
                            else if (act.typeDescription.ToUpper() == "DIVIDEND" && act.cash == 0)
                            {
                                act.typeDescription = "Stock Dividend";
                            }
                            break;
                        default:
                            // Any broker without a mapping fails the whole save before anything
                            // reaches the activity table.
                            global.logError("saveActivityInfo:broker not initialized in switch to adjust activity", false);
                            return false;
                    }

                    strSQL = "insert into tmpActivity(tradeDate ,settlementDate ,IsPending ,accountName ,accountNumber ,transactionType ,typeDescription " +
                             "  ,transactionDescription ,symbolCusip ,quantity ,price ,cash ) " +
                             " values(@tradeDate ,@settlementDate ,@isPending ,@accountName ,@accountNumber ,@transactionType ,@typeDescription" +
                             " ,@transactionDescription ,@symbolCusip ,@quantity ,@price ,@cash )";
                    sqlArg.Clear();
                    sqlArg.Add("@tradeDate", act.tradeDate);
                    sqlArg.Add("@settlementDate", act.settlementDate);
                    sqlArg.Add("@isPending", act.isPending);
                    sqlArg.Add("@accountName", act.accountName);
                    sqlArg.Add("@accountNumber", act.accountNumber);
                    sqlArg.Add("@transactionType", act.transactionType);
                    sqlArg.Add("@typeDescription", act.typeDescription);
                    sqlArg.Add("@transactionDescription", act.transactionDescription);
                    // Spaces are removed so the identifier can match asset symbols and CUSIPs
                    // exactly in the linking updates.
                    sqlArg.Add("@symbolCusip", act.symbolCusip.Replace(" ", ""));
                    sqlArg.Add("@quantity", act.quantity);
                    sqlArg.Add("@price", act.price);
                    sqlArg.Add("@cash", act.cash);

                    sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);
                    if (!sqlResultBool)
                    {
                        global.logError("saveActivityInfo:Unable to add new activty to tmpActivity table: " + strSQL, false);
                        return false;
                    }
                }

                //only add transactions newer than those already stored
                strSQL = @"insert into activity(tradeDate ,settlementDate ,IsPending ,accountName ,accountNumber ,transactionType ,typeDescription   ,transactionDescription ,symbolCusip ,quantity ,price ,cash ) " +
                         @"select tradeDate ,settlementDate ,IsPending ,accountName ,accountNumber ,transactionType ,typeDescription   ,transactionDescription ,symbolCusip ,quantity ,price ,cash " +
                         @" from tmpActivity where Date(tradeDate) > (select coalesce(max(Date(tradeDate)),0) from activity) ";
                // Only rows strictly newer than the newest stored trade date are kept. Example:
                // with 2024-03-15 already stored, file rows dated 2024-03-15 are not inserted and
                // rows dated 2024-03-16 are. On an empty table coalesce yields 0, and any date
                // text compares greater than an integer in SQLite, so every row goes in. Rows
                // whose tradeDate gives a null Date() fail the comparison and are dropped.
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to add new activity to permanent table: " + strSQL, false);
                    return false;
                }
                global.logActivity("inserted new transactions from activity import");

                //activity without a ticker belongs to cash
                strSQL = @"update activity set assetID = (select min(a.ID) from asset a join assetType atype on a.assetTypeID = atype.ID where class = 'Cash') " +
                         @"where  ifnull(symbolCusip,'') = '' and assetID is null";
                // Uses the lowest-ID asset whose type class is 'Cash'; with no such asset the
                // subquery is null and assetID stays null.
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to associate activity with no ticker to cash: " + strSQL, false);
                    return false;
                }

                // Links by symbol only for rows still without an asset; kept in a variable so the
                // same update can be rerun after new assets are inserted.
                string strSQLSymbolUpdate = @"UPDATE activity SET assetID = (SELECT ID FROM asset WHERE (activity.symbolCusip = asset.symbol)) " +
                                            @" WHERE EXISTS (SELECT * FROM asset WHERE (activity.symbolCusip = asset.symbol)) and assetID is null ";

                strSQL = strSQLSymbolUpdate;
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to associate assets using symbols:" + strSQL, false);
                    return false;
                }

                strSQL = strSQLSymbolUpdate;
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to associate assets using symbols: " + strSQL, false);
                    return false;
                }

                // CUSIP fallback for identifiers that matched no asset symbol.
                strSQL = @"UPDATE activity SET assetID = (SELECT ID FROM asset WHERE (activity.symbolCusip = asset.cusip)) " +
                         @" WHERE EXISTS (SELECT * FROM asset WHERE (activity.symbolCusip = asset.cusip)) and assetID is null ";
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to associate assets using cusips: " + strSQL, false);
                    return false;
                }

                //look up securities that are still unknown
                strSQL = "select distinct symbolCusip from activity where ifnull(symbolCusip,'') <> '' and assetID is null  ";
                // Each identifier still unmatched is looked up as an equity symbol; an asset row
                // is inserted only when getEquitySecurityType returns true, so identifiers it
                // cannot resolve stay unlinked without failing the save.
                DataTable dTable = globalHelper.getData(con, strSQL);
                if (globalHelper.tableHasData(dTable))
                {
                    foreach (DataRow row in dTable.Rows)
                    {
                        string symbolCusip = globalHelper.getDBStringValue(row["symbolCusip"]);
                        if (symbolCusip != "")
                        {
                            global.securityType mysec = new global.securityType();
                            mysec.symbol = symbolCusip;
                            securityDataRetrieval secDataRetrieval = new securityDataRetrieval();
                            if (secDataRetrieval.getEquitySecurityType(ref mysec))
                            {
                                strSQL = "insert into asset(symbol ,cusip ,name ,sector ,assetTypeID) " +
                                         "values(@symbol, @cusip ,@name ,@sector ,@assetTypeID)";
                                sqlArg.Clear();
                                // Null strings are stored as "" and the type as its enum int, as
                                // in savePositionInfo.
                                sqlArg.Add("@symbol", mysec.symbol ?? "");
                                sqlArg.Add("@cusip", mysec.CUSIP ?? "");
                                sqlArg.Add("@name", mysec.name ?? "");
                                sqlArg.Add("@sector", mysec.sector ?? "");
                                sqlArg.Add("@assetTypeID", (int)mysec.type);

                                sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);
                                if (!sqlResultBool)
                                {
                                    global.logError("saveActivityInfo:Unable to add new securities: " + strSQL, false);
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Rerun of the symbol link so activity picks up the assets just inserted.
                strSQL = strSQLSymbolUpdate;
                sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("saveActivityInfo:Unable to associate assets using symbols: " + strSQL, false);
                    return false;
                }

                // Adds one CASH holding row per account for pending trades already traded but not
                // yet settled on the latest holdings date, with assetID -1, price 1 and quantity,
                // cost, value and valueReported all equal to the summed cash. Example: pending
                // trades of -500 and -300 traded 2024-03-28, settling 2024-04-01, with holdings
                // date 2024-03-29, give one row with quantity -800. The query reads the whole
                // activity table, not only this file.
                if (hasPendingTrades)
                {
                    //add a cash adjustment to the holdings for trades not yet settled
                    strSQL = "insert into position(positionDate ,assetID ,securityNumber ,symbol ,cusip, assetName, accountName ,accountNumber ,quantity  ,price ,cost ,value ,unrealized ,accruedInterest, valueReported) " +
                             "select @positionDate, -1 ,'' ,'CASH' ,'' " +
                             "      ,'CASH ADJ:PENDING' ,accountName ,accountNumber ,sum(cash) " +
                             "      ,1 ,sum(cash) ,sum(cash) ,0 ,0 ,sum(cash) " +
                             "from activity where isPending = 1 and tradeDate <= @positionDate and settlementDate > @positionDate " +
                             "group by accountName,accountNumber ";
                    sqlArg.Clear();
                    // Relies on the holdings stage having set strPositionDateMax in this same
                    // import run.
                    sqlArg.Add("@positionDate", strPositionDateMax);

                    sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);
                    if (!sqlResultBool)
                    {
                        global.logError("saveActivityInfo:Unable to add cash adjustment for pending trades: " + strSQL, false);
                    }
                    else
                    {
                        global.logActivity("Added adjustment for pending trades in holdings for " + global.dbDateToMonthAndDay(strPositionDateMax));
                    }

                    // Links the new cash rows to existing accounts by number and broker; no
                    // accounts are created at this point.
                    strSQL = @"UPDATE position
                        SET accountID =
                        (SELECT ID
                        FROM account
                        WHERE (position.accountNumber = account.accountNumber) " +
                            $@" AND (account.brokerID = {(int)broker})) " +
                            @"WHERE EXISTS
                        (SELECT *
                        FROM account
                        WHERE (position.accountNumber = account.accountNumber) " +
                          $@"AND (account.brokerID = {(int)broker})) " +
                          @"AND position.accountID is null; ";

                    sqlResultBool = globalHelper.executeUpdate(con, strSQL);
                    if (!sqlResultBool)
                    {
                        global.logError("saveActivityInfo:Unable to update account references:" + strSQL, false);
                        return false;
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// One holdings row as parsed from the file. cost has no parsed column of its own and is
        /// kept equal to value minus unrealized by the two setters below.
        /// </summary>
        class position
        {
            /// <summary>
            /// YYYY-MM-DD text from getDateStringFromFileData, or "" when the file value had no
            /// slashes.
            /// </summary>
            public string positionDate
                {
                    get { return _positionDate; }
                    set { _positionDate = value; }
                
            }
            public string secNumber
            {
                get { return _secNumber; }
                set { _secNumber = value; }
            }
            public string symbol
            {
                get { return _symbol; }
                set { _symbol = value; }
            }
            public string CUSIP
            {
                get { return _CUSIP; }
                set { _CUSIP = value; }
            }


            public string description
            {
                get { return _description; }
                set { _description = value; }
            }

            public string accountName
            {
                get { return _accountName; }
                set { _accountName = value; }
            }
            public string accountNumber
            {
                get { return _accountNumber; }
                set { _accountNumber = value; }
            }

            public double quantity
            {
                get { return _quantity; }
                set { _quantity = value; }
            }
            public double price
            {
                get { return _price; }
                set { _price = value; }
            }
            public double cost
            {
                get { return _cost; }
                set { _cost = value; }
            }

            /// <summary>
            /// Setting value recomputes cost from the current unrealized, and setting unrealized
            /// does the same, so whichever is set last leaves cost right. Example: value 1000 then
            /// unrealized 250 gives cost 750.
            /// </summary>
            public double value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                    _cost = _value - _unrealized;
                }
            }
            /// <summary>
            /// See value: cost is recomputed here as well, so the initializer's order of value and
            /// unrealized does not matter.
            /// </summary>
            public double unrealized
            {
                get
                {
                    return _unrealized;
                }
                set
                {
                    _unrealized = value;
                    _cost = _value - _unrealized;
                }
            }
            /// <summary>
            /// Parsed from column 15 of the holdings file and stored unchanged.
            /// </summary>
            public double accruedInterest
            {
                get { return _accruedInterest; }
                set { _accruedInterest = value; }
            }

            //date as db formated YYYY-MM-DD
            string _positionDate = "";
            string _secNumber = "";
            //primary identifier
            string _symbol = "";
            // secondary identifier
            string _CUSIP = "";
            //descriptive but not primary
            string _description = "";
            //account the position is held in
            string _accountName = "";
            //numeric identifier returned by broker
            string _accountNumber = "";
            //number of shares
            double _quantity = 0;
            //current price
            double _price = 0;
            //value less unrealized gain
            double _cost = 0;
            /// <summary>
            /// Market value parsed from the file; the cost property is derived from it.
            /// </summary>
            double _value = 0;
            /// <summary>
            /// Unrealized gain parsed from the file; the cost property is derived from it.
            /// </summary>
            double _unrealized = 0;
            double _accruedInterest = 0;
        }

        /// <summary>
        /// One activity row as parsed from the file. Its type and description fields are rewritten
        /// in place by saveActivityInfo before the row is staged.
        /// </summary>
        class activity
        {
            public string tradeDate
            {
                get { return _tradeDate; }
                set { _tradeDate = value; }
            }
            public string settlementDate
            {
                get { return _settlementDate; }
                set { _settlementDate = value; }
            }
            /// <summary>
            /// 1 for a pending row and 0 otherwise, as set by importActivity; stored in the
            /// IsPending column and summed into the cash adjustment when 1.
            /// </summary>
            public long isPending
            {
                get { return _isPending; }
                set { _isPending = value; }
            }
            public string accountName
            {
                get { return _accountName; }
                set { _accountName = value; }
            }
            public string accountNumber
            {
                get { return _accountNumber; }
                set { _accountNumber = value; }
            }
            /// <summary>
            /// Holds the broker's type until saveActivityInfo maps some values onto common ones
            /// such as FundTransfers or DividendAndInterest.
            /// </summary>
            public string transactionType
            {
                get { return _transactionType; }
                set { _transactionType = value; }
            }
            public string typeDescription
            {
                get { return _typeDescription; }
                set { _typeDescription = value; }
            }
            public string transactionDescription
            {
                get { return _transactionDescription; }
                set { _transactionDescription = value; }
            }
            public string symbolCusip
            {
                get { return _symbolCusip; }
                set { _symbolCusip = value; }
            }

            public double quantity
            {
                get { return _quantity; }
                set { _quantity = value; }
            }
            public double price
            {
                get { return _price; }
                set { _price = value; }
            }

            public double cash
            {
                get { return _cash; }
                set { _cash = value; }
            }


            //date as db formated YYYY-MM-DD
            string _tradeDate = "";
            //date as db formated YYYY-MM-DD
            string _settlementDate = "";
            /// <summary>
            /// Backs isPending: 1 when the file marked the row pending, otherwise 0.
            /// </summary>
            long _isPending = 0;
            //account the position is held in
            string _accountName = "";
            //numeric identifier returned by broker
            string _accountNumber = "";
            //This is the broker's description of the activity type
            string _transactionType = "";
            /// <summary>
            /// Type description with "Pending " removed at parse time; may later be replaced with
            /// values such as Contribution, Dividend or Stock Dividend.
            /// </summary>
            string _typeDescription = "";
            /// <summary>
            /// Free-text description; for foreign dividends, tax withholdings and ADR fees the
            /// original type description is prefixed to it with a colon.
            /// </summary>
            string _transactionDescription = "";
            /// <summary>
            /// One column holding either a ticker or a CUSIP; saveActivityInfo strips its spaces
            /// and matches it against both asset.symbol and asset.cusip.
            /// </summary>
            string _symbolCusip = "";
            //number of shares
            double _quantity = 0;
            //current price
            double _price = 0;
            //if affects cash, the net amount
            double _cash = 0;

        }
    }
}
