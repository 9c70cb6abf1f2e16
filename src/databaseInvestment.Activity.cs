/*
 * Builds what the activity screens show, all by running SQL against the application's SQLite
 * database. One method works out how much each sector's weight moved because of trades in a date
 * range, using temporary tables. It returns the moves as chart data and writes a text explanation
 * into a WPF TextBlock. Another turns the activitySummary rows into one HTML block per trade date.
 * The rest load grid rows for one trade date, a trade or non-trade cash total, and lists of asset
 * classes and benchmark names. Each method opens its own connection, logs and returns an empty
 * list or result when the connection is null, and puts its query in the class-level strSQL before
 * running it.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows;
using System;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Diagrams.Core;
using System.Data.Common;
using System.Globalization;
using static Caldelix.databaseInvestment;
using Telerik.Windows.Controls.ScheduleView;
using static htmlBuilder;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Caldelix
{
    public partial class databaseInvestment
    {
        /// <summary>
        /// Doubles every single quote, which is how SQL writes a quote inside a quoted literal. For
        /// example, O'Neil becomes O''Neil, so the value can sit between the single quotes of the
        /// queries below. A null value becomes an empty string.
        /// </summary>
        private static string sqlTextValue(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Returns the value as an invariant-culture number, or the SQL word null when it cannot be
        /// parsed or is not finite. For example, "30" gives 30, while "abc" and "1e400" (infinity)
        /// both give null. In a comparison such as the day-range filter, null makes the condition
        /// NULL, so no row matches.
        /// </summary>
        private static string sqlNumberValue(string value)
        {
            double number;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && double.IsFinite(number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "null";
        }

        /// <summary>
        /// Only the "SECTOR" comparison type is handled. For any other type, and on any failed
        /// step, the method returns an empty chartSeriesData and leaves the text block cleared.
        /// Temporary tables exist only for the connection that creates them, so both of them are
        /// built and read inside this one using block.
        /// </summary>
        public chartSeriesData buildComparisonGraphDescription(string strDay1, string strDay2, string strComparisonType
          , TextBlock txtCtrl)
        {
            chartSeriesData result = new chartSeriesData();

            // The text block is cleared before the type check and the connection check, so an
            // early return leaves it empty rather than showing a stale explanation.
            txtCtrl.Inlines.Clear();
            using (var cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
            {
                if (cn == null)
                {
                    global.logError("buildComparisonGraphDescription:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false), true);
                    return result;
                }
                if (strComparisonType.ToUpper() != "SECTOR")
                {
                    return result;
                }
                strSQL = @"
    create temporary table sectorTbl(tradeDate text, sector text, amountTrade real
    , positionDate text, amountSector real, amountPortfolio real, pctOld real, pctNew real)
    ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to create sectorTbl temp table:" + strSQL);
                    return result;
                }
                // Adds one row per trade date and sector: the summed cash of Purchase, Sale and
                // Redemption activity between the two days, for assets that have a non-blank
                // sector. The trimmed typeDescription is compared, so padded type names still
                // match.
                strSQL = @"
    insert into sectorTbl(tradeDate, amountTrade, sector)
    select act.tradeDate ,sum(act.cash) ,a.sector
    from activity act
    join asset a on act.assetID = a.ID
    where a.sector != ''
    and act.tradeDate between '" + sqlTextValue(strDay1) + "' and '" + sqlTextValue(strDay2) + @"'
    and trim(act.typeDescription) in ('Purchase', 'Sale', 'Redemption')
    group by act.tradeDate ,a.sector;
  ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to insert trade info into sectorTbl: " + strSQL);
                    return result;
                }
                // Each trade date is tied to the position snapshot window it falls into, meaning
                // priorValueDate <= tradeDate < positionDate. That window's priorValueDate is then
                // stored as the row's positionDate. A trade date outside every window gets NULL.
                strSQL = @"
    update sectorTbl
    set positionDate = (select distinct pos.priorValueDate
    from position pos
    where sectorTbl.tradeDate >= pos.priorValueDate
    and sectorTbl.tradeDate < pos.positionDate);
  ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to update the positionDate in sectorTbl: " + strSQL);
                    return result;
                }
                // The sector total is read from the snapshot whose positionDate equals the stored
                // date, which is the holdings as of the start of the trade's window. A row with no
                // matching snapshot keeps a NULL amountSector.
                strSQL = @"
    update sectorTbl
    set amountSector = (select sum(pos.valueReported)
    from position pos
    join asset a on pos.assetID = a.ID
    where sectorTbl.positionDate = pos.positionDate
    and sectorTbl.sector = a.sector
    group by pos.positionDate,a.sector);
  ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to update the amountSector in sectorTbl:" + strSQL);
                    return result;
                }
                // The portfolio total counts only assets whose type has positionCategory 'Equity'.
                // The sector weights below are therefore shares of the equity holdings, not of
                // everything held.
                strSQL = @"
    update sectorTbl
    set amountPortfolio = (select sum(pos.valueReported)
    from position pos
    join asset a on pos.assetID = a.ID
    join assetType atype on a.assetTypeID = atype.ID
    where sectorTbl.positionDate = pos.positionDate
    and atype.positionCategory = 'Equity'
    group by pos.positionDate );
  ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to update the amountPortfolio in sectorTbl: " + strSQL + " ");
                    return result;
                }
                // Worked example: amountSector 20000, amountTrade 1000 and amountPortfolio 100000
                // give pctOld 20 and pctNew 21. In SQLite a NULL operand, or division by zero,
                // makes the percentage NULL.
                strSQL = @"
    update sectorTbl
    set pctOld = amountSector / amountPortfolio * 100.0
    , pctNew = (amountSector + amountTrade) / amountPortfolio * 100.0;
  ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to update pctOld and pctNew in sectorTbl: " + strSQL);
                    return result;
                }
                // Holds a zero row for every sector held in the range, plus one row per sector
                // with that sector's trade effect. The final select adds these rows up per sector.
                strSQL = @"
    create temporary table sectorTradeData(sector text, change real)
    ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to create temp table sectorTradeData: " + strSQL);
                    return result;
                }
                // The first half makes sure that sectors with positions but no trades still
                // appear, with a change of 0. The second half reverses the sign of the summed
                // pctNew - pctOld, so the 20 to 21 example above is stored as -1. UNION removes
                // exact duplicate rows, so a sector whose trade change is exactly 0 keeps a single
                // 0 row.
                strSQL = @"
    insert into sectorTradeData(sector, change)
    select a.sector,0
    from position pos
    join asset a on pos.assetID = a.ID
    where a.sector != ''
    and pos.positionDate between '" + sqlTextValue(strDay1) + "' and '" + sqlTextValue(strDay2) + @"'
    group by a.sector
    union
    select sector, -sum(pctNew - pctOld) as change
    from sectorTbl
    group by sector
    ";
                sqlResultBool = globalHelper.executeUpdate(cn, strSQL);
                if (!sqlResultBool)
                {
                    global.logError("buildComparisonGraphDescription:Unable to create temp table sectorTradeData: " + strSQL);
                    return result;
                }
                strSQL = @"
    select sector, sum(change) as change
    from sectorTradeData
    group by sector
    order by sector
    ";
                // labels and values are filled in step, one entry per sector in sector order, so
                // index i of one list matches index i of the other. This pairing is relied on when
                // the significant changes are listed below.
                using (DataTable rst = globalHelper.getData(cn, strSQL))
                {
                    List<double> values = new List<double>();
                    List<string> labels = new List<string>();
                    if (globalHelper.tableHasData(rst))
                    {
                        foreach (DataRow row in rst.Rows)
                        {
                            values.Add(globalHelper.getDBDoubleValue(row["change"]));
                            labels.Add(globalHelper.getDBStringValue(row["sector"]));
                        }
                    }
                    result.labels = labels;
                    result.values = values;
                    // Lists only the trade dates whose summed absolute weight change is non-zero.
                    // Dates where trades left no measurable change in weight are left out of the
                    // day list.
                    strSQL = @"
    select tradeDate
    from sectorTbl
    group by tradeDate
    having sum(abs(pctNew -pctOld)) > 0
    ";
                    using (DataTable rsDay = globalHelper.getData(cn, strSQL))
                    {
                        double totalPositive = 0;
                        double totalNegative = 0;
                        List<string> tradeDatesWithMovement = new List<string>();
                        if (globalHelper.tableHasData(rsDay))
                        {
                            foreach (DataRow row in rsDay.Rows)
                            {
                                string strDate = globalHelper.getDBStringValue(row["tradeDate"]);
                                // A date is skipped only when it equals the date added just before
                                // it. This keeps the list free of repeats next to each other,
                                // which is what the count check below needs.
                                if (tradeDatesWithMovement.Count > 0)
                                {
                                    string strText = tradeDatesWithMovement[tradeDatesWithMovement.Count - 1];
                                    if (strText == strDate)
                                    {
                                        continue; /* to next row */
                                    }
                                    tradeDatesWithMovement.Add(strDate);
                                }
                                else
                                {
                                    tradeDatesWithMovement.Add(strDate);
                                }
                            }
                        }
                        // totalValues is the larger of the positive total and the size of the
                        // negative total. For example, values 3, -1.5 and 0.5 give a positive
                        // total of 3.5 and a negative total of -1.5, so totalValues is 3.5, which
                        // falls into the 2 to 25 band.
                        double totalValues = 0;
                        foreach (double value in values)
                        {
                            if (value > 0)
                            {
                                totalPositive = totalPositive + value;
                            }
                            else
                            {
                                totalNegative = totalNegative + value;
                            }
                        }
                        if (totalPositive > Math.Abs(totalNegative))
                        {
                            totalValues = totalPositive;
                        }
                        else
                        {
                            totalValues = Math.Abs(totalNegative);
                        }
                        bool includeIndividualTrades = true;
                        bool showGraph = true;
                        // The compare colour's ARGB parts are copied into a WPF Media color, so it
                        // can back the brush that draws the word "blue" in the text.
                        Color realColor = Color.FromArgb(global.g_color_graphCompare.A, global.g_color_graphCompare.R, global.g_color_graphCompare.G, global.g_color_graphCompare.B);
                        SolidColorBrush gridHighlightColor = new SolidColorBrush(realColor);
                        // The bands are [0, 0.05), [0.05, 2), [2, 25), and 25 or more in the
                        // default. totalValues is never negative, so the default branch covers
                        // every large value.
                        switch (totalValues)
                        {
                            // Below 0.05 the trading is treated as having no effect. Both the
                            // trade details and the chart are switched off, and only the
                            // market-price sentence is shown.
                            case var @case when totalValues >= 0 && totalValues < 0.05:
                                {
                                    includeIndividualTrades = false;
                                    showGraph = false;
                                    txtCtrl.Inlines.Add(new Run() { Text = "The changes in sectors were caused by market price changes and not a result of trading activity." });
                                    break;
                                }

                            // From 0.05 up to 2, the chart is still shown but the per-day and
                            // per-sector details are left out.
                            case var case1 when totalValues >= 0.05 && totalValues < 2:
                                {
                                    includeIndividualTrades = false;
                                    txtCtrl.Inlines.Add(new Run() { Text = "The changes in sectors were mostly caused by market price changes but there was some trading activity." });
                                    break;
                                }

                            case var case2 when totalValues >= 2 && totalValues < 25:
                                {
                                    txtCtrl.Inlines.Add(new Run() { Text = "While most of the changes in sectors were caused by market price changes, there were trades that had some effect.  The effect of the trading is shown in " });
                                    txtCtrl.Inlines.Add(new Run() { Foreground = gridHighlightColor, Text = "blue" });
                                    txtCtrl.Inlines.Add(new Run() { Text = "." });
                                    break;
                                }

                            default:
                                {
                                    txtCtrl.Inlines.Add(new Run() { Text = "A good deal of the sector changes were due to trading activity.  The effect of the trading is shown in " });
                                    txtCtrl.Inlines.Add(new Run() { Foreground = gridHighlightColor, Text = "blue" });
                                    txtCtrl.Inlines.Add(new Run() { Text = "." });
                                    break;
                                }
                        }
                        if (includeIndividualTrades)
                        {
                            string strDays = "";
                            // More than three dates with movement get one summary sentence. Three
                            // or fewer are listed by name, in the order the query returned them,
                            // joined with ", ".
                            if (tradeDatesWithMovement.Count > 3)
                            {
                                txtCtrl.Inlines.Add(new Run() { Text = "  The trading that affected your sectors occurred across many days.\n\r" });
                            }
                            else
                            {
                                txtCtrl.Inlines.Add(new Run() { Text = "  The trading days that had an impact on your sectors were " });
                                foreach (string day in tradeDatesWithMovement)
                                {
                                    if (strDays != "")
                                    {
                                        strDays = strDays + ", " + global.dbDateToPresentation(day);
                                    }
                                    else
                                    {
                                        strDays = global.dbDateToPresentation(day) ?? "";
                                    }
                                }
                                txtCtrl.Inlines.Add(new Run() { Text = strDays + ".\n\r" });
                            }
                            List<string> list = new List<string>();
                            // Only sectors whose change is at least 1 in absolute value are
                            // listed, each rounded to whole units. Math.Round rounds a midpoint to
                            // the nearest even number, so 2.5 shows as 2 and 3.5 shows as 4. The
                            // value passed for a decrease is still negative.
                            for (int i = 0; i < values.Count; i++)
                            {
                                if (Math.Abs(values[i]) >= 1)
                                {
                                    if (values[i] > 0)
                                    {
                                        list.Add(string.Concat(labels[i], " increases by ", global.percentToString(Math.Round(values[i], 0))));
                                    }
                                    else
                                    {
                                        list.Add(labels[i] + "  decreases by " + global.percentToString(Math.Round(values[i], 0)));
                                    }
                                }
                            }
                            if (list.Count > 0)
                            {
                                txtCtrl.Inlines.Add(new Run() { Text = "The total significant changes for each sector are:\n" });
                                foreach (string str in list)
                                {
                                    // The number is parsed as a character code, giving the same
                                    // bullet character that the HTML summary writes as an entity.
                                    // Each listed sector line is indented with it.
                                    txtCtrl.Inlines.Add(new Run() { Text = string.Format("  {0} ", ((char)int.Parse("9679")).ToString()) });
                                    txtCtrl.Inlines.Add(new Run() { Text = str + "\n" });
                                }
                            }
                        }
                        if (txtCtrl.Inlines.Count > 0)
                        {
                            txtCtrl.Inlines.Add(new Run() { Text = "\n" });
                        }
                        // When the chart is suppressed, the caller gets a new chartSeriesData
                        // instead of one holding the labels and values filled in above. Only the
                        // text explanation is kept.
                        if (!showGraph)
                        {
                            result = new chartSeriesData();
                        }
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one activitySummaryData per trade date, newest first. Each holds that date's
        /// HTML: a Trading section and a Non-Trade section with cash and trade-count columns, and
        /// New, Closed and Significantly Changed position lists. The method always appends at least
        /// one entry, so no matching rows still yields one entry with an empty date.
        /// </summary>
        public List<activitySummaryData> getSummaryActivity(string strDayRange)
        {
            List<activitySummaryData> result = new List<activitySummaryData>();

            using (var cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
            {
                if (cn == null)
                {
                    global.logError("getSummaryActivity:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false),true);
                    return result;
                }
                htmlBuilder bldr = new htmlBuilder();

                // Three columns, used by every table this method opens: a wide left-aligned label,
                // then right-aligned cash and trade-count columns.
                List<column> lstColumn = new List<column>();
                lstColumn.Add(new column(350, textAlignment.left));
                lstColumn.Add(new column(100, textAlignment.right));
                lstColumn.Add(new column(100, textAlignment.right));

                // strDayRange is a number of days counted back from today, using julian days. For
                // example, "7" keeps trade dates from 7 days ago through today. Sorting by date
                // descending, then by ID, keeps each date's rows together and fixes the order of
                // sections within a date. fractionalSuffix marks rows whose absolute number is
                // below 1.
                strSQL = @"
    select tradeDate, Category, round(cash, 0) as cash, number, section
    ,case when abs(number) < 1 then ' : fractional shares' else '' end as fractionalSuffix
    from activitySummary
    where julianDay(Date('now')) - julianDay(Date(tradeDate)) <= "+ sqlNumberValue(strDayRange) + @"
   order by Date(tradeDate) desc ,ID
    ";
                using (DataTable rst = globalHelper.getData(cn, strSQL))
                {
                    // The loop below runs one row behind. Each row's HTML is built into bldTrade
                    // and written out only when the next row arrives, or after the loop ends.
                    // Holding it back is what lets the last row of a trade or non-trade section be
                    // written in its bldTradeWithNumber form, followed by a subtotal. bld holds
                    // the current date's HTML, bldSection the current section, and iRows and
                    // subTotal count the section's rows and cash.
                    string strDate = "";
                    StringBuilder bld = new StringBuilder("");
                    StringBuilder bldSection = new StringBuilder("");
                    string strPriorSection = "";
                    int iRows = 0;
                    double subTotal = 0;
                    StringBuilder bldTrade = new StringBuilder("");
                    StringBuilder bldTradeWithNumber = new StringBuilder("");
                    string strSeeActivityTab = "<br/>\n<br/>\n" + bldr.div(null, bldr.style_font_small)
                          + "View individual transactions >" + bldr.divClose();
                    bool includeBullet = true;
                    if (globalHelper.tableHasData(rst))
                    {
                        foreach (DataRow row in rst.Rows)
                        {
                            string strTradeDate = globalHelper.getDBStringValue(row["tradeDate"]);
                            string strSection = globalHelper.getDBStringValue(row["section"]);
                            // A new section, or a new date, first flushes the held row and closes
                            // off the previous section. On the very first row the flush output
                            // goes into bld, and the bld.Clear below then discards it, because
                            // strDate is still empty.
                            if ((strSection != strPriorSection) || (strTradeDate != strDate))
                            { /* the section has changed and so we need to wrap the prior session, starting the next */
                                if ((strPriorSection == "trade") || (strPriorSection == "nontrade"))
                                {
                                    // iRows counts the rows of the section being closed, so a
                                    // subtotal appears only when the section had two or more rows.
                                    // For example, a Buy of -500 and a Sell of 800 give a subtotal
                                    // of 300.
                                    if (iRows > 1)
                                    { /* make sure that there are more than one row and need to display the subtotal row */
                                        bldSection.Append(bldTradeWithNumber);
                                        string colorAmount = bldr.amountColored(subTotal);
                                        bldSection.Append(bldr.field("   Subtotal", true) + bldr.field(colorAmount, false, true));
                                        bldSection.Append(bldr.field("", true) + bldr.field("", true));
                                    }
                                    else
                                    {
                                        bldSection.Append(bldTrade) ;
                                        bldSection.Append(bldr.field("", true) ?? "");
                                    }
                                }
                                else
                                {
                                    bldSection.Append(bldTrade);
                                    bld.Append(bldr.table(lstColumn) ?? "");
                                    bldSection.Append(bldr.field("", true) ?? "");
                                }
                                // A date change also closes the date's table and adds the link
                                // text to view individual transactions, before that date's HTML is
                                // emitted.
                                if (strTradeDate != strDate)
                                {
                                    bldSection.Append(bldr.field("", true) ?? "");
                                    bldSection.Append(bldr.tableClose());
                                    bldSection.Append(strSeeActivityTab);
                                }

                                bld.Append(bldSection);
                                iRows = 0;
                                // The finished HTML for the previous date is emitted only once a
                                // different date appears. The last date is emitted after the loop
                                // instead. Then a new date header, table and column headers start
                                // the next date's HTML.
                                if (strTradeDate != strDate)
                                {
                                    if (strDate != "")
                                    {
                                        bld.Append(bldr.tableClose() ?? "");
                                        result.Add(new activitySummaryData(bld.ToString(), strDate));
                                    }
                                    strDate = strTradeDate;
                                    bld.Clear();
                                    bld.Append(bldr.div(null, bldr.style_font_gridHeavy) + global.dbDateToPresentation(strTradeDate) + "<br/>\n" + bldr.divClose());
                                    bld.Append(bldr.table(lstColumn) ?? "");
                                    bld.Append(bldr.tableHeader("") + bldr.tableHeader("Cash") + bldr.tableHeader("# Trades"));
                                    includeBullet = true;
                                }

                                bldSection.Clear();

                                // Trading and Non-Trade stay inside the date's table. The three
                                // position sections close the table and use plain text headings,
                                // and they turn off the table-cell bullet for the rest of that
                                // date. An unknown section value is logged and gets no heading.
                                switch (strSection)
                                {
                                    case "trade":
                                        {
                                            bldSection.Append(bldr.field(bldr.bold("Trading"), true) ?? "");
                                            break;
                                        }

                                    case "nontrade":
                                        {
                                            bldSection.Append(bldr.field("", true) ?? "");
                                            bldSection.Append(bldr.field(bldr.bold("Non-Trade"), true) ?? "");
                                            break;
                                        }

                                    case "new":
                                        {
                                            bldSection.Append(bldr.tableClose());
                                            bldSection.Append("<br/>\nNew Positions<br/>\n");
                                            includeBullet = false;
                                            break;
                                        }

                                    case "closed":
                                        {
                                            bldSection.Append(bldr.tableClose());
                                            bldSection.Append("<br/>\nClosed Positions<br/>\n");
                                            includeBullet = false;
                                            break;
                                        }

                                    case "changed":
                                        {
                                            bldSection.Append(bldr.tableClose());
                                            bldSection.Append("<br/>\nPositions Significantly Changed<br/>\n");
                                            includeBullet = false;
                                            break;
                                        }

                                    default:
                                        {
                                            global.logError("the section value '" + strSection + "' is not supported",true);
                                            break;
                                        }
                                }
                                // Recording the section and zeroing the subtotal here is what
                                // makes the next row count as a continuation of this section, not
                                // as another change.
                                strPriorSection = strSection;
                                subTotal = 0;
                            }
                            else
                            {
                                bldSection.Append(bldTrade);
                            }
                            // A zero cash amount is shown as a plain "0" instead of going through
                            // amountColored. Every amount, zero or not, is added to the section
                            // subtotal.
                            double cash = globalHelper.getDBDoubleValue(row["cash"]);
                            string strCash = "0";
                            if (cash != 0)
                            {
                                strCash = bldr.amountColored(cash);
                            }
                            string strNumber = global.amountToString(globalHelper.getDBDoubleValue(row["number"]));
                            subTotal = subTotal + cash;
                            string strCategory = globalHelper.getDBStringValue(row["category"]);
                            bldTrade.Clear();
                            string strHTMLbullet = @"&nbsp;&nbsp;<span style=""font-size:12px"">&#9679;</span>&nbsp";
                            string strbullet = strHTMLbullet + strCategory;
                            // Closed positions are shown as bullet text with the fractional-shares
                            // suffix and no table cell. The other sections wrap the bullet text in
                            // a cell only while includeBullet is still true for the date.
                            if (strSection == "closed")
                            {
                                string fractionalSuffix = globalHelper.getDBStringValue(row["fractionalSuffix"]);
                                bldTrade.Append(strbullet +
                        fractionalSuffix);
                            }
                            else
                            {
                                if (includeBullet)
                                {
                                    bldTrade.Append(bldr.field(strbullet, true) ?? "");
                                }
                                else
                                {
                                    bldTrade.Append(strbullet ?? "");
                                }
                            }
                            // For trade and non-trade rows, two forms are kept. bldTrade is used
                            // when another row follows in the same section. bldTradeWithNumber
                            // passes extra arguments to field and is used only when the row is the
                            // last of a section that gets a subtotal.
                            if ((strSection == "trade") || (strSection == "nontrade"))
                            {
                                bldTradeWithNumber = new StringBuilder("");
                                bldTradeWithNumber.Append(bldTrade);
                                bldTradeWithNumber.Append(bldr.field(strCash, false, true, 1) ?? "");
                                bldTradeWithNumber.Append(bldr.field(strNumber, false, false, 2) ?? "");

                                bldTrade.Append(bldr.field(strCash) ?? "");
                                bldTrade.Append(bldr.field(strNumber) ?? "");
                            }
                            else
                            {
                                // A changed position gets its number appended in a small coloured
                                // span. Rows outside trade and non-trade end with a line break
                                // instead of table cells.
                                if (strSection == "changed")
                                {
                                    bldTrade.Append(" ");
                                    string colorAmount = bldr.amountColored(globalHelper.getDBDoubleValue(row["number"]), true);
                                    bldTrade.Append(bldr.span(bldr.style_font_small) + colorAmount + bldr.spanClose());
                                }
                                bldTrade.Append("<br/>\n");
                            }
                            iRows++;
                        }
                    }
                    // After the loop, the held last row is flushed by the same rules as a section
                    // change, except that the date's HTML is finished with the link text and
                    // bldr.endText, with no tableClose. That final block is then added under the
                    // last date seen.
                    if ((strPriorSection == "trade") || (strPriorSection == "nontrade"))
                    {
                        if (iRows > 1)
                        {
                            bldSection.Append(bldTradeWithNumber);
                            string colorAmount = bldr.amountColored(subTotal);
                            bldSection.Append(bldr.field(" Subtotal", true));
                            bldSection.Append(bldr.field(colorAmount) ?? "");
                            bldSection.Append(bldr.field("", true) + bldr.field("", true));
                        }
                        else
                        {
                            bldSection.Append(bldTrade);
                            bldSection.Append("<br/>\n");
                        }
                    }
                    else
                    {
                        bldSection.Append(bldTrade);
                        bldSection.Append("<br/>\n");
                    }

                    bldSection.Append("<br/>\n");
                    bldSection.Append(strSeeActivityTab);
                    bld.Append(bldSection);
                    bld.Append(bldr.endText());
                    result.Add(new activitySummaryData(bld.ToString(), strDate));
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns one grid row per activity on the given trade date, trades first, then ordered by
        /// type description and symbol. An empty string returns an empty list without opening the
        /// database.
        /// </summary>
        public List<activityGridColumnClass> getTradeDateActivity(string strTradeDateDate)
        {
            List<activityGridColumnClass> result = new List<activityGridColumnClass>();
            if (strTradeDateDate == "")
            {
                return result;
            }
            using (SQLiteConnection cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
            {
            if (cn == null)
            {
                global.logError("getTradeDateActivity:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false),true);
                return result;
            }
            // Date() is applied to both sides, so stored trade dates that carry a time still match
            // the given day. The two percentages are the quantity over the prior portfolio and
            // prior account quantities, rounded to two places. In SQLite a zero or NULL prior
            // quantity makes that percentage NULL.
            strSQL = "select act.symbolCusip || ' : ' || a.name as assetName " +
            ",act.quantity " +
            ",act.cash " +
            ",act.typeDescription" + ",ifnull(act.anaType,'') as positionEffect" +
            ", act.price " +
            ",act.assetID " +
            ",act.accountNumber || ' (' || act.accountName || ')' as account " +
            ",round(act.quantity /anaPriorQuantityPort * 100,2) as pctPortfolio" +
            "  ,round(act.quantity /anaPriorQuantity * 100,2) as pctAccount" +
            "  ,act.settlementDate " +
            ",act.transactionDescription " +
            ",act.anaIsTrade, act.anaEntirePortfolio" +
            " from activity act inner join asset a on act.assetID = a.ID where Date(act.tradeDate) = Date('" +
            sqlTextValue(strTradeDateDate) +
            "') order by act.anaIsTrade desc,act.typeDescription" +
            ",act.symbolCusip ";
            using (DataTable rst = globalHelper.getData(cn, strSQL))
            {
                if (globalHelper.tableHasData(rst))
                {
                    foreach (DataRow row in rst.Rows)
                    {
                        activityGridColumnClass col = new activityGridColumnClass();
                        col.assetName = globalHelper.getDBStringValue(row["assetName"]);
                        col.quantity = globalHelper.getDBDoubleValue(row["quantity"]);
                        col.cash = globalHelper.getDBDoubleValue(row["cash"]);
                        col.transactionType = globalHelper.getDBStringValue(row["typeDescription"]);
                        col.positionEffect = globalHelper.getDBStringValue(row["positionEffect"]);
                        col.account = globalHelper.getDBStringValue(row["account"]);
                        col.pctPortfolio = globalHelper.getDBDoubleValue(row["pctPortfolio"]);
                        col.pctAccount = globalHelper.getDBDoubleValue(row["pctAccount"]);
                        col.settlementDate = globalHelper.getDBStringValue(row["settlementDate"]);
                        col.transactionDescription = globalHelper.getDBStringValue(row["transactionDescription"]);
                        col.anaIsTrade = globalHelper.getDBIntValue(row["anaIsTrade"]);
                        col.anaEntirePortfolio = globalHelper.getDBIntValue(row["anaEntirePortfolio"]);
                        col.price = globalHelper.getDBDoubleValue(row["price"]);
                        col.assetID = globalHelper.getDBStringValue(row["assetID"]);
                        result.Add (col);
                    }
                }
                return result;
            }
            }
        }

        /// <summary>
        /// Returns at most one row: the total cash, rounded to whole units, for either trades or
        /// non-trades on the given date. intIsAnaTrade chooses which. A value of 1 is labelled
        /// 'Trade' and any other matching value 'Non-Trade'. When nothing matches, an error is
        /// logged and the list is returned empty.
        /// </summary>
        public List<activityGridColumnClass> getTradeDateActivitySummary(string strTradeDateDate, int intIsAnaTrade)
        {
            List<activityGridColumnClass> result = new List<activityGridColumnClass>();
            if (strTradeDateDate == "")
            {
                return result;
            }
            using (SQLiteConnection cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))

            {
            if (cn == null)
            {
                global.logError("getTradeDateActivitySummary:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false),true);
                return result;
            }
            // intIsAnaTrade is an int, so the interpolated filter can only ever hold an integer
            // literal. The date goes through sqlTextValue like the other text inputs.
            strSQL = "select round(sum(act.cash),0) as cash " +
            ",case when act.anaIsTrade = 1 then 'Trade'" +
            " else 'Non-Trade' end  as assetName " +
            "from activity act " +
            "where Date(act.tradeDate) = Date('" +
            sqlTextValue(strTradeDateDate) +
            "') " +
            $"   and act.anaisTrade = {intIsAnaTrade} " + "group by act.anaIsTrade";
            using (DataTable rst = globalHelper.getData(cn, strSQL))
            {
                if (globalHelper.tableHasData(rst))
                {
                    activityGridColumnClass col = new activityGridColumnClass();
                    col.assetName = globalHelper.getDBStringValue(rst.Rows[0]["assetName"]);
                    col.cash = globalHelper.getDBDoubleValue(rst.Rows[0]["cash"]);
                    result.Add(col);
                }
                else
                {
                    global.logError(String.Format("{0}:no summary record found for type:{1} for date:{2}","getTradeDateActivitySummary",intIsAnaTrade, strTradeDateDate),true);
                }
                return result;
            }
            }
        }

        /// <summary>
        /// Returns the distinct asset classes in alphabetical order, without '&lt;unknown&gt;' and
        /// 'Cash'. A NULL class is also left out, because NOT IN gives NULL for it. An empty result
        /// is logged as an error but still returned.
        /// </summary>
        public List<string> getAssetClass()
        {
            List<string> result = new List<string>();
            using (var cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
            {
                if (cn == null)
                {
                    global.logError("getAssetClass:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false), true);
                    return result;
                }
                strSQL = @"select distinct class from assetType where class not in ('<unknown>','Cash') order by class";
                using (DataTable rst = globalHelper.getData(cn, strSQL))
                {
                    if (globalHelper.tableHasData(rst))
                    {
                        foreach (DataRow row in rst.Rows)
                        {
                            result.Add(globalHelper.getDBStringValue(row["class"]));
                        }
                    }
                    if (result.Count < 1)
                    {
                        global.logError("getAssetClass:error retrieving the classes", true);
                    }
                        return result;
                }
            }
        }

        /// <summary>
        /// The match ignores case, so "equity" and "EQUITY" both give "Equities". Any other class
        /// is returned exactly as passed in, and a null class throws on ToUpper.
        /// </summary>
        public string assetClassPlural(string strClass)
        {
            switch (strClass.ToUpper())
            {
                case "EQUITY":
                    {
                        return "Equities";
                    }

                case "BOND":
                    {
                        return "Bonds";
                    }

                case "ALTERNATIVE":
                    {
                        return "Alternatives";
                    }

                default:
                    {
                        return strClass;
                    }
            }
        }

        /// <summary>
        /// Returns every benchmark name in alphabetical order. An empty table is logged as an
        /// error, and the empty list is returned to the caller.
        /// </summary>
        public List<string> getBenchmarkName()
        {
            List<string> result = new List<string>();
            using (var cn = globalHelper.getConnection(global.appDB.getDatabaseNameAndPath(false)))
            {
                if (cn == null)
                {
                    global.logError("getBenchmarkName:Unable to open db to " + global.appDB.getDatabaseNameAndPath(false), true);
                    return result;
                }
                strSQL = @"select name from benchmark order by name";
                using (DataTable rst = globalHelper.getData(cn, strSQL))
                {
                    if (globalHelper.tableHasData(rst))
                    {
                        foreach (DataRow row in rst.Rows)
                        {
                            result.Add(globalHelper.getDBStringValue(row["name"]));
                        }
                    }
                    if (result.Count < 1)
                    {
                        global.logError("getBenchmarkName:error retrieving the benchmarks", true);
                    }
                    return result;
                }
            }
        }
    }
}
