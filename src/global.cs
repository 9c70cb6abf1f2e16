using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Core;

using static Caldelix.databaseInvestment;
using static Caldelix.globalHelper;

namespace Caldelix
{
    /// <summary>
    /// provides utility methods and data throughout the entire application
    /// </summary>
    static class global
    {
        /// <summary>
        /// values of this structure (taken from database), are used to manage open / close states in many pages
        /// </summary>
        public struct appSettingStruct
        {

            /// <summary>
            /// appSettingStruct is a value type: g_appSetting is updated in place through the
            /// static field, but a copy taken by a caller does not see later changes.
            /// </summary>
            public string activityViewTimeFrame;
            public string performancePortfolioTimeFrame;
            public string performanceClassType;
            public string graphTimeFrame;
            public appSettingStruct(string _activityViewTimeFrame, string _performancePortfolioTimeFrame, string _performanceClassType, string _graphTimeFrame)
            {


                activityViewTimeFrame = _activityViewTimeFrame;
                performancePortfolioTimeFrame = _performancePortfolioTimeFrame;
                performanceClassType = _performanceClassType;
                graphTimeFrame = _graphTimeFrame;

            }
        }


        /// <summary>
        /// the struct holding the current app setting
        /// </summary>
        public static appSettingStruct g_appSetting = new appSettingStruct("", "", "", "");

        /// <summary>
        /// the struct holding the current user setting (stored in user Setting table in database)
        /// </summary>
        public static userSettingStruct g_userSetting;

        /// <summary>
        /// holds reference to position dates, used to navigate
        /// </summary>
        public static List<positionDateClass> g_aryPositionDate = new List<positionDateClass>();

        /// <summary>
        /// holds all global levelerrors for current process
        /// </summary>
        public static StringBuilder g_errorLog = new StringBuilder();

        /// <summary>
        /// records error and internal log messages
        /// </summary>
        public static List<logStruct> g_aryLog = new List<logStruct>();

        /// <summary>
        /// records date of most recent Trade Detail download
        /// </summary>
        public static string dbDateTradeDetail = "";

        /// <summary>
        /// when set to true, import process will import the data file, evern if the file is a duplicate
        /// </summary>
        public static bool g_forceDatabaseUpdate = false;

        /// <summary>
        /// when set to true, app will automatically use the sample database, if the database is empty
        /// </summary>
        public static bool g_useDemoWhenDbEmpty = false;

        /// <summary>
        /// structure holding watermark assignments, and the ipercent from current year staring point
        /// </summary>
        public static ytdWatermarkStruct g_YTDWatermark = new ytdWatermarkStruct("", "", 0.0, 0.0);


        /// <summary>
        /// an array of refereces to the time frames supported in the various drop down menus on each page
        /// </summary>
        public static List<string> g_aryTimeFrame = new List<string>() {
         "Last 30 days",
         "Current Month",
         "Last 60 days",
         "Last 90 days",
     
         "Last 6 months",
         "Year to date",
         "Last 12 months",
         "All days"
       };

        /// <summary>
        /// an array used to track user's which intro screens user has acknowledged. When user is presented  screen for the first time, it is cached
        /// </summary>
        public static List<string> aryCoachmarkScreenChecked  = new List<string>() ;
        /// <summary>
        /// the asset class names loaded from the database
        /// </summary>
        public static List<string> aryAssetClass = new List<string>();


        public static List<string> aryTimeFrameSummary = new List<string>();

        /// <summary>
        /// hold reference to run time main Window
        /// </summary>
        public static MainWindow theMainWindow = null;
        public static RadGridView radGridView_currentWindow = null;


        public static databaseInvestment appDB = new databaseInvestment();


        /// <summary>
        /// These are System.Drawing colors; WPF code converts them channel by channel, as
        /// amountToAttribString does.
        /// </summary>
        public static System.Drawing.Color g_color_alternativeBackground = System.Drawing.Color.FromArgb(246, 245, 245);
        public static System.Drawing.Color g_color_controlBackground = System.Drawing.Color.FromArgb(239, 238, 244);
        public static System.Drawing.Color g_color_graphCompare = System.Drawing.Color.FromArgb(76, 108, 177);
        /// <summary>
        /// standard colors used through out app representing green as an indicator of gain
        /// </summary>
        public static System.Drawing.Color g_color_green = System.Drawing.Color.FromArgb(13, 179, 32);
        public static System.Drawing.Color g_color_gridGroupHeader = System.Drawing.Color.FromArgb(230, 224, 216);
        public static System.Drawing.Color g_color_gridLines = System.Drawing.Color.FromArgb(210, 206, 194);
        public static System.Drawing.Color g_color_pageBackground = System.Drawing.Color.FromArgb(255, 237, 200);
        /// <summary>
        /// HTML strings here carry alpha first, as AARRGGBB.
        /// </summary>
        public static System.Drawing.Color g_color_headingBackground = System.Drawing.ColorTranslator.FromHtml("#FF9FA8DA");
        public static System.Drawing.Color g_color_ctrlBackground = System.Drawing.ColorTranslator.FromHtml("#FFFFAB40");
        public static System.Drawing.Color g_color_headingText = System.Drawing.Color.White;
        /// <summary>
        /// standard colors used through out app representing red as an indicator of loss
        /// </summary>
        public static System.Drawing.Color g_color_red = System.Drawing.Color.FromArgb(215, 40, 46);
        public static System.Drawing.Color g_color_sectionBackground = System.Drawing.Color.White;
        public static System.Drawing.Color g_color_screenBackground = System.Drawing.Color.FromArgb(237, 230, 220);
        public static System.Drawing.Color g_color_text = System.Drawing.Color.FromArgb(81, 74, 64);
        /// <summary>
        /// background of exported activity records, by transaction category
        /// </summary>
        public static System.Drawing.Color g_color_TransactionDividendOrInterest = System.Drawing.Color.FromArgb(226, 244, 228);
        public static System.Drawing.Color g_color_TransactionDepWitFee = System.Drawing.Color.FromArgb(255, 243, 214);
        public static System.Drawing.Color g_color_TransactionTrade = System.Drawing.Color.FromArgb(225, 233, 250);

        public static System.Drawing.Color coachmarkButtonBackgroundColor = System.Drawing.Color.FromArgb(54, 116, 225);

        /// <summary>
        /// a list of all positions and trades by month
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<recapMonth> g_listRecapMonth = new System.Collections.ObjectModel.ObservableCollection<recapMonth>();

        public static windowMenuManagerClass theWindowMenuManager = new windowMenuManagerClass();

        /// <summary>
        /// client id at the TD Ameritrade developer portal
        /// </summary>
        public static string g_TdAmeritrade_clientID = "YOUR_CLIENT_ID";



        public class securityType
        {
            /// <summary>
            /// while not guaranteed to be unique. typically unique in practice
            /// </summary>
            public string symbol
            {
                get
                {
                    return _symbol;
                }
                set
                {
                    _symbol = value;
                }
            }


            /// <summary>
            /// CUSIP is a unique identifer on a security
            /// </summary>
            public string CUSIP
            {
                get
                {
                    return _CUSIP;
                }
                set
                {
                    _CUSIP = value;
                }
            }

            /// <summary>
            /// the official name of the security given by an issue
            /// </summary>
            public string name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }

            public assetType type
            {
                get
                {
                    return _type;
                }
                set
                {
                    _type = value;
                }
            }

            public string sector
            {
                get
                {
                    return _sector;
                }
                set
                {
                    _sector = value;
                }
            }

 
            string _symbol = "";
            string _CUSIP = "";
            string _name = "";
   
            /// <summary>
            /// New instances start with empty strings and unknown, so properties are not null
            /// unless a caller sets null.
            /// </summary>
            assetType _type = assetType.unknown;

            string _sector = "";

        }


        public enum assetType
        {
            commonStock = 1,
            exchangeTradedFund = 2,
            mutualFund = 3,
            cash = 4,
            moneyMarket = 5,
            corporateBond = 6,
            municipalBond = 7,
            treasuryBond = 8,
            adr = 9,
            limitedPartnership = 10,
            reit = 11,
            /// <summary>
            /// unknown is -1 and the value 12 is not assigned to any member.
            /// </summary>
            unknown = -1,
            municipalBondRevenue = 13,
            municipalBondInsured = 14,
            municipalBondUninsured = 15
        }

        public const string g_strUnknown = "<unknown>";



        /// <summary>
        /// method to log an exception / error
        /// </summary>
        /// <param name="functionName">the name of the function / method where the error occured</param>
        /// <param name="ex">the exception object</param>
        public static void logError(string functionName, Exception ex) 
        {
            // isInternal is true here, so the text log holds the exception's own stack trace
            // followed by a second trace taken at the logging call.
            logProcess(functionName + ":" + ex.Message + " at " + ex.StackTrace, true, true);
        }

        /// <summary>
        /// method to log an internal or a user generated error
        /// </summary>
        /// <param name="errorMessage">the exception object's error message</param>
        /// <param name="isInternal">true if the error is internal; a stack trace is appended to the message</param>
        public static void logError(string errorMessage, bool isInternal=false)
        {
            logProcess(errorMessage, isInternal, true);
        }

        /// <summary>
        /// internal method to log an error or activity
        /// </summary>
        /// <param name="message">the giving message describing the error / activity</param>
        /// <param name="isInternal">if set to true, the message is marked as internal and a stack trace is appended</param>
        /// <param name="isError">if set to true, log as an error , otherwise log as a status that happens during normal app processing</param>
        private static void logProcess(string message, bool isInternal, bool isError)
        {
            // hh is the 12-hour clock, paired with tt for AM/PM.
            string dateStringFormat = "yyyy-MM-dd hh:mm tt";
            string messageUpdated = message;
            string timeNow = DateTime.Now.ToString(dateStringFormat);
            // The structured entry is added before any stack trace is appended, so g_aryLog never
            // carries traces; only g_errorLog does.
            g_aryLog.Add(new logStruct(timeNow, message, isInternal, isError));
            if (isInternal)
            {

                // This trace is taken inside logProcess, so its top frames are the logging methods
                // themselves.
                messageUpdated = "internal:" + message + string.Format(" ,trace:{0}", new System.Diagnostics.StackTrace()) ;
            }

            DateTime timeLogged = DateTime.Now;
            // The 't' specifier writes only the first letter of AM/PM, so entries read like "Mar
            // 05 02:15 P". This text log gets the trace-extended message, while g_aryLog above
            // holds the plain one.
            g_errorLog.Append(string.Format("{0:MMM dd hh:mm t}:{1}", timeLogged, messageUpdated) + "\n");
            if (isError)
            {
                // Only errors open a window; activities logged through logActivity stay silent.
                showErrorWindow(messageUpdated);
            }
                
        }

        /// <summary>
        /// Kept apart from logProcess so that logging an activity never has to load the window types.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void showErrorWindow(string messageUpdated)
        {
                Global.errorWindow errorWindow = new Global.errorWindow();
                errorWindow.theMessage = messageUpdated;
                errorWindow.Show();
        }


        public static void logActivity(string activityDescription)
        {
            logProcess(activityDescription, false, false);
        }



        /// <summary>
        /// converts an integer formatted as a string ranging from "01" to "12" to a string abbreviated month name
        /// </summary>
        /// <param name="strMonthNumber">string NSDateFormat representing month as digits between 01 - 12</param>
        /// <returns>a string abbreviated month name </returns>
        public static string monthNumberToMonthName(string strMonthNumber)
        {
            switch (strMonthNumber)
            {
                case "1":
                case "01":
                    {
                        return "Jan ";
                    }

                case "2":
                case "02":
                    {
                        return "Feb ";
                    }

                case "3":
                case "03":
                    {
                        return "Mar ";
                    }

                case "4":
                case "04":
                    {
                        return  "Apr ";
                    }
                case "5":
                case "05":
                    {
                        return "May ";
                    }

                case "6":
                case "06":
                    {
                        return "Jun ";
                    }

                case "7":
                case "07":
                    {
                        return "Jul ";
                    }

                case "8":
                case "08":
                    {
                        return "Aug ";
                    }

                case "9":
                case "09":
                    {
                        return "Sep ";
                    }

                case "10":
                    {
                        return "Oct ";
                    }

                case "11":
                    {
                        return "Nov ";
                    }

                // Anything not matched above lands here, including "12", "13", an empty string or
                // a name, all giving "Dec ". Every name carries a trailing space so callers can
                // append the day directly.
                default:
                    {
                        return "Dec ";
                    }
            }
        }


        /// <summary>
        /// convert a string of a date stored in the database to a value displayed in a presentation control
        /// </summary>
        /// <param name="strDBDate">a string formatted as a ISO Date</param>
        /// <returns>a string abbreviated month name , space , a non zero-padded number between 1 and 31, a comma, space , space and a numeric year</returns>
        /// <remarks>
        /// example "2019-11-30" is mapped to  "Nov 30, 2019" 
        /// Example of both cases  "2020-01-05"  is mapped to "Jan 5, 2020"
        /// </remarks>
        public static string dbDateToPresentation(string strDBDate)
        {
            if (strDBDate.IndexOf('/') != -1)
            {
                // Slash dates are read as month/day/year: part 0 is the month, part 1 the day,
                // part 2 the year.
                string[] aryParts = strDBDate.Split("/");
                return datePartsToPresentationDate(aryParts[1], aryParts[0], aryParts[2]);
            }
            else
            {
                string[] aryParts = strDBDate.Split("-");
                // A dash date must have exactly three parts; otherwise the input is logged and
                // returned unchanged so the control still shows something.
                if (aryParts.Count() != 3)
                {
                    // The message already includes a stack trace, and isInternal appends a second
                    // one.
                    logError(string.Format("dbDateToPresentation could not convert date:{0}{1}", strDBDate,  new System.Diagnostics.StackTrace()), true);
                    return strDBDate;
                }
                // Dash dates are year-month-day, so the parts are passed in reverse order.
                return datePartsToPresentationDate(aryParts[2], aryParts[1], aryParts[0]);
            }

        }


        /// <summary>
        /// converts a string in iso format representing a  date
        /// </summary>
        /// <param name="strDbDate">the db string in format YYYY-MM-DD</param>
        /// <returns>a presentation string representing as an abbreviation  "Nov 31"</returns>
        public static string dbDateToMonthAndDay(string strDbDate)
        {
            if (strDbDate.Count() > 0)
            {
                string[] parts = strDbDate.Split("-");
                if (parts.Count() == 3)
                {
                    string strDay = parts[2];
                    // Only a leading zero triggers the removal, so "05" becomes "5" while "10" and
                    // "20" keep their zeros.
                    if (strDay[0] == '0')
                    {
                        strDay = strDay.Replace("0", "");
                    }

                    return monthNumberToMonthName(parts[1]) + strDay;
                }
            }

            return "";
        }

        /// <summary>
        /// creates a string formatted as a presentation date from the individual components of the date string
        /// </summary>
        /// <param name="strDay">a string representing the day as a number, with out zero padding</param>
        /// <param name="strMonth">a string representing the month as a number, with  zero padding</param>
        /// <param name="strYear">a string represneting the year in four digit format</param>
        /// <returns>"nov 31,2020"</returns>
        public static string datePartsToPresentationDate(string strDay, string strMonth, string strYear)
        {
            string returnValue = "";
           

            
            returnValue = monthNumberToMonthName(strMonth);
            // strDay must be non-empty, since its first character is read. Same leading-zero rule:
            // "07" becomes "7" and "30" stays "30".
            if (strDay[0] == '0')
            {
                returnValue += strDay.Replace("0", "") + ", ";
            }
            else
            {
                returnValue += strDay  + ", ";
            }
            returnValue +=  strYear;

            return returnValue;
        }

        /// <summary>
        /// takes a string  in iso date format and returns a tuple of nsdate object and and three integers representing day , month, year parts of the string
        /// </summary>
        /// <param name="strDBDate">a string in iso format "2021-08-11"</param>
        /// <returns>
        /// Item1 = date formatted as a ns date object , Item 2 as a day / Item 3 as a month, Item4 as a year
        /// </returns>               (date, day ,month ,year) 
        public static (DateTime?, int?, int?, int?) dbDateToNSDateParts(string strDBDate)
        {
            DateTime? returnValue = null;
           
            try
            {

                // A null provider means the current culture, but the pattern holds only digits and
                // dashes, so input must match exactly; a month or day without zero padding fails.
                returnValue = DateTime.ParseExact(strDBDate, "yyyy-MM-dd", null);
                DateTime result = returnValue.Value;
                return (result, result.Day, result.Month, result.Year);

            } catch (Exception ex)
            {
                logError("dbDateToNSDateParts:unable to convert string '' to a date:" + ex.Message, true);
                // returnValue is still null here because ParseExact threw before the assignment,
                // so all four items are null on failure.
                return (returnValue, null, null, null);
            }
            

         

        }



        /// <summary>
        /// takes a julian date range and computes the start date  / end date in iso format
        /// </summary>
        /// <param name="range">a string as an int representing number of days  ending on current date</param>
        /// <returns>
        /// returns the end date as "today, and the start date as "today minus the range"
        /// item1=the start date in iso format, item2 = the end date in iso format
        /// </returns>
        public static (string, string) julianAmountTostartEndDBDate(string range)
        {
            DateTime date = DateTime.Now;
            string strStartDate = "";
            string strEndDate = date.ToString("yyyy-MM-dd");
            if(!int.TryParse(range, out int intRange))
            {
                logError("julianAmountTostartEndDBDate:error occurred trying to parse range:" + range, true);
                // On a bad range the start stays empty while the end is still today.
                return (strStartDate, strEndDate);
            }
            date = DateTime.Now;
            // A range of "30" gives a start 30 days before today, both ends formatted as
            // yyyy-MM-dd.
            date = date.AddDays(-intRange);
            strStartDate = date.ToString("yyyy-MM-dd");
            return (strStartDate, strEndDate);
        }

        /// <summary>
        /// computes the difference in two dates formatted as iso sql string
        /// </summary>
        /// <param name="strDateStart">a start date in iso format</param>
        /// <param name="strDateEnd">an  end date in iso format </param>
        /// <returns></returns>
        public static double? dbDateDiff(string strDateStart, string strDateEnd)
        {
            string[] startParts = strDateStart.Split("-");
            string[] endParts = strDateEnd.Split("-");

            if (startParts.Count() != 3)
            {
                // Blank input splits into a single part, so it reaches this branch; the two
                // messages only tell blank apart from malformed.
                if (strDateStart=="")
                {
                    logError("dbDateDiff:error , the start date is blank.", true);
                }
                else
                {
                    logError("dbDateDiff:error trying to parse start date.", true); 
                }

                return null;
            }
            if (endParts.Count() != 3)
            {
                if (strDateEnd == "")
                {
                    logError("dbDateDiff:error , the end date is blank.", true);
                } else
                {
                    logError("dbDateDiff:error trying to parse end date", true);
                }
                return null;
            }

            if (!int.TryParse(startParts[0], out int startYear))
            {
                logError("dbDateDiff:error occurred trying to parse start year:" + startParts[0], true);
                return null;
            }

            if (!int.TryParse(startParts[1], out int startMonth))
            {
               logError("dbDateDiff:error occurred trying to parse start month:" + startParts[1], true);
                return null;
            }

            if (!int.TryParse(startParts[2], out int startDay))
            {
                logError("dbDateDiff:error occurred trying to parse start day:" + startParts[2], true);
                return null;
            }

            int endYear = 0;
            if (!int.TryParse(endParts[0], out endYear))
            {
                logError("dbDateDiff:error occurred trying to parse end year:" + endParts[0], true);
                return null;
            }

            var endMonth = 0;
            if (!int.TryParse(endParts[1], out endMonth))
            {
               logError("dbDateDiff:error occurred trying to parse end month:" + endParts[1], true);
                return null;
            }

            var endDay = 0;
            if (!int.TryParse(endParts[2], out endDay))
            {
                logError("dbDateDiff:error occurred trying to parse end day:" + endParts[2], true);
                return null;
            }

            // Only non-numeric parts return null above; numeric but out-of-range parts, such as
            // month 13 or day 31 in a 30-day month, make this constructor throw
            // ArgumentOutOfRangeException to the caller.
            DateTime start = new DateTime(startYear, startMonth, startDay);
            DateTime end = new DateTime(endYear, endMonth, endDay);
            TimeSpan diff = end - start;
            // Whole days, end minus start; negative when the end precedes the start.
            double count = Convert.ToDouble(diff.Days);
            return count;
        }

        public static bool dbDateCompare(string dbDateStart , string dbDateEnd)
        {
            // A missing end date is never later than anything; a missing start date with a present
            // end date counts as later.
            if (dbDateEnd == "" || dbDateEnd == null)
            {
                return false;
            } 
            if (dbDateStart != null && dbDateStart != "")
            {
                // Removing the dashes turns "yyyy-MM-dd" into an eight-digit yyyyMMdd number whose
                // numeric order matches date order. The comparison is strict, so equal dates
                // return false. Non-digit content makes int.Parse throw.
                return int.Parse(dbDateEnd.Replace("-", "")) > int.Parse(dbDateStart.Replace("-", ""));
            }
            return true;
        }
        /// <summary>
        /// converts a date to iso format
        /// </summary>
        /// <param name="theDate">the date to convert</param>
        /// <returns></returns>
        public static string DateToDBDate(DateTime theDate)
        {
            return theDate.ToString("yyyy-MM-dd");

        }
        public static DateTime? DBDateToDate(string theDate)
        {

            if (!DateTime.TryParseExact(theDate,"yyyy-MM-dd",null, System.Globalization.DateTimeStyles.None, out DateTime dateResult))
            {
                logError("DBDateToDate: the string '" + theDate + "' could not be converted into a date", true);
                return null;
            }
            return dateResult;

        }


        /// <summary>
        /// converts a double float value
        /// </summary>
        /// <param name="txtCtrl">the textblock to add number to </param>
        /// <param name="amount">double value to convert</param>
        /// <param name="isPercent">if set to isPercent, it converts it into a percent if it is recognized as a double</param>
        /// <remarks>if amount is positive, formats the field in green, if amount is negative, formats field in red</remarks>
        public static void amountToAttribString(TextBlock txtCtrl, double amount, bool isPercent = false)
        {
            try
            {
                string theString = "";
                if (isPercent)
                {
                    theString = percentToString(amount);
                }
                else
                {
                    theString = amountToString(amount);
                }

                // System.Drawing colors are copied channel by channel into WPF colors. Zero shows
                // in green; only negatives turn red.
                Color theColor = Color.FromArgb(g_color_green.A, g_color_green.R, g_color_green.G, g_color_green.B);
                if (amount < 0)
                {
                    theColor = Color.FromArgb(g_color_red.A, g_color_red.R, g_color_red.G, g_color_red.B);
                }

                SolidColorBrush theBrush = new SolidColorBrush(theColor);
                // The run is appended, so inlines already in the control stay.
                txtCtrl.Inlines.Add(new Run() { Foreground = theBrush, Text = theString });
            } catch (Exception ex)
            {
                logError("amountToAttribString", ex);
            }
        }


        /// <summary>
        /// converts an object of unknown type to a double floating point type
        /// </summary>
        /// <param name="amount">an object of unknown type but is known to be convertable to a double</param>
        /// <returns>a converted object as double floating point type</returns>
        public static double? anyToDouble(object amount)
        {
            try
            {

                // A null amount makes GetType throw; the catch logs that as a user-visible error
                // and returns null.
                TypeCode typeCode = Type.GetTypeCode(amount.GetType());
                switch (typeCode)
                {
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                        return Convert.ToDouble(amount);

                    case TypeCode.Double:
                        return (double)amount;

                    case TypeCode.String:
                        string theValue = (string)amount;
                        // A lone dash is read as zero.
                        if (theValue == "-")
                        {
                            return 0;
                        }

                        // double.Parse uses the current culture for separators; a failure is
                        // caught below, logged with the error window, and null is returned.
                        return double.Parse(theValue);

                    // Types other than Int32, Int64, Double and String, including decimal, float
                    // and short, return null without logging.
                    default:
                        return null;
                }

            }
            catch (Exception ex)
            {
                logError("anyToDouble:Error converting to double from value:" + amount + ":" + ex.Message);
                return null;
                
            }
           
        }


        public static string amountToString(object amount)
        {
            double? result = anyToDouble(amount);
            if (result != null)
            {
                // Grouping with at most two decimals and no forced decimals: 1234.5 gives
                // "1,234.5", -1234.567 gives "-1,234.57", 0.004 gives "0". Unconvertible input
                // yields "".
                return ((double)result).ToString("#,##0.##");
            }
            else
            {
                return "";
            }
      }
        public static string percentToString(object amount)
        {
            string percentString = amountToString(amount);
            if (percentString.Length > 0)
            {
                // The value is not scaled, so 12.5 becomes "12.5%", not "1250%".
                return percentString + "%";
            }
            else
            {
                return "";
            }
        }



        public static string integerToString(object amount, bool addSuffix = false)
        {
            try
            {



                double? dblAmount = anyToDouble(amount);
                if (dblAmount != null)
                {
                    // Zero, negative values and calls without addSuffix return the number with no
                    // suffix.
                    if (dblAmount <= 0 || !addSuffix)
                        return dblAmount.ToString();

                    // 11, 12 and 13 take "th" despite their last digit, and so do 111 to 113: 112
                    // gives "112th", while 21 gives "21st". A fractional value such as 21.5 leaves
                    // remainder 1.5 and falls through to "th".
                    double resultMod100 = (double)(dblAmount % 100);

                    switch (resultMod100)
                    {
                        case 11:
                        case 12:
                        case 13:

                            return dblAmount.ToString() + "th";
                    }

                    double resultMod10 = (double)(dblAmount % 10);

                    switch (resultMod10)
                    {
                        case 1:

                            return dblAmount.ToString() + "st";

                        case 2:

                            return dblAmount.ToString() + "nd";

                        case 3:

                            return dblAmount.ToString() + "rd";

                        default:

                            return dblAmount.ToString() + "th";
                    }

                }
                return "";

            } catch (Exception ex)
            {
                logError("integerToString", ex);
                return "";
            }

        }

        public static string mixedCaseString(string str)
        {
            // str must be non-empty, since its first character is read; "hELLO" gives "Hello".
            StringBuilder result = new StringBuilder(str[0].ToString().ToUpper());


            result.Append(str.Substring(1, str.Length - 1).ToLower());
            return result.ToString();
        }

        public static string tableCellString(string theString)
        {

            return theString;


        }


        /// <summary>
        /// converts a string representing a font code into a char value (used to set icons to various buttons)
        /// </summary>
        /// <param name="hexCode">the font code</param>
        /// <returns>a string representing the glyph associated with the font code</returns>
        /// <remarks>example is mapping "\ue616" into "edit" pencil </remarks>
        public static string GetGlyph(string hexCode)
        {
            // Characters 3 to 6 of hexCode must be four hex digits, so an input like "&#xE616;"
            // yields the character U+E616; strings shorter than seven characters throw.
            string hex = hexCode.Substring(3, 4);
            return ((char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber)).ToString();
        }

        public static void exportGridToExcel(RadGridView theGrid)
        {
            try
            {
                if (theGrid == null)
                {
                    // Thrown so the catch logs it and shows the error window.
                    throw new Exception("the excel export menu item was set to be enabled but the gridView parameter was null");
                }

                {

                    string fileExt = "xlsx";
                    var dialog = new Microsoft.Win32.SaveFileDialog
                    {
                        DefaultExt = fileExt,
                        Filter = String.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", fileExt, "Excel"),
                        FilterIndex = 1
                    };

                    if (dialog.ShowDialog() == true)
                    {
                        using (System.IO.Stream stream = dialog.OpenFile())
                        {
                            // The wait cursor is set only after the file opens; the finally block
                            // clears it on every path, including a cancelled dialog.
                            Mouse.OverrideCursor = Cursors.Wait;
                            theGrid.ExportToXlsx(stream, new GridViewDocumentExportOptions
                            {
                                ShowColumnFooters = true,
                                ShowColumnHeaders = true,
                                ShowGroupFooters = true,
                                AutoFitColumnsWidth = true
                            });

                        }


                    }
                }

            } catch (Exception ex)
            {
                logError("exportGridToExcel", ex);

            } finally
            {
                Mouse.OverrideCursor = null;
            }

        }


        public static void exportGridToPdf(RadGridView theGrid)
        {
            try
            {
                if (theGrid == null)
                {
                    throw new Exception("the pdf export menu item was set to be enabled but the gridView parameter was null");
                }

                {

                    string fileExt = "pdf";
                    var dialog = new Microsoft.Win32.SaveFileDialog
                    {
                        DefaultExt = fileExt,
                        Filter = String.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", fileExt, "Pdf"),
                        FilterIndex = 1
                    };

                    if (dialog.ShowDialog() == true)
                    {
                        using (System.IO.Stream stream = dialog.OpenFile())
                        {
                            Mouse.OverrideCursor = Cursors.Wait;


                            theGrid.ExportToPdf(stream, new Telerik.Windows.Controls.GridViewPdfExportOptions()
                            {
                                ShowColumnFooters = true,
                                ShowColumnHeaders = true,
                                ShowGroupFooters = true,
                                AutoFitColumnsWidth = true,
                                 PageOrientation = Telerik.Windows.Documents.Model.PageOrientation.Landscape

                            }) ;

                        }


                    }
                }

            }
            catch (Exception ex)
            {
                logError("exportGridToPdf", ex);

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }


        public static string timeframePickerToJulianAmount(string strTimeframePickerValue)
        {
            // Matching is case-insensitive, so every entry in g_aryTimeFrame must map to one of
            // these upper-case labels.
            switch (strTimeframePickerValue.ToUpper())
            {
                case "LAST 30 DAYS":

                    return "30";

                case "LAST 60 DAYS":

                    return "60";

                case "LAST 90 DAYS":

                    return "90";

                case "CURRENT MONTH":
                    {
                        DateTime tempDate=DateTime.Now;    
                        // The day number of yesterday is returned; on the first of a month that is
                        // the previous month's last day, such as 30 or 31.
                        tempDate = tempDate.AddDays(-1.0);
                        return tempDate.Day.ToString();
                    }

                case "LAST 6 MONTHS":

                    return "183";

                case "LAST 12 MONTHS":

                    return "365";

                case "YEAR TO DATE":
           
                    var now = DateTime.Now;
                    
                    int thePrevYear = now.Year - 1;
                    // Counting from December 31 of the previous year makes January 1 return 1.
                    // TimeSpan.Days drops the time of day, so the result equals the day of the
                    // year.
                    DateTime start = new DateTime(thePrevYear, 12, 31);
                    TimeSpan diff = now - start;
                    return string.Format("{0}", diff.Days);

                case "ALL DAYS":

                    // 10000 days reaches about 27 years back from today.
                    return "10000";

                default:

                   // Unknown values return an empty string; julianAmountTostartEndDBDate then
                   // fails to parse it, logs, and returns a blank start date.
                   logError($"the picker time frame value {strTimeframePickerValue} is not currently supported", true);
                    return "";
            }
        }

        public static void handleAssetReferenceClick(Uri theUri)
        {
            try
            {
                if (theUri != null)
                {
                    string theString = theUri.ToString();
                    // "about:blank" is skipped; for any other "about:" URI, the text after the
                    // six-character prefix is passed to refreshPositionInfo.
                    if (theString.StartsWith("about:") && theString != "about:blank")
                    {

                        string pageSwitch = theString.Substring(6, theString.Length - 6);
                        Mouse.OverrideCursor = Cursors.Wait;
                        UserControlHoldingByPosition theCtrl = new UserControlHoldingByPosition();
                        theCtrl.refreshPositionInfo(pageSwitch);

                        RadWindow theChildWindow = new RadWindow();
                        theChildWindow.Width = 1200;
                        theChildWindow.Height = 700;
                        theChildWindow.Content = theCtrl;
                        theChildWindow.Header = theCtrl.strSymbolCusip + " Position Details";

                        theChildWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        theChildWindow.Show();
                        // The window is registered with the menu manager after it is shown.
                        theWindowMenuManager.addWindow(theChildWindow);

                    }



                }
            } catch (Exception ex)
            {
                logError("handleAssetReferenceClick", ex);
            }
        }

        public static void textBlockAddText(TextBlock txtCtrl, string theText)
        {
            // Appends to existing inlines rather than replacing them.
            txtCtrl.Inlines.Add(new Run() { Text = theText });
        }

        public static void CaptureScreen(System.Windows.UIElement source, Uri destination)
        {
            try
            {
                double actualHeight, actualWidth;
                actualHeight = source.RenderSize.Height;
                actualWidth = source.RenderSize.Width; 




                // Sizes come from the last layout pass, truncated to whole pixels at 96 DPI. An
                // element not yet laid out has zero size, RenderTargetBitmap throws, and the catch
                // below shows the message box.
                RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)actualWidth, (int)actualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                VisualBrush sourceBrush = new VisualBrush(source);


                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // Painting through a VisualBrush onto a rectangle at the origin keeps the
                    // element's offset inside its parent out of the image, which rendering the
                    // element directly would include.
                    drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));



                }

                renderTarget.Render(drawingVisual);
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(renderTarget));

                // destination must be a file URI, since LocalPath is used; FileMode.Create
                // overwrites an existing file.
                using (var stream = new System.IO.FileStream(destination.LocalPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception excep)
            {
                // Capture failures go to a message box, not through logError, so they do not
                // appear in either log.
                System.Windows.MessageBox.Show(excep.ToString());
            }

        }


        public static void setApplicationTitle()
        {
            try
            {
                if (theMainWindow == null)
                {
                    // Thrown so the catch below logs it; no title is set.
                    throw new Exception("the global reference to the mainWindow has not been set");

                }

                if (appDB.isDemo)
                {

                    theMainWindow.Title = "Caldelix (sample)";

                }
                else
                {
                    // A null title leaves the window title unchanged; the sample title takes
                    // precedence over any database title.
                    if (appDB.dbTitle != null)


                        theMainWindow.Title = "Caldelix (" + appDB.dbTitle + ")";
                }

            } catch (Exception ex)
            {
                logError("setApplicationTitle", ex);
            }
        }

        public static bool initializeApp()
        {
            logActivity("starting Caldelix session");

            // Nothing else runs when the connection fails; the caller gets false.
            if (appDB.initializeConnection() == false)
            {
                return false;
            }



            aryAssetClass = appDB.getAssetClass();

            // initializeAppSettings settles appDB.isDemo before loadDataFromDatabase reads user
            // settings, summary years and position dates.
            initializeAppSettings();

            loadDataFromDatabase();

        

            // Unlock failures are only logged, with the error window; startup still returns true.
            unLockChilkatLibrary();

            return true;


        }


        public static void initializeAppSettings()
        {
            // When g_useDemoWhenDbEmpty is set, isDemo keeps the value it already has instead of
            // being read from the user setting.
            if (g_useDemoWhenDbEmpty == false)
            {
                appDB.isDemo = appDB.retrieveUserSettingUsingDemo();
            }

            if (appDB.isDemo)
            {
                if (g_useDemoWhenDbEmpty)
                {
                    logActivity("switching to sample database, since database is empty.");
                }
                else
                {
                    logActivity("switching to sample database, since it was previously set to use demo");
                }
            }

            if (appDB.isDemo == false)
            {
                // Index 0 is "Last 30 days" as long as g_aryTimeFrame keeps its order.
                g_appSetting.activityViewTimeFrame = g_aryTimeFrame[0];
                g_appSetting.performancePortfolioTimeFrame = g_aryTimeFrame[0];
                g_appSetting.graphTimeFrame = g_aryTimeFrame[0];
                g_appSetting.performanceClassType = "Equity";
            }
            else
            {
                // These labels must match an entry in g_aryTimeFrame and a case in
                // timeframePickerToJulianAmount.
                g_appSetting.activityViewTimeFrame = "Last 6 months";
                g_appSetting.performancePortfolioTimeFrame = "Last 6 months";
                g_appSetting.graphTimeFrame = "Last 6 months";
                g_appSetting.performanceClassType = "Equity";

            }

        }


        public static void loadDataFromDatabase()
        {
            g_userSetting = appDB.getUserSetting();
            aryTimeFrameSummary = appDB.getSummaryYears();
            if (appDB.retrievePositionDates() == false)
            {
                // A retrieval failure is logged as a user-visible error but does not stop loading.
                logError("loadDataFromDatabase:unable to retrieve position dates", false);
            }

     

          
           
        }


        static void unLockChilkatLibrary()
        {
            try
            {

                Chilkat.Global glob = new Chilkat.Global();

                bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
                if (success != true)
                {
                    throw new Exception("unlockBundle method failed");

                }

                int status = glob.UnlockStatus;
                // Any status other than 2 after a successful unlock call is treated as failure and
                // logged.
                if (status != 2)
                {
                    throw new Exception("chilkat not unlocked using purchased unlock code.");

                }
            } catch (Exception ex)
            {
                logError("unLockChilkatLibrary", ex);
            }
        }

        public static void processDatabaseSwitchToFromDemo(bool isCalledFromMainWindowInitialize=false)
        {
            initializeAppSettings();

            loadDataFromDatabase();

            // Only this path touches theMainWindow; setApplicationTitle logs when it is null, but
            // refreshMainWindowPage is called on it directly, so it must be set before other
            // callers use this method.
            if (isCalledFromMainWindowInitialize == false)
            {

                setApplicationTitle();
                theMainWindow.refreshMainWindowPage();
           
            }
        }
    }
}
