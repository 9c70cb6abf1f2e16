/*
 * Imports an investment statement file (the .qfx file filter) into the SQLite investment database,
 * one stage per call. initializeImport reads the chosen file's text. processNextImportStage then
 * cleans and parses that text into one shared XmlDocument. From it, the stages read and save
 * securities, brokerage accounts, trades and positions, then run cost calculation, position
 * processing, analysis and file cleanup. The order matters: assets must be stored before trades
 * are linked to them by CUSIP, and saveAccounts must set m_broker before saveXmlPositions matches
 * positions to accounts. Every XML lookup goes through getElement, which turns a list of tag names
 * into a relative XPath query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace Caldelix
{

    /* usage
     an xml document has nodes, a root and child nodes
     each child node may have one or more child nodes
     it may also have an inner text value
     going through all the nodes may be time consuming to find what you are looking for
     so you may request a list of nodes by the path defined as a tag name

     */
    internal class xmlImporter : dataImporter
    {

        /// <summary>
        /// Raw text of the first selected file, set by initializeImport and read once by the
        /// cleaning stage.
        /// </summary>
        string m_strOrig = "";
        /// <summary>
        /// Cleaned text returned by xmlClean.doClean; stage 3 parses it into the shared document.
        /// </summary>
        string m_strClean = "";
        /// <summary>
        /// Parsed document shared by getAssets, saveAccounts, getXmlTransactions and
        /// getXmlPositions. It stays empty until stage 3 loads it, so those readers would find no
        /// nodes if run earlier.
        /// </summary>
        XmlDocument xml = new XmlDocument();
        /// <summary>
        /// Broker of the first account in the file. saveAccounts sets it at stage 9 and
        /// saveXmlPositions uses it at stage 17 to match positions to account rows. It stays
        /// unknown when the file lists no accounts.
        /// </summary>
        databaseInvestment.brokerEnum m_broker = databaseInvestment.brokerEnum.unknown;
        /// <summary>
        /// Trades parsed at stage 11 and saved at stage 13.
        /// </summary>
        private List<xmlActivity> m_aryActivity = new List<xmlActivity>();
        /// <summary>
        /// Positions parsed at stage 15; stages 19 and 21 read only the first entry's cost and
        /// date.
        /// </summary>
        private List<xmlPosition> m_aryPosition = new List<xmlPosition>();
        /// <summary>
        /// Shared parameter bag. Every parameterised statement first replaces it with a fresh
        /// dictionary, so names added for one statement never carry into the next.
        /// </summary>
        private Dictionary<string, object> dbParam = globalHelper.newDBParameter();
        /// <summary>
        /// Securities from the file keyed by CUSIP, filled at stage 5. saveAssets removes the
        /// already stored ones from this same dictionary object, so after stage 7 it holds only
        /// securities that were new.
        /// </summary>
        private Dictionary<string, xmlAsset> colAsset = new Dictionary<string, xmlAsset>();

        /// <summary>
        /// Hands the database to the base importer; per-import setup happens in initializeImport.
        /// </summary>
        public xmlImporter(databaseInvestment theDB) : base(theDB)
        {
        }

        /// <summary>
        /// Restricts the file dialog to files with the .qfx extension.
        /// </summary>
        public override string fileDialogFilter()
        {
            return "Quicken (*.qfx)|*.qfx";
        }



        /// <summary>
        /// Runs base setup, tags the window header, asks for a file and loads the first chosen file
        /// into m_strOrig. It returns false, which ends the import before any stage runs, when base
        /// setup or getFileToImport returns false.
        /// </summary>
        public override bool initializeImport()
        {
            // Nothing in this class is prepared when the base refuses, so the method returns at
            // once.
            if(!base.initializeImport()) { return false; }
            strStageDescription = "starting file import...";
            // The ?. keeps a null header from throwing; in that case the header becomes just the
            // appended suffix.
            winImport.Header = winImport.Header?.ToString() + " (Quicken files)";
            if (getFileToImport())
            {
                // Only aryFileName[0] is read; any further selected names are not used by this
                // method.
                m_strOrig = System.IO.File.ReadAllText(aryFileName[0]);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Runs one stage per call and advances intStage by one after each stage that does not end
        /// the run. Even stages 0 to 22 only set strStageDescription, so a step's status text is in
        /// place one call before the odd stage that does the work. A true result ends the run,
        /// either after stage 24 succeeds or at the first failed step, and intStage is then left on
        /// that stage.
        /// </summary>
        public override bool  processNextImportStage()
        {
            //return bool true means stop the incremental loop, false means more stages exists
            switch (intStage)
            {
                case 0:
                    //first stage-set up your data collections
                    strStageDescription = "Cleaning xml data...";
                    break;

                case 1:
                    //process the cleaning to correct the ill-formed xml
                    xmlClean cleaner = new xmlClean();
                    // doClean returns an error flag and the cleaned text as a tuple; on error the
                    // run ends before any parsing.
                    bool blnError = false;
                    (blnError, m_strClean) = cleaner.doClean(m_strOrig);
                    if (blnError)
                    {
                        @global.logError("unable to clean ill-formed xml",false);
                        strStageDescription = "Import failed: error cleaning xml data...";
                        return true;
                    }
                    break;

                case 2:
                    strStageDescription = "parsing cleansed xml data...";
                    break;

                case 3:
                    try
                    {
                        // LoadXml replaces whatever the shared document held. A parse failure logs
                        // the message with its line and column and ends the run.
                        xml.LoadXml(m_strClean);
                    }
                    catch (XmlException xmle)
                    {
                        @global.logError(string.Format("{0}:the xml could not be parsed, error: {1} :" +
                            "on line {2} :position:{3}",
                            "processNextImportStage",
                            xmle.Message,
                            xmle.LineNumber,
                            xmle.LinePosition
                            ), xmle);
                        return true;
                    }
                    @global.logActivity("xml data successfully parsed");
                    break;

                case 4:
                    strStageDescription = "parsing xml investment info...";
                    break;

                case 5:
                    // Replaces the initial empty dictionary with the securities read from the
                    // file. This stage cannot end the run; an empty result leaves stage 7 with
                    // nothing to insert.
                    colAsset = getAssets();
                    break;

                case 6:
                    strStageDescription = "saving info for new investments...";
                    break;

                case 7:
                    // Assets must exist before stage 13, because saveXmlTransactions links each
                    // non-bank trade to an asset row by CUSIP and skips trades that find none.
                    if (!saveAssets(colAsset))
                    {
                        @global.logError("processNextImportStage:error saving new imported investments",false);
                        return true;
                    }
                    break;

                case 8:
                    strStageDescription = "saving info for new brokerage accounts...";
                    break;

                case 9:
                    // Besides inserting new accounts, saveAccounts sets m_broker, which stage 17
                    // needs when it fills account IDs on positions.
                    if (!saveAccounts())
                    {
                        @global.logError("processNextImportStage:error saving new brokerage accounts",false);
                        return true;
                    }
                    break;

                case 10:
                    strStageDescription = "parsing xml activity info...";
                    break;

                case 11:
                    // getXmlTransactions returns null only after catching an exception, and then
                    // the run ends without saving any trades. An empty list continues normally.
                    m_aryActivity = getXmlTransactions();
                    if (m_aryActivity == null)
                    {
                        return true;
                    }
                    break;

                case 12:
                    strStageDescription = "saving activity...";
                    break;

                case 13:
                    if (!saveXmlTransactions(m_aryActivity))
                    {
                        @global.logError("processNextImportStage:error saving new transactions", false);
                        return true;
                    }
                    break;

                case 14:
                    strStageDescription = "parsing xml position info...";
                    break;

                case 15:
                    // getXmlPositions never returns null. On an exception it returns the positions
                    // read so far, so a partly read file still goes on to saving.
                    m_aryPosition = getXmlPositions();
                    if (m_aryPosition.Count > 0)
                    {
                        @global.logActivity(string.Format("{0} positions found in xml file" ,m_aryPosition.Count));
                    }
                    else { 
                        @global.logActivity("no positions found in xml file");
                    }
                    break;

                case 16:
                    strStageDescription = "saving positions...";
                    break;

                case 17:
                    // An empty list is not a failure here: saveXmlPositions logs it and returns
                    // true.
                    if (!saveXmlPositions(m_aryPosition))
                    {
                        @global.logError("processNextImportStage:error saving new positions", false);
                        return true;
                    }
                    break;

                case 18:
                    strStageDescription = "calculating cost on new positions...";
                    break;

                case 19:
                    // Only the first position's cost is checked. Because getXmlPositions leaves
                    // unrealized null, that cost is empty exactly when the file gave no readable
                    // AVGCOSTBASIS for that position.
                    if (m_aryPosition.Count>0) {
                        if (!m_aryPosition[0].cost.HasValue)
                        {
                            // The first position's date stands for the whole set; the cost
                            // calculation is asked for that single date.
                            if (!theAppDB.calcPositionCost(m_aryPosition[0].positionDate, false))
                            {
                                @global.logError("processNextImportStage:error calculating cost on new positions", false);
                                return true;
                            }
                        }
                    }
                    break;

                case 20:
                    strStageDescription = "processing new positions...";
                    break;

                case 21:
                    // Skipped when no positions were read; otherwise the first position's date
                    // again stands for all positions.
                    if (m_aryPosition.Count>0)  {
                        //process flags for cost empty, asset class changed, account changed, unrealized change
                        if (!processPositions(m_aryPosition[0].positionDate))
                        {
                            @global.logError("processNextImportStage:error processing new positions", false);
                            return true;
                        }
                    }
                    break;

                case 22:
                    strStageDescription = "Analyzing imported data...";
                    break;

                case 23:
                    // A failed analysis ends the run with a status message instead of a log entry
                    // from this method.
                    if (!performImportAnalysis())
                    {
                        strStageDescription = "An error occurred performing the analysis.";
                        return true;
                    }
                    break;

                // Final stage. It returns true on every path, so the run ends here whether or not
                // the imported file could be deleted.
                case 24:
                    //cleanup the temp files created in processing the import
                    if (!cleanUpImportFile(aryFileName[0], "quicken file"))
                    {
                        // A failed delete is only logged; the refresh time and the success text
                        // are still set.
                        @global.logError("The xml file could not be deleted", false);
                    }

                    // The local time of completion is recorded as the database refresh time.
                    theAppDB.refreshDateTime = DateTime.Now;
                    strStageDescription = "Import completed successfully.";
                    return true;

                // Any intStage outside 0 to 24 is logged and ends the run.
                default:
                    @global.logError(string.Format("{0}:unsupported import stage number:{1}",
                        "processNextImportStage",
                        intStage), false);
                    return true;

            }
            //move on to the next stage
            intStage = intStage + 1;
            return false;    //more processing needed
        }


        /// <summary>
        /// Maps a BROKERID value to a broker using its last two dot-separated labels, compared in
        /// lower case. For example "a.b.com" gives "b.com", which the switch then looks up. An
        /// unlisted domain, or a value without a dot such as an empty string (Split gives one
        /// part), gives unknown.
        /// </summary>
        private databaseInvestment.brokerEnum xmlBrokerToID(string xmlBrokerID)
        {
            string[] arr;
            arr = xmlBrokerID.Split(".");
            string theBroker;
            if (arr.Length > 1)
            {
                // Only the final two labels are joined, so any labels in front of a listed domain
                // do not affect the match.
                theBroker = arr[arr.Length - 2] + "." + arr[arr.Length - 1];
                switch (theBroker.ToLower())
                {
                    case "ml.com":
                        return databaseInvestment.brokerEnum.Merrill;
                    case "morganstanley.com":
                        return databaseInvestment.brokerEnum.MorganStanley;
                    case "fidelity.com":
                        return databaseInvestment.brokerEnum.Fidelity;
                    case "ameritrade.com":
                        return databaseInvestment.brokerEnum.TdAmeritrade;
                    default:
                        return databaseInvestment.brokerEnum.unknown;
                }
            }
            return databaseInvestment.brokerEnum.unknown;
        }

        /// <summary>
        /// Reads the account number and broker of each statement in the file, drops the pairs that
        /// already exist in the account table and inserts the rest with a blank account name. It
        /// returns false when the database cannot be opened or an insert fails. A file with no
        /// statements returns true and leaves m_broker unchanged.
        /// </summary>
        private bool saveAccounts()
        {
            // Selects the statement list element; its children are the per-account statements read
            // below.
            XmlNodeList aryNode = getElement(xml, new string[] { "OFX", "INVSTMTMSGSRSV1" }, false);

            List<accountStruct> aryAccount = new List<accountStruct>();
            // One connection serves the lookup and every insert in this method and is disposed
            // when the method returns.
            using (SQLiteConnection dbConn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (dbConn == null)
                {
                    @global.logError("saveAccounts:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), true);
                    return false;
                }

                XmlNodeList aryBroker;
                XmlNodeList aryAcct;
                // A missing or empty statement list skips all work and falls through to the true
                // result.
                if (aryNode != null && aryNode.Count > 0)
                {
                    // Only the first matching statement list is read, and each of its children is
                    // taken as one account.
                    for (int i = 0; i < aryNode.Item(0).ChildNodes.Count; i++)
                    {
                        XmlNode node = aryNode.Item(0).ChildNodes[i];
                        // Each statement is expected to hold INVSTMTRS/INVACCTFROM with ACCTID and
                        // BROKERID. Item(0) is null when either element is missing, and reading
                        // InnerText from it throws; this method has no catch.
                        aryAcct = getElement(node, new string[] { "INVSTMTRS", "INVACCTFROM", "ACCTID" });
                        string strAccountNo = aryAcct.Item(0).InnerText ?? "";

                        aryBroker = getElement(node, new string[] { "INVSTMTRS", "INVACCTFROM", "BROKERID" });
                        // The broker is worked out for every statement, but only the first
                        // statement's broker is kept in m_broker below.
                        databaseInvestment.brokerEnum brokerID = xmlBrokerToID(aryBroker.Item(0).InnerText ?? "");

                        // dbID stays 0 for imported entries; only rows read from the database
                        // carry a real ID.
                        aryAccount.Add(new accountStruct() { strNumber = strAccountNo, brokerIdRaw = (int)brokerID, dbID = 0 });
                    }
                    // A statement list with no children yields no accounts; this is logged as
                    // activity and counts as success.
                    if (aryAccount.Count < 1)
                    {
                        @global.logActivity("saveAccounts:no brokerage accounts found in xml file");
                        return true;
                    }
                    // Taken from the first account only, so in a file that mixes brokers the first
                    // account's broker is used for every position's account match at stage 17.
                    m_broker = (databaseInvestment.brokerEnum)aryAccount[0].brokerIdRaw;

                    // All stored accounts are loaded so the comparison runs in memory.
                    strSQL = "select ID ,accountNumber ,brokerID from account";
                    DataTable dt = globalHelper.getData(dbConn, strSQL);
                    List<accountStruct> aryDBAccount = new List<accountStruct> { };
                    // An empty account table leaves aryDBAccount empty, so every imported account
                    // is inserted.
                    if (globalHelper.tableHasData(dt))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            aryDBAccount.Add(new accountStruct()
                            {
                                strNumber = globalHelper.getDBStringValue(dr["accountNumber"]),
                                brokerIdRaw = globalHelper.getDBIntValue(dr["brokerID"]),
                                dbID = globalHelper.getDBIntValue(dr["ID"])
                            });
                        }
                    }

                    //now find items that exist in the import but not the database
                    foreach (accountStruct dbAcct in aryDBAccount)
                    {
                        // An account counts as stored only when both number and broker match. When
                        // nothing matches, Find returns a default struct with a null number. No
                        // imported entry equals it, since their numbers come from InnerText or "",
                        // so this Remove removes nothing.
                        aryAccount.Remove(aryAccount.Find(a => a.strNumber == dbAcct.strNumber && a.brokerIdRaw == dbAcct.brokerIdRaw));
                    }

                    // Whatever is left after the removals is new to the database.
                    if (aryAccount.Count > 0)
                    {
                        //now add the new one(s)
                        strSQL = @"insert into account(accountNumber ,accountName ,brokerID) values(" +
                            "@accountNumber ,'' ,@brokerID)";

                        foreach (accountStruct accountItem in aryAccount)
                        {
                            // A fresh bag per insert keeps the two parameter names from being
                            // added twice to one dictionary.
                            dbParam = globalHelper.newDBParameter();
                            dbParam.Add("@accountNumber", accountItem.strNumber);
                            dbParam.Add("@brokerID", accountItem.brokerIdRaw);
                            // The first failed insert ends the loop and the method with false.
                            sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                            if (!sqlResultBool)
                            {
                                @global.logError("saveAccounts:Unable to add new investment account:" + accountItem.strNumber,false);
                                return false;
                            }
                        }
                        @global.logActivity(string.Format("added {0} new brokerage accounts." ,aryAccount.Count));
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Builds one position from each INVPOS found under a statement's INVPOSLIST. Each position
        /// gets that statement's DTASOF date, and its ACCTID serves as both account name and
        /// account number. Quantity, price and value default to 0 when absent or unreadable, while
        /// cost stays null unless AVGCOSTBASIS parses. On an exception the error is logged and the
        /// positions gathered so far are returned.
        /// </summary>
        private List<xmlPosition> getXmlPositions()
        {
            List<xmlPosition> thePositions = new List<xmlPosition>();
            try
            {
                XmlNodeList aryNode = getElement(xml, new string[] { "OFX", "INVSTMTMSGSRSV1" }, false);
                

                if (aryNode != null)
                {
                    if (aryNode.Count > 0)
                    {
                        // Each child of the first statement list is one account's statement.
                        for (int i = 0; i < aryNode.Item(0).ChildNodes.Count; i++)
                        {
                            XmlNode node = aryNode.Item(0).ChildNodes[i];

                            // A statement without ACCTID makes Item(0) null and InnerText throw,
                            // which the catch below turns into a partial result.
                            XmlNodeList aryAcct = getElement(node, new string[] { "INVSTMTRS", "INVACCTFROM", "ACCTID" });
                            string strAccountNo = aryAcct.Item(0).InnerText ?? "";

                            XmlNodeList aryDate = getElement(node, new string[] { "INVSTMTRS", "DTASOF" });
                            string strDate = aryDate.Item(0).InnerText ?? "";
                            // DTASOF is cut to its date part, so YYYYMMDDhhmmss gives YYYY-MM-DD.
                            // A value shorter than eight characters gives null, and then the whole
                            // statement is skipped with an error.
                            string strDBDate = xmlValueToDBDate(strDate);
                            if (strDBDate == null)
                            {
                                @global.logError("error:Cannot obtain position date:" + node.InnerXml, false);
                                continue;
                            }

                            // Only the first INVPOSLIST per statement is read; each of its
                            // children wraps one INVPOS.
                            XmlNodeList aryPosition = getElement(node, new string[] { "INVSTMTRS", "INVPOSLIST" }, true);
                            if (aryPosition != null)
                            {
                                if (aryPosition.Count > 0)
                                {
                                    for (int j = 0; j < aryPosition.Item(0).ChildNodes.Count; j++)
                                    {
                                        XmlNode position = aryPosition.Item(0).ChildNodes[j];

                                        string strSymbol = "";
                                        string strCusip = "";
                                        double dblValue = 0;
                                        double dblQty = 0;
                                        double dblPrice = 0;
                                        // Nullable so that a missing cost reaches the database as
                                        // NULL rather than 0.
                                        double? dblCost = null;

                                        // A position element without an INVPOS child adds no
                                        // position.
                                        XmlNodeList aryInvest = getElement(position, new string[] { "INVPOS" }, false);
                                        if (aryInvest != null)
                                        {
                                            if (aryInvest.Count > 0)
                                            { 
                                                // Children are matched by exact element name.
                                                // Unlisted elements are ignored, and when a name
                                                // repeats the last one wins.
                                                for (int k = 0; k < aryInvest.Item(0).ChildNodes.Count; k++)
                                                {
                                                    XmlNode investItem = aryInvest.Item(0).ChildNodes[k];
                                                    switch (investItem.Name)
                                                    {
                                                        case "MKTVAL":
                                                            // anyToDouble returns null for unreadable text, and
                                                            // the ?? turns that into 0 for the required numbers.
                                                            dblValue = @global.anyToDouble(investItem.InnerText) ?? 0;
                                                            break;
                                                        case "UNITS":
                                                            dblQty = @global.anyToDouble(investItem.InnerText) ?? 0;
                                                            break;
                                                        case "UNITPRICE":
                                                            dblPrice = @global.anyToDouble(investItem.InnerText) ?? 0;
                                                            break;
                                                        case "AVGCOSTBASIS":
                                                            // No ?? here, so an unreadable cost basis stays null
                                                            // and later counts as a missing cost.
                                                            dblCost = @global.anyToDouble(investItem.InnerText);
                                                            break;
                                                        // SECID is split by its type: a CUSIP type fills
                                                        // strCusip, and any other type fills strSymbol. If
                                                        // either UNIQUEID or UNIQUEIDTYPE is missing,
                                                        // neither value is set.
                                                        case "SECID":
                                                            XmlNode nUniqueID = null;
                                                            XmlNode nUniqueIDType = null;
                                                            for (int l = 0; l < investItem.ChildNodes.Count; l++)
                                                            {
                                                                XmlNode node1 = investItem.ChildNodes[l];
                                                                if (node1.Name == "UNIQUEID")
                                                                {
                                                                    nUniqueID = node1;
                                                                }
                                                                if (node1.Name == "UNIQUEIDTYPE")
                                                                {
                                                                    nUniqueIDType = node1;
                                                                }
                                                            }
                                                            if (nUniqueID != null && nUniqueIDType != null)
                                                            {
                                                                if (nUniqueIDType.InnerText == "CUSIP")
                                                                {
                                                                    strCusip = nUniqueID.InnerText;
                                                                }
                                                                else
                                                                {
                                                                    strSymbol = nUniqueID.InnerText;
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }

                                                //create xmlPosition entry
                                                xmlPosition pos = new xmlPosition()
                                                {
                                                    positionDate = strDBDate,
                                                    secNumber = "",
                                                    symbol = strSymbol,
                                                    CUSIP = strCusip,
                                                    description = "",
                                                    accountName = strAccountNo,
                                                    accountNumber = strAccountNo,
                                                    quantity = dblQty,
                                                    price = dblPrice,
                                                    cost = dblCost,
                                                    value = dblValue,
                                                    unrealized = null,
                                                    accruedInterest = null
                                                };
                                                // The position is added once all INVPOS children are
                                                // read, so whichever identifier and numbers were
                                                // found go in together.
                                                thePositions.Add(pos);
                                            }//if aryInvest has items
                                        }//if aryInvest was found
                                    }//for loop through position nodes
                                }//ifposition Node count
                            }//if positions node found
                        }//for loop infindiual account statements
                    }//if non-zero records in account statements node
                }//if account statement was found
                return thePositions;
            }
            catch (Exception m)
            {
                // The partial list returned here looks the same to stage 15 as a full read, apart
                // from the logged error.
                @global.logError("getXmlPositions",m);
                return thePositions;
            }

        }

        /// <summary>
        /// Replaces the stored positions for the first position's date with the given list, then
        /// derives related data. It deletes activity summaries from that date on, clears the
        /// month's processed flag, links positions to assets by CUSIP, flags missing costs and
        /// links positions to accounts. Any failed step returns false, and so does any caught
        /// exception. An empty list is logged and returns true without changing rows.
        /// </summary>
        private bool saveXmlPositions(List<xmlPosition> thePositions)
        {
            try
            {
                using (SQLiteConnection dbConn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
                {
                    if (dbConn == null)
                    {
                        @global.logError("saveXmlPositions:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), true);
                        return false;
                    }

                    // This check comes after the connection opens, so an unopenable database fails
                    // even when there is nothing to save.
                    if (thePositions.Count < 1)
                    {
                        @global.logError("saveXmlPositions:no positions found in the xml position array", false);
                        return true;
                    }

                    //clean out old stuff
                    strSQL = "delete from position where positionDate = @positionDate";
                    // Deleting by date first makes a repeated import of the same statement date
                    // replace its positions rather than duplicate them.
                    dbParam = globalHelper.newDBParameter();
                    dbParam.Add("@positionDate", thePositions[0].positionDate);
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to remove old positions: " + strSQL, false);
                        return false;
                    }

                    // Summaries on or after the position date are removed. The dates are compared
                    // as text, and YYYY-MM-DD text sorts in date order.
                    strSQL = "delete from activitySummary where tradeDate >= @positionDate ";
                    dbParam = globalHelper.newDBParameter();
                    dbParam.Add("@positionDate", thePositions[0].positionDate);
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to delete activity summary records:" + strSQL, true);
                        return false;
                    }
                    @global.logActivity("removing activity summaries through " + thePositions[0].positionDate + ".");

                    // Counts inserted rows for the log line after the loop.
                    int intItems = 0;
                    foreach (xmlPosition position in thePositions)
                    {
                        // A double? without a value boxes to null, which getOptionalOrNull turns
                        // into DBNull so the column gets NULL. Cost is read through its getter, so
                        // it may be derived from value and unrealized.
                        object theCost = getOptionalOrNull(position.cost);
                        object theUnrealized = getOptionalOrNull(position.unrealized);
                        object theAccruedInterest = getOptionalOrNull(position.accruedInterest);
                        // Accrued interest is written as 0 rather than NULL when absent.
                        // getXmlPositions never sets it, so every row from this importer gets 0.
                        if (theAccruedInterest==System.DBNull.Value) { theAccruedInterest = 0; }

                        strSQL = "insert into position" +
                            "(positionDate ,securityNumber ,symbol ,cusip, assetName, accountName ,accountNumber "+
                    ",quantity  ,price ,cost ,value ,unrealized ,accruedInterest)  " +
                    "values(@positionDate ,@securityNumber ,@symbol ,@cusip" +
                    " ,@assetName ,@accountName ,@accountNumber ,@quantity" +
                    " ,@price ,@cost ,@value ,@unrealized ,@accrueInterest )";
                        // The placeholder is spelled @accrueInterest in both the SQL and this bag,
                        // so the two must change together.
                        dbParam = globalHelper.newDBParameter();
                        dbParam.Add("@positionDate", position.positionDate);
                        dbParam.Add("@securityNumber", position.secNumber);
                        dbParam.Add("@symbol", position.symbol);
                        dbParam.Add("@cusip", position.CUSIP);
                        dbParam.Add("@assetName", position.description);
                        dbParam.Add("@accountName", position.accountName);
                        dbParam.Add("@accountNumber", position.accountNumber);
                        dbParam.Add("@quantity", position.quantity);
                        dbParam.Add("@price", position.price);
                        dbParam.Add("@value", position.value);
                        dbParam.Add("@cost", theCost);
                        dbParam.Add("@unrealized", theUnrealized);
                        dbParam.Add("@accrueInterest", theAccruedInterest);

                        sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                        if (!sqlResultBool)
                        {
                            @global.logError("saveXmlPositions:Unable to add new positions: " + strSQL,false);
                            return false;
                        }
                        intItems++;
                    }
                    // When this line is reached every position was inserted, so intItems equals
                    // the list length.
                    @global.logActivity(string.Format("added {0} positions for {1}", intItems, @global.dbDateToMonthAndDay(thePositions[0].positionDate)));

                    //flag the item to be reprocessed
                    string[] theParts = thePositions[0].positionDate.Split("-");
                    // The date is split on '-', so YYYY-MM-DD gives year YYYY and month MM.
                    // strftime returns zero-padded text, so a month such as 01 matches the
                    // two-character part as text.
                    strSQL = @"update activitySummary set isMonthlyProcessed = null where strftime('%Y',tradeDate) = @year
                           and strftime('%m',tradeDate) = @month";
                    dbParam = globalHelper.newDBParameter();
                    dbParam.Add("@year", theParts[0]);
                    dbParam.Add("@month", theParts[1]);
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to update processing flag: " + strSQL,false);
                        return false;
                    }

                    //assign assetID for any newly added positions based on cusip - match cusip
                    strSQL = @"
       UPDATE position
       SET assetID = (SELECT ID
                     FROM asset
                    WHERE (position.cusip = asset.cusip))
       WHERE EXISTS(SELECT*
                     FROM asset
                     WHERE (position.cusip = asset.cusip))
       AND position.assetID is null;
        ";
                    // Fills assetID by CUSIP only on positions that still lack one, across all
                    // dates and not just this import's date. Positions whose CUSIP has no asset
                    // keep a null assetID.
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to update assetID for new positions: " + strSQL, false);
                        return false;
                    }

                    //assign flag for cost empty
                    strSQL = @"
        UPDATE position
        SET flagCostEmpty = 1
        WHERE cost is null
        AND positionDate = @positionDate
        and assetID not in (select ID from asset where assetTypeID in (select ID from assetType where class= 'Cash'));
        ";
                    // Flags this date's positions that have no cost, leaving out assets of the
                    // Cash class. A position whose assetID is still null makes NOT IN evaluate to
                    // NULL, so that position is not flagged.
                    dbParam = globalHelper.newDBParameter();
                    dbParam.Add("@positionDate", thePositions[0].positionDate);
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to update empty cost flag for new positions:" + strSQL, false);
                        return false;
                    }

                    //assign account ID based on brokerage account number
                    strSQL = "UPDATE position SET accountID = (SELECT ID" +
               "                FROM account" +
               "                WHERE (position.accountNumber = account.accountNumber) " +
               string.Format("                 AND (account.brokerID = {0})) ",(int)m_broker)+
               "WHERE EXISTS (SELECT *" +
               "               FROM account" +
               "               WHERE (position.accountNumber = account.accountNumber) " +
               string.Format("                AND (account.brokerID = {0})) ",(int)m_broker) +
               "AND position.accountID is null; ";
                    // m_broker is written into the SQL text as its integer value, so this step
                    // relies on saveAccounts having run. Only positions without an accountID are
                    // filled, matched on account number and broker together.
                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXmlPositions:Unable to update account references: " + strSQL, false);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception m)
            {
                @global.logError("saveXmlPositions",m);
                return false;
            }
        }

        /// <summary>
        /// Reads every trade of every account in the file. It keeps only trades with a readable
        /// trade date that are newer than the account's latest stored trade. An exception is
        /// logged, and null is returned so that none of the trades are saved.
        /// </summary>
        private List<xmlActivity> getXmlTransactions()
        {
            //get the activity from the import file
            List<xmlActivity> aryXmlActivity = new List<xmlActivity>();
            // Counts every trade with a usable date, including those later dropped as already
            // stored, so the logged count means trades found, not trades kept.
            int activityCount=0;
            try
            {
                // Latest stored trade date per account as a YYYYMMDD number. A database error
                // yields an empty or partial dictionary, and the affected accounts then treat all
                // their dated trades as new.
                Dictionary<string, Int64> maxDateByAccount = getMaxActivityDateByAccount();

                // Each child of this statement list is one account's statement; only the first
                // matching list is read.
                XmlNodeList arySMR = getElement(xml, new string[] { "OFX", "INVSTMTMSGSRSV1" }, false);

                if (arySMR != null)
                {
                    if (arySMR.Count > 0)
                    {
                        //for each account in the file
                        for (int i = 0; i < arySMR.Item(0).ChildNodes.Count; i++)
                        {
                            XmlNode nSMR = arySMR.Item(0).ChildNodes[i];
                            // The statement's ACCTID is stamped on every trade read from it. A
                            // missing ACCTID throws, and the catch then returns null.
                            XmlNodeList aryAcct = getElement(nSMR, new string[] { "INVSTMTRS", "INVACCTFROM", "ACCTID" });
                            string strAccountNo = aryAcct.Item(0).InnerText ?? "";

                            //create a list of transactions for that account
                            XmlNodeList aryTrans = getElement(nSMR, new string[] { "INVSTMTRS", "INVTRANLIST" }, true);

                            if (aryTrans != null)
                            {
                                if (aryTrans.Count > 0)
                                {
                                    //now build a list of transactions
                                    for (int j = 0; j < aryTrans.Item(0).ChildNodes.Count; j++)
                                    {
                                        XmlNode nTrans = aryTrans.Item(0).ChildNodes[j];
                                        // The period bounds sit in INVTRANLIST alongside the
                                        // trades, so they are skipped by name.
                                        if (nTrans.Name == "DTSTART" || nTrans.Name == "DTEND")
                                        {
                                            //ignore this pass - period dates not needed
                                        }
                                        else
                                        {
                                            // The element name, such as BUYSTOCK or INVBANKTRAN,
                                            // becomes the transaction type that
                                            // saveXmlTransactions maps to its own categories.
                                            string strTransType = nTrans.Name;
                                            string strTradeDate = "";
                                            string strSettlementDate = "";
                                            string strCusip = "";
                                            string strTransDescription = "";
                                            string strTransTypeDescription = "";
                                            double dblQty = 0;
                                            double dblPrice = 0;
                                            double dblCash = 0;
                                            string strSymbol = "";
                                            double dblFee = 0;
                                            double dblComm = 0;
                                            string strTranID = "";
                                            // Bank entries keep their details in STMTTRN and carry
                                            // no security, so their cusip stays empty and
                                            // typeDescription holds the upper-cased TRNTYPE.
                                            if (strTransType == "INVBANKTRAN")
                                            {
                                                XmlNodeList aryStm = getElement(nTrans, new string[] { "STMTTRN" }, false);
                                                if (aryStm != null && aryStm.Count > 0)
                                                {
                                                    //for each node found inside the transaction node or leaf
                                                    for (int k = 0; k < aryStm.Item(0).ChildNodes.Count; k++)
                                                    {
                                                        XmlNode node = aryStm.Item(0).ChildNodes[k];
                                                        switch (node.Name)
                                                        {
                                                            case "DTPOSTED":
                                                                // The posted date serves as both trade and
                                                                // settlement date. An unreadable one is logged here
                                                                // and leaves strTradeDate empty, which skips the
                                                                // entry below.
                                                                string strDBDate = xmlValueToDBDate(node.InnerText);
                                                                if (strDBDate != null)
                                                                {
                                                                    strTradeDate = strDBDate;
                                                                    strSettlementDate = strDBDate;
                                                                }
                                                                else
                                                                {
                                                                    @global.logError("getXmlTransactions:posted date is not valid:" + nTrans.InnerXml, false);
                                                                }
                                                                break;
                                                            case "MEMO":
                                                                strTransDescription = node.InnerText;
                                                                break;

                                                            case "TRNAMT":
                                                                dblCash = @global.anyToDouble(node.InnerText) ?? 0;
                                                                break;

                                                            case "TRNTYPE":
                                                                strTransTypeDescription = node.InnerText.ToUpper();
                                                                break;

                                                            case "FITID":
                                                                strTranID = node.InnerText;
                                                                break;
                                                        }
                                                    }
                                                }//if non-zero count of INVBANKTRAN 
                                                else
                                                {
                                                    // A bank entry without STMTTRN is skipped before it
                                                    // is counted.
                                                    @global.logError("getXmlTransactions:unable to obtain detail STMTTRN on bank transaction:" + nTrans.InnerXml, false);
                                                    continue;
                                                }
                                            }//if type is INVBANKTRAN
                                            else
                                            {
                                                //need to read difference inner structures with a common name
                                                XmlNode xNode = nTrans;
                                                // A trade's details sit either directly in its
                                                // element or inside an INVBUY or INVSELL wrapper,
                                                // and xNode points at whichever holds them. When
                                                // both wrappers exist, INVSELL is used because it is
                                                // checked last.
                                                XmlNodeList aryBuy = getElement(nTrans, new string[] { "INVBUY" }, true);
                                                if (aryBuy != null && aryBuy.Count > 0)
                                                {
                                                    xNode = aryBuy.Item(0);
                                                }
                                                XmlNodeList arySell = getElement(nTrans, new string[] { "INVSELL" }, true);
                                                if (arySell != null && arySell.Count > 0)
                                                {
                                                    xNode = arySell.Item(0);
                                                }

                                                // Only direct children of xNode are examined, so
                                                // fields nested deeper are read only through the
                                                // INVTRAN and SECID branches.
                                                for (int k = 0; k < xNode.ChildNodes.Count; k++)
                                                {
                                                    XmlNode node = xNode.ChildNodes[k];

                                                    switch (node.Name)
                                                    {
                                                        // INVTRAN holds the dates, memo and transaction id.
                                                        case "INVTRAN":
                                                            for (int m = 0; m < node.ChildNodes.Count; m++)
                                                            {
                                                                XmlNode subNode = node.ChildNodes[m];
                                                                switch (subNode.Name)
                                                                {
                                                                    case "DTTRADE":
                                                                        // An unreadable trade date is logged here;
                                                                        // strTradeDate then stays empty and the trade is
                                                                        // skipped below.
                                                                        string strDBDate = xmlValueToDBDate(subNode.InnerText);
                                                                        if (strDBDate != null)
                                                                            strTradeDate = strDBDate;
                                                                        else
                                                                        {
                                                                            @global.logError("getXmlTransactions:trade date is not valid:" + nTrans.InnerXml, false);
                                                                        }
                                                                        break;
                                                                    case "DTSETTLE":
                                                                        // An unreadable settlement date is ignored without
                                                                        // logging, and the trade date is used in its place
                                                                        // below.
                                                                        string strDBDate1 = xmlValueToDBDate(subNode.InnerText);
                                                                        if (strDBDate1 != null)
                                                                            strSettlementDate = strDBDate1;
                                                                        break;
                                                                    case "MEMO":
                                                                        strTransDescription = subNode.InnerText;
                                                                        break;
                                                                    case "FITID":
                                                                        strTranID = subNode.InnerText;
                                                                        break;
                                                                }
                                                            }
                                                            break;
                                                        // TOTAL is stored as the trade's cash amount, or 0
                                                        // when unreadable.
                                                        case "TOTAL":
                                                            dblCash = @global.anyToDouble(node.InnerText) ?? 0;
                                                            break;
                                                        case "UNITS":
                                                            dblQty = @global.anyToDouble(node.InnerText) ?? 0;
                                                            break;
                                                        case "UNITPRICE":
                                                            dblPrice = @global.anyToDouble(node.InnerText) ?? 0;
                                                            break;
                                                        // Same split as in getXmlPositions: a CUSIP type
                                                        // fills strCusip, any other type fills strSymbol,
                                                        // and both child elements must exist.
                                                        case "SECID":
                                                            XmlNode nUniqueID = null;
                                                            XmlNode nUniqueIDType = null;
                                                            for (int l = 0; l < node.ChildNodes.Count; l++)
                                                            {
                                                                XmlNode node1 = node.ChildNodes[l];
                                                                if (node1.Name == "UNIQUEID")
                                                                {
                                                                    nUniqueID = node1;
                                                                }
                                                                if (node1.Name == "UNIQUEIDTYPE")
                                                                {
                                                                    nUniqueIDType = node1;
                                                                }
                                                            }
                                                            if (nUniqueID != null && nUniqueIDType != null)
                                                            {
                                                                if (nUniqueIDType.InnerText == "CUSIP")
                                                                {
                                                                    strCusip = nUniqueID.InnerText;
                                                                }
                                                                else
                                                                {
                                                                    strSymbol = nUniqueID.InnerText;
                                                                }
                                                            }
                                                            break;

                                                        case "FEES":
                                                            dblFee = @global.anyToDouble(node.InnerText) ?? 0;
                                                            break;
                                                        case "COMMISSION":
                                                            dblComm = @global.anyToDouble(node.InnerText) ?? 0;
                                                            break;
                                                    }

                                                }//for each node found
                                            }//if type is not INVBANKTRAN
                                                //process each trade to check for dates now or something went wrong
                                            if (strTradeDate == "")
                                            {
                                                // A trade with no usable trade date is logged and
                                                // skipped before it is counted.
                                                @global.logError("getXmlTransactions:Cannot obtain trade date:" + nTrans.InnerXml, false);
                                                continue;
                                            }
                                            // A missing settlement date defaults to the trade
                                            // date.
                                            if (strSettlementDate == "")
                                            {
                                                strSettlementDate = strTradeDate;
                                            }
                                            activityCount++;

                                            //before adding - see if already in database
                                            //if max date in FI date is below tradeDate for this account - we can bypass this effort...
                                            Int64 maxDateCheck = -1;
                                            // An account with no stored trades keeps -1, so all of
                                            // its dated trades count as newer.
                                            if (maxDateByAccount.ContainsKey(strAccountNo))
                                            {
                                                maxDateCheck = maxDateByAccount[strAccountNo];
                                            }

                                            // Removing the dashes turns YYYY-MM-DD into the number
                                            // YYYYMMDD. Only trades strictly after the latest
                                            // stored date are kept, so a trade on the same day as
                                            // that latest stored trade is not kept. Non-digit date
                                            // text makes long.Parse throw, and the catch then
                                            // returns null.
                                            if (long.Parse(strTradeDate.Replace("-", "")) > maxDateCheck)
                                            {
                                                //add new trade to the collection
                                                xmlActivity act = new xmlActivity()
                                                {
                                                    tradeDate = strTradeDate,
                                                    settlementDate = strSettlementDate,
                                                    isPending = 0,
                                                    accountName = "",
                                                    accountNumber = strAccountNo,
                                                    transactionType = strTransType,
                                                    typeDescription = strTransTypeDescription,
                                                    transactionDescription = strTransDescription,
                                                    quantity = dblQty,
                                                    price = dblPrice,
                                                    cash = dblCash,
                                                    symbol = strSymbol,
                                                    cusip = strCusip,
                                                    fee = dblFee,
                                                    commission = dblComm,
                                                    tranID = strTranID
                                                };
                                                aryXmlActivity.Add(act);
                                            }
                                        }
                                    }//for loop 
                                }//if matching records in INVTRANLIST
                            }//if null input
                        }//loop through SMR
                    }//if non-zero records in SMR
                }//if SMR was found

                // The count is logged on the success path and again in the catch, so a failed read
                // still reports how far it got.
                if(activityCount>0)
                {
                    @global.logActivity(string.Format("{0} transactions found in xml file",activityCount));
                }
                else
                {
                    @global.logActivity("no transactions found in xml file");
                }
                return aryXmlActivity;
            }
            catch (Exception m)
            {
                @global.logError("getXmlTransactions",m);
                if (activityCount > 0)
                {
                    @global.logActivity(string.Format("{0} transactions found in xml file", activityCount));
                }
                else
                {
                    @global.logActivity("no transactions found in xml file");
                }
                return null;
            }
        }


        /// <summary>
        /// Inserts each parsed trade into activity with an asset ID and a category pair derived
        /// from its type. Bank entries without a CUSIP use the cash-adjustment asset ID. Other
        /// trades must match an asset row by CUSIP, or they are logged and skipped, and so are
        /// trades of an unrecognised type. A failed insert or an unopenable database returns false.
        /// </summary>
        private bool saveXmlTransactions(List<xmlActivity> theActivity)
        {

            using (SQLiteConnection dbConn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (dbConn == null)
                {
                    @global.logError("saveXMLTransactions:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), true);
                    return false;
                }
                if (theActivity.Count < 0)
                {
                    @global.logActivity("saveXMLTransactions:no imported activity found to save");
                    return true;
                }
                // These hold the current trade's values. Each pass either sets all of them before
                // the insert or skips the trade with continue, so no value from an earlier trade
                // reaches the insert.
                Int64 securityID = 0;
                string strAssetClass = "";
                string strTransType = "";
                string strTransSubType = "";
                int items = 0;
                foreach (xmlActivity activity in theActivity)
                {
                    // getXmlTransactions never sets a CUSIP on bank entries, so every INVBANKTRAN
                    // takes this branch.
                    if (activity.transactionType == "INVBANKTRAN" && activity.cusip=="")
                    {
                        // Cash entries get the class CASH, so the EQUITY checks below never treat
                        // them as dividends.
                        securityID = ASSETID_CASHADJ;
                        strAssetClass = "CASH";
                    }
                    else
                    {
                        if (activity.cusip == "")
                        {
                            @global.logError("saveXMLTransactions:unable to link trade to investment since there is no cusip:'" + activity.cusip + "' in trade #" + activity.tranID + " with description '" + activity.transactionDescription + "'", false);
                            continue;
                        }
                        strSQL = @"
          select a.ID,atype.class ,atype.code as subClass
          from asset a join assetType atype on a.assetTypeID = atype.ID
          where a.cusip = @cusip
          ";
                        dbParam = globalHelper.newDBParameter();
                        dbParam.Add("@cusip", activity.cusip);
                        DataTable dt = globalHelper.getData(dbConn, strSQL, dbParam);
                        // If several assets share the CUSIP, the first row returned is used. The
                        // class is upper-cased for the EQUITY comparisons below.
                        if (globalHelper.tableHasData(dt))
                        {
                            strAssetClass = globalHelper.getDBStringValue(dt.Rows[0]["class"]).ToUpper();
                            securityID = globalHelper.getDBIntValue(dt.Rows[0]["ID"]);
                        }
                        else
                        {
                            @global.logError("saveXMLTransactions:unable to retrieve db record for cusip:'" + activity.cusip + "' in trade #" + activity.tranID + " with description '" + activity.transactionDescription + "'", false);
                            continue;
                        }
                    }

                    // Maps the file's transaction type, and for bank entries its TRNTYPE, to the
                    // pair stored as transactionType and typeDescription.
                    switch (activity.transactionType)
                    {
                        case "BUYSTOCK":
                        case "BUYOTHER":
                        case "INVBUY":
                        case "BUYDEBT":
                        case "BUYMF":
                        case "BUYOPT":
                            strTransType = "SecurityTransactions";
                            strTransSubType = "Purchase";
                            break;

                        case "SELLSTOCK":
                        case "SELLOTHER":
                        case "INVSELL":
                        case "SELLDEBT":
                        case "SELLMF":
                        case "SELLOPT":
                            strTransType = "SecurityTransactions";
                            strTransSubType = "Sale";
                            break;

                        case "INVBANKTRAN":
                            switch (activity.typeDescription)
                            {
                                //all of these are events that happen to cash, not investments
                                case "INT":
                                case "DIV":
                                    // A bank entry carries no security, so its type picks the
                                    // subtype: DIV gives Dividend and INT gives Interest.
                                    strTransType = "DividendAndInterest";
                                    if (activity.typeDescription == "DIV")
                                    {
                                        strTransSubType = "Dividend";
                                    }
                                    else
                                    {
                                        strTransSubType = "Interest";
                                    }
                                    break;
                                // Fee and service charge entries both map to the fee subtype.
                                case "FEE":
                                case "SRVCHG":
                                    strTransType = "OTHER";
                                    strTransSubType = "Advisory Program Fee";
                                    break;
                                //examples of cash transfers 
                                case "XFER":
                                // These TRNTYPE values all mean cash moving in or out, and they
                                // share the direction rule below.
                                case "DEBIT":
                                case "ATM":
                                case "CHECK":
                                case "PAYMENT":
                                case "DIRECTDEP":
                                case "DIRECTDEBIT":
                                case "POS":
                                case "REPEATPMT":
                                case "CASH":
                                case "DEP":
                                    strTransType = "FundTransfers";
                                    // The sign of the cash amount picks the direction; zero counts
                                    // as a withdrawal.
                                    if (activity.cash > 0)
                                    {
                                        strTransSubType = "Contribution";
                                    }
                                    else
                                    {
                                        strTransSubType = "Withdrawal";
                                    }
                                    break;
                                // Unlisted bank types fall back to Other. They get the fee subtype
                                // when the upper-cased memo contains " FEE" with a leading space,
                                // so "SERVICE FEE" matches but a memo that starts with FEE does
                                // not.
                                default:
                                    strTransType = "Other";
                                    strTransSubType = "Other";
                                    if (activity.transactionDescription.ToUpper().Contains(" FEE"))
                                    {
                                        strTransSubType = "Advisory Program Fee";
                                    }
                                    break;
                            }
                            break;

                        // The default subtype applies unless the memo prefix checks below replace
                        // it.
                        case "TRANSFER":
                            strTransType = "SecurityTransactions";
                            strTransSubType = "Transfer / Adjustment";
                            // The prefix checks run on the upper-cased memo. A memo starting with
                            // DIVIDEND counts as a stock dividend only when no cash moved.
                            if (activity.transactionDescription.ToUpper().StartsWith("REINVESTMENT"))
                            {
                                strTransSubType = "Reinvestment Share(s)";
                            }
                            if (activity.transactionDescription.ToUpper().StartsWith("DIVIDEND") && activity.cash==0)
                            {
                                strTransSubType = "Stock Dividend";
                            }
                            break;
                        case "INCOME":
                            strTransType = "DividendAndInterest";
                            // INCOME is a dividend for equity-class assets and interest for any
                            // other class.
                            if (strAssetClass == "EQUITY")
                            {
                                strTransSubType = "Dividend";
                            }
                            else
                            {
                                strTransSubType = "Interest";
                            }
                            break;
                        // Uses the same class rule as INCOME: Dividend for equity-class assets,
                        // Interest otherwise.
                        case "INVEXPENSE":
                            strTransType = "DividendAndInterest";
                            if (strAssetClass == "EQUITY")
                            {
                                strTransSubType = "Dividend";
                            }
                            else
                            {
                                strTransSubType = "Interest";
                            }
                            break;
                        // An unknown type is logged and the trade is skipped rather than saved
                        // under a guessed category.
                        default:
                            @global.logError("saveXMLTransactions:unable to determine transaction type of '" + activity.transactionType + "' for trade:" + activity.transactionDescription, true);
                            continue;

                    }
                    //have all the calced values, so create sql
                    strSQL = @"
              insert into activity(tradeDate, settlementDate, IsPending
              , accountName, accountNumber, transactionType, typeDescription
              , transactionDescription, symbolCusip, quantity, price, cash, assetID)
              values(@tradeDate, @settlementDate, @isPending
              , @accountName, @accountNumber, @transactionType, @typeDescription
              ,@tradeDescription , @symbolCusip, @quantity, @price, @cash, @assetID)
              ";
                    dbParam = globalHelper.newDBParameter();
                    dbParam.Add("@tradeDate", activity.tradeDate);
                    dbParam.Add("@settlementDate", activity.settlementDate);
                    dbParam.Add("@isPending", activity.isPending);
                    dbParam.Add("@accountName", activity.accountName);
                    dbParam.Add("@accountNumber", activity.accountNumber);
                    dbParam.Add("@transactionType", strTransType);
                    dbParam.Add("@typeDescription", strTransSubType);
                    dbParam.Add("@tradeDescription", activity.transactionDescription);
                    // symbolCusip gives the symbol when one was read, otherwise the CUSIP.
                    dbParam.Add("@symbolCusip", activity.symbolCusip);
                    dbParam.Add("@quantity", activity.quantity);
                    dbParam.Add("@price", activity.price);
                    dbParam.Add("@cash", activity.cash);
                    // Either the matched asset's ID or the cash-adjustment ID chosen above.
                    dbParam.Add("@assetID", securityID);

                    sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                    if (!sqlResultBool)
                    {
                        @global.logError("saveXMLTransactions:Unable to add new activity to permanent table: " + strSQL,false);
                        return false;
                    }
                    items++;
                }
                // items counts inserted trades only; skipped trades are not counted.
                if (items > 0)
                {
                    @global.logActivity(string.Format("Added {0} transactions from activity import",items));
                }
                else
                {
                    @global.logActivity("No new transactions were in the file so no additional activity was saved");
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the latest tradeDate of each stored account number as a YYYYMMDD number. max
        /// works on the text column because YYYY-MM-DD sorts in date order. An unopenable database
        /// or any error returns whatever was gathered so far, possibly nothing.
        /// </summary>
        private Dictionary<string, Int64> getMaxActivityDateByAccount()
        {
            //need dictionary of account and max date....
            Dictionary<string, Int64> dict = new Dictionary<string, Int64>();
            using (SQLiteConnection dbConn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (dbConn == null)
                {
                    @global.logError("getMaxActivityDateByAccount:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), true);
                    return dict;
                }
                try
                {
                    strSQL = "select accountNumber, max(tradeDate) as maxDate from activity group by accountNumber";
                    DataTable dt = globalHelper.getData(dbConn, strSQL);
                    if (globalHelper.tableHasData(dt))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            string strAcctNbr = globalHelper.getDBStringValue(dr["accountNumber"]);
                            string strMaxDate = globalHelper.getDBStringValue(dr["maxDate"]);
                            // Removing the dashes gives the same YYYYMMDD form that
                            // getXmlTransactions builds for its comparison. The indexer assignment
                            // accepts a repeated key instead of throwing.
                            dict[strAcctNbr] = Int64.Parse(strMaxDate.Replace("-", ""));
                        }
                    }
                }
                catch (Exception m)
                {
                    // The logged error is the only trace of a failure; callers receive a
                    // dictionary either way.
                    @global.logError("getMaxActivityDateByAccount",m);
                    return dict;
                }
                return dict;
            }
        }

        /// <summary>
        /// Reads every security element under SECLIST into a dictionary keyed by its UNIQUEID.
        /// Debt, other, stock and mutual fund entries are read; the subtype comes from DEBTCLASS or
        /// ASSETCLASS, and a ticker only from stock and fund entries. An entry with no UNIQUEID, or
        /// of an unsupported type, is logged and left out. A repeated identifier keeps the last
        /// entry.
        /// </summary>
        private Dictionary<string, xmlAsset> getAssets()
        {
            Dictionary<string, xmlAsset> assetCol = new Dictionary<string, xmlAsset>();
            XmlNodeList aryNode = getElement(xml, new string[] { "OFX", "SECLISTMSGSRSV1", "SECLIST" }, false, false);

            if (aryNode != null)
            {
                for (int i = 0; i < aryNode.Count; i++)
                {
                    XmlNode node = aryNode.Item(i);
                    // The element name, such as STOCKINFO, is kept as secType and later picks the
                    // asset type in saveAssets.
                    string strType = node.Name;
                    string strCUSIP = "";
                    string strName = "";
                    string strTicker = null;
                    string strSubType = null;

                    switch (strType)
                    {
                        case "DEBTINFO":
                            for (int j = 0; j < node.ChildNodes.Count; j++)
                            {
                                XmlNode itemNode = node.ChildNodes[j];
                                switch (itemNode.Name)
                                {
                                    case "SECINFO":
                                        // UNIQUEID is taken as the CUSIP whatever its UNIQUEIDTYPE
                                        // says.
                                        XmlNodeList aryUnique = getElement(itemNode, new string[] { "SECID", "UNIQUEID" });
                                        if (aryUnique != null && aryUnique.Count > 0 && aryUnique.Item(0).InnerText != null)
                                        {
                                            strCUSIP = aryUnique.Item(0).InnerText;
                                        }
                                        XmlNodeList arySecName = getElement(itemNode, new string[] { "SECNAME" });
                                        if (arySecName != null && arySecName.Count > 0 && arySecName.Item(0).InnerText != null)
                                        {
                                            strName = arySecName.Item(0).InnerText;
                                        }
                                        break;
                                    case "DEBTCLASS":
                                        strSubType = itemNode.InnerText;    //TREASURY, MUNICIPAL, CORPORATE
                                        break;
                                }
                            }
                            break;

                        case "OTHERINFO":
                            for (int j = 0; j < node.ChildNodes.Count; j++)
                            {
                                XmlNode itemNode = node.ChildNodes[j];
                                switch (itemNode.Name)
                                {
                                    case "SECINFO":
                                        XmlNodeList aryUnique = getElement(itemNode, new string[] { "SECID", "UNIQUEID" });
                                        if (aryUnique != null && aryUnique.Count > 0 && aryUnique.Item(0).InnerText != null)
                                        {
                                            strCUSIP = aryUnique.Item(0).InnerText;
                                        }
                                        XmlNodeList arySecName = getElement(itemNode, new string[] { "SECNAME" });
                                        if (arySecName != null && arySecName.Count > 0 && arySecName.Item(0).InnerText != null)
                                        {
                                            strName = arySecName.Item(0).InnerText;
                                        }
                                        break;
                                    case "ASSETCLASS":
                                        strSubType = itemNode.InnerText;    //MONEYMRKT, DOMESTICBOND, VARRATEDEFERRED, 
                                        break;
                                }
                            }
                            break;

                        // Stock and fund entries share one reader. They are the only kinds that
                        // can supply a ticker, so other kinds keep a null ticker.
                        case "STOCKINFO":
                        case "MFINFO":
                            for (int j = 0; j < node.ChildNodes.Count; j++)
                            {
                                XmlNode itemNode = node.ChildNodes[j];
                                switch (itemNode.Name)
                                {
                                    case "SECINFO":
                                        XmlNodeList aryUnique = getElement(itemNode, new string[] { "SECID", "UNIQUEID" });
                                        if (aryUnique != null && aryUnique.Count > 0 && aryUnique.Item(0).InnerText != null)
                                        {
                                            strCUSIP = aryUnique.Item(0).InnerText;
                                        }
                                        XmlNodeList aryTicker = getElement(itemNode, new string[] { "TICKER" });
                                        if (aryTicker != null && aryTicker.Count > 0 && aryTicker.Item(0).InnerText != null)
                                        {
                                            strTicker = aryTicker.Item(0).InnerText;
                                        }
                                        XmlNodeList arySecName = getElement(itemNode, new string[] { "SECNAME" });
                                        if (arySecName != null && arySecName.Count > 0 && arySecName.Item(0).InnerText != null)
                                        {
                                            strName = arySecName.Item(0).InnerText;
                                        }
                                        break;
                                    case "ASSETCLASS":
                                        strSubType = itemNode.InnerText;  //COMMONSTOCK, INTLSTOCK
                                        break;
                                }
                            }
                            break;


                        // An unsupported type leaves strCUSIP empty, so the check below also logs
                        // it and skips it.
                        default:
                            @global.logError("getAssets:security type not supported:" + strType, false);
                            break;
                    }
                    // Without a CUSIP an entry has no key, so it is skipped.
                    if (strCUSIP == null || strCUSIP == "")
                    {
                        @global.logError("getAssets:unable to obtain CUSIP:" + node.InnerXml, false);
                        continue;
                    }
                    //create value
                    xmlAsset asset = new xmlAsset()
                    {
                        secType = strType,
                        strCUSIP = strCUSIP,
                        strName = strName,
                        strTicker = strTicker,
                        strSubType = strSubType
                    };
                    //save value
                    assetCol[strCUSIP] = asset;
                }
            }
            return assetCol;
        }
        /// <summary>
        /// Inserts the securities from the file whose CUSIP is not yet in the asset table, choosing
        /// an asset type from the security kind and subtype. It returns true when nothing is new,
        /// and false on a failed open or insert.
        /// </summary>
        private bool saveAssets(Dictionary<string, xmlAsset> dictAsset)
        {
            // assetCol is the same dictionary object as dictAsset, so the removals below also
            // shrink the caller's colAsset.
            Dictionary<string, xmlAsset> assetCol = dictAsset;
            using (SQLiteConnection dbConn = globalHelper.getConnection(@global.appDB.getDatabaseNameAndPath(true)))
            {
                if (dbConn == null)
                {
                    @global.logError("saveAssets:Unable to open db to " + @global.appDB.getDatabaseNameAndPath(true), true);
                    return false;
                }
                strSQL = ("select cusip ,symbol ,name from asset");
                DataTable dt = globalHelper.getData(dbConn, strSQL);
                List<string> dbAssetCusip = new List<string>();
                if (globalHelper.tableHasData(dt))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        string cusip = globalHelper.getDBStringValue(dr["cusip"]);
                        // Blank stored CUSIPs are skipped. Removing a key the dictionary lacks
                        // simply returns false.
                        if (cusip != "")
                        {
                            dbAssetCusip.Add(cusip);
                        }
                    }
                }
                //need to remove items that are already in the database...

                foreach (string cusip in dbAssetCusip)
                {
                    assetCol.Remove(cusip);
                }

                // Nothing new leaves the table untouched and writes no log line.
                if (assetCol.Count < 1)
                {
                    return true;
                }

                List<@global.securityType> newAsset = new List<@global.securityType>();
                //now build list of assets that did not match
                foreach (xmlAsset asset in assetCol.Values)
                {
                    // A missing ticker or name is stored as an empty string rather than NULL.
                    string strSymbol = asset.strTicker ?? "";
                    string strName = asset.strName ?? "";
                    @global.assetType theAssetType = @global.assetType.unknown;
                    // MFINFO entries reach the default branch and start as unknown.
                    switch (asset.secType)
                    {
                        case "STOCKINFO":       //broker.quicken.StockSecurityInfo
                            // This comparison is case-sensitive, unlike the upper-cased ones for
                            // debt and other kinds.
                            if (asset.strSubType == "INTLSTOCK")
                            {
                                theAssetType = @global.assetType.adr;
                            }
                            else
                            {
                                theAssetType = @global.assetType.commonStock;
                            }
                            break;

                        case "DEBTINFO":    //broker.quicken.DebtSecurityInfo
                            // A null subtype becomes an empty string, which falls to the default
                            // case.
                            switch (asset.strSubType?.ToUpper() ?? "")
                            {
                                case "TREASURY":
                                    theAssetType = @global.assetType.treasuryBond;
                                    break;
                                case "MUNICIPAL":
                                    theAssetType = @global.assetType.municipalBond;
                                    break;
                                case "CORPORATE":
                                    theAssetType = @global.assetType.corporateBond;
                                    break;
                                // Debt with a missing or unlisted class is treated as a corporate
                                // bond.
                                default:
                                    theAssetType = @global.assetType.corporateBond;
                                    break;
                            }
                            break;

                        case "OTHERINFO":   //broker.quicken.OtherInvestmentSecurityInfo
                            // Only these two subtypes get a specific type; anything else stays
                            // unknown.
                            switch (asset.strSubType?.ToUpper() ?? "")
                            {
                                case "DOMESTICBOND":    //treasury plus others
                                    theAssetType = @global.assetType.treasuryBond;
                                    break;
                                case "MONEYMRKT":
                                    theAssetType = @global.assetType.moneyMarket;
                                    break;
                                default:
                                    theAssetType = @global.assetType.unknown;
                                    break;
                            }
                            break;
                        default:
                            theAssetType = @global.assetType.unknown;
                            break;

                    }
                    // sector starts empty for every new security.
                    @global.securityType newItem = new @global.securityType()
                    {
                        symbol = strSymbol,
                        CUSIP = asset.strCUSIP,
                        name = strName,
                        type = theAssetType,
                        sector = ""
                    };

                    newAsset.Add(newItem);

                }

                //look up the security type for the new securities
                if (newAsset.Count > 0)
                {
                    securityDataRetrieval securityData = new securityDataRetrieval();
                    // The list is passed by reference to getSecurityType before the insert, so the
                    // rows written are whatever the list holds after that call.
                    securityData.getSecurityType(ref newAsset);

                    strSQL = @"
            insert into asset(symbol, cusip, name, sector, assetTypeID)
            values(@symbol ,@cusip ,@name ,@sector ,@assetTypeID)
            ";
                    foreach (@global.securityType asset in newAsset)
                    {
                        dbParam = globalHelper.newDBParameter();
                        dbParam.Add("@symbol", asset.symbol);
                        dbParam.Add("@cusip", asset.CUSIP);
                        dbParam.Add("@name", asset.name);
                        dbParam.Add("@sector", asset.sector);
                        // The enum's integer value is written directly as assetTypeID.
                        dbParam.Add("@assetTypeID", (int)asset.type);

                        sqlResultBool = globalHelper.executeUpdate(dbConn, strSQL, dbParam);
                        if (!sqlResultBool)
                        {
                            @global.logError("saveAssets:Unable to add new securities: " + asset.name, false);
                            return false;
                        }
                    }
                    // When this line is reached every entry was inserted, so the count equals the
                    // number of new securities.
                    @global.logActivity(string.Format("added {0} new securities",newAsset.Count));
                }
                return true;
            }
        }

        /// <summary>
        /// Takes the first eight characters as YYYYMMDD and returns YYYY-MM-DD, dropping any time
        /// and zone text: YYYYMMDDhhmmss[zone] gives YYYY-MM-DD. Input shorter than eight
        /// characters gives null, which callers treat as an unreadable date. The characters are not
        /// checked to be digits.
        /// </summary>
        private string xmlValueToDBDate(string dateAsString)
        {
            //converts format 2020-01-02T00:00:00 or 20200102000000[-6:GMT]            to 2020-01-02
            //the time zone is ignored
            
            if (dateAsString.Length>=8)
            {
                // Fixed offsets 0, 4 and 6 take the year, month and day.
                string strTemp = dateAsString.Substring(0,4) + "-";
                strTemp = strTemp + dateAsString.Substring(4, 2) + "-";
                strTemp +=  dateAsString.Substring(6, 2);
                return strTemp;
            }
            return null;
        }

        private XmlNodeList getElement(XmlNode indexer, string[] aryTag, bool ignoreError = false, bool noChildren = true)
        {
            //xml is read a node at a time. Starting node has child nodes within it. So the start node may have multiple entry points and is indexed using the tag structure
            //root is the root node. Below, there are tags which are children within the root node, the combination of tas describes a collection of matches

            string strValue = ".";
            try
            {
                
                // Each tag adds one child step; an empty tag array leaves "." and selects indexer
                // itself.
                foreach (string aryItem in aryTag)
                {
                    strValue = strValue + "/" + aryItem;
                }
                if (!noChildren) { 
                    strValue += "/*"; 
                }
                return indexer.SelectNodes(strValue);
            }
            catch (Exception m)
            {
                @global.logError("getElement",m);
                return null;
            }
        }

        /// <summary>
        /// Returns the value unchanged, or DBNull.Value for null, so SQL parameters get NULL. A
        /// double? without a value arrives as null because boxing an empty nullable gives null.
        /// </summary>
        private object getOptionalOrNull(object possibleValue)
        {
            if (possibleValue != null)
            {
                return possibleValue;
            }
            return System.DBNull.Value;
        }

        /// <summary>
        /// One position row for saveXmlPositions. Strings start empty and numbers 0, so missing
        /// data is written as blanks and zeros, while cost, unrealized and accrued interest stay
        /// nullable and can be written as NULL.
        /// </summary>
        private class xmlPosition
        {
            private string _positionDate = "";
            private string _secNumber = "";
            private string _symbol = "";
            private string _CUSIP = "";
            private string _description = "";
            private string _accountName = "";
            private string _accountNumber = "";
            private double _quantity = 0;
            private double _price = 0;
            double? _cost = null;
            private double _value = 0;
            double? _unrealized = null;
            double? _accruedInterest = null;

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


            public double? cost
            {
                get {
                    if (_cost == null)
                    { // optional value wasn't sent so calculate it from the unrealized value
                        // Falls back to value minus unrealized; for example, value 1000 and
                        // unrealized 150 give 850. With neither cost nor unrealized, null is
                        // returned.
                        return _unrealized == null ? (double?)null : _value - _unrealized;
                    }
                    return  _cost; }
                set { _cost = value; }
            }

            public double value
            {
                get { return _value; }
                set { _value = value; }
            }

            public double? unrealized
            {
                get { return _unrealized; }
                set { _unrealized = value; }
            }

            public double? accruedInterest
            {
                get { return _accruedInterest; }
                set { _accruedInterest = value; }
            }

        }

        /// <summary>
        /// One trade as read from the file. Strings start empty and amounts 0, so a field the file
        /// omits still has a value at insert time. symbolCusip is read-only and derived from symbol
        /// and cusip.
        /// </summary>
        private class xmlActivity
        {
            private string _tradeDate = "";
            private string _settlementDate = "";
            private int _isPending = 0;
            private string _accountName = "";
            private string _accountNumber = "";
            private string _transactionType = "";
            private string _typeDescription = "";
            private string _transactionDescription = "";
            private double _quantity = 0;
            private double _price = 0;
            private double _cash = 0;
            private string _tranID = "";
            private string? _symbol = null;
            private string _cusip = "";
            private double _fee=0;
            private double _commission = 0;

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

            public int isPending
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

            /// <summary>
            /// Prefers the symbol and falls back to the CUSIP when the symbol is null or empty;
            /// with both empty the result is empty.
            /// </summary>
            public string symbolCusip
            {
                get { if(_symbol != null && _symbol != "")
                    {
                        return _symbol;
                    }
                    return _cusip; }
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

            public string tranID
            {
                get { return _tranID; }
                set { _tranID = value; }
            }

            public string? symbol
            {
                get { return _symbol; }
                set { _symbol = value; }
            }

            public string cusip
            {
                get { return _cusip; }
                set { _cusip = value; }
            }

            public double fee
            {
                get { return _fee; }
                set { _fee = value; }
            }

            public double commission
            {
                get { return _commission; }
                set { _commission = value; }
            }

        }

        /// <summary>
        /// One security read from SECLIST. secType holds the element name, and saveAssets uses it
        /// with strSubType to choose the asset type. Name, ticker and subtype stay null when the
        /// file omits them.
        /// </summary>
        private class xmlAsset
        {
            private string _secType = "";
            private string _strCUSIP = "";
            private string? _strName = null;
            private string? _strTicker = null;
            private string? _strSubType = null;

            public string secType
            {
                get { return _secType; }
                set { _secType = value; }
            }

            public string strCUSIP
            {
                get { return _strCUSIP; }
                set { _strCUSIP = value; }
            }

            public string? strName
            {
                get { return _strName; }
                set { _strName = value; }
            }

            public string? strTicker
            {
                get { return _strTicker; }
                set { _strTicker = value; }
            }

            public string? strSubType
            {
                get { return _strSubType; }
                set { _strSubType = value; }
            }

        }
        
        /// <summary>
        /// Pairs an account number with a broker code for the match against stored accounts.
        /// brokerIdRaw holds the brokerEnum value as an integer.
        /// </summary>
        private struct accountStruct
        {
            public string strNumber;
            public Int64 brokerIdRaw;
            public Int64 dbID;
        }

    }
}
