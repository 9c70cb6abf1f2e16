/*
 * Pulls account balances, holdings and transactions from the TD Ameritrade REST API and writes
 * them into the local SQLite investment tables. A caller calls processNextImportStage repeatedly.
 * Most even-numbered stages only set a progress message, odd ones do the work, and any failure or
 * the final stage returns true to stop. Authorisation leaves an access token in the instance, the
 * two fetch stages fill the in-memory account, asset, position and activity collections, and the
 * save stages turn those into rows. Saves must follow this order, since later ones rely on
 * database IDs and rows written by earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

namespace Caldelix {
    /// <summary>
    /// Holds the state of one import run. The token and the four collections are filled by the
    /// fetch stages and read by the save stages of the same instance, and nothing in this class
    /// clears the collections once they are filled.
    /// </summary>
    class tdAmeritradeImporter : dataImporter {
        /// <summary>
        /// Key under which the saved refresh token and the time it was saved are stored in the
        /// import settings.
        /// </summary>
        const string m_IMPORT_TYPE = "tdameritrade";
        const databaseInvestment.brokerEnum m_broker = databaseInvestment.brokerEnum.TdAmeritrade;
        /// <summary>
        /// Empty until getrefreshToken succeeds. getPositions and getActivity send it as a Bearer
        /// header, so they must run after stage 1; once it is set, getrefreshToken also skips the
        /// refresh-token exchange.
        /// </summary>
        string m_accessToken = "";
        // The broker API address comes from the app settings (App.config); the defaults are the
        // broker's own host on 443 with TLS.
        static string m_apiHost => globalHelper.ReadAppSetting("brokerApiHost") ?? "api.tdameritrade.com";
        /// <summary>
        /// These properties read the setting again on every access, so each Connect call gets the
        /// current value. A non-numeric port or a non-boolean TLS value throws here, inside the
        /// calling method's try block, and that stage fails.
        /// </summary>
        static int m_apiPort => int.Parse(globalHelper.ReadAppSetting("brokerApiPort") ?? "443");
        static bool m_apiTls => bool.Parse(globalHelper.ReadAppSetting("brokerApiTls") ?? "true");


        /// <summary>
        /// Keyed by account number, so an account listed twice keeps the last entry. saveAccounts
        /// later adds accounts known only to the database and fills databaseID on each entry.
        /// </summary>
        Dictionary<string, tdAccount> m_colAccount = new Dictionary<string, tdAccount>();
        /// <summary>
        /// Keyed by CUSIP and filled from both holdings and trades. Trade entries overwrite
        /// holdings entries because getActivity runs after getPositions. saveNewAssets then sets
        /// databaseID on each entry.
        /// </summary>
        Dictionary<string, tdAsset> m_colAsset = new Dictionary<string, tdAsset>();
        /// <summary>
        /// Every entry carries today's date, which savePositions and stage 15 read from the first
        /// entry.
        /// </summary>
        List<tdPosition> m_aryPosition = new List<tdPosition>();
        /// <summary>
        /// One entry per accepted transaction across all accounts, in response order.
        /// saveTransactions drops those whose transactionId is already stored.
        /// </summary>
        List<tdActivity> m_aryActivity = new List<tdActivity>();

        #region "Constructors"
        public tdAmeritradeImporter(databaseInvestment theDB) : base(theDB) {

        }
        #endregion
        /// <summary>
        /// Runs the base setup first and returns its failure unchanged, without setting this
        /// importer's starting message.
        /// </summary>
        public override bool initializeImport() {
            if (!base.initializeImport()) {
                return false;
            }
            //then update some stuff specific to this importer
            strStageDescription = "starting TD Ameritrade import...";
            return (true);
        }
        /// <summary>
        /// Advances the import by one stage per call and returns false while more stages remain.
        /// intStage is only incremented when a case breaks. A case that returns true leaves
        /// intStage unchanged, so calling again would repeat that stage. A caller therefore loops
        /// until true and then reads strStageDescription.
        /// </summary>
        public override bool processNextImportStage() {
            switch (intStage) {
                case 0://just display a message that we are obtaining a permission token
                    strStageDescription = "Obtaining permission token...";
                    break;
                case 1:
                    // getrefreshToken also returns false after logging a connection or token
                    // error, and that path shows the same cancellation message.
                    if (!getrefreshToken()) {
                        //if no token obtained then it was canceled, so just quit
                        strStageDescription = "import was cancelled.";
                        return (true);
                    }
                    break;
                case 2://just display a message about getting data
                    strStageDescription = "Retrieving holdings from TD Ameritrade...";
                    break;
                case 3:
                    // Must follow stage 1, as the request carries m_accessToken. It also fills
                    // m_colAccount, m_colAsset and m_aryPosition, which stages 5 to 15 read.
                    if (!getPositions()) {
                        global.logError("processNextImportStage:An error occurred trying to retrieve holdings", false);
                        return (true);
                    }
                    break;
                case 4://just display a message about getting data
                    strStageDescription = "Retrieving new transactions from TD Ameritrade...";
                    break;
                case 5:
                    // Needs m_colAccount from stage 3, since transactions are requested only for
                    // the accounts the holdings call returned.
                    if (!getActivity()) {
                        global.logError("processNextImportStage:An error occurred trying to retrieve transactions", false);
                        return (true);
                    }
                    break;
                case 6://just display a message about saving new accounts and cash balances
                    strStageDescription = "Saving any new accounts and recording cash balances";
                    break;
                case 7:
                    // Runs before positions are saved because it deletes today's position rows for
                    // each account that has cash or holdings. savePositions then inserts the
                    // holdings rows again.
                    if (!saveAccounts()) {
                        global.logError("processNextImportStage:An error occurred trying to saving cash balances and new accounts", false);
                        return (true);
                    }
                    break;
                case 8://just display a message about saving new assets
                    strStageDescription = "Saving any new investments";
                    break;
                case 9:
                    // Must precede stages 11 and 13. saveTransactions reads each asset's
                    // databaseID, and the position update matches asset rows by CUSIP.
                    if (!saveNewAssets()) {
                        global.logError("processNextImportStage:An error occurred trying to save new investments", false);
                        return (true);
                    }
                    break;
                case 10://just display a message about saving trades
                    strStageDescription = "Saving transactions";
                    break;
                case 11:
                    if (!saveTransactions()) {
                        global.logError("processNextImportStage:An error occurred trying to save transactions", false);
                        return (true);
                    }
                    break;
                case 12://just display a message about saving positions
                    strStageDescription = "Saving positions";
                    break;
                case 13:
                    if (!savePositions()) {
                        global.logError("processNextImportStage:An error occurred trying to save positions", false);
                        return (true);
                    }
                    break;
                case 14:
                    strStageDescription = "processing new positions...";
                    break;
                case 15:
                    // All positions share today's date, so the first entry stands for the batch.
                    // Accounts without holdings leave the list empty; today's cash rows are then
                    // processed under today's date.
                    if (!processPositions(m_aryPosition.Count > 0 ? m_aryPosition[0].positionDate : global.DateToDBDate(DateTime.Today))) {
                        global.logError("processNextImportStage:error processing new positions", false);
                        return (true);
                    }
                    break;
                case 16:
                    strStageDescription = "Analyzing imported data...";
                    break;
                case 17:
                    if (!performImportAnalysis()) {
                        strStageDescription = "An error occurred performing the analysis of the import.";
                        return (true);
                    }
                    break;
                // Only a run that gets through every stage records the refresh time.
                case 18://data import is done
                    global.appDB.refreshDateTime = DateTime.Now;
                    strStageDescription = "Import completed successfully.";
                    return (true);
                default:
                    // Reached only when intStage holds a value outside 0 to 18; this method itself
                    // never moves it past 18.
                    global.logError("processNextImportStage:unsupported import stage number:" + intStage, false);
                    return (true);
            }
            // Reached only through break, that is when the stage succeeded or only set its
            // message.
            intStage += 1;
            return (false);
        }
        /// <summary>
        /// Makes sure m_accessToken is set, returning false on cancellation or on any logged error.
        /// With no usable saved refresh token it opens the login window, exchanges the returned
        /// code for a refresh token and an access token, and stores the refresh token with the
        /// current time. With a saved token it only exchanges that token for a new access token.
        /// Each call makes at most one token request.
        /// </summary>
        bool getrefreshToken() {
            try {
                Chilkat.Rest rest = new Chilkat.Rest();

                // Connect to the REST server.
                bool bAutoReconnect = false;
                // Auto-reconnect is off here, unlike the two fetch methods. The connection is
                // opened before the settings are read, so a network failure is reported before any
                // login window is shown.
                bool success = rest.Connect(m_apiHost, m_apiPort, m_apiTls, bAutoReconnect);
                if (success != true) {
                    throw new Exception("ConnectFailReason: " + Convert.ToString(rest.ConnectFailReason) + ":" + rest.LastErrorText);
                }
                //see if we have a refresh token
                (bool okay, databaseInvestment.importSettingStruct importSettings) = theAppDB.importSettingRetrieve(m_IMPORT_TYPE);
                if (!okay) {
                    global.logError("getrefreshToken:an error occurred retrieving saved import settings", false);
                    return (false);
                }
                // tokenExpiration holds the time the refresh token was saved, not an expiry.
                // Example: a token saved 90 days ago gives TotalDays 90, above 89, so it is
                // dropped and the user must log in again; a token saved 30 days ago is kept.
                if (importSettings.token != "" && (DateTime.Now - importSettings.tokenExpiration).TotalDays > 89) {
                    //old refresh tokens are no longer valid if they are over 90 days old
                    importSettings.token = "";
                }
                if (importSettings.token == "") {
                    // ShowDialog blocks until the window closes. The window's
                    // tdAmeritradeRefreshCode is used as the authorization code, and an empty
                    // value is taken as a cancellation.
                    WindowTDAmeritradeLogin loginWin = new WindowTDAmeritradeLogin();
                    loginWin.ShowDialog();
                    string refreshCode = loginWin.tdAmeritradeRefreshCode;
                    if (refreshCode == "") {
                        global.logActivity("The TD Ameritrade login was not successful, user cancelled import.");
                        return (false);
                    }
                    //refresh token was not found, so have user log in and obtain it
                    rest.AddQueryParam("grant_type", "authorization_code");
                    // refresh_token is sent empty for the authorization_code grant, and
                    // access_type is offline. The response must contain a refresh_token or this
                    // method throws.
                    rest.AddQueryParam("refresh_token", "");
                    rest.AddQueryParam("access_type", "offline");
                    rest.AddQueryParam("code", refreshCode);
                    rest.AddQueryParam("client_id", global.g_TdAmeritrade_clientID);
                    rest.AddQueryParam("redirect_uri", "http://localhost:3017");
                    
                    // Transport errors and HTTP errors are checked separately: first
                    // LastMethodSuccess, then any status of 400 or higher.
                    string strJSON = rest.FullRequestFormUrlEncoded("POST", "/v1/oauth2/token");
                    if (rest.LastMethodSuccess != true) {
                        throw new Exception("error while trying to obtain a refresh token based upon permission token:" + rest.LastErrorText);
                    }
                    //display the response Status Code, should be a 200
                    int respStatusCode = rest.ResponseStatusCode;
                    // A status of 400 or above throws with the response header and body for the
                    // log; lower statuses are treated as success.
                    if (respStatusCode >= 400) {
                        throw new Exception("refresh token generation error:Response Status Code" + respStatusCode + ", response header:" + rest.ResponseHeader + ",:body:" + strJSON);
                    }
                    Chilkat.JsonObject json = new Chilkat.JsonObject();
                    json.Load(strJSON);
                    string tdRefreshToken = json.StringOf("refresh_token");
                    if (tdRefreshToken == null || tdRefreshToken == "") {
                        throw new Exception("the refresh token response was successful but there was no refresh_token element in the response");
                    }
                    // The refresh token is saved before the access token is checked. A response
                    // that holds only a refresh token still leaves a usable token for the next
                    // run, even though this call then throws.
                    importSettings.token = tdRefreshToken ?? "";
                    // The stored time is the moment of issue that the 89-day check above measures
                    // from.
                    importSettings.tokenExpiration = DateTime.Now;
                    if (!theAppDB.importSettingSave(m_IMPORT_TYPE, importSettings)) {
                        throw new Exception("error saving new refresh token to the database");
                    }
                    // Setting the access token here makes the refresh_token block below skip, so a
                    // fresh login costs one request.
                    m_accessToken = json.StringOf("access_token");
                    if (m_accessToken == "") {
                        throw new Exception("the refresh token response was successful but there was no access_token element in the response");
                    }
                }
                // Reached with a saved refresh token that passed the age check. The code and
                // access_type parameters are sent empty for this grant. The refresh token is
                // neither replaced nor given a new date, so the 89-day clock keeps running from
                // the login.
                if (m_accessToken == "") {
                    rest.AddQueryParam("grant_type", "refresh_token");
                    rest.AddQueryParam("refresh_token", importSettings.token);
                    rest.AddQueryParam("access_type", "");
                    rest.AddQueryParam("code", "");
                    rest.AddQueryParam("client_id", global.g_TdAmeritrade_clientID);
                    rest.AddQueryParam("redirect_uri", "http://localhost:3017");
                    
                    string strJSON = rest.FullRequestFormUrlEncoded("POST", "/v1/oauth2/token");
                    if (rest.LastMethodSuccess != true) {
                        throw new Exception("error while trying to obtain an access token based upon saved refresh token:" + rest.LastErrorText);
                    }
                    //display the response Status Code, should be a 200
                    int respStatusCode = rest.ResponseStatusCode;
                    if (respStatusCode >= 400) {
                        throw new Exception("refresh token generation error:Response Status Code" + respStatusCode + ", response header:" + rest.ResponseHeader + ",:body:" + strJSON);
                    }
                    Chilkat.JsonObject json = new Chilkat.JsonObject();
                    json.Load(strJSON);
                    m_accessToken = json.StringOf("access_token");
                    if (m_accessToken == "") {
                        throw new Exception("the access token response was successful but there was no access_token element in the response");
                    }
                }
                return (true);
            }
            catch (Exception ex) {
                global.logError("getrefreshToken", ex);
                return (false);
            }
        }

        /// <summary>
        /// Fetches every account with its positions in one GET. It records each account's type,
        /// number and cash balance, each position's asset, and a position snapshot dated today. An
        /// entry missing a required field is logged and skipped; a missing account field also skips
        /// all of that account's positions. Connection failures, HTTP errors and exceptions are
        /// logged and give false.
        /// </summary>
        bool getPositions() {
            try {
                Chilkat.Rest rest = new Chilkat.Rest();

                // Connect to the REST server.
                bool bAutoReconnect = true;
                bool success = rest.Connect(m_apiHost, m_apiPort, m_apiTls, bAutoReconnect);
                if (success != true) {
                    throw new Exception("ConnectFailReason: " + Convert.ToString(rest.ConnectFailReason) + ":" + rest.LastErrorText);
                }
                // Each request carries the access token from stage 1.
                rest.AddHeader("Authorization", "Bearer " + m_accessToken);

                // fields=positions asks for holdings along with balances. The fields read below
                // show one array element per account, with its data under securitiesAccount.
                string strJSON = rest.FullRequestNoBody("GET", "/v1/accounts?fields=positions");
                if (rest.LastMethodSuccess != true) {
                    throw new Exception("error while trying to obtain positions from TD Ameritrade:" + rest.LastErrorText);
                }
                //display the response Status Code, should be a 200
                int respStatusCode = rest.ResponseStatusCode;
                if (respStatusCode >= 400) {
                    throw new Exception("error retrieving positions:Response Status Code" + respStatusCode + ", response header:" + rest.ResponseHeader + ",:body:" + strJSON);
                }
                // Loaded as an array because the response lists accounts at its top level.
                Chilkat.JsonArray jsonArray = new Chilkat.JsonArray();
                jsonArray.Load(strJSON);
                if (jsonArray != null) {
                    for (int i = 0; i < jsonArray.Size; i++) {
                        Chilkat.JsonObject json = jsonArray.ObjectAt(i);

                        // The null checks treat a missing path as an absent field; a field that is
                        // present but empty passes them.
                        string type = json.StringOf("securitiesAccount.type");
                        if (type == null) {
                            global.logError("positions:unable to find field securitiesAccount.type:loop count" + i, false);
                            continue;
                        }
                        string accountNumber = json.StringOf("securitiesAccount.accountId");
                        if (accountNumber == null) {
                            global.logError("positions:unable to find field securitiesAccount.accountId:loop count" + i, false);
                            continue;
                        }
                        string strCashBalance = json.StringOf("securitiesAccount.currentBalances.cashBalance");
                        if (strCashBalance == null) {
                            global.logError("positions:unable to find field securitiesAccount.currentBalances.cashBalance:loop count" + i, false);
                            continue;
                        }
                        // A value that fails to parse leaves cashBalance at 0, and saveAccounts
                        // writes no cash row for a zero balance. InvariantCulture keeps '.' as the
                        // decimal point whatever the machine's locale.
                        double.TryParse(strCashBalance, NumberStyles.Float, CultureInfo.InvariantCulture, out double cashBalance);
                        // The display name is the account type plus " account". saveAccounts
                        // stores it only for accounts new to the database and otherwise replaces
                        // it with the saved name.
                        m_colAccount[accountNumber] = new tdAccount() { name = type + " account", accountNumber = accountNumber, cashBalance = cashBalance };

                        // With no positions array the account keeps only its cash balance.
                        Chilkat.JsonArray positions = json.ArrayOf("securitiesAccount.positions");
                        if (positions != null) {
                            for (int j = 0; j < positions.Size; j++) {
                                Chilkat.JsonObject json2 = positions.ObjectAt(j);
                                string assetType = json2.StringOf("instrument.assetType");
                                if (assetType == null) {
                                    global.logError("positions:unable to find field instrument.assetType:position loop count" + j, false);
                                    continue;
                                }
                                string strCUSIP = json2.StringOf("instrument.cusip");
                                if (strCUSIP == null) {
                                    global.logError("positions:unable to find field instrument.cusip:position loop count" + j, false);
                                    continue;
                                }
                                string strSymbol = json2.StringOf("instrument.symbol");
                                if (strSymbol == null) {
                                    global.logError("positions:unable to find field instrument.symbol:position loop count" + j, false);
                                    continue;
                                }
                                // The asset is registered before quantity and price are checked,
                                // so a position skipped later still has its asset saved by
                                // saveNewAssets. The name is left empty; a trade for the same
                                // CUSIP later replaces this entry with the trade's description.
                                m_colAsset[strCUSIP] = new tdAsset() { strCUSIP = strCUSIP, strTicker = strSymbol, strName = "", secType = assetType };
                                string strQuantity = json2.StringOf("longQuantity");
                                if (strQuantity == null) {
                                    global.logError("positions:unable to find field longQuantity:position loop count" + j, false);
                                    continue;
                                }
                                // Only longQuantity is read, and an unparsable value gives 0.
                                double.TryParse(strQuantity, NumberStyles.Float, CultureInfo.InvariantCulture, out double quantity);
                                string strmarketValue = json2.StringOf("marketValue");
                                if (strmarketValue == null) {
                                    global.logError("positions:unable to find field marketValue:position loop count" + j, false);
                                    continue;
                                }
                                double.TryParse(strmarketValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double marketValue);
                                // Quantity is multiplied by this to turn average price into cost,
                                // and tdPosition.price divides by it. Asset types not listed keep
                                // 1.
                                double multiplier = 1;
                                switch (assetType) {
                                    case "EQUITY":
                                        multiplier = 1;
                                        break;
                                    case "OPTION":
                                        multiplier = 100;
                                        break;
                                    case "FIXED_INCOME":
                                        multiplier = 10;
                                        break;
                                }

                                string strAveragePrice = json2.StringOf("averagePrice");
                                if (strAveragePrice == null) {
                                    global.logError("positions:unable to find field strAveragePrice:position loop count" + j, false);
                                    continue;
                                }
                                double.TryParse(strAveragePrice, NumberStyles.Float, CultureInfo.InvariantCulture, out double averagePrice);
                                // Examples: EQUITY with average 50 and quantity 10 gives 500.
                                // OPTION with average 1.25 and quantity 3 gives 1.25 × 100 × 3 =
                                // 375. FIXED_INCOME with average 98 and quantity 5 gives 4900.
                                double cost = averagePrice * multiplier * quantity;
                                // Price and unrealized are not stored on the position. tdPosition
                                // derives them from value, quantity, multiplier and cost when
                                // savePositions reads them.
                                m_aryPosition.Add(new tdPosition() { positionDate = global.DateToDBDate(DateTime.Today), CUSIP = strCUSIP, accountNumber = accountNumber, quantity = quantity, multiplier = multiplier, cost = cost, value = marketValue });
                            }
                        }
                    }
                }
                else {
                    global.logError("getPositions: no positions were returned: " + strJSON, false);
                    return (false);
                }
                return (true);
            }
            catch (Exception ex) {
                global.logError("getPositions", ex);
                return (false);
            }
        }
        /// <summary>
        /// Requests transactions for each account in m_colAccount, from that account's newest
        /// stored trade date through today, or from 364 days back when it has none. It appends one
        /// tdActivity per accepted transaction. Accounts are requested one after another over one
        /// connection. A connection or HTTP failure on any account throws and the stage returns
        /// false, but entries already appended stay in m_aryActivity.
        /// </summary>
        bool getActivity() {
            try {

                // The database is opened first because each account's start date depends on
                // activity already stored. A failed open returns false before any request is sent.
                using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true))) {
                    if (theDB == null) {
                        global.logError("getActivity:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                        return (false);
                    }
                    Chilkat.Rest rest = new Chilkat.Rest();

                    // Connect to the REST server.
                    bool bAutoReconnect = true;
                    bool success = rest.Connect(m_apiHost, m_apiPort, m_apiTls, bAutoReconnect);
                    if (success != true) {
                        throw new Exception("ConnectFailReason: " + Convert.ToString(rest.ConnectFailReason) + ":" + rest.LastErrorText);
                    }


                    rest.AddHeader("Authorization", "Bearer " + m_accessToken);
                    DateTime currentDate = DateTime.Today;
                    // startDate and endDate are query parameters, sent on every per-account request
                    // made with this Rest object; startDate is replaced for each account.
                    rest.AddQueryParam("endDate", global.DateToDBDate(currentDate));
                    // The result is sent as text in the database date format, the same format the
                    // stored lastDate values use.
                    DateTime startDate = currentDate.AddDays(-364);//max is 365 days
                    string strStartDate = global.DateToDBDate(startDate);
                    //look for the last imported activity of each account
                    strSQL = "Select account.accountNumber ,max(Date(tradeDate)) as lastDate \r\n" +
                                   "from activity \r\n" +
                                   "  join account on activity.accountID = account.ID\r\n" +
                                   "where account.brokerID = @brokerID \r\n" +
                                   "group by account.accountNumber";
                    sqlArg.Clear();
                    sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);

                    using (System.Data.DataTable tblTD = globalHelper.getData(theDB, strSQL, sqlArg)) {
                        // Account numbers come from the holdings response, so an account that
                        // exists only in the database is not requested here.
                        foreach (string accountnumber in m_colAccount.Keys) {
                            // Each account starts at its own newest activity, and a new account
                            // without any goes back the full window.
                            string accountStartDate = strStartDate;
                            if (globalHelper.tableHasData(tblTD)) {
                                foreach (System.Data.DataRow r in tblTD.Rows) {
                                    string lastDate = globalHelper.getDBStringValue(r["lastDate"]);
                                    // The query groups by account, so at most one row matches.
                                    // Starting on the newest stored day means transactions from
                                    // that day can come back again; saveTransactions drops those
                                    // already stored by transactionId.
                                    if (globalHelper.getDBStringValue(r["accountNumber"]) == accountnumber && lastDate != "") {
                                        accountStartDate = lastDate;
                                    }
                                }
                            }
                            rest.AddQueryParam("startDate", accountStartDate);
                            string strJSON = rest.FullRequestNoBody("GET", "/v1/accounts/" + accountnumber + "/transactions");
                            if (rest.LastMethodSuccess != true) {
                                throw new Exception("error while trying to obtain trades for account " + accountnumber + " from TD Ameritrade:" + rest.LastErrorText);
                            }
                            //display the response Status Code, should be a 200
                            int respStatusCode = rest.ResponseStatusCode;
                            if (respStatusCode >= 400) {
                                throw new Exception("error retrieving trades:Response Status Code" + respStatusCode + ", response header:" + rest.ResponseHeader + ",:body:" + strJSON);
                            }
                            Chilkat.JsonArray jsonArray = new Chilkat.JsonArray();
                            jsonArray.Load(strJSON);
                            if (jsonArray != null) {
                                for (int i = 0; i < jsonArray.Size; i++) {
                                    Chilkat.JsonObject json = jsonArray.ObjectAt(i);
                                    // Entries missing type, either date or netAmount are logged
                                    // and skipped. description and transactionId fall back to
                                    // empty.
                                    string type = json.StringOf("type");
                                    if (type == null) {
                                        global.logError("trades:unable to find field type:loop count" + i, false);
                                        continue;
                                    }
                                    string tradeDate = json.StringOf("transactionDate");
                                    if (tradeDate == null) {
                                        global.logError("trades:unable to find field transactionDate:loop count" + i, false);
                                        continue;
                                    }
                                    // Keeps the first ten characters, the date part. A value
                                    // shorter than that becomes empty and is logged.
                                    tradeDate = JsonDateTimeToDbDate(tradeDate);
                                    string settlementDate = json.StringOf("settlementDate");
                                    if (settlementDate == null) {
                                        global.logError("trades:unable to find field settlementDate:loop count" + i, false);
                                        continue;
                                    }
                                    settlementDate = JsonDateTimeToDbDate(settlementDate);
                                    string netAmount = json.StringOf("netAmount");
                                    if (netAmount == null) {
                                        global.logError("trades:unable to find field netAmount:loop count" + i, false);
                                        continue;
                                    }
                                    // netAmount becomes the activity's cash. A parse failure gives
                                    // 0, and for ELECTRONIC_FUND and MONEY_MARKET rows
                                    // saveTransactions then records a withdrawal.
                                    double.TryParse(netAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out double cash);
                                    string description = json.StringOf("description") ?? "";
                                    // An empty transactionId skips the duplicate check in
                                    // saveTransactions, so such a row is inserted on every run
                                    // that returns it.
                                    string referenceNumber = json.StringOf("transactionId") ?? "";
                                    string transSubType = "";
                                    string strCusip = "";
                                    double quantity = 0;
                                    double price = 0;

                                    if (type == "TRADE") {
                                        // Only TRADE rows carry a quantity and price. Other types
                                        // keep zero for both, and all but dividends keep an empty
                                        // CUSIP, so saveTransactions treats them as cash with
                                        // assetID -1.
                                        transSubType = json.StringOf("transactionItem.instruction");
                                        if (transSubType == null) {
                                            global.logError("trades:unable to find field transactionSubType for a TRADE transaction:loop count" + i, false);
                                            continue;
                                        }
                                        strCusip = json.StringOf("transactionItem.instrument.cusip");
                                        if (strCusip == null) {
                                            global.logError("trades:unable to find field transactionItem.instrument.cusip for a TRADE transaction:loop count" + i, false);
                                            continue;
                                        }
                                        string strAmount = json.StringOf("transactionItem.amount");
                                        if (strAmount == null) {
                                            global.logError("trades:unable to find field transactionItem.amount for a TRADE transaction:loop count" + i, false);
                                            continue;
                                        }
                                        // transactionItem.amount is the trade quantity; an
                                        // unparsable value gives 0.
                                        double.TryParse(strAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out quantity);
                                        string strPrice = json.StringOf("transactionItem.price");
                                        if (strPrice == null) {
                                            global.logError("trades:unable to find field transactionItem.price for a TRADE transaction:loop count" + i, false);
                                            continue;
                                        }
                                        double.TryParse(strPrice, NumberStyles.Float, CultureInfo.InvariantCulture, out price);
                                        string assetType = json.StringOf("transactionItem.instrument.assetType");
                                        if (assetType == null) {
                                            global.logError("trades:unable to find field transactionItem.instrument.assetType for a TRADE transaction:loop count" + i, false);
                                            continue;
                                        }
                                        string symbol = json.StringOf("transactionItem.instrument.symbol") ?? "";
                                        string desc = json.StringOf("transactionItem.instrument.description") ?? "";
                                        // Replaces any holdings entry for this CUSIP and brings in
                                        // the instrument description as the name. For a CUSIP
                                        // traded more than once, the last trade in the response
                                        // wins.
                                        m_colAsset[strCusip] = new tdAsset() { secType = assetType, strCUSIP = strCusip, strName = desc, strTicker = symbol };    
                                    }
                                    else if (type == "DIVIDEND_OR_INTEREST") {
                                        // A dividend names the instrument that paid it; interest
                                        // has none and keeps an empty CUSIP.
                                        strCusip = json.StringOf("transactionItem.instrument.cusip") ?? "";
                                    }
                                    // typeDescription holds the trade instruction for TRADE rows
                                    // and stays empty otherwise; saveTransactions maps it to
                                    // Purchase or Sale.
                                    m_aryActivity.Add(new tdActivity() { tradeDate = tradeDate, settlementDate = settlementDate, accountNumber = accountnumber, cusip = strCusip, transactionType = type, typeDescription = transSubType, transactionDescription = description, quantity = quantity, price = price, cash = cash, referenceNumber = referenceNumber });
                                }
                            }
                            else {
                                global.logActivity("no trades were returned from TD Ameritrade:");
                                return (true);
                            }

                        }
                        return (true);
                    }                

                }

            }
            catch (Exception ex) {
                global.logError("getActivity", ex);
                return (false);
            }


        }
        /// <summary>
        /// Makes sure every account from the holdings response has a database row. It then reloads
        /// all of this broker's accounts to get their IDs and saved names and writes today's cash
        /// position for each account. For an account with cash or holdings it first deletes every
        /// position row dated today, so a second run on the same day does not double the rows. The
        /// new cash row is then completed by two updates.
        /// </summary>
        bool saveAccounts() {
            try {

                using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true))) {
                    if (theDB==null) {
                        global.logError("saveAcounts:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                        return (false);
                    }


                    // The copy keeps m_colAccount intact while known account numbers are removed,
                    // and whatever is left is inserted. Example: holdings returning accounts A and
                    // B with only A stored leaves B to insert.
                    Dictionary<string, tdAccount> newAccounts = new Dictionary<string, tdAccount>(m_colAccount);
                    //take out any we already know about
                    strSQL = "select ID ,accountNumber from account where brokerID = @brokerID";
                    sqlArg.Clear();
                    sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);


                    using (System.Data.DataTable tblTDAcct = globalHelper.getData(theDB, strSQL, sqlArg)) {

                        if (globalHelper.tableHasData(tblTDAcct)) {
                            foreach (System.Data.DataRow a in tblTDAcct.Rows) {
                                string a_Number = globalHelper.getDBStringValue(a["accountNumber"]);
                                newAccounts.Remove(a_Number);
                            }
                            //any accounts left over in the array are new
                        }


                        // New accounts take the display name built in getPositions. The first
                        // failed insert stops the stage and leaves earlier inserts in place.
                        if (newAccounts.Count > 0) {
                            //add new accounts
                            strSQL = "insert into account(accountNumber ,accountName ,brokerID) values(@accountNumber ,@accountName ,@brokerID)";
                            foreach (tdAccount a in newAccounts.Values) {
                                sqlArg.Clear();
                                sqlArg.Add("@accountNumber", a.accountNumber);
                                sqlArg.Add("@accountName", a.name);
                                sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);
                                sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                                if (!sqlResultBool) {
                                    global.logError("saveAcounts:Unable to add new investment account:" + a.accountNumber, false);
                                    return (false);
                                }
                            }
                            global.logActivity("added " + newAccounts.Count + " new brokerage accounts.");
                        }
                        //now fetch them back to get their database ids
                        strSQL = "select ID ,accountName,accountNumber from account where brokerID = @brokerID";
                        sqlArg.Clear();
                        sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);
                        // Database accounts missing from the holdings response are added with a
                        // zero balance, so the cash loop below skips them. With no accounts at
                        // all, neither from the response nor stored, this throws and the stage
                        // fails.
                        using (System.Data.DataTable tblAccounts = globalHelper.getData(theDB, strSQL, sqlArg)) {
                            if (globalHelper.tableHasData(tblAccounts)) {
                                foreach (System.Data.DataRow a in tblAccounts.Rows) {
                                    long ID = globalHelper.getDBIntValue(a["ID"]);
                                    string Name = globalHelper.getDBStringValue(a["accountName"]);
                                    string AccNum = globalHelper.getDBStringValue(a["accountNumber"]);
                                    if (m_colAccount.ContainsKey(AccNum)) {
                                        m_colAccount[AccNum].databaseID = ID;
                                        // The stored name wins over the type-based name built from
                                        // the response.
                                        m_colAccount[AccNum].name = Name;
                                    }
                                    else {
                                        m_colAccount[AccNum] = new tdAccount() { databaseID = ID, accountNumber = AccNum, name = Name };
                                    }

                                }
                            }
                            else {
                                throw new Exception("No accounts find for TD Ameritrade");
                            }

                        }
                        foreach (tdAccount a in m_colAccount.Values) {
                            // Accounts with a zero balance get no cash position row. Their earlier
                            // rows for today are still deleted when they hold positions now, as
                            // savePositions inserts those again.
                            if (a.cashBalance == 0 && !m_aryPosition.Exists(p => p.accountNumber == a.accountNumber)) continue;
                            // databaseID keeps its -1 default only if the reload found no row with
                            // this number, and such an account throws here and fails the stage.
                            if (a.databaseID == -1) {
                                throw new Exception("saveAcounts:The account " + a.accountNumber + " has a cash balance of " + a.cashBalance + " but no databaseID could be found.");
                            }
                            //now update or add the cash balance position for each TD Ameritrade account
                            strSQL = "delete from position \r\n" +
                                     "where positionDate = @positionDate \r\n" +
                                     " and  accountID    = @accountID";
                            sqlArg.Clear();
                            sqlArg.Add("@positionDate", global.DateToDBDate(DateTime.Today));
                            sqlArg.Add("@accountID", a.databaseID);
                            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                            if (!sqlResultBool) {
                                global.logError("saveAcounts:Unable to delete existing positions for account:" + a.accountNumber + " for today.", false);
                                return (false);
                            }
                            // A zero-balance account reaches this point only because it holds
                            // positions. Its old rows for today are gone, and no cash row is
                            // written.
                            if (a.cashBalance == 0) continue;
                            // A cash balance is stored as a quantity equal to the balance at price
                            // 1, so cost and value equal it and unrealized is 0. Example: 1250.50
                            // gives quantity 1250.50, cost 1250.50 and value 1250.50.
                            // accountNumber is left null so the two updates below can find the new
                            // row.
                            strSQL = "insert into position(positionDate ,assetID ,accountID ,quantity ,price ,cost ,value ,unrealized ,accruedInterest) values(@positionDate ,@assetID ,@accountID ,@cashBalance ,1 ,@cashBalance ,@cashBalance ,0 ,0)";
                            sqlArg.Clear();
                            sqlArg.Add("@positionDate", global.DateToDBDate(DateTime.Today));
                            sqlArg.Add("@assetID", ASSETID_CASH);//magic number for the cash balance asset
                            sqlArg.Add("@accountID", a.databaseID);
                            sqlArg.Add("@cashBalance", a.cashBalance);
                            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                            if (!sqlResultBool) {
                                global.logError("saveAcounts:Unable to add cash balance position for account:" + a.accountNumber, false);
                                return (false);
                            }
                            // Fills symbol and name from the asset row and clears cusip for
                            // position rows that still lack an accountNumber. It must run before
                            // the next update, which sets accountNumber and so takes these rows
                            // out of this filter. Rows handled on an earlier account's pass
                            // already have one.
                            strSQL = "\r\n" +
            "       UPDATE position\r\n" +
            "       SET symbol = (SELECT symbol\r\n" +
            "                     FROM asset\r\n" +
            "                    WHERE(position.assetID = asset.ID))\r\n" +
            "          ,assetName = (SELECT name\r\n" +
            "                     FROM asset\r\n" +
            "                    WHERE(position.assetID = asset.ID))\r\n" +
            "          ,cusip  = ''\r\n" +
            "       WHERE EXISTS(SELECT*\r\n" +
            "                     FROM asset\r\n" +
            "                     WHERE (position.assetID = asset.ID))\r\n" +
            "         AND position.accountNumber is null; ";
                            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                            if (!sqlResultBool) {
                                global.logError("saveAcounts:Unable to update assetID for new positions: " + strSQL, true);
                                return (false);
                            }
                            // Copies the account number and name from the account row by
                            // accountID, completing the cash row inserted above.
                            strSQL = "UPDATE position \r\n" +
                                     "                 SET accountNumber = (SELECT accountNumber \r\n" +
                                     "                                FROM account \r\n" +
                                     "                                WHERE position.accountID = account.ID) \r\n" +
                                     "                   ,accountName = (SELECT accountName\r\n" +
                                     "                                FROM account \r\n" +
                                     "                                WHERE position.accountID = account.ID ) \r\n" +
                                     "                 WHERE EXISTS (SELECT * \r\n" +
                                     "                               FROM account \r\n" +
                                     "                               WHERE position.accountID = account.ID) \r\n" +
                                     "                 AND position.accountNumber is null; ";
                            sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                            if (!sqlResultBool) {
                                global.logError("saveAcounts:Unable to update account references: " + strSQL, true);
                                return (false);
                            }
                        }
                    }
                }
                return (true);
            }
            catch (Exception ex) {
                global.logError("saveAcounts", ex);
                return (false);
            }



        }
        /// <summary>
        /// Gives every asset in m_colAsset a databaseID. An existing asset row with the same CUSIP
        /// is reused. Otherwise the broker's type is mapped to an asset type, securityDataRetrieval
        /// fills in details, and a row is inserted and read back. An unmapped type throws, failing
        /// the stage and leaving earlier inserts in place.
        /// </summary>
        bool saveNewAssets() {
            try {
                using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true))) {
                    if (theDB == null) {
                        global.logError("saveNewAssets:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                        return (false);
                    }


                    int numNew = 0;
                    // One instance serves all new assets in this run.
                    securityDataRetrieval sd = new securityDataRetrieval();
                    foreach (string CUSIP in m_colAsset.Keys) {
                        tdAsset anAsset = m_colAsset[CUSIP];
                        strSQL = "select * from asset where cusip = @cusip";
                        sqlArg.Clear();
                        sqlArg.Add("@cusip", anAsset.strCUSIP);
                        using (System.Data.DataTable tblAssets = globalHelper.getData(theDB, strSQL, sqlArg)) {
                            // If the CUSIP is stored more than once, the first matching row is
                            // used.
                            if (globalHelper.tableHasData(tblAssets)) {
                                m_colAsset[CUSIP].databaseID = globalHelper.getDBIntValue(tblAssets.Rows[0]["ID"]);
                                continue;
                            }
                        }
                        global.securityType security = new global.securityType();
                        security.CUSIP = anAsset.strCUSIP;
                        security.symbol = anAsset.strTicker ?? "";
                        // Examples: OPTION is stored as commonStock, INDEX as exchangeTradedFund,
                        // CURRENCY and CASH_EQUIVALENT as moneyMarket, and FIXED_INCOME as
                        // corporateBond.
                        switch (anAsset.secType) {
                            case "EQUITY":
                                security.type = global.assetType.commonStock;
                                break;
                            case "OPTION":
                                security.type = global.assetType.commonStock;
                                break;
                            case "INDEX":
                                //this has been observed by TDAmeritrade for vanguard funds that are CUSIPs and tickers which are whatever's
                                security.type = global.assetType.exchangeTradedFund;
                                break;
                            case "MUTUAL_FUND":
                                security.type = global.assetType.mutualFund;
                                break;
                            case "CASH_EQUIVALENT":
                                security.type = global.assetType.moneyMarket;
                                break;
                            case "FIXED_INCOME":
                                security.type = global.assetType.corporateBond;
                                break;
                            case "CURRENCY":
                                security.type = global.assetType.moneyMarket;
                                break;
                            default:
                                throw new Exception("The new investment with a CUSIP of " + CUSIP + " has a type of " + anAsset.secType + " which is unsupported.");
                        }
                        // The insert below reads symbol, CUSIP, name, sector and type from
                        // security after this call, so whatever the call leaves in those fields is
                        // what gets stored.
                        sd.getEquitySecurityType(ref security);
                        strSQL = "insert into asset(symbol ,Cusip ,name ,sector ,assetTypeID)\r\n" +
                                         "                       values(@symbol ,@cusip ,@name ,@sector ,@assetType)";
                        sqlArg.Clear();
                        sqlArg.Add("@symbol", security.symbol);
                        sqlArg.Add("@cusip", security.CUSIP);
                        sqlArg.Add("@name", security.name);
                        sqlArg.Add("@sector", security.sector);
                        sqlArg.Add("@assetType", (int)security.type);
                        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                        if (!sqlResultBool) {
                            global.logError("saveNewAssets:Unable to add new investment:cusip=" + security.CUSIP, false);
                            return (false);
                        }
                        numNew++;

                        // Reads the new row back to learn its generated ID; finding none throws.
                        strSQL = "select * from asset where cusip = @cusip";
                        sqlArg.Clear();
                        sqlArg.Add("@cusip", anAsset.strCUSIP);
                        using (System.Data.DataTable tblAssets = globalHelper.getData(theDB, strSQL, sqlArg)) {
                            if (globalHelper.tableHasData(tblAssets)) {
                                m_colAsset[CUSIP].databaseID = globalHelper.getDBIntValue(tblAssets.Rows[0]["ID"]);
                            }
                            else {
                                throw new Exception("saveNewAssets:unable to retrieve ID for newly created security with cusip " + CUSIP);
                            }
                        }
                    }
                    if (numNew > 0) {
                        global.logActivity("Added " + numNew + " new investments.");
                    }
                    return (true);
                }

            }
            catch (Exception ex) {
                global.logError("saveNewAssets", ex);
                return (false);
            }



        }
        /// <summary>
        /// Turns each fetched tdActivity into an activity row. It maps the broker's transaction
        /// type to the database category and description, and skips rows whose transactionId is
        /// already stored as well as types it does not know. Afterwards three updates fill
        /// accountName, accountID and symbolCusip where they are still null, which includes this
        /// run's rows because the insert leaves them out.
        /// </summary>
        bool saveTransactions() {
            try {
                using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true))) {
                    if (theDB == null) {
                        global.logError("saveTransactions:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                        return (false);
                    }

                    // With nothing fetched, the three updates below are also skipped.
                    if (m_aryActivity.Count < 1) {
                        global.logActivity("saveTransactions:no imported activity found to save");
                        return (true);
                    }


                    // These are set on every pass before use: each case of the switch assigns
                    // activityType and typeDesc, and the default case skips the row.
                    long assetID = 0;
                    string secType = "";
                    string activityType = "";
                    string typeDesc = "";

                    int numSaved = 0;
                    foreach (tdActivity activity in m_aryActivity) {
                        // databaseID comes from saveNewAssets, which must already have run;
                        // otherwise it is still -1.
                        if (m_colAsset.ContainsKey(activity.cusip)) {
                            tdAsset theAsset = m_colAsset[activity.cusip];
                            assetID = theAsset.databaseID;
                            secType = theAsset.secType;
                        }
                        else {
                            // Activity without a known CUSIP, including every row whose CUSIP is
                            // empty, is saved with assetID -1 and treated as cash for the
                            // dividend-or-interest choice.
                            assetID = ASSETID_CASHADJ;
                            secType = "CASH";
                        }

                        switch (activity.transactionType) {
                            case "TRADE":
                                activityType = "SecurityTransactions";
                                // Any instruction other than exactly BUY, such as SELL, is
                                // recorded as a Sale.
                                if (activity.typeDescription == "BUY") {
                                    typeDesc = "Purchase";
                                }
                                else {
                                    typeDesc = "Sale";
                                }
                                break;
                            case "DIVIDEND_OR_INTEREST":
                                activityType = "DividendAndInterest";
                                // Dividends are recognised only for equity assets. A row whose
                                // instrument is not among the imported assets, or that has none,
                                // falls back to CASH and is recorded as Interest.
                                if (secType == "EQUITY") {
                                    typeDesc = "Dividend";
                                }
                                else {
                                    typeDesc = "Interest";
                                }
                                break;
                            case "ACH_RECEIPT":
                            case "CASH_RECEIPT":
                            case "WIRE_IN":
                                activityType = "FundTransfers";
                                typeDesc = "Contribution";
                                break;
                            case "ACH_DISBURSEMENT":
                            case "CASH_DISBURSEMENT":
                            case "WIRE_OUT":
                                activityType = "FundTransfers";
                                typeDesc = "Withdrawal";
                                break;
                            case "ELECTRONIC_FUND":
                                //indicates some transfer to other TD Ameritrade accounts maybe (100.00) next to an end balance (0.0)
                            case "MONEY_MARKET":
                                activityType = "FundTransfers";
                                // Direction comes from the sign of cash: 100 gives Contribution,
                                // while -100 or 0 gives Withdrawal.
                                if (activity.cash > 0) {
                                    typeDesc = "Contribution";
                                }
                                else {
                                    typeDesc = "Withdrawal";
                                }
                                break;
                            case "JOURNAL":
                            case "MEMORANDUM":
                            case "MARGIN_CALL":
                            case "SMA_ADJUSTMENT":
                                activityType = "SecurityTransactions";
                                typeDesc = "Transfer / Adjustment";
                                break;
                            default:
                                global.logError("saveTransactions:unable to determine transaction type of '" + activity.transactionType + "' for trade:" + activity.transactionDescription, true);
                                continue;
                        }

                        // The duplicate check matches externalID across all activity rows, not
                        // only this broker's.
                        if (activity.referenceNumber!="") {
                            strSQL = "select * from activity where externalID = @referenceID";
                            sqlArg.Clear();
                            sqlArg.Add("@referenceID", activity.referenceNumber);
                            using (System.Data.DataTable tblActivity = globalHelper.getData(theDB, strSQL, sqlArg)) {
                                if (globalHelper.tableHasData(tblActivity)) {
                                    //we have already imported this activity, skip it
                                    continue;
                                }
                            }

                        }
                        // IsPending is written as 0. accountName, accountID and symbolCusip are
                        // left null for the updates after the loop.
                        strSQL = "insert into activity(tradeDate, settlementDate, IsPending\r\n" +
                                      "                      ,accountNumber, transactionType, typeDescription\r\n" +
                                      "                      ,transactionDescription, quantity, price, cash, assetID ,externalID)\r\n" +
                                      "                      values(@tradeDate, @settlementDate,0\r\n" +
                                      "                            ,@accountNumber ,@transactionType , @typeDescription\r\n" +
                                      "                            ,@description  ,@quantity ,@price ,@cash ,@assetID ,@externalID)\r\n" +
                                      "                      ";
                        sqlArg.Clear();
                        sqlArg.Add("@tradeDate", activity.tradeDate);
                        sqlArg.Add("@settlementDate", activity.settlementDate);
                        sqlArg.Add("@accountNumber", activity.accountNumber);
                        sqlArg.Add("@transactionType", activityType);
                        sqlArg.Add("@typeDescription", typeDesc);
                        sqlArg.Add("@description", activity.transactionDescription);
                        sqlArg.Add("@quantity", activity.quantity);
                        sqlArg.Add("@price", activity.price);
                        sqlArg.Add("@cash", activity.cash);
                        sqlArg.Add("@assetID", assetID);
                        sqlArg.Add("@externalID", activity.referenceNumber);
                        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                        if (!sqlResultBool) {
                            global.logError("saveTransactions:Unable to add new activity to permanent table", false);
                            return (false);
                        }
                        numSaved++;


                    }
                    // UPDATE activity account information in case there are already records for these accounts
                    strSQL = "UPDATE activity \r\n" +
                             "SET accountName = (SELECT accountName\r\n" +
                             "FROM account\r\n" +
                             "WHERE activity.accountNumber = account.accountNumber)\r\n" +
                             "WHERE EXISTS (SELECT *\r\n" +
                             "FROM account\r\n" +
                             "WHERE activity.accountNumber = account.accountNumber\r\n" +
                             "  AND account.brokerID = @brokerID)\r\n" +
                             "AND accountName is null;";
                    sqlArg.Clear();
                    sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                    if (!sqlResultBool) {
                        global.logError("saveTransactions:An error occurred trying to update account name on imported activity", false);
                        return (false);
                    }

                    // Matches on accountNumber like the update above and touches only rows that
                    // still lack an accountID.
                    strSQL = "UPDATE activity \r\n" +
                             "SET accountID = (SELECT ID\r\n" +
                             "FROM account\r\n" +
                             "WHERE activity.accountNumber = account.accountNumber)\r\n" +
                             "WHERE EXISTS (SELECT *\r\n" +
                             "FROM account\r\n" +
                             "WHERE activity.accountNumber = account.accountNumber\r\n" +
                             "  AND account.brokerID = @brokerID)\r\n" +
                             "AND accountID is null;";
                    sqlArg.Clear();
                    sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                    if (!sqlResultBool) {
                        global.logError("saveTransactions:An error occurred trying to update account ID on imported activity", false);
                        return (false);
                    }
                    // coalesce takes the symbol when it is not null and falls back to the CUSIP.
                    // Rows whose assetID matches no asset row keep symbolCusip null.
                    strSQL = "UPDATE activity \r\n" +
                         "SET symbolCusip = (SELECT coalesce(symbol ,Cusip ,'')\r\n" +
                         "FROM asset\r\n" +
                         "WHERE activity.assetID = asset.ID)\r\n" +
                         "WHERE EXISTS (SELECT *\r\n" +
                         "FROM asset\r\n" +
                         "WHERE activity.assetID = asset.ID)\r\n" +
                         "AND symbolCusip is null";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool) {
                        global.logError("saveTransactions:An error occurred trying to update investment information on imported activity", false);
                        return (false);
                    }
                    if (numSaved == 0) {
                        global.logActivity("No new transactions were in the import");
                    }
                    else {
                        global.logActivity("Added " + numSaved + " transactions from activity import");
                    }

                }
                return (true);

            }
            catch (Exception ex) {
                global.logError("saveTransactions", ex);
                return (false);
            }

        }
        /// <summary>
        /// Writes today's holdings as position rows keyed by CUSIP and account number, then
        /// resolves their asset and account IDs with two updates. Before inserting it deletes
        /// activity summaries from the position date on, and afterwards it marks that month's
        /// summaries for reprocessing.
        /// </summary>
        bool savePositions() {
            try {
                using (SQLiteConnection theDB = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true))) {
                    if (theDB == null) {
                        global.logError("savePositions:Unable to open db to " + global.appDB.getDatabaseNameAndPath(true), true);
                        return (false);
                    }
                    // An empty holdings list is not treated as a failure, so the stages continue.
                    // Stage 15 then processes today's date.
                    if (m_aryPosition.Count < 1) {
                        global.logError("savePositions:no positions found in the TD Ameritrade position array", false);
                        return (true);
                    }
                    //remove any activity summaries on or after these position dates
                    //removing yestereday causes the chart to lose it's slope if the days fees or such force the change to be a bit down
                    strSQL = "delete from activitySummary where tradeDate >= @positionDate ";
                    sqlArg.Clear();
                    sqlArg.Add("@positionDate", m_aryPosition[0].positionDate);
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                    if (!sqlResultBool) {
                        global.logError("savePositions:Unable to delete activity summary records", true);
                        return (false);
                    }
                    global.logActivity("removing activity summaries through " + m_aryPosition[0].positionDate + ".");

                    int numSaved = 0;
                    // Rows are inserted one at a time; a failure stops the stage and leaves
                    // earlier inserts in place. tdPosition computes price and unrealized as they
                    // are read here.
                    foreach (tdPosition aPosition in m_aryPosition) {
                        strSQL = "insert into position(positionDate ,cusip ,accountNumber ,quantity  \r\n" +
                                 "                                         ,price ,cost ,value ,unrealized ,accruedInterest) \r\n" +
                                 "                     values(@positionDate ,@cusip ,@accountNumber ,@quantity\r\n" +
                                 "                           ,@price ,@cost ,@value ,@unrealized ,0)";
                        sqlArg.Clear();
                        sqlArg.Add("@positionDate", aPosition.positionDate);
                        sqlArg.Add("@cusip", aPosition.CUSIP);
                        sqlArg.Add("@accountNumber", aPosition.accountNumber);
                        sqlArg.Add("@quantity", aPosition.quantity);
                        sqlArg.Add("@price", aPosition.price);
                        sqlArg.Add("@cost", aPosition.cost);
                        sqlArg.Add("@value", aPosition.value);
                        sqlArg.Add("@unrealized", aPosition.unrealized);
                        sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                        if (!sqlResultBool) {
                            global.logError("savePositions:Unable to add new positions: Cusip:" + aPosition.CUSIP, true);
                            return (false);
                        }
                        numSaved++;
                    }
                    global.logActivity("added " + numSaved + " positions for " + global.dbDateToMonthAndDay(m_aryPosition[0].positionDate));
                    // Splits the position date into year and month for the strftime match below.
                    // This needs year-month-day text with '-' separators and a two-digit month,
                    // since strftime('%m') gives a zero-padded month.
                    string[] theDate = m_aryPosition[0].positionDate.Split("-");//2000-12-30
                    // Clearing isMonthlyProcessed marks every summary in that month for
                    // reprocessing.
                    strSQL = "update activitySummary \r\n" +
                             "       set isMonthlyProcessed = null \r\n" +
                             "       where strftime('%Y',tradeDate) = @year\r\n" +
                             "         and strftime('%m',tradeDate) = @month";


                    sqlArg.Clear();
                    sqlArg.Add("@year", theDate[0]);
                    sqlArg.Add("@month", theDate[1]);
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                    if (!sqlResultBool) {
                        global.logError("savePositions:Unable to update processing flag: " + strSQL, true);
                        return (false);
                    }
                    // Only rows with a null assetID are touched, which leaves alone the cash rows
                    // from saveAccounts because those were inserted with an assetID. A CUSIP with
                    // no asset row leaves its position's assetID null.
                    strSQL = "\r\n" +
            "       UPDATE position\r\n" +
            "       SET assetID = (SELECT ID\r\n" +
            "                     FROM asset\r\n" +
            "                    WHERE(position.cusip = asset.cusip))\r\n" +
            "          ,symbol = (SELECT symbol\r\n" +
            "                     FROM asset\r\n" +
            "                    WHERE(position.cusip = asset.cusip))\r\n" +
            "          ,assetName = (SELECT name\r\n" +
            "                     FROM asset\r\n" +
            "                    WHERE(position.cusip = asset.cusip))\r\n" +
            "       WHERE EXISTS(SELECT*\r\n" +
            "                     FROM asset\r\n" +
            "                     WHERE (position.cusip = asset.cusip))\r\n" +
            "         AND position.assetID is null; ";
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL);
                    if (!sqlResultBool) {
                        global.logError("savePositions:Unable to update assetID for new positions: " + strSQL, true);
                        return (false);
                    }
                    // The brokerID filter keeps an account number that another broker also uses
                    // from being matched here.
                    strSQL = "UPDATE position \r\n" +
                             "                 SET accountID = (SELECT ID \r\n" +
                             "                                FROM account \r\n" +
                             "                                WHERE (position.accountNumber = account.accountNumber) \r\n" +
                             "                                  AND (account.brokerID = @brokerID)) \r\n" +
                             "                   ,accountName = (SELECT accountName\r\n" +
                             "                                FROM account \r\n" +
                             "                                WHERE (position.accountNumber = account.accountNumber) \r\n" +
                             "                                  AND (account.brokerID = @brokerID)) \r\n" +
                             "                 WHERE EXISTS (SELECT * \r\n" +
                             "                               FROM account \r\n" +
                             "                               WHERE (position.accountNumber = account.accountNumber) \r\n" +
                             "                                 AND (account.brokerID = @brokerID)) \r\n" +
                             "                 AND position.accountID is null; ";
                    sqlArg.Clear();
                    sqlArg.Add("@brokerID", (int)databaseInvestment.brokerEnum.TdAmeritrade);
                    sqlResultBool = globalHelper.executeUpdate(theDB, strSQL, sqlArg);
                    if (!sqlResultBool) {
                        global.logError("savePositions:Unable to update account references: " + strSQL, true);
                        return (false);
                    }
                }
                return (true);
            }
            catch (Exception ex) {
                global.logError("savePositions", ex);
                return (false);
            }



        }
        /// <summary>
        /// Returns the first ten characters of a JSON timestamp as the stored date; for a value
        /// starting with year-month-day, only that part is kept. Shorter input is logged and gives
        /// an empty string.
        /// </summary>
        string JsonDateTimeToDbDate(string jsonDateTime) {
            try {
                if (jsonDateTime.Length < 10) {
                    throw new Exception("jsonDateTime less than 10 characters");
                }
                return (jsonDateTime.Substring(0, 10));
            }
            catch (Exception ex) {
                global.logError("JsonDateTimeToDbDate:unable to convert " + jsonDateTime + " to db date:" + ex.Message, false);
                return ("");
            }
        }

        /// <summary>
        /// One brokerage account. The number and cash come from the holdings response; the name and
        /// databaseID come from the account table in the end.
        /// </summary>
        class tdAccount {
            string _name = "";
            string _accountNumber = "";
            /// <summary>
            /// -1 marks an account not yet matched to a database row; saveAccounts throws if such
            /// an account reaches the cash step.
            /// </summary>
            long _databaseID = -1;
            double _cashBalance = 0;

            public string name { get => _name; set => _name = value; }
            public string accountNumber { get => _accountNumber; set => _accountNumber = value; }
            public double cashBalance { get => _cashBalance; set => _cashBalance = value; }
            public long databaseID { get => _databaseID; set => _databaseID = value; }
        };
        /// <summary>
        /// One instrument keyed by CUSIP. secType is the broker's asset type string, which
        /// saveNewAssets maps and saveTransactions tests for EQUITY.
        /// </summary>
        class tdAsset {
            string _secType = "";
            string _strCUSIP = "";
            string? _strName = null;
            string? _strTicker = null;
            /// <summary>
            /// Stays -1 until saveNewAssets finds or inserts the asset row.
            /// </summary>
            long _databaseID = -1;


            public string secType { get => _secType; set => _secType = value; }
            public string strCUSIP { get => _strCUSIP; set => _strCUSIP = value; }
            public string? strName { get => _strName; set => _strName = value; }
            public string? strTicker { get => _strTicker; set => _strTicker = value; }
            public long databaseID { get => _databaseID; set => _databaseID = value; }
        }
        /// <summary>
        /// One holding on the snapshot date. Stored cost and value come from the response, while
        /// price and unrealized are derived from them.
        /// </summary>
        class tdPosition {
            string _positionDate = "";      //date
            string _CUSIP = "";
            string _accountNumber = "";
            double _quantity = 0;
            double _cost = 0;       //cost
            double _value = 0;              //endValue
            double _multiplier = 1;

            public string positionDate { get => _positionDate; set => _positionDate = value; }
            public string CUSIP { get => _CUSIP; set => _CUSIP = value; }
            public string accountNumber { get => _accountNumber; set => _accountNumber = value; }
            public double quantity { get => _quantity; set => _quantity = value; }
            public double multiplier { get => _multiplier; set => _multiplier = value; }

            /// <summary>
            /// Example: an OPTION with value 500, quantity 2 and multiplier 100 gives 500 / 2 / 100
            /// = 2.5. A quantity of 0 makes this double division give infinity or NaN instead of
            /// throwing.
            /// </summary>
            public double price { get => _value / _quantity / _multiplier; }
            public double cost { get => _cost; set => _cost = value; }
            public double value { get => _value; set => _value = value; }

            /// <summary>
            /// Example: value 500 and cost 375 give 125; a negative result is a loss.
            /// </summary>
            public double unrealized { get => _value - _cost; }


        }
        /// <summary>
        /// One broker transaction in raw form. saveTransactions turns transactionType and
        /// typeDescription into the stored category and description.
        /// </summary>
        class tdActivity {
            string _tradeDate = "";
            string _settlementDate = "";
            string _accountNumber = "";
            string _transactionType = "";
            string _typeDescription = "";
            string _transactionDescription = "";
            double _quantity = 0;
            double _price = 0;
            double _cash = 0;
            string _cusip = "";
            /// <summary>
            /// The broker's transactionId, stored as externalID and used to skip transactions
            /// already saved.
            /// </summary>
            string _referenceNumber = "";

            public string tradeDate { get => _tradeDate; set => _tradeDate = value; }
            public string settlementDate { get => _settlementDate; set => _settlementDate = value; }
            public string accountNumber { get => _accountNumber; set => _accountNumber = value; }
            public string transactionType { get => _transactionType; set => _transactionType = value; }
            public string typeDescription { get => _typeDescription; set => _typeDescription = value; }
            public string transactionDescription { get => _transactionDescription; set => _transactionDescription = value; }
            public double quantity { get => _quantity; set => _quantity = value; }
            public double price { get => _price; set => _price = value; }
            public double cash { get => _cash; set => _cash = value; }
            public string cusip { get => _cusip; set => _cusip = value; }
            public string referenceNumber { get => _referenceNumber; set => _referenceNumber = value; }
        }
    }
}
