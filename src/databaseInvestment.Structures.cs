/*
 * Defines the data shapes and helper logic that the investment database code passes around. These
 * are value structs for positions, summaries, charts, price rules and import settings, plus enums
 * for brokers, transaction categories and risk comparisons. The instance fields strSQL, sqlArg and
 * sqlResultBool are scratch state shared by the query methods, so each method must clear sqlArg
 * before adding its own parameters, and calls on one instance should not overlap.
 * importSettingSave writes one import type's settings through a connection and reports success as
 * a bool, logging every failure path. The static diversification helpers map numeric comparisons
 * to a text colour and a short phrase using fixed bands, and performanceRiskMultiple turns two
 * performance figures into a signed ratio.
 */
using Chilkat;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Telerik.Windows.Controls;
using System.Dynamic;
using System.Linq;
using Telerik.Windows;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls.GridView;

namespace Caldelix
{
    public partial class databaseInvestment
    {
        /// <summary>
        /// Scratch SQL text shared by the query methods of this class; each method overwrites it
        /// before use, and importSettingSave writes it into its failure log.
        /// </summary>
        private string strSQL = "";
        /// <summary>
        /// Holds the outcome of the last update run through the shared fields; it starts as true
        /// before any query has run.
        /// </summary>
        private bool sqlResultBool = true;
        /// <summary>
        /// Parameter map shared across calls on this instance. Dictionary.Add throws on a duplicate
        /// key, so a method must call Clear before adding its own @-named parameters.
        /// </summary>
        private Dictionary<string, object> sqlArg = globalHelper.newDBParameter();
        private bool _isDemo = false;
        /// <summary>
        /// Set once, by the field initializer, when the instance is created; nothing in this file
        /// updates it afterwards.
        /// </summary>
        public DateTime refreshDateTime = DateTime.Now;

        /// <summary>
        /// Falls back to the process working directory only if AppDomain reports no base directory.
        /// </summary>
        public string WIN_dbpath = AppDomain.CurrentDomain.BaseDirectory ?? Directory.GetCurrentDirectory();
        public string dbFileName = "investmentAppDB.sqlite";
        /// <summary>
        /// The default folder is the current user's Documents folder; this field and dbFileName are
        /// public, so callers can change either before the path is used.
        /// </summary>
        public string dbDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        private string dbApplicationPath = AppDomain.CurrentDomain.BaseDirectory ?? Directory.GetCurrentDirectory() + @"\";
        public List<databaseListingClass> aryDatabases = new List<databaseListingClass>();
        /// <summary>
        /// fileName starts as an empty string but title starts null, so code reading title must
        /// allow for null until it has been set.
        /// </summary>
        public class databaseListingClass
        {
            public string fileName { get; set; } = "";
            private string _title;
            public string title { get => _title; set => _title = value; }
        }

        /// <summary>
        /// Empty constructor; all instance state comes from the field initializers above, which run
        /// before its body.
        /// </summary>
        public databaseInvestment()
        { }

        /// <summary>
        /// Groups four benchmark names with two percentage settings. A default instance of this
        /// struct has null strings and zero doubles, so the constructor is the way to fill all six
        /// at once.
        /// </summary>
        public struct userSettingStruct
        {
            public string benchmarkPortfolio;
            public string benchmarkAlternative;
            public string benchmarkEquity;
            public string benchmarkBond;

            public double dblDrawnDownPct;
            public double dblPreferredReturnPct;

            public userSettingStruct(string _benchmarkPortfolio, string _benchmarkAlternative, string _benchmarkEquity, string _benchmarkBond, double _dblDrawnDownPct, double _dblPreferredReturnPct)
            {
                benchmarkPortfolio = _benchmarkPortfolio;
                benchmarkAlternative = _benchmarkAlternative;
                benchmarkEquity = _benchmarkEquity;
                benchmarkBond = _benchmarkBond;

                dblDrawnDownPct = _dblDrawnDownPct;
                dblPreferredReturnPct = _dblPreferredReturnPct;
            }
        }

        /// <summary>
        /// One grid row per position: identity, quantity, price and value, change as an amount and
        /// a percent, shares of category and portfolio, and the assetID key. positionDate is held
        /// as a string, not a DateTime.
        /// </summary>
        public struct posGridStruct
        {
            public string symbol;
            public string assetName;
            public double quantity;
            public double price;
            public double value;
            public double diffAmount;
            public double diffPercent;
            public string assetClass;
            public string assetTypeName;
            public double unrealized;
            public double pctCategory;
            public double pctPortfolio;
            public double diffPrice;
            public double interest;
            public string positionDate;
            public long assetID;
            public posGridStruct(string _symbol, string _assetName, double _quantity, double _price, double _value, double _diffAmount, double _diffPercent, string _assetClass, string _assetTypeName, double _unrealized, double _pctCategory, double _pctPortfolio, double _diffPrice, double _interest, string _positionDate, long _assetID)
            {
                symbol = _symbol;
                assetName = _assetName;
                quantity = _quantity;
                price = _price;
                value = _value;
                diffAmount = _diffAmount;
                diffPercent = _diffPercent;
                assetClass = _assetClass;
                assetTypeName = _assetTypeName;
                unrealized = _unrealized;
                pctCategory = _pctCategory;
                pctPortfolio = _pctPortfolio;
                diffPrice = _diffPrice;
                interest = _interest;
                positionDate = _positionDate;
                assetID = _assetID;
            }
        }
        /// <summary>
        /// Per-asset-class totals carrying the same money fields as posGridStruct, without
        /// per-position identity or quantity.
        /// </summary>
        public struct posGridSummaryStruct
        {
            public string assetClass;
            public double value;
            public double diffAmount;
            public double diffPercent;
            public double unrealized;
            public double pctPortfolio;
            public double interest;
            public posGridSummaryStruct(string _assetClass,
                    double _value,
                    double _diffAmount,
                    double _diffPercent,
                    double _unrealized,
                    double _pctPortfolio,
                    double _interest
                )
            {
                assetClass = _assetClass;
                value = _value;
                diffAmount = _diffAmount;
                diffPercent = _diffPercent;
                unrealized = _unrealized;
                pctPortfolio = _pctPortfolio;
                interest = _interest;
            }
        }
        /// <summary>
        /// One position's cumulative result, with assetID tying it back to the position rows.
        /// </summary>
        public struct cumulativePositionPLStruct
        {
            public string name;
            public string symbolCusip;
            public string sector;
            public string assetClass;
            public double pct;
            public double pl;
            public long assetID;
            public cumulativePositionPLStruct(string _name, string _symbolCusip, string _sector,
                                    string _assetClass, double _pct, double _pl, long _assetID)
            {
                name = _name;
                symbolCusip = _symbolCusip;
                sector = _sector;
                assetClass = _assetClass;
                pct = _pct;
                pl = _pl;
                assetID = _assetID;
            }
        }
        /// <summary>
        /// The numeric fields are nullable so a value can be left unset instead of reading as 0.
        /// Copying this struct copies the aryPriceData reference, so copies share one list.
        /// </summary>
        public struct positionInfoHeadingStruct
        {
            public string symbolCusip;
            public string name;                 // e.g. XYLE - Xylem Inc
            public string sector;               // e.g.Industrials
            public string assetType;            // e.g. Stock
            public string assetClass;           // e.g. Stock
            public double? quantity;            // 100
            public double? price;               // 110.23
            public double? value;               // 11023.00
            public double? interest;
            public double? cumPL;               // 60%
            public double? cumPerf;             // 60%
            public int? numPortfolio;            // 7
            public int? numClass;                // 12
            public List<chartSeriesData> aryPriceData;
            public string strLinkedPricedInvestment;

            /// <summary>
            /// The fourth argument, _type, fills assetType.
            /// </summary>
            public positionInfoHeadingStruct(
                  string _symbolCusip,
                  string _name,
                  string _sector,
                  string _type,
                  string _assetClass,
                  double? _quantity,
                  double? _price,
                  double? _value,
                  double? _interest,
                  double? _cumPL,
                  double? _cumPerf,
                  int? _numPortfolio,
                  int? _numClass,
                  List<chartSeriesData> _aryPriceData,
                  string _strLinkedPricedInvestment
            )
            {
                symbolCusip = _symbolCusip;
                name = _name;
                sector = _sector;
                assetType = _type;
                assetClass = _assetClass;
                quantity = _quantity;
                price = _price;
                value = _value;
                interest = _interest;
                cumPL = _cumPL;
                cumPerf = _cumPerf;
                numPortfolio = _numPortfolio;
                numClass = _numClass;
                aryPriceData = _aryPriceData;
                strLinkedPricedInvestment = _strLinkedPricedInvestment;
            }
        }
        /// <summary>
        /// dblProfitFactor and dblLossLimit are nullable, so each can be unset on its own,
        /// independently of isRecordFound.
        /// </summary>
        public struct thePriceRuleStruc
        {
            public bool isRecordFound;
            public string strPriceSymbol;
            public double dblCost;
            public double dblBase;
            public double? dblProfitFactor;
            public double? dblLossLimit;
            public thePriceRuleStruc(
                bool _isRecordFound,
                string _strPriceSymbol,
                double _dblCost,
                double _dblBase,
                double? _dblProfitFactor,
                double? _dblLossLimit)
            {
                isRecordFound = _isRecordFound;
                strPriceSymbol = _strPriceSymbol;
                dblCost = _dblCost;
                dblBase = _dblBase;
                dblProfitFactor = _dblProfitFactor;
                dblLossLimit = _dblLossLimit;
            }
        }
        /// <summary>
        /// Unlike the structs in this file, this is a class, so an instance held in a list can be
        /// changed in place through its properties.
        /// </summary>
        public class chartSeriesData
        {
            private List<double> valuesInternal = new List<double>();
            private List<string> labelsInternal = new List<string>();
            private string theDateInternal = "";
            private string dbDateInternal = "";

            /// <summary>
            /// Leaves both lists empty and both date strings empty.
            /// </summary>
            public chartSeriesData()
            { }

            /// <summary>
            /// Null dates become empty strings, but the lists are stored as given. A null list
            /// stays null, and later changes to a passed list show through values and labels.
            /// </summary>
            public chartSeriesData(List<double> _values, List<string> _labels, string _theDate, string _dbDate)
            {
                valuesInternal = _values;
                labelsInternal = _labels;
                theDateInternal = _theDate ?? "";
                dbDateInternal = _dbDate ?? "";
            }

            /// <summary>
            /// The setters here and below do no null check, so assigning null bypasses the
            /// constructor's empty-string default for the dates.
            /// </summary>
            public List<double> values
            {
                get
                {
                    return valuesInternal;
                }
                set
                {
                    valuesInternal = value;
                }
            }

            public List<string> labels
            {
                get
                {
                    return labelsInternal;
                }
                set
                {
                    labelsInternal = value;
                }
            }

            public string theDate
            {
                get
                {
                    return theDateInternal;
                }
                set
                {
                    theDateInternal = value;
                }
            }

            public string dbDate
            {
                get
                {
                    return dbDateInternal;
                }
                set
                {
                    dbDateInternal = value;
                }
            }
        }

        /// <summary>
        /// One line of activity text paired with its date string.
        /// </summary>
        public struct activitySummaryData
        {
            public string theText;
            public string dbDate;
            public activitySummaryData(string _theText,
                                       string _dbDate)
            {
                theText = _theText;
                dbDate = _dbDate;
            }
        }

        //valueReported    is summury's 'value'
        public struct summaryTableData
        {
            public string theMonth;                 // 01,02 ... 11,12
            public string theYear;                  // 2020 ... 2029
            public string textTop;                  // == latest month from date 
            public string textBottom;               // == Date YYYYMMDD
            public string textPerformPct;           //==IRR YTD == performance - YTD
            public string textPerformAmt;           //==IRR YTD == performance - YTD
            public double dbChange;                 //==NET CHANGE percent change against previous row - calculated during creation
            public double dbValue;                  // from summary table 
            public int highLowIndicator;            // value from rowState, -1 no difference 0 low 1 high
            /// <summary>
            /// Takes every field in declaration order and computes nothing. dbChange and
            /// highLowIndicator must already be worked out by the caller.
            /// </summary>
            public summaryTableData(string _theMonth,
                                    string _theYear,
                                    string _textTop,
                                    string _textBottom,
                                    string _textPerformPct,
                                    string _textPerformAmt,
                                    double _dbChange,
                                    double _dbValue,
                                    int _highLowIndicator)
            {
                theMonth = _theMonth;
                theYear = _theYear;
                textTop = _textTop;
                textBottom = _textBottom;
                textPerformPct = _textPerformPct;
                textPerformAmt = _textPerformAmt;
                dbChange = _dbChange;
                dbValue = _dbValue;
                highLowIndicator = _highLowIndicator;
            }
        }

        /// <summary>
        /// Portfolio totals, with a prior date and the year-to-date change as both an amount and a
        /// percent.
        /// </summary>
        public struct positionTotalStruct
        {
            public double valueReported;
            public double diffAmount;
            public double diffPercent;
            public double unrealized;
            public string priorDate;
            public double ytdChangeValue;
            public double ytdChangePct;
            public positionTotalStruct(double _valueReported,
                                       double _diffAmount,
                                       double _diffPercent,
                                       double _unrealized,
                                       string _priorDate,
                                       double _ytdChangeValue,
                                       double _ytdChangePct)
            {
                valueReported = _valueReported;
                diffAmount = _diffAmount;
                diffPercent = _diffPercent;
                unrealized = _unrealized;
                priorDate = _priorDate;
                ytdChangeValue = _ytdChangeValue;
                ytdChangePct = _ytdChangePct;
            }
        }
        public struct ytdWatermarkStruct
        {
            public string strYear;
            public string ytdDate;
            // seperate ytd watermark from drawndown water mark.  as drawn down uses all time high (regardless of year)
            public double ytdHighWatermark;
            public double ytdLowWatermark;
            public ytdWatermarkStruct(string _strYear, string _ytdDate, double _ytdHighWatermark, double _ytdLowWatermark)
            {
                strYear = _strYear;
                ytdDate = _ytdDate;
                ytdHighWatermark = _ytdHighWatermark;
                ytdLowWatermark = _ytdLowWatermark;
            }
        }

        /// <summary>
        /// Settings kept per import type and written by importSettingSave. tokenExpiration is a
        /// DateTime, unlike the string dates used elsewhere here.
        /// </summary>
        public struct importSettingStruct
        {
            public string token;
            public DateTime tokenExpiration;
            public string directory;
            public importSettingStruct(string _token,
                                 DateTime _tokenExpiration,
                                 string _directory)
            {
                token = _token;
                tokenExpiration = _tokenExpiration;
                directory = _directory;
            }
        }

        /// <summary>
        /// Backed by long, with unknown = -1. The named brokers start at 1, so default(brokerEnum),
        /// which is 0, matches no member.
        /// </summary>
        public enum brokerEnum : long
        {

            unknown = -1,

            Merrill = 1,
            MorganStanley = 2,
            Fidelity = 3,
            TdAmeritrade = 4,
            Schwab = 5

        }
        /// <summary>
        /// Category of an activity row, used to colour exported activity records.
        /// </summary>
        [Flags]
        public enum TransactionCategory
        {
            /// <summary>
            /// Values are powers of two so categories combine with |. For example,
            /// DividendOrInterest | Trade is 5, and None (0) means no bits are set.
            /// </summary>
            None = 0,
            DividendOrInterest = 1,
            DepWitFee = 2,
            Trade = 4
        }
        /// <summary>
        /// Returns true only when the update call reports success; a null connection, a false
        /// result or any exception is logged and returns false. The SQL is an UPDATE keyed on
        /// theImportType, so it changes an existing importSetting row and never inserts one.
        /// </summary>
        public bool importSettingSave(string theImportType, importSettingStruct importSetting)
        {
            try
            {
                // The connection is opened on the path from global.appDB rather than this
                // instance's own path, so saving goes to the application's real file, where
                // importSettingRetrieve reads it.
                using (SQLiteConnection con = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(true)))
                {
                    // A null connection is logged and returned as false before any SQL runs.
                    if (con == null)
                    {
                        @global.logError("importSettingSave:Unable to open db to " + getDatabaseNameAndPath(true));
                        return false;
                    }
                    // Clear first: sqlArg is shared and may still hold parameters from an earlier
                    // call, which would make the Add calls below throw on duplicate keys.
                    sqlArg.Clear();
                    strSQL = @"Update importSetting
                   set token = @token
                      ,tokenExpirationDateTime = @expireDateTime
                      ,directory = @directory
                   where importType = @importType
                  ";
                    // Each key must match a placeholder in strSQL exactly, including the @ prefix.
                    sqlArg.Add(@"@token", importSetting.token);
                    sqlArg.Add(@"@expireDateTime", importSetting.tokenExpiration);
                    sqlArg.Add(@"@directory", importSetting.directory);
                    sqlArg.Add(@"@importType", theImportType);
                    sqlResultBool = globalHelper.executeUpdate(con, strSQL, sqlArg);

                    if (sqlResultBool == false)
                    {
                        @global.logError("importSettingSave:Unable to save import settings:" + strSQL);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while opening the connection, is logged and
                // reported as false. The using block still disposes any connection already
                // obtained.
                @global.logError("importSettingSave", ex);
                return false;
            }
        }

        /// <summary>
        /// In diversificationStatisticMessage, notApplicable and equal return at once, and only
        /// higher and lower go on to read the risk multiple.
        /// </summary>
        public enum riskResultEnum
        {
            lower,
            higher,
            equal,
            notApplicable
        }

        /// <summary>
        /// Grades the gap investPerformance minus comparisonPerformance into bands, returning green
        /// for a better result and red for a worse one. For example, 8.0 against 6.5 gives a diff
        /// of 1.5, which is "better" in green. 3 against 10 gives a diff of -7, whose absolute
        /// value of 7 is "much worse" in red.
        /// </summary>
        internal static (htmlBuilder.textColorENUM textColor, string performanceMessage) diversificationPerformanceMessage(double investPerformance, double comparisonPerformance)
        {
            // A zero comparison returns a neutral colour and an empty phrase, whatever
            // investPerformance is.
            if (comparisonPerformance == 0)
            {
                return (htmlBuilder.textColorENUM.neutral, "");
            }
            else
            {
                double diff = investPerformance - comparisonPerformance;

                // Bands are half-open: [.25,1) is slightly better, [1,5) is better and [5,50000)
                // is much better.
                if (diff >= 0)
                {
                    switch (diff)
                    {
                        case double n when (n >= .25 && n < 1.0):
                            return (htmlBuilder.textColorENUM.green, "slightly better");
                        case double n when (n >= 1.0 && n < 5.0):
                            return (htmlBuilder.textColorENUM.green, "better");
                        case double n when (n >= 5.0 && n < 50000.0):
                            return (htmlBuilder.textColorENUM.green, "much better");
                        default:
                            // Reached for gaps under .25 and for gaps of 50000 or more, so both
                            // tiny and huge differences read as roughly equal.
                            return (htmlBuilder.textColorENUM.neutral, "roughly equal");
                    };
                }
                else
                {
                    // Taking the absolute value lets the losing side reuse the same bands. A NaN
                    // diff fails diff >= 0, stays NaN here, matches no band and so reads as
                    // roughly equal.
                    diff = Math.Abs(diff);

                    switch (diff)
                    {
                        case double n when (n >= .25 && n < 1.0):
                            return (htmlBuilder.textColorENUM.red, "slightly worse");
                        case double n when (n >= 1.0 && n < 5.0):
                            return (htmlBuilder.textColorENUM.red, "worse");
                        case double n when (n >= 5.0 && n < 50000.0):
                            return (htmlBuilder.textColorENUM.red, "much worse");
                        default:
                            return (htmlBuilder.textColorENUM.neutral, "roughly equal");
                    };
                }
            }

        }

        /// <summary>
        /// Turns a higher or lower verdict plus a multiple into a phrase; the verdict decides the
        /// direction and colour, and the multiple decides the strength.
        /// </summary>
        internal static (htmlBuilder.textColorENUM textColor, string statisticMessage) diversificationStatisticMessage(riskResultEnum riskCalcResult, double riskMultiple)
        {

            if (riskCalcResult == riskResultEnum.notApplicable)
            {
                return (htmlBuilder.textColorENUM.neutral, "n/a");
            }
            else if (riskCalcResult == riskResultEnum.equal)
            {
                return (htmlBuilder.textColorENUM.neutral, "roughly equal");
            }
            else
            {
                // This is the distance of riskMultiple from 1, as a percent. For example, 1.3
                // gives 30, which is "higher" in red, and 0.85 gives 15, which is "slightly lower"
                // in green. A multiple of 0 gives 100, which falls to the default.
                double rangeValue = Math.Abs((riskMultiple - 1) * 100);

                if (riskCalcResult == riskResultEnum.higher)
                {
                    switch (rangeValue)
                    {
                        // Under 10 percent, neutral wins even though the verdict was higher.
                        case double n when (n >= 0.0 && n < 10.0):
                            return (htmlBuilder.textColorENUM.neutral, "roughly equal");
                        case double n when (n >= 10.0 && n < 25.0):
                            return (htmlBuilder.textColorENUM.red, "slightly higher");
                        case double n when (n >= 25.0 && n < 75.0):
                            return (htmlBuilder.textColorENUM.red, "higher");
                        // Covers 75 and above, and also NaN, since NaN fails every band test.
                        default:
                            return (htmlBuilder.textColorENUM.red, "much higher");
                    };
                }
                else
                {
                    switch (rangeValue)
                    {
                        // This mirrors the higher branch, but lower risk is coloured green.
                        case double n when (n >= 0.0 && n < 10.0):
                            return (htmlBuilder.textColorENUM.neutral, "roughly equal");
                        case double n when (n >= 10.0 && n < 25.0):
                            return (htmlBuilder.textColorENUM.green, "slightly lower");
                        case double n when (n >= 25.0 && n < 75.0):
                            return (htmlBuilder.textColorENUM.green, "lower");
                        default:
                            return (htmlBuilder.textColorENUM.green, "much lower");
                    };
                }
            }

        }

        /// <summary>
        /// Bands run from negative correlation, best, upward: -0.6 is "great", 0.1 is "some" and
        /// 0.3 is "slight". Values of 0.5 or more, below -1, or NaN all fall to "none" in red.
        /// </summary>
        internal static (htmlBuilder.textColorENUM textColor, string correlationMessage) diversificationCorrelationMessage(double correlationValue)
        {
            switch (correlationValue)
            {
                case double n when (n >= -1.0 && n < 0.0):
                    return (htmlBuilder.textColorENUM.green, "great");
                case double n when (n >= 0.0 && n < 0.25):
                    return (htmlBuilder.textColorENUM.green, "some");
                case double n when (n >= 0.25 && n < .5):
                    return (htmlBuilder.textColorENUM.neutral, "slight");
                default:
                    return (htmlBuilder.textColorENUM.red, "none");
            };
        }

        /// <summary>
        /// Returns a signed ratio. It is positive when the investment's magnitude is larger and
        /// negative when the benchmark's is. For example, inv 12 with bench 8 gives 1.5, inv 4 with
        /// bench 8 gives -2, and inv -6 with bench 3 gives 2.
        /// </summary>
        internal static double performanceRiskMultiple(double dblInv, double dblBench)
        {
            // Equality is tested first, so two zeros return 0 before any division is reached.
            if (dblInv == dblBench)
            {
                return 0;
            }
            else if (dblInv == 0)
            {
                // With a zero investment the ratio is undefined, so the benchmark's magnitude is
                // returned, negated. For example, bench 0.5 gives -0.5.
                return -Math.Abs(dblBench);
            }
            else if (dblBench == 0)
            {
                // With a zero benchmark the investment's magnitude is returned as a positive
                // value.
                return Math.Abs(dblInv);
            }
            else if (Math.Abs(dblInv) > Math.Abs(dblBench))
            {
                return Math.Abs(dblInv / dblBench);
            }
            else
            {
                return -Math.Abs(dblBench / dblInv);
            }
        }
    }
}
