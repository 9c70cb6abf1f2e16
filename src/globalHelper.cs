/*
 * Wraps SQLite access, chart setup on Telerik RadCartesianChart controls, and reading and writing
 * of appSettings. Database work runs in this order: getConnection, then getData or executeUpdate
 * with named parameters held in a dictionary from newDBParameter, then the getDB…Value helpers on
 * the returned cells, and finally closeDatabaseConnection. getConnection, getData and
 * executeUpdate pass exceptions to @global.logError and return null, an empty table or false
 * instead of throwing. The chart methods come in Initialize and Refresh pairs. Initialize installs
 * a new LinearAxis and either appends a series or fills series already on the chart; Refresh
 * fetches those objects again by type and index and replaces their data, so it only works on a
 * chart that its matching Initialize has set up.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Data;

namespace Caldelix
{
    static class globalHelper
    {

        
        /// <summary>
        /// Bundles a timestamp string, a description and two flags into one value. The constructor
        /// copies each argument into the field of the same name without checking it.
        /// </summary>
        public struct logStruct
        {
            public string errorDateTime;
            public string errorDescription;
            public bool internalFlag;
            public bool errorFlag;
            public logStruct(string _errorDateTime, string _errorDescription, bool _internalFlag, bool _errorFlag)
            {
                errorDateTime = _errorDateTime;
                errorDescription = _errorDescription;
                internalFlag = _internalFlag;
                errorFlag = _errorFlag;
            }
        }
        /// <summary>
        /// Runs a query with no parameters by passing a fresh empty dictionary to the
        /// three-argument overload, so the results and error handling are the same as that
        /// overload's.
        /// </summary>
        public static DataTable getData(SQLiteConnection aConn,string strSQL)
        {
            Dictionary<string, Object> dictParam = newDBParameter();
            return getData(aConn, strSQL, dictParam);
        }
        /// <summary>
        /// Fills a DataSet from the command and returns its first table. Each dictionary key
        /// becomes a parameter name exactly as given, so it must match the placeholder spelling in
        /// strSQL. Failure does not throw: the exception message and the SQL text are logged, and
        /// the empty table created at the start is returned, which looks the same as a query that
        /// matched no rows.
        /// </summary>
        public static DataTable getData(SQLiteConnection aConn, string strSQL, Dictionary<string, Object> dictParam)
        {
            DataTable dt = new DataTable();
            try
            {
                // The using blocks dispose the command and the adapter. The connection is only
                // borrowed and stays open for the caller.
                using (SQLiteCommand cmd = new SQLiteCommand(strSQL, aConn))
                {
                    foreach (KeyValuePair<string, object> kvp in dictParam)
                    {
                        cmd.Parameters.AddWithValue(kvp.Key, kvp.Value);
                    }
                    using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        da.Fill(ds);
                        // A statement that yields no result set leaves the DataSet with no tables.
                        // dt then stays the empty table, so callers get zero rows instead of an
                        // index error.
                        if (ds.Tables.Count > 0) dt = ds.Tables[0];
                    }

                }
            }
            catch (Exception ex)
            {
                @global.logError("globalHelper:getData:" + ex.Message + ":SQL:" + strSQL, true);
            }
            return dt;
        }
        /// <summary>
        /// Parameterless form of executeUpdate, built the same way as the two-argument getData.
        /// </summary>
        public static bool executeUpdate(SQLiteConnection aConn, string strSQL)
        {
            Dictionary<string, Object> dictParam = newDBParameter();
            return executeUpdate(aConn, strSQL, dictParam);
        }
        /// <summary>
        /// Runs a statement that returns no rows. The result is true whenever ExecuteNonQuery
        /// completes, so an UPDATE or DELETE that matches zero rows still reports true; the
        /// affected-row count is discarded. Any exception gives false and is logged with its
        /// message only, without the SQL text.
        /// </summary>
        public static bool executeUpdate(SQLiteConnection aConn, string strSQL, Dictionary<string, Object> dictParam)
        {
            DataTable dt = new DataTable();
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(strSQL, aConn))
                {
                    foreach (KeyValuePair<string, object> kvp in dictParam)
                    {
                        cmd.Parameters.AddWithValue(kvp.Key, kvp.Value);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                @global.logError("globalHelper:executeUpdate:" + ex.Message, true);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens a connection to the database file at strDBLocation and returns it open, or returns
        /// null. Callers must check for null, and they own the connection and must close it, for
        /// example through closeDatabaseConnection. The path is appended directly after "Data
        /// Source=". Any exception from opening or configuring is logged and turned into null.
        /// </summary>
        public static SQLiteConnection getConnection(string strDBLocation)
        {
            try
            {
                SQLiteConnection db = new SQLiteConnection("Data Source=" + strDBLocation);
                // The configuration option below is applied to the opened connection, so this call
                // must come first.
                db.Open();
                // The given SQL writes some string literals in double quotes.
                db.SetConfigurationOption(SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_DQS_DML, true);
                // If the state after Open is anything other than Open, that state is logged and
                // null is returned, so no half-opened connection reaches a caller.
                if (db.State != ConnectionState.Open)
                {
                    @global.logError(string.Format("{0}could not open db connection.Connection has state of {1}", "globalHelper:getConnection:", db.State), false);
                    return null;
                }
                else return db;
            }
            catch (Exception ex)
            {
                @global.logError("globalHelper:getConnection:" + ex.Message, false);
                return null;
            }
        }
        /// <summary>
        /// Each call returns a new, empty dictionary, so parameters built for one command do not
        /// carry into the next. Keys use the default case-sensitive comparer, so names that differ
        /// only in case are separate entries.
        /// </summary>
        public static Dictionary<string,Object> newDBParameter()
        {
            return new Dictionary<string, object>();
        }
        public static double getDBDoubleValue(Object theValue)
        {
            // Only the short type name is compared, after upper-casing, so "Decimal" matches
            // "DECIMAL" and the namespace plays no part.
            switch (theValue.GetType().Name.ToUpper())
            {
                case    "DECIMAL":
                    return (double)((decimal)theValue);
                case    "DOUBLE":
                    return (double)(theValue);
                case    "DBNULL":
                    // The float literal 0.0f widens to the double 0.0.
                    return 0.0f;
                default:
                    return Convert.ToDouble(theValue);

            }
        }
        /// <summary>
        /// Converts a cell to Int64, mapping DBNull to 0. Convert.ToInt64 rounds a double to the
        /// nearest integer with ties going to even, so 2.5 becomes 2 and 3.5 becomes 4. A string is
        /// parsed and throws FormatException if it is not numeric. A null argument throws at
        /// GetType.
        /// </summary>
        public static Int64 getDBIntValue(Object theValue)
        {
            switch (theValue.GetType().Name.ToUpper())
            {
                case    "DBNULL":
                    return 0;
                default:
                    return Convert.ToInt64(theValue);
            }
        }
        /// <summary>
        /// Converts a cell to string. DBNull gives the empty string, and Int64 gives its decimal
        /// digits, so 42 becomes "42". Every other type is cast, so only strings pass: a double or
        /// decimal cell throws InvalidCastException instead of being converted as the numeric
        /// helpers above do. A null argument throws at GetType.
        /// </summary>
        public static String getDBStringValue(Object theValue)
        {
            switch (theValue.GetType().Name.ToUpper())
            {
                case    "DBNULL":
                    return "";
                case    "INT64":                    
                    return Convert.ToInt64(theValue).ToString();
                default:
                    return (string)theValue;
            }
        }
        /// <summary>
        /// Returns true only when the table has at least one row, so a table that getData returned
        /// after a logged failure counts as empty. A null table throws NullReferenceException.
        /// </summary>
        public static bool tableHasData(DataTable theTbl)
        {
            if (theTbl.Rows != null && theTbl.Rows.Count > 0)
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Closes db and reports success by reading its State afterwards. If the state is not
        /// Closed, it is logged under the caller-supplied strFunc prefix and false is returned.
        /// Nothing here catches, so a null db or an exception from Close reaches the caller.
        /// </summary>
        public static bool closeDatabaseConnection(SQLiteConnection db,string strFunc)
        {
            db.Close();
            if (db.State != ConnectionState.Closed)
            {
                @global.logError(strFunc + ":Unable to close db, connection state is:" + db.State.ToString(),false);
                return false;
            }
            return true;
        }
        /// <summary>
        /// One chart point, bound through property names. Every series built from it reads
        /// theValue, and the category comes from either theDateValue or theCategory depending on
        /// the chart. The chart methods give these names as strings, so renaming a property breaks
        /// the binding without any compile error.
        /// </summary>
        public class chartSeriesDataWinDate
        {
            DateTime _theDateValue;
            double _theValue = 0;
            string _theCategory = "";
            /// <summary>
            /// Leaves the date at DateTime.MinValue, the value at 0 and the category empty. The bar
            /// charts use this constructor with an object initializer that sets only the value and
            /// the category.
            /// </summary>
            public chartSeriesDataWinDate()
            {

            }
            /// <summary>
            /// Builds a dated point from a label, as the time-series and cash-flow charts need.
            /// </summary>
            public chartSeriesDataWinDate(String strDate,double _theValue)
            {
                // A label that does not match "MMM d, yyyy" leaves the date at DateTime.MinValue
                // without raising an error. Parsing uses the current culture, because the provider
                // is null.
                DateTime.TryParseExact(strDate, "MMM d, yyyy", null, System.Globalization.DateTimeStyles.None, out _theDateValue);
                // The parameter _theValue hides the field of the same name, so the value is stored
                // through the property. The category stays empty.
                theValue = _theValue;
            }
            public DateTime theDateValue {get => _theDateValue; set => _theDateValue = value; }
            public double theValue { get => _theValue; set => _theValue = value; }
            public string theCategory { get => _theCategory; set => _theCategory = value; }
            
        }
        
        /// <summary>
        /// Builds a line chart of dated points. Each label is parsed into a chartSeriesDataWinDate,
        /// a new LinearAxis replaces the chart's vertical axis, and one LineSeries is appended to
        /// theChart.Series. chartTimeSeriesRefresh later reads that axis and Series[0] back, so
        /// this method must run first and only once per chart; a second call appends another
        /// series.
        /// </summary>
        public static void chartTimeSeriesInitialize(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue)
        {
            try
            {
                // Mismatched lengths are logged and the chart is left untouched; this check comes
                // before any index is read.
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartTimeSeriesInitialization", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                // Min and max start from the first value. An empty list therefore throws here,
                // before the chart is touched, and the catch logs it.
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    aryChartData.Add(new chartSeriesDataWinDate(aryLabel[i], aryValue[i]));
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                }
                var theLinearAxis = new LinearAxis();
                // The label style is looked up by key among the resources the new axis can reach.
                // A missing key throws, and the catch logs it before the axis is installed.
                var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabel");
                theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                theLinearAxis.SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.TryMaximumLabels;
                // Limits larger than 1000 in size are rounded to the nearest hundred, with halves
                // rounded away from zero, before the fixed margin of 100 is added. A minimum of
                // 1234 becomes 1200, so the axis starts at 1100; a maximum of 5678 becomes 5700,
                // so the axis ends at 5800. Rounding moves a limit by at most 50, so the margin
                // still keeps every point inside: a minimum of 1250 rounds up to 1300, yet the
                // axis starts at 1200. Smaller limits are padded without rounding, so values from
                // 20 to 80 give an axis from -80 to 180.
                if (Math.Abs(dblMinY) > 1000)
                {
                    dblMinY = Math.Round(dblMinY / 100, 0, MidpointRounding.AwayFromZero) * 100;
                }
                if (Math.Abs(dblMaxY) > 1000)
                {
                    dblMaxY = Math.Round(dblMaxY / 100, 0, MidpointRounding.AwayFromZero) * 100;
                }
                theLinearAxis.Minimum = dblMinY - 100;
                theLinearAxis.Maximum = dblMaxY + 100;

                theChart.VerticalAxis = theLinearAxis;
                // The horizontal axis is the one the chart already has, and only its format
                // changes. "MMM dd" formats the DateTime categories, and the trailing spaces
                // become part of each label.
                theChart.HorizontalAxis.LabelFormat = "MMM dd  ";
                // "#,###" groups thousands, shows no decimals and renders zero as an empty string,
                // so a tick at 0 shows only the trailing spaces.
                theChart.VerticalAxis.LabelFormat = "#,###  ";

                var theSeries = new LineSeries();                        
                // Categories bind by the property name "theDateValue", so points are placed by
                // their parsed date. Labels that failed to parse all carry DateTime.MinValue as
                // their category value.
                theSeries.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "theDateValue" };
                // The value selector reads theValue through a typed delegate instead of looking up
                // a property by name.
                theSeries.ValueBinding = new GenericDataPointBinding<chartSeriesDataWinDate, double>()
                {
                    ValueSelector = chartSeriesDataWinDate => chartSeriesDataWinDate.theValue
                };
                theSeries.ItemsSource = aryChartData;
                theChart.Series.Add(theSeries);
            }
            catch (Exception ex)
            {
                @global.logError("chartTimeSeriesInitialization", ex);
            }
        }
        /// <summary>
        /// Updates a chart set up by chartTimeSeriesInitialize. The axis limits are recomputed with
        /// the same rounding and margin, and the series gets a new ItemsSource. If the chart lacks
        /// that axis or series, the cast or index throws, and the catch logs it.
        /// </summary>
        public static void chartTimeSeriesRefresh(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue)
        {
            try
            {
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartTimeSeriesRefresh", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    aryChartData.Add(new chartSeriesDataWinDate(aryLabel[i], aryValue[i]));
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                }
                // Reusing the axis object keeps the label style and formats set at initialization;
                // only its limits change here.
                var theLinearAxis = (LinearAxis)theChart.VerticalAxis;
                if (Math.Abs(dblMinY) > 1000)
                {
                    dblMinY = Math.Round(dblMinY / 100, 0, MidpointRounding.AwayFromZero) * 100;
                }
                if (Math.Abs(dblMaxY) > 1000)
                {
                    dblMaxY = Math.Round(dblMaxY / 100, 0, MidpointRounding.AwayFromZero) * 100;
                }
                theLinearAxis.Minimum = dblMinY - 100;
                theLinearAxis.Maximum = dblMaxY + 100;

                var theSeries = (LineSeries)theChart.Series[0];

                // Assigning a new list swaps all points at once; the previous list is left as it
                // was.
                theSeries.ItemsSource = aryChartData;
            }
            catch (Exception ex)
            {
                @global.logError("chartTimeSeriesRefresh", ex);
            }
        }
        /// <summary>
        /// Builds a bar chart in one of two modes. With isCashFlowChart set, points are dated from
        /// their labels, bars are red for negative values and green otherwise, the axis gets a grey
        /// label style and limits padded by 50, and categories bind to theDateValue. Without it,
        /// labels are plain category names, bars cycle through fourteen templates, and no axis
        /// limits are assigned. The new BarSeries is appended to theChart.Series, and
        /// chartBarRefresh expects to find it at Series[0].
        /// </summary>
        public static void chartBarInitialize(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue,bool isCashFlowChart = false)
        {
           
            try
            {
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartBarInitialize", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                var theSeries = new BarSeries();
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                // Templates are resolved by key among the resources the new series can reach. Any
                // missing key throws, and the catch logs it before the series is added to the
                // chart.
                var greenBarTemplate = (DataTemplate)theSeries.FindResource("barGreen");
                var redBarTemplate = (DataTemplate)theSeries.FindResource("barRed");
                // The fourteen keyed templates form a palette indexed by point position. The array
                // size and the modulus below must stay equal to the number of keys loaded.
                DataTemplate[] barTemplates = new DataTemplate[14];
                barTemplates[0] = (DataTemplate)theSeries.FindResource("bar0");
                barTemplates[1] = (DataTemplate)theSeries.FindResource("bar1");
                barTemplates[2] = (DataTemplate)theSeries.FindResource("bar2");
                barTemplates[3] = (DataTemplate)theSeries.FindResource("bar3");
                barTemplates[4] = (DataTemplate)theSeries.FindResource("bar4");
                barTemplates[5] = (DataTemplate)theSeries.FindResource("bar5");
                barTemplates[6] = (DataTemplate)theSeries.FindResource("bar6");
                barTemplates[7] = (DataTemplate)theSeries.FindResource("bar7");
                barTemplates[8] = (DataTemplate)theSeries.FindResource("bar8");
                barTemplates[9] = (DataTemplate)theSeries.FindResource("bar9");
                barTemplates[10] = (DataTemplate)theSeries.FindResource("bar10");
                barTemplates[11] = (DataTemplate)theSeries.FindResource("bar11");
                barTemplates[12] = (DataTemplate)theSeries.FindResource("bar12");
                barTemplates[13] = (DataTemplate)theSeries.FindResource("bar13");
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    // PointTemplates grows in step with aryChartData, one entry per point in the
                    // same order, so the template at index i styles point i.
                    if (isCashFlowChart)
                    {
                        aryChartData.Add(new chartSeriesDataWinDate(aryLabel[i], aryValue[i]));
                        // The test is < 0, so a value of exactly 0 gets the green template.
                        if (aryValue[i] < 0) theSeries.PointTemplates.Add(redBarTemplate);
                        else theSeries.PointTemplates.Add(greenBarTemplate);
                    }
                    else
                    {
                        aryChartData.Add(new chartSeriesDataWinDate() { theValue = aryValue[i], theCategory = aryLabel[i] });
                        // i % 14 wraps the palette: the fifteenth bar, at index 14, reuses bar0,
                        // and index 27 uses bar13.
                        theSeries.PointTemplates.Add(barTemplates[i % 14]);
                    }
                }
               
                var theLinearAxis = new LinearAxis();
                if (isCashFlowChart)
                {
                    var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabelGrey");
                    theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                }
                else
                {
                    var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabel");
                    theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                }
                theLinearAxis.SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.TryMaximumLabels;
                // Only cash-flow charts get fixed limits, padded by 50 without rounding, so values
                // from -200 to 300 give an axis from -250 to 350. In the other mode no limits are
                // assigned here.
                if (isCashFlowChart)
                {
                    theLinearAxis.Minimum = dblMinY - 50;
                    theLinearAxis.Maximum = dblMaxY + 50;
                }
                theChart.VerticalAxis = theLinearAxis;
                theChart.VerticalAxis.LabelFormat = "#,###  ";
               // Only the cash-flow mode has date categories, so only it changes the horizontal
               // label format.
               if(isCashFlowChart) theChart.HorizontalAxis.LabelFormat = "MMM dd  ";
                if (isCashFlowChart)
                {
                    theSeries.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "theDateValue" };
                }
                else
                {
                    // Points in this mode have no date set, so they bind to the label text in
                    // theCategory, and equal labels share one category.
                    theSeries.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "theCategory" };
                }
                theSeries.ValueBinding = new GenericDataPointBinding<chartSeriesDataWinDate, double>()
                {
                    ValueSelector = chartSeriesDataWinDate => chartSeriesDataWinDate.theValue
                };
                theSeries.ItemsSource = aryChartData;
                theChart.Series.Add(theSeries);

            }
            catch (Exception ex)
            {
                @global.logError("chartBarInitialize", ex);
            }
        }
        /// <summary>
        /// Refills the BarSeries that chartBarInitialize added at Series[0], rebuilding its point
        /// templates and data together. The vertical axis is reused as it stands.
        /// </summary>
        public static void chartBarRefresh(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue, bool isCashFlowChart = false)
        {
            try
            {
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartBarRefresh", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                var theSeries = (BarSeries)theChart.Series[0];
                // The template list is indexed by position, so it is cleared and rebuilt. Leftover
                // entries would otherwise style the new bars with the previous data's colours or
                // outnumber the points.
                theSeries.PointTemplates.Clear();
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                var greenBarTemplate = (DataTemplate)theSeries.FindResource("barGreen");
                var redBarTemplate = (DataTemplate)theSeries.FindResource("barRed");
                DataTemplate[] barTemplates = new DataTemplate[14];
                barTemplates[0] = (DataTemplate)theSeries.FindResource("bar0");
                barTemplates[1] = (DataTemplate)theSeries.FindResource("bar1");
                barTemplates[2] = (DataTemplate)theSeries.FindResource("bar2");
                barTemplates[3] = (DataTemplate)theSeries.FindResource("bar3");
                barTemplates[4] = (DataTemplate)theSeries.FindResource("bar4");
                barTemplates[5] = (DataTemplate)theSeries.FindResource("bar5");
                barTemplates[6] = (DataTemplate)theSeries.FindResource("bar6");
                barTemplates[7] = (DataTemplate)theSeries.FindResource("bar7");
                barTemplates[8] = (DataTemplate)theSeries.FindResource("bar8");
                barTemplates[9] = (DataTemplate)theSeries.FindResource("bar9");
                barTemplates[10] = (DataTemplate)theSeries.FindResource("bar10");
                barTemplates[11] = (DataTemplate)theSeries.FindResource("bar11");
                barTemplates[12] = (DataTemplate)theSeries.FindResource("bar12");
                barTemplates[13] = (DataTemplate)theSeries.FindResource("bar13");
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    // isCashFlowChart must match the flag used at initialization, because the
                    // category binding set then is not changed here. Cash-flow points fill
                    // theDateValue and the others fill theCategory, so a mismatch leaves the bound
                    // property at its default.
                    if (isCashFlowChart)
                    {
                        aryChartData.Add(new chartSeriesDataWinDate(aryLabel[i], aryValue[i]));
                        if (aryValue[i] < 0)  theSeries.PointTemplates.Add(redBarTemplate);
                        else theSeries.PointTemplates.Add(greenBarTemplate);
                    }
                    else
                    {
                        aryChartData.Add(new chartSeriesDataWinDate() { theValue = aryValue[i], theCategory = aryLabel[i] });
                        theSeries.PointTemplates.Add(barTemplates[i % 14]);
                    }
                }
                // Only the cash-flow mode resets the limits, with the same margin of 50 as
                // initialization; the other mode leaves the axis as it was.
                var theLinearAxis = (LinearAxis)theChart.VerticalAxis;
                if (isCashFlowChart)
                {
                    
                    theLinearAxis.Minimum = dblMinY - 50;
                    theLinearAxis.Maximum = dblMaxY + 50;
                }
                
                theSeries.ItemsSource = aryChartData;
            }
            catch (Exception ex)
            {
                @global.logError("chartBarRefresh", ex);
            }
        }
        /// <summary>
        /// Fills the two RangeSeries already on the chart, Series[0] and Series[1], with bands
        /// measured from a baseline. aryData holds two datasets. Whichever one has theDate equal to
        /// "initial" supplies the baseline as its first value, and the other supplies the plotted
        /// values; labels always come from aryData[0]. Points are appended without clearing, so
        /// chartPriceRefresh is the method to call when the data changes. The vertical axis is
        /// replaced by a new LinearAxis.
        /// </summary>
        public static void chartPriceInitialize(RadCartesianChart theChart, List<databaseInvestment.chartSeriesData> aryData)
        {
            try
            {
                // A count other than two is logged but does not stop the method. With fewer than
                // two datasets, reading aryData[1] throws and the catch logs it; with more, the
                // extra datasets are ignored.
                if (aryData.Count != 2)
                {
                    @global.logError(string.Format("{0}:there should be only 2 datasets passed, but the aryData parameter has {1}", "chartPriceInitialize", aryData.Count), true);
                    
                }
                List<string> aryLabel = new List<string>();
                List<double> aryValue = new List<double>();
                double dblInitialValue = 0;
                aryLabel.AddRange(aryData[0].labels);
                // The exact string "initial" on aryData[0] decides the roles. Any other value
                // makes aryData[1] the source of the baseline, so its values list must not be
                // empty.
                if (aryData[0].theDate == "initial")
                {
                    aryValue.AddRange(aryData[1].values);
                    dblInitialValue = aryData[0].values[0];
                }
                else
                {
                    aryValue.AddRange(aryData[0].values);
                    dblInitialValue = aryData[1].values[0];
                }
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartPriceInitialize", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                // Both series must already exist on the chart as RangeSeries at indexes 0 and 1;
                // this method does not create them.
                var theSeries = (RangeSeries)theChart.Series[0];
                var theSeries2 = (RangeSeries)theChart.Series[1];
               
                // Seeding min and max with the baseline keeps it inside the axis range even when
                // every value lies on one side of it.
                double dblMinY = dblInitialValue;
                double dblMaxY = dblInitialValue;
                var rdp = new Telerik.Charting.RangeDataPoint();
                string s = "MMM dd ";
                // The tick format drops the year when the first and last labels end in the same
                // four characters, i.e. the same year for "MMM d, yyyy" labels. For "Jan 5,
                // 2020" through "Dec 28, 2020" the ticks read "Jan 05 ". If the last label ends in
                // "2021", every tick shows the full date. A label shorter than four characters
                // makes Substring throw, and the catch below logs it.
                if (aryLabel[0].Substring(aryLabel[0].Length - 4, 4) != aryLabel[aryLabel.Count -1].Substring(aryLabel[aryLabel.Count - 1].Length - 4, 4)) s = "MMM dd, yyyy";
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    // The point index is the fallback category, so an unparsed third label is
                    // shown as "2" after its error is logged.
                    string theDate =  i.ToString();
                    DateTime d;
                    
                    if (!DateTime.TryParseExact(aryLabel[i], "MMM d, yyyy", null, System.Globalization.DateTimeStyles.None, out d))
                    {
                        @global.logError("chartPriceInitialize:unable to parse chart label:" + aryLabel[i] + " as a date", true);
                    }
                    else
                    {
                        theDate = d.ToString(s);
                    }
                    // Each category gets one point in each series, which keeps the two series
                    // aligned. With a baseline of 100, a value of 90 adds a band from 90 to 100 to
                    // Series[1] and a zero-height band at 100 to Series[0]. A value of 110 adds a
                    // band from 100 to 110 to Series[0] and the zero-height band to Series[1]. A
                    // value equal to the baseline takes the else branch and yields zero-height
                    // points in both series.
                    if (aryValue[i] < dblInitialValue)
                    {
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                    }
                    else
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);

                    }
                       
                    
                }
                var theLinearAxis = new LinearAxis();
                var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabelGrey");
                theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                theLinearAxis.SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.TryMaximumLabels;
                // The axis limits pad the extremes, which include the initial value, outward by 10%
                // of their size instead of by a fixed margin. With a minimum of 50 and a maximum of
                // 120, the axis runs from 45 to 132.
                theLinearAxis.Minimum = dblMinY - Math.Abs(dblMinY) * 0.1;
                theLinearAxis.Maximum = dblMaxY + Math.Abs(dblMaxY) * 0.1;

                theChart.VerticalAxis = theLinearAxis;
                // Uses the same whole-number tick format as the time-series axis.
                theChart.VerticalAxis.LabelFormat = "#,###  ";
               
            }
            catch (Exception ex)
            {
                @global.logError("chartPriceInitialize", ex);
            }
        }
        /// <summary>
        /// Handles the data the same way as chartPriceInitialize, but clears both series before
        /// refilling them and reuses the existing vertical axis, keeping its style and format and
        /// recomputing only its limits. A chart that was not set up with two RangeSeries and a
        /// LinearAxis throws, and the catch logs it.
        /// </summary>
        public static void chartPriceRefresh(RadCartesianChart theChart, List<databaseInvestment.chartSeriesData> aryData)
        {
            try
            {
                if (aryData.Count != 2)
                {
                    @global.logError(string.Format("{0}:there should be only 2 datasets passed, but the aryData parameter has {1}", "chartPriceRefresh", aryData.Count), true);

                }
                List<string> aryLabel = new List<string>();
                List<double> aryValue = new List<double>();
                double dblInitialValue = 0;
                aryLabel.AddRange(aryData[0].labels);
                if (aryData[0].theDate == "initial")
                {
                    aryValue.AddRange(aryData[1].values);
                    dblInitialValue = aryData[0].values[0];
                }
                else
                {
                    aryValue.AddRange(aryData[0].values);
                    dblInitialValue = aryData[1].values[0];
                }
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartPriceRefresh", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                var theSeries = (RangeSeries)theChart.Series[0];
                // Clearing both series before the loop keeps them aligned, because each refill
                // then adds exactly one point per label to each series.
                theSeries.DataPoints.Clear();
                var theSeries2 = (RangeSeries)theChart.Series[1];
                theSeries2.DataPoints.Clear();


                double dblMinY = dblInitialValue;
                double dblMaxY = dblInitialValue;
                var rdp = new Telerik.Charting.RangeDataPoint();
                string s = "MMM dd ";
                // The tick format is chosen once per call, so after a refresh whose labels cross
                // into another year, every category gains the year.
                if (aryLabel[0].Substring(aryLabel[0].Length - 4, 4) != aryLabel[aryLabel.Count - 1].Substring(aryLabel[aryLabel.Count - 1].Length - 4, 4)) s = "MMM dd, yyyy";
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    string theDate = i.ToString();
                    DateTime d;

                    if (!DateTime.TryParseExact(aryLabel[i], "MMM d, yyyy", null, System.Globalization.DateTimeStyles.None, out d))
                    {
                        @global.logError("chartPriceRefresh:unable to parse chart label:" + aryLabel[i] + " as a date", true);
                    }
                    else
                    {
                        theDate = d.ToString(s);
                    }
                    if (aryValue[i] < dblInitialValue)
                    {
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                    }
                    else
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = dblInitialValue;
                        rdp.Low = dblInitialValue;
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);

                    }


                }
                var theLinearAxis = (LinearAxis)theChart.VerticalAxis;
                // Padding scales with each limit's size and points outward. A minimum of -50
                // becomes -55, and a minimum of 0 gets no padding at all.
                theLinearAxis.Minimum = dblMinY - Math.Abs(dblMinY) * 0.1;
                theLinearAxis.Maximum = dblMaxY + Math.Abs(dblMaxY) * 0.1;

            }
            catch (Exception ex)
            {
                @global.logError("chartPriceRefresh", ex);
            }
        }
        /// <summary>
        /// Plots two datasets and the gap between them. The LineSeries at Series[2] and Series[3]
        /// trace the first and second datasets, and the RangeSeries at Series[0] and Series[1] fill
        /// the band between the lines; all four must already be on the chart. Labels come from
        /// aryData[0], and both value lists must match their count. dblJulianTimeSpan picks the
        /// tick format. Points are appended, so later updates go through chartPerformanceRefresh.
        /// </summary>
        public static void chartPerformanceInitialize(RadCartesianChart theChart, List<databaseInvestment.chartSeriesData> aryData, double dblJulianTimeSpan)
        {
            try
            {
                // As in the price charts, a count other than two is only logged; fewer than two
                // throws at aryData[1], and the catch logs it.
                if (aryData.Count != 2)
                {
                    @global.logError(string.Format("{0}:there should be  2 datasets passed, but the aryData parameter has {1}", "chartPerformanceInitialize", aryData.Count), true);
                }
                List<string> aryLabel = new List<string>();
                List<double> aryValue = new List<double>();
                List<double> aryValue2 = new List<double>();
                aryLabel.AddRange(aryData[0].labels);
                aryValue.AddRange(aryData[0].values);
                aryValue2.AddRange(aryData[1].values);
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartPerformanceInitialize", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                if (aryLabel.Count != aryValue2.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and benchmark values:label #:{1},values:{2}", "chartPerformanceInitialize", aryLabel.Count, aryValue2.Count), true);
                    return;
                }
                var theSeries = (RangeSeries)theChart.Series[0];
                var theSeries2 = (RangeSeries)theChart.Series[1];
                var theSeries3 = (LineSeries)theChart.Series[2];
                var theSeries4 = (LineSeries)theChart.Series[3];

                // Min and max track both datasets, so the axis covers both lines.
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                var rdp = new Telerik.Charting.RangeDataPoint();


                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue2[i] > dblMaxY) dblMaxY = aryValue2[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    if (aryValue2[i] < dblMinY) dblMinY = aryValue2[i];
                    DateTime d;
                    string theDate =i.ToString();
                
                    if (!DateTime.TryParseExact(aryLabel[i], "MMM d, yyyy", null, System.Globalization.DateTimeStyles.None, out d))
                    {
                        @global.logError("chartPerformanceInitialize:unable to parse chart label:" + aryLabel[i] + " as a date", true);
                    }
                    else
                    {
                        // Below 365 the category leaves out the year, and at 365 or more it
                        // includes it. A span of 200 gives month-and-day ticks, and a span of 400
                        // adds the year. The test uses the caller's span, not the label dates.
                        if (dblJulianTimeSpan < 365)
                        {
                            theDate = d.ToString("MMM dd ");
                        }
                        else
                        {
                            theDate = d.ToString("MMM dd, yyyy");
                        }
                            
                    }                   
                    // Line points use the same category string as the band points, so each label
                    // lines up across all four series. Unparsed labels still get line points, with
                    // the index as their category.
                    theSeries3.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint() { Category=theDate,Value=aryValue[i]});
                    theSeries4.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint() { Category=theDate,Value=aryValue2[i]});

                    // When the first value is below the second, Series[1] gets the band between
                    // them and Series[0] gets a zero-height point at the second value. Otherwise
                    // Series[0] gets the band and Series[1] gets a zero-height point at the first
                    // value. With 4 and 7, Series[1] spans 4 to 7; with 7 and 4, Series[0] spans 4
                    // to 7; with equal values, both points have zero height.
                    if (aryValue[i] < aryValue2[i])
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue2[i];
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue2[i];
                        rdp.Low = aryValue2[i];
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                    }
                    else
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = aryValue2[i];
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);

                    }

                }
                var theLinearAxis = new LinearAxis();
                var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabel");
                theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                theLinearAxis.SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.TryMaximumLabels;
                // Each limit is padded outward by 10% of its size. With percentages from -5 to 12,
                // the axis runs from -5.5 to 13.2; from 2 to 12, it runs from 1.8 to 13.2.
                theLinearAxis.Minimum = dblMinY - Math.Abs(dblMinY) * 0.1;
                theLinearAxis.Maximum = dblMaxY + Math.Abs(dblMaxY) * 0.1;
                theLinearAxis.Title = "%";
                theChart.VerticalAxis = theLinearAxis;
                // The whole-number format shows no decimals, even on a percent axis running from
                // 1.8 to 13.2.
                theChart.VerticalAxis.LabelFormat = "#,###  ";


            }
            catch (Exception ex)
            {
                @global.logError("chartPerformanceInitialize", ex);
            }
        }
        /// <summary>
        /// Refreshes a chart set up by chartPerformanceInitialize. All four series are cleared and
        /// refilled, and the existing vertical axis gets new limits with its title and format set
        /// again. Assigning the axis back to VerticalAxis leaves the same object in place.
        /// </summary>
        public static void chartPerformanceRefresh(RadCartesianChart theChart, List<databaseInvestment.chartSeriesData> aryData, double dblJulianTimeSpan)
        {
            try
            {
                if (aryData.Count != 2)
                {
                    @global.logError(string.Format("{0}:there should be  2 datasets passed, but the aryData parameter has {1}", "chartPerformanceRefresh", aryData.Count), true);
                }
                List<string> aryLabel = new List<string>();
                List<double> aryValue = new List<double>();
                List<double> aryValue2 = new List<double>();
                aryLabel.AddRange(aryData[0].labels);
                aryValue.AddRange(aryData[0].values);
                aryValue2.AddRange(aryData[1].values);
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartPerformanceRefresh", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                if (aryLabel.Count != aryValue2.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and benchmark values:label #:{1},values:{2}", "chartPerformanceRefresh", aryLabel.Count, aryValue2.Count), true);
                    return;
                }
                var theSeries = (RangeSeries)theChart.Series[0];
                var theSeries2 = (RangeSeries)theChart.Series[1];
                var theSeries3 = (LineSeries)theChart.Series[2];
                var theSeries4 = (LineSeries)theChart.Series[3];

                // All four series are cleared together so that the line and band series keep one
                // point per label each.
                theSeries.DataPoints.Clear();
                theSeries2.DataPoints.Clear();
                theSeries3.DataPoints.Clear();
                theSeries4.DataPoints.Clear();

                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                var rdp = new Telerik.Charting.RangeDataPoint();


                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue2[i] > dblMaxY) dblMaxY = aryValue2[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    if (aryValue2[i] < dblMinY) dblMinY = aryValue2[i];
                    DateTime d;
                    string theDate = i.ToString();

                    if (!DateTime.TryParseExact(aryLabel[i], "MMM d, yyyy", null, System.Globalization.DateTimeStyles.None, out d))
                    {
                        @global.logError("chartPerformanceRefresh:unable to parse chart label:" + aryLabel[i] + " as a date", true);
                    }
                    else
                    {
                        if (dblJulianTimeSpan < 365)
                        {
                            theDate = d.ToString("MMM dd ");
                        }
                        else
                        {
                            theDate = d.ToString("MMM dd, yyyy");
                        }

                    }
                    theSeries3.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint() { Category = theDate, Value = aryValue[i] });
                    theSeries4.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint() { Category = theDate, Value = aryValue2[i] });

                    if (aryValue[i] < aryValue2[i])
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue2[i];
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue2[i];
                        rdp.Low = aryValue2[i];
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                    }
                    else
                    {

                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = aryValue2[i];
                        rdp.Category = theDate;
                        theSeries.DataPoints.Add(rdp);
                        rdp = new Telerik.Charting.RangeDataPoint();
                        rdp.High = aryValue[i];
                        rdp.Low = aryValue[i];
                        rdp.Category = theDate;
                        theSeries2.DataPoints.Add(rdp);

                    }

                }
                // The cast needs the LinearAxis installed at initialization. A different axis type
                // throws InvalidCastException, and the catch logs it.
                var theLinearAxis = (LinearAxis)theChart.VerticalAxis;
                theLinearAxis.Minimum = dblMinY - Math.Abs(dblMinY) * 0.1;
                theLinearAxis.Maximum = dblMaxY + Math.Abs(dblMaxY) * 0.1;
                theLinearAxis.Title = "%";
                theChart.VerticalAxis = theLinearAxis;
                theChart.VerticalAxis.LabelFormat = "#,###  ";
            }
            catch (Exception ex)
            {
                @global.logError("chartPerformanceRefresh", ex);
            }
        }
        /// <summary>
        /// Builds a two-series bar chart. theSeries holds the comparison data, every bar drawn with
        /// one barComparison template, and theSeries2 holds the main data with the
        /// fourteen-template palette. Both bind categories to theCategory, so equal label strings
        /// in the two lists share a category, and the two lists may differ in length. The main
        /// series is added first, so chartBarComparisonRefresh finds it at Series[0] and the
        /// comparison series at Series[1].
        /// </summary>
        public static void chartBarComparisonInitialize(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue, List<string> aryLabelComparison, List<double> aryValueComparison)
        {

            try
            {
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartBarComparisonInitialize", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                if (aryLabelComparison.Count != aryValueComparison.Count)
                {
                    @global.logError(string.Format("{0}:The comparison chart data has a different number of labels and values:label #:{1},values:{2}", "chartBarComparisonInitialize", aryLabelComparison.Count, aryValueComparison.Count), true);
                    return;
                }
                var theSeries = new BarSeries();
                // CombineMode None keeps the two series from being clustered or stacked with each
                // other.
                theSeries.CombineMode = Telerik.Charting.ChartSeriesCombineMode.None;
                var theSeries2 = new BarSeries();
                theSeries2.CombineMode = Telerik.Charting.ChartSeriesCombineMode.None;
                List<chartSeriesDataWinDate> aryChartDataComparison = new List<chartSeriesDataWinDate>();
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];

                // Resources are resolved through theSeries2, and the same keys serve both series.
                DataTemplate[] barTemplates = new DataTemplate[14];
                barTemplates[0] = (DataTemplate)theSeries2.FindResource("bar0");
                barTemplates[1] = (DataTemplate)theSeries2.FindResource("bar1");
                barTemplates[2] = (DataTemplate)theSeries2.FindResource("bar2");
                barTemplates[3] = (DataTemplate)theSeries2.FindResource("bar3");
                barTemplates[4] = (DataTemplate)theSeries2.FindResource("bar4");
                barTemplates[5] = (DataTemplate)theSeries2.FindResource("bar5");
                barTemplates[6] = (DataTemplate)theSeries2.FindResource("bar6");
                barTemplates[7] = (DataTemplate)theSeries2.FindResource("bar7");
                barTemplates[8] = (DataTemplate)theSeries2.FindResource("bar8");
                barTemplates[9] = (DataTemplate)theSeries2.FindResource("bar9");
                barTemplates[10] = (DataTemplate)theSeries2.FindResource("bar10");
                barTemplates[11] = (DataTemplate)theSeries2.FindResource("bar11");
                barTemplates[12] = (DataTemplate)theSeries2.FindResource("bar12");
                barTemplates[13] = (DataTemplate)theSeries2.FindResource("bar13");
                var barComparisonTemplate = (DataTemplate)theSeries2.FindResource("barComparison");


                // The comparison loop adds one template per comparison point, keeping that series'
                // PointTemplates the same length as its ItemsSource.
                for (int i = 0; i < aryLabelComparison.Count; i++)
                {
                    aryChartDataComparison.Add(new chartSeriesDataWinDate() { theValue = aryValueComparison[i], theCategory = aryLabelComparison[i] });
                    theSeries.PointTemplates.Add(barComparisonTemplate);
                }
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    aryChartData.Add(new chartSeriesDataWinDate() { theValue = aryValue[i], theCategory = aryLabel[i] });
                    // Main bars cycle through the palette by position, as in chartBarInitialize,
                    // so the fifteenth bar wraps back to bar0.
                    theSeries2.PointTemplates.Add(barTemplates[i % 14]);

                }
                
                // Only the style, title and label format are set on this axis; no limits are
                // assigned.
                var theLinearAxis = new LinearAxis();
                var verticalAxisLabelStyle = (Style)theLinearAxis.FindResource("styleAxisLabel");
                theLinearAxis.LabelStyle = verticalAxisLabelStyle;
                theLinearAxis.SmartLabelsMode = Telerik.Charting.AxisSmartLabelsMode.TryMaximumLabels;
                theChart.VerticalAxis = theLinearAxis;
                theLinearAxis.Title = "%";
                // "#,##0.00" always shows two decimals and prints zero as "0.00", unlike the
                // whole-number format of the other charts; 12.5 reads "12.50" and 1234.5 reads
                // "1,234.50".
                theChart.VerticalAxis.LabelFormat = "#,##0.00  ";

                theSeries.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "theCategory" };
                theSeries.ValueBinding = new GenericDataPointBinding<chartSeriesDataWinDate, double>()
                {
                    ValueSelector = chartSeriesDataWinDate => chartSeriesDataWinDate.theValue
                };
                theSeries.ItemsSource = aryChartDataComparison;

                theSeries2.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "theCategory" };
                theSeries2.ValueBinding = new GenericDataPointBinding<chartSeriesDataWinDate, double>()
                {
                    ValueSelector = chartSeriesDataWinDate => chartSeriesDataWinDate.theValue
                };
                theSeries2.ItemsSource = aryChartData;
                // Adding theSeries2 before theSeries fixes their indexes, and the refresh method
                // relies on them.
                theChart.Series.Add(theSeries2);
                theChart.Series.Add(theSeries);
            }
            catch (Exception ex)
            {
                @global.logError("chartBarComparisonInitialize", ex);
            }
        }
        /// <summary>
        /// Refreshes the chart built by chartBarComparisonInitialize, taking the comparison series
        /// from Series[1] and the main series from Series[0]; swapping these indexes would give
        /// each series the other's templates. Both template lists are cleared and rebuilt alongside
        /// new ItemsSource lists, and the axis is left alone.
        /// </summary>
        public static void chartBarComparisonRefresh(RadCartesianChart theChart, List<string> aryLabel, List<double> aryValue, List<string> aryLabelComparison, List<double> aryValueComparison)
        {
            try
            {
                if (aryLabel.Count != aryValue.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of labels and values:label #:{1},values:{2}", "chartBarComparisonRefresh", aryLabel.Count, aryValue.Count), true);
                    return;
                }
                if (aryLabelComparison.Count != aryValueComparison.Count)
                {
                    @global.logError(string.Format("{0}:The chart data has a different number of comparison labels and values:label #:{1},values:{2}", "chartBarComparisonRefresh", aryLabelComparison.Count, aryValueComparison.Count), true);
                    return;
                }
                var theSeries = (BarSeries)theChart.Series[1];
                theSeries.PointTemplates.Clear();
                List<chartSeriesDataWinDate> aryChartDataComparison = new List<chartSeriesDataWinDate>();
                var theSeries2 = (BarSeries)theChart.Series[0];
                theSeries2.PointTemplates.Clear();
                List<chartSeriesDataWinDate> aryChartData = new List<chartSeriesDataWinDate>();
                DataTemplate[] barTemplates = new DataTemplate[14];
                barTemplates[0] = (DataTemplate)theSeries2.FindResource("bar0");
                barTemplates[1] = (DataTemplate)theSeries2.FindResource("bar1");
                barTemplates[2] = (DataTemplate)theSeries2.FindResource("bar2");
                barTemplates[3] = (DataTemplate)theSeries2.FindResource("bar3");
                barTemplates[4] = (DataTemplate)theSeries2.FindResource("bar4");
                barTemplates[5] = (DataTemplate)theSeries2.FindResource("bar5");
                barTemplates[6] = (DataTemplate)theSeries2.FindResource("bar6");
                barTemplates[7] = (DataTemplate)theSeries2.FindResource("bar7");
                barTemplates[8] = (DataTemplate)theSeries2.FindResource("bar8");
                barTemplates[9] = (DataTemplate)theSeries2.FindResource("bar9");
                barTemplates[10] = (DataTemplate)theSeries2.FindResource("bar10");
                barTemplates[11] = (DataTemplate)theSeries2.FindResource("bar11");
                barTemplates[12] = (DataTemplate)theSeries2.FindResource("bar12");
                barTemplates[13] = (DataTemplate)theSeries2.FindResource("bar13");
                var barComparisonTemplate = (DataTemplate)theSeries2.FindResource("barComparison");
                double dblMinY = aryValue[0];
                double dblMaxY = aryValue[0];
                for (int i = 0; i < aryLabelComparison.Count; i++)
                {
                    aryChartDataComparison.Add(new chartSeriesDataWinDate() { theValue = aryValueComparison[i], theCategory = aryLabelComparison[i] });
                    theSeries.PointTemplates.Add(barComparisonTemplate);
                }
                for (int i = 0; i < aryLabel.Count; i++)
                {
                    if (aryValue[i] > dblMaxY) dblMaxY = aryValue[i];
                    if (aryValue[i] < dblMinY) dblMinY = aryValue[i];
                    aryChartData.Add(new chartSeriesDataWinDate() { theValue = aryValue[i], theCategory = aryLabel[i] });
                    theSeries2.PointTemplates.Add(barTemplates[i % 14]);
                }               

                
                theSeries.ItemsSource = aryChartDataComparison;               
                theSeries2.ItemsSource = aryChartData;
             
            }
            catch (Exception ex)
            {
                @global.logError("chartBarComparisonRefresh", ex);
            }
        }
        
        /// <summary>
        /// Reads one appSettings value from the application's configuration. A missing key yields
        /// null from the collection indexer, the same result as a ConfigurationErrorsException,
        /// which is also logged. Other exception types are not caught.
        /// </summary>
        public static string ReadAppSetting(string key)
        {
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                string result = appSettings[key];
                return result;
            }
            catch (ConfigurationErrorsException ex)
            {
                @global.logError("ReadAppSetting", ex);
                return null;
            }

        }
        /// <summary>
        /// Adds or overwrites one appSettings entry in the executable's configuration file and
        /// saves it. Only ConfigurationErrorsException is caught and logged; other exceptions reach
        /// the caller.
        /// </summary>
        public static void AddUpdateAppSettings(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                // A null lookup means the key is absent, so Add creates it. An existing key has
                // its value replaced in place instead of being added again.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                
                // Modified mode writes out only the settings that changed.
                configFile.Save(ConfigurationSaveMode.Modified);
               
               
                // Refreshing the section drops the cached copy, so a following ReadAppSetting sees
                // the new value. Without it, AppSettings would keep returning the value loaded
                // before the save.
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException ex)
            {
                @global.logError("AddUpdateAppSettings", ex);
            }
        }
    }



}
