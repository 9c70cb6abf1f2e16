/*
 * Looks up company details and daily closing prices for ticker symbols from a REST service through
 * Chilkat, opening a new connection for each request with host, port and TLS read from the app
 * settings. getSecurityType walks a list and passes each non-empty symbol to
 * getEquitySecurityType, which fills in sector, asset type and, if it is blank, the name from the
 * company response. getSecurityClosingPrice picks a chart time frame from how old the requested
 * date is, moving weekend dates back to Friday through dateAdjustForHoliday. It then scans the
 * returned rows for that date or an accepted nearby row. Failures are logged and come back as
 * false or null instead of being thrown.
 */
using System;
using System.Collections.Generic;

namespace Caldelix {
    class securityDataRetrieval {
        /// <summary>
        /// Sent as the token query parameter on both requests below.
        /// </summary>
        const string m_iexAPIS_TOKEN = "YOUR_IEX_API_TOKEN";
        // The service address comes from the app settings (App.config); the defaults are the
        // service's own host on 443 with TLS.
        static string m_host => globalHelper.ReadAppSetting("securityDataHost") ?? "cloud.iexapis.com";
        /// <summary>
        /// Each of these is a property, so the setting is read again on every use; a port or TLS
        /// value that fails to parse throws, and the callers' try blocks log that as a failed
        /// lookup.
        /// </summary>
        static int m_port => int.Parse(globalHelper.ReadAppSetting("securityDataPort") ?? "443");
        static bool m_tls => bool.Parse(globalHelper.ReadAppSetting("securityDataTls") ?? "true");


        /// <summary>
        /// Updates the list in place. Entries with an empty symbol, and entries whose lookup fails,
        /// keep their old values, so the list alone does not show which ones were refreshed.
        /// </summary>
        public void getSecurityType(ref List<global.securityType> arySec) {
            for (int a = 0; a < arySec.Count; a++) {
                if (arySec[a].symbol != "") {
                    // The element is copied out so it can be passed by ref, and it is written back
                    // only when the lookup reports success.
                    global.securityType mySec = arySec[a];
                    if (getEquitySecurityType(ref mySec)) {
                        arySec[a] = mySec;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true once the company response has been fetched and loaded, even when sector,
        /// issueType or companyName are absent; only connection, request or other thrown errors
        /// give false.
        /// </summary>
        public bool getEquitySecurityType(ref global.securityType theSec) {
            try {
                Chilkat.Rest theRest = new Chilkat.Rest();
                bool bAutoReconnect = true;
                bool bSuccess = theRest.Connect(m_host, m_port, m_tls, bAutoReconnect);
                if (bSuccess != true) {
                    throw new Exception("trying to connect:" + theRest.LastErrorText);
                }
                theRest.ClearAllQueryParams();
                theRest.AddQueryParam("token", m_iexAPIS_TOKEN);
                var sResponse = theRest.FullRequestNoBody("GET", "/stable/stock/" + theSec.symbol + "/company");
                if (theRest.LastMethodSuccess != true) {
                    throw new Exception("get command:" + theRest.LastErrorText);
                }
                Chilkat.JsonObject myCompanyObj = new Chilkat.JsonObject();
                myCompanyObj.Load(sResponse);
                // Sector names are folded onto a fixed set of eleven, e.g. "Technology Services"
                // becomes "Information Technology"; a missing sector leaves theSec.sector
                // unchanged, while an unlisted one clears it to an empty string.
                string? sSector = myCompanyObj.StringOf("sector");
                if (sSector != null) {
                    switch (sSector) {
                        case "Communication Services":
                        case "Consumer Discretionary":
                        case "Consumer Staples":
                        case "Energy":
                        case "Financials":
                        case "Health Care":
                        case "Industrials":
                        case "Information Technology":
                        case "Materials":
                        case "Real Estate":
                        case "Utilities":
                            theSec.sector = sSector;
                            break;
                        case "Technology":
                        case "Electronic Technology":
                        case "Technology Services":
                            theSec.sector = "Information Technology";
                            break;
                        case "Distribution Services":
                        case "Commercial Services":
                        case "Industrial Services":
                        case "Process Industries":
                        case "Transportation":
                        case "Producer Manufacturing":
                        case "Manufacturing":
                            theSec.sector = "Industrials";
                            break;
                        case "Healthcare":
                        case "Health Technology":
                        case "Health Services":
                            theSec.sector = "Health Care";
                            break;
                        case "Basic Materials":
                            theSec.sector = "Materials";
                            break;
                        case "Finance":
                        case "Financial Services":
                            theSec.sector = "Financials";
                            break;
                        case "Consumer Durables":
                        case "Retail Trade":
                        case "Consumer Services":
                            theSec.sector = "Consumer Discretionary";
                            break;
                        case "Non-Energy Minerals":
                            theSec.sector = "Materials";
                            break;
                        case "Energy Minerals":
                            theSec.sector = "Energy";
                            break;
                        case "Communications":
                        case "Information":
                            theSec.sector = "Communication Services";
                            break;
                        case "Consumer Non-Durables":
                            theSec.sector = "Consumer Staples";
                            break;
                        default:
                            theSec.sector = ""; break;
                    }
                }
                // As with sector, a missing issueType leaves the type alone, and any code not
                // listed becomes assetType.unknown; "si" and "cs" both count as common stock.
                string? sType = myCompanyObj.StringOf("issueType");
                if (sType != null) {
                    switch(sType) {
                        case "ad": theSec.type = global.assetType.adr; break;
                        case "re": theSec.type = global.assetType.reit; break;
                        case "ce": theSec.type = global.assetType.mutualFund; break;
                        case "si":
                        case "cs": theSec.type = global.assetType.commonStock; break;
                        case "lp": theSec.type = global.assetType.limitedPartnership; break;
                        case "et": theSec.type = global.assetType.exchangeTradedFund; break;
                        default: theSec.type = global.assetType.unknown; break;
                    }
                }

                string? sname = myCompanyObj.StringOf("companyName");
                // The service's name only fills a blank name, so a name already set by the caller
                // wins.
                if (sname != null && theSec.name == "") {
                    theSec.name = sname;
                }

                return true;
            }
            catch (Exception ex) {
                global.logError("getEquitySecurityType", ex);
                return false;
            }
        }
        /// <summary>
        /// Returns the close for dbDate, else the close of the best nearby row kept by the scan,
        /// else null. An exact string match against a row's date returns at once, so dbDate must be
        /// in the same text form as the response's dates.
        /// </summary>
        public double? getSecurityClosingPrice(string theTicker, string dbDate) {
            bool bGetAll = false;
            try {
                if (theTicker == "") {
                    global.logError("getSecurityClosingPrice:the ticker is empty", true);
                    return null;
                }
                string timeFrame = "1m";
                var nDate = global.DBDateToDate(dbDate);
                if (nDate == null) { throw new Exception("unable to convert dbDate to DateTime value"); }
                else {
                    // if the date is over 30 days, then get all dates (changes the parameters returned)
                    if ((DateTime.Today - nDate.Value).TotalDays > 30) {
                        (DateTime availableDate, bool isValid) = dateAdjustForHoliday(nDate.Value);
                        if (!isValid) { throw new Exception("error during holiday check"); }
                        // Past 30 days the request asks for the single weekend-adjusted date
                        // instead of the last month; for example, a date 45 days back that fell on
                        // a Sunday is requested as the Friday before it. A gap of exactly 30 days
                        // still uses the one-month frame.
                        timeFrame = "date/" + availableDate.ToString("yyyMMdd");
                        bGetAll = true;
                    }
                }
                // bestAssetDate stays empty if no row is ever kept, and the check after the loop
                // reports that case as no data.
                double bestDateClose = 0;
                string bestAssetDate = "";
                Chilkat.Rest theRest = new Chilkat.Rest();
                bool bAutoReconnect = true;
                bool bSuccess = theRest.Connect(m_host, m_port, m_tls, bAutoReconnect);
                if (bSuccess != true) {
                    throw new Exception("trying to connect:" + theRest.LastErrorText);
                }
                theRest.ClearAllQueryParams();
                theRest.AddQueryParam("token", m_iexAPIS_TOKEN);
                theRest.AddQueryParam("chartCloseOnly", "true");
                // chartByDay is added only for the single-date request set up above.
                if (bGetAll) { theRest.AddQueryParam("chartByDay", "true"); }
                var sResponse = theRest.FullRequestNoBody("GET", "/stable/stock/" + theTicker + "/chart/" + timeFrame);
                if (theRest.LastMethodSuccess != true) {
                    throw new Exception("get command:" + theRest.LastErrorText);
                }
                Chilkat.JsonArray myPriceObj = new Chilkat.JsonArray();
                myPriceObj.Load(sResponse);
                if (myPriceObj != null) {
                    for (int a = 0; a < myPriceObj.Size; a++) {
                        Chilkat.JsonObject jPrice = myPriceObj.ObjectAt(a);
                        string? tDate = jPrice.StringOf("date");
                        string? tClose = jPrice.StringOf("close");
                        // A row that lacks either date or close ends the whole lookup with null
                        // and no log entry, even if earlier rows were usable.
                        if ((tDate != null) && (tClose != null)) {
                            // The service writes a decimal point whatever the app's culture; text
                            // that cannot be read throws, and the catch below turns that into a
                            // logged null.
                            var mClose = double.Parse(tClose, System.Globalization.CultureInfo.InvariantCulture);
                            if (tDate == dbDate) { return mClose; }
                            // When dbDateCompare(tDate, dbDate) is false the scan stops, keeping
                            // whatever row was already chosen; rows after it are not read.
                            if (global.dbDateCompare(tDate, dbDate) == false) {
                                break;
                            }
                            // The kept row is replaced whenever dbDateCompare(bestAssetDate,
                            // tDate) holds for the new row's date.
                            if (global.dbDateCompare(bestAssetDate, tDate) == true) {
                                bestAssetDate = tDate;
                                bestDateClose = mClose;
                            }
                        }
                        else { return null; }
                    }
                }
                else {
                    global.logError("getSecurityClosingPrice: no data for date " + dbDate + " returned for security " + theTicker + " using time frame " + timeFrame, false);
                    return null;
                }
                if (bestAssetDate != "") {
                    // The kept row is accepted only when dbDateDiff gives a value under 5. A gap
                    // of 3 returns the kept close, while a gap of 5 or a null diff logs and
                    // returns null.
                    double? dayDiff = global.dbDateDiff(bestAssetDate, dbDate);
                    if ((dayDiff != null) && (dayDiff < 5)) {
                        return bestDateClose;
                    }
                    else {
                        global.logError("getSecurityClosingPrice-dayDiff: no data for date " + dbDate + " returned for security " + theTicker + " using time frame " + timeFrame, false);
                        return null;
                    }
                }
                else {
                    global.logError("getSecurityClosingPrice-lastDay: no data for date " + dbDate + " returned for security " + theTicker + " using time frame " + timeFrame, false);
                    return null;
                }
            }
            catch (Exception e) { global.logError("getSecurityClosingPrice", e); return null; }
        }
        /// <summary>
        /// Only weekends are moved: Saturday goes back one day and Sunday two, both landing on
        /// Friday, and weekdays come back unchanged. isValid is false only if the date arithmetic
        /// throws.
        /// </summary>
        private (DateTime availableDate, bool isValid) dateAdjustForHoliday(DateTime requestedDate) {
            DateTime returnDate = requestedDate;
            try {
                switch (returnDate.DayOfWeek) {
                    case DayOfWeek.Saturday:
                        returnDate = returnDate.AddDays(-1);
                        break;
                    case DayOfWeek.Sunday:
                        returnDate = returnDate.AddDays(-2);
                        break;
                }
                return (returnDate, true);
            }
            catch (Exception e) { global.logError("dateAdjustForHoliday", e); return (returnDate, false); } 
        }
    }
}
