/*
 * Generates HTML report markup as string fragments that the caller joins in order, while the
 * instance tracks what is still open so later calls can continue or close it. A typical run calls
 * startText for styles, script and the body tag, then table with column definitions, tableHeader
 * for each heading cell, field for each data cell, and finally tableClose or endText, which close
 * any open row, table and div. tableHeader, newRow, field and columnStyle share and update the
 * current column index, the column list and the open-row and header flags. Colors and fonts come
 * from global settings, and segmentControl adds one radio-button switch per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Web;
using Caldelix;

class htmlBuilder
{
    /// <summary>
    /// Sort direction of a column, which tableHeader shows as an arrow after the heading text; a
    /// null state shows no arrow.
    /// </summary>
    public enum columnSortStateENUM
    {
        up,
        down
    };
    /// <summary>
    /// Per-column settings passed to table: size becomes the col width in pixels, alignment selects
    /// the CSS class for header and data cells, and sortState selects the heading arrow. The
    /// defaults give a 100px, left-aligned, unsorted column.
    /// </summary>
    public struct column
    {
        public int size;
        public textAlignment alignment;
        public columnSortStateENUM? sortState;
        public column(int _size = 100, textAlignment _alignment = textAlignment.left, columnSortStateENUM? _sortState = null)
        {
            size = _size;
            alignment = _alignment;
            sortState = _sortState;
        }
    }
    /// <summary>
    /// One segment of segmentControl: label is written into the segment's label element as given,
    /// and a non-null function becomes the radio input's onchange attribute.
    /// </summary>
    public struct segmentLabel
    {
        public string label;
        public string function;

        public segmentLabel(string _label, string _function)
        {
            label = _label;
            function = _function;
        }
    }
    /// <summary>
    /// Cell alignment, mapped onto the left, center and right CSS classes that startText defines.
    /// </summary>
    public enum textAlignment
    {
        left,
        right,
        center
    };
    /// <summary>
    /// Color choices for textColored; neutral leaves the text unstyled.
    /// </summary>
    public enum textColorENUM
    {
        red,
        green,
        blue,
        neutral
    };
    /// <summary>
    /// newLine pairs a br tag with a line break in the generated source.
    /// </summary>
    public const string newLine   = "<br/>\n";
    public const string space     = "&nbsp;";
    /// <summary>
    /// Indents with two non-breaking spaces and a 12px marker span, placed before list item text.
    /// </summary>
    public const string listPrefix = "&nbsp;&nbsp;<span style=\"font-size:12px\">&#9679;</span>&nbsp";

    /// <summary>
    /// Open-state flags for the one table, row and div this instance can have open at a time;
    /// tableClose and divClose reset them, and endText calls both.
    /// </summary>
    bool bRowOpen = false;
    bool bTableOpen = false;
    bool bTableHeaderOpen = false;
    /// <summary>
    /// Set per table by table(); it also turns on header-row coloring and row striping.
    /// </summary>
    bool bTableSortable = false;
    /// <summary>
    /// Striping parity, which newRow flips only for sortable tables.
    /// </summary>
    bool bTableAltRow = false;
    bool bDivisionOpen = false;
    bool bSegmentControlCreated = false;
    /// <summary>
    /// Index of the next cell in the current row. It is reset when a row starts and advanced by
    /// columnStyle for cells that have no explicit column index.
    /// </summary>
    int columnNumber = 0;

    /// <summary>
    /// Column definitions of the current table, replaced by table and read by columnStyle and
    /// columnSortIndicator.
    /// </summary>
    List<column> aryColumn = new List<column>();

    /// <summary>
    /// Color values are read from global when the instance is created, so later changes to those
    /// settings do not reach an existing builder.
    /// </summary>
    Color tableHeadingBackgroundcolorComponents = global.g_color_headingBackground;
    Color tableHeadingTextComponents = global.g_color_headingText;
    Color tableRowAltComponents = global.g_color_alternativeBackground;

    /// <summary>
    /// Empty until startText builds it; table and segmentControl embed it in their style
    /// attributes, so they pick up the text color only after startText has run.
    /// </summary>
    string style_font = "";
    public string style_font_small = "font-family:'Helvetica';font-size:10px;";
    public string style_font_gridBold = "font-family:'Helvetica';font-weight:600;font-size:14px;";
    public string style_font_gridHeavy = "font-family:'Helvetica';font-weight:900;font-size:18px;";
    /// <summary>
    /// Returns the head content plus the opening body tag, and sets style_font from the current
    /// text color. A non-empty strBodyStyle is appended after a semicolon to that same style, so it
    /// also reaches tables built later.
    /// </summary>
    public string startText(string strBodyStyle = "")
    {
        style_font = string.Format("font-family:'Helvetica';font-size:14px;color:rgb({0},{1},{2});", global.g_color_text .R, global.g_color_text .G, global.g_color_text .B);
        if (strBodyStyle != "")
        {
            style_font += ";" + strBodyStyle;
        }

        // The column classes here are the names columnStyle emits, and the Border variants add a
        // 1px bottom rule. showHide switches an element found by id between its default display
        // and none.
        string strIntro = @"
    <meta name = 'viewport' content='width=device-width, shrink-to-fit=YES'>
    <style>
    /* table related styles */
    
        .leftColumn {text-align:left;padding:0 15px}
        .centerColumn { text-align:center}
        .rightColumn  { text-align:right}
    /* WIN-DIF: additional classes */
        .leftColumnBorder {text-align:left;padding:0 15px;border-bottom-style: solid;border-bottom-width: 1px;}
        .centerColumnBorder { text-align:center;border-bottom-style: solid;border-bottom-width: 1px;}
        .rightColumnBorder  { text-align:right;border-bottom-style: solid;border-bottom-width: 1px;}
    a
    {
    color: inherit; /* blue colors for links too */
      text-decoration: inherit !important; /* no underline */
    }
    </style >
    <script type = 'text/javascript' >
    function showHide(theID, bvisible) {
      if (bvisible)
      {
        document.getElementById(theID).style.display = '';
      }
      else
      {
        document.getElementById(theID).style.display = 'none';
      }
    }; //showHideDiv
     </script>
     ";
        // The body tag carries style_font, so text with no style of its own inherits this color
        // and font.
        strIntro += "<body style=\"" + style_font + "\">";
        return strIntro;
    }
    /// <summary>
    /// Closes the table first, so an open row gets its closing tr before the table and body tags.
    /// Spans are not tracked and stay as the caller left them.
    /// </summary>
    public string endText()
    {
        string strExit = "";
        strExit += tableClose();
        strExit += divClose();
        strExit += "</body>";
        return strExit;
    }
    /// <summary>
    /// Text goes in without encoding; htmlSafeString is the encoding helper.
    /// </summary>
    public string bold(string theText)
    {
        return "<strong>" + theText + "</strong>";
    }
    /// <summary>
    /// Uses an inline style of weight 600 at 18px, not style_font_gridHeavy.
    /// </summary>
    public string heavy(string theText)
    {
        return "<span style=\"font-family:'Helvetica';font-weight:600;font-size:18px;\">" + theText + "</span>";
    }
    /// <summary>
    /// Green and red use the global green and red colors, and blue uses g_color_graphCompare.
    /// Neutral, or any other value, returns the text as is, with null turned into an empty string.
    /// </summary>
    public string textColored(string theText, textColorENUM theColor)
    {
        switch(theColor)
        {
            case textColorENUM.green:
                return string.Format("<span style=\"color:rgb({0},{1},{2})\">{3}</span>", global.g_color_green.R, global.g_color_green.G, global.g_color_green.B, theText);
            case textColorENUM.red:
                return string.Format("<span style=\"color:rgb({0},{1},{2})\">{3}</span>", global.g_color_red.R, global.g_color_red.G, global.g_color_red.B, theText);
            case textColorENUM.blue:
                return string.Format("<span style=\"color:rgb({0},{1},{2})\">{3}</span>", global.g_color_graphCompare.R, global.g_color_graphCompare.G, global.g_color_graphCompare.B, theText);
            case textColorENUM.neutral:
                return theText ?? "";
        }
        return theText ?? "";
    }
    /// <summary>
    /// Formats the value with global.percentToString or global.amountToString, then colors it by
    /// the sign that global.anyToDouble gives: positive is green and negative is red. Zero, or a
    /// value that does not convert (null), stays plain. Example: -3 gives the formatted amount
    /// inside a red span.
    /// </summary>
    public string amountColored(object amount, bool isPercent = false)
    {
        string strResult = "";
        if(isPercent)
        {
            strResult = global.percentToString(amount);
        }
        else
        {
            strResult = global.amountToString(amount);
        }

        double? dblAmount = global.anyToDouble(amount);
        if (dblAmount != null)
        {
            if (dblAmount > 0)
            {
                return string.Format("<span style=\"color:rgb({0},{1},{2})\">{3}</span>", global.g_color_green.R, global.g_color_green.G, global.g_color_green.B, strResult);
            }
            else if (dblAmount < 0)
            {
                return string.Format("<span style=\"color:rgb({0},{1},{2})\">{3}</span>", global.g_color_red.R, global.g_color_red.G, global.g_color_red.B, strResult);
            }
        }
        return strResult;
    }
    /// <summary>
    /// Produces a segment control with between 2 and 4 segments.<br/>
    /// "controlFunction" is an additional parameter that can be used to provide global J Script within a &lt;script&gt; element.<br/>
    /// Each segment's non-null "function" is run when that segment is selected.<br/>
    /// You can have one and only one of these segment controls per htmlBuilder instance.<br/>
    /// </summary>
    /// <param name="controlFunction">js global to the segment control</param>
    /// <param name="leftLabel">string label on the left side of the control</param>
    /// <param name="arySegment">any number of segment controls</param>
    public string segmentControl(string controlFunction, string leftLabel, List<segmentLabel> arySegment)
    {
        // Builds the styles, an optional script and a one-row table holding the radio inputs. On
        // rejection it logs through global.logError and returns empty text.
        StringBuilder strResult = new StringBuilder("");
        Color backGroundCol      = global.g_color_ctrlBackground;
        
        // The flag is set before the count is checked, so a call rejected for its segment count
        // still uses up this instance's single control.
        if(bSegmentControlCreated)
        {
            global.logError("htmlBuilder.segmentControl:a segmentControl has already been created for this htmlBuilder instance", true);
            return strResult.ToString();
        }
        bSegmentControlCreated = true;
        // The limit is 2 to 4 segments because the CSS below has slide offsets only for rad1 to
        // rad4.
        if(arySegment.Count > 4 || arySegment.Count < 2)
        {
            global.logError("htmlBuilder.segmentControl:a segmentControl can only have between 2 and 4 labels", true);
            return strResult.ToString();
        }
        // Create Style Section
        strResult.Append(@"
     <style>
    
    /* segment control styles */
    
    .segmentControl {
    border-radius: 25px;
    position: relative;
    background-color: rgb(238,238,239);
    z-index: 5;
    ");
        // Container width is 121px per segment, so 3 segments give 363px. It holds 120px labels
        // that overlap by 3px through their negative right margin.
        strResult.Append(string.Format(" width: {0}px;", arySegment.Count * 121));
        strResult.Append(@"
    }
    .segmentInput {
    display: none;
    }
    #segmentbckgrnd,
    .segmentLabel {
    width: 120px;
    height: 15px;
    text-align: center;
    display: inline-block;
    padding-top: 5px;
    padding-bottom: 3px;
    margin-right: -3px;
    z-index: 2;
    cursor: pointer;
    border-radius: 25px;
    font-family: 'Helvetica';
    font-size: 10px;
    ");
        strResult.Append(string.Format("color:rgb({0},{1},{2});", global.g_color_text.R, global.g_color_text.G, global.g_color_text.B));
        strResult.Append(@"
    }
    #segmentbckgrnd {
    ");
        // The moving highlight uses the global control background color, alpha included.
        strResult.Append(string.Format("background-color:rgba({0},{1},{2},{3});", backGroundCol.R,backGroundCol.G,backGroundCol.B,backGroundCol.A));
        // The checked radio moves #segmentbckgrnd through the general sibling selector to an
        // offset of 0, 120, 241 or 362px, and the checked label turns white. This works only
        // because the background div comes after all the inputs in the markup.
        strResult.Append(@"
   position: absolute;
    left: 0;
    top: 0;
    z-index: -1;
    }
    #rad1:checked ~ #segmentbckgrnd {
    transform: translateX(0);
    transition: transform 0.3s ease-in-out;
    }
    #rad2:checked ~ #segmentbckgrnd {
    transform: translateX(120px);
    transition: transform 0.3s ease-in-out;
    }
    #rad3:checked ~ #segmentbckgrnd {
    transform: translateX(241px);
    transition: transform 0.3s ease-in-out;
    }
    #rad4:checked ~ #segmentbckgrnd {
    transform: translateX(362px);
    transition: transform 0.3s ease-in-out;
    }
    input[type='radio']:checked + label{
    color: white;
    }
    </style>
    ");
        // create script section
        if(controlFunction != null)
        {
        // controlFunction is written verbatim into a script element, so functions it defines are
        // global and can be called from the segments' onchange handlers.
        strResult.Append(@"
    <script type = 'text/javascript' >
        " + controlFunction + @"
    </script>
    ");
        }


        // Create table structure
        strResult.Append("<table style=\"" + style_font + ";border-collapse: collapse;\">\n");
        // leftLabel goes unencoded into the first cell, and the control sits in the second.
        strResult.Append("<tr><td>" + leftLabel + "</td><td>");

        // Create the segment controls themselves
        strResult.Append("<div class='segmentControl'>\n");
        // A 1-based counter gives the ids rad1 to rad4, which match the CSS rules and the labels'
        // for attributes.
        int nCount = 0;
        foreach(segmentLabel k in arySegment)
        {
            nCount++;
            // Every input shares the name segmentButton, so the browser keeps exactly one of them
            // selected.
            strResult.Append(string.Format("<input class='segmentInput' id='rad{0}' type='radio' name='segmentButton' ", nCount));
            // The first segment starts selected, which places the highlight at offset 0.
            if(nCount == 1)
            {
                strResult.Append(" checked ");
                }
            if(k.function != null)
            {
                // function sits inside a double-quoted attribute, so any double quotes in it must
                // already be escaped.
                strResult.Append(" onchange=\"" + k.function + "\" >\n");
            }
            else
            {
                strResult.Append(" >\n");
            }
            strResult.Append(string.Format("<label class='segmentLabel' for='rad{0}'>{1}</label>\n", nCount, k.label));
        }
        // The background div is placed after every input so the sibling selectors can reach it.
        strResult.Append(@"
    <div id = 'segmentbckgrnd' ></div>
    </div></td></tr></table>
  ");
        return strResult.ToString();
    }

    /// <summary>
    /// Closes any div this builder left open before opening the new one, so its divs never nest.
    /// Both id and style are optional and are omitted when null.
    /// </summary>
    public string div(string id, string style = null)
    {
        StringBuilder strResult = new StringBuilder("");
        strResult.Append(divClose());
        strResult.Append("<div ");
        if (id != null)
        {
            strResult.Append(" id='" + id + "' ");
        }
        if (style != null)
        {
            strResult.Append(" style=\"" + style + "\" ");
        }
        bDivisionOpen = true;
        strResult.Append(">");
        return strResult.ToString();
    }
    public string divClose()
    {
        if(bDivisionOpen)
        {
            bDivisionOpen = false;
            return "</div>\n";
        }
        return "";
    }
    /// <summary>
    /// Also closes an open div first. The span itself is not tracked, so the caller must call
    /// spanClose, and endText will not close it.
    /// </summary>
    public string span(string style)
    {
        StringBuilder strResult = new StringBuilder("");
        strResult.Append(divClose());
        strResult.Append("<span ");
        strResult.Append(" style=\"" + style + "\" ");
        strResult.Append(">");
        return strResult.ToString();
    }
    public string spanClose()
    {
            return "</span>\n";
    }
    /// <summary>
    /// A table that is already open is closed first, including its open row. The column list and
    /// sortable flag then apply until the next table call, and the colgroup gives each column its
    /// size in pixels.
    /// </summary>
    public string table(List<column> columns, bool isTableSortable = false)
    {
        string strResult = "";
        if (bTableOpen == true)
        {
            strResult += tableClose();
        }
        strResult  += "<table style=\"" + style_font + ";border-collapse: collapse;\">\n";
        bTableOpen = true;
        aryColumn  = columns;
        bTableSortable = isTableSortable;
        strResult += "<colgroup>\n";
        foreach(column k in columns)
        {
            strResult += string.Format("<col style=\"width:{0}px\" />\n",k.size);
        }
        strResult += "</colgroup>\n";
        return strResult;
    }
    /// <summary>
    /// Returns the class attribute for a cell from its column's alignment and the border choice.
    /// With an explicit index it styles that column and leaves columnNumber alone; otherwise it
    /// uses columnNumber and then advances it. A table with no columns yields no class. Example:
    /// with 3 columns, a fourth automatic cell in one row logs an error and gets no class.
    /// </summary>
    private string columnStyle(bool hasBorder, int? intColumnParam = null)
    {
        string strResult = "";
        if (aryColumn.Count == 0)
        {
            return strResult;
        }
        if (intColumnParam == null && columnNumber + 1 > aryColumn.Count)
        {
            global.logError("htmlBuilder.columnStyle:a field has been generated beyond the number of columns for the table", true);
            return "";
        }
        int intLocalColumn = columnNumber;
        if (intColumnParam != null)
        {
            intLocalColumn = (int)intColumnParam;
        }
        if(hasBorder)
        {
            switch (aryColumn[intLocalColumn].alignment)
            {
                case textAlignment.center:
                    strResult = " class=\"centerColumnBorder\"";
                    break;
                case textAlignment.left:
                    strResult = " class=\"leftColumnBorder\"";
                    break;
                case textAlignment.right:
                    strResult = " class=\"rightColumnBorder\"";
                    break;
            }
        }
        else
        { 
            switch (aryColumn[intLocalColumn].alignment)
            {
                case textAlignment.center:
                    strResult = " class=\"centerColumn\"";
                    break;
                case textAlignment.left:
                    strResult = " class=\"leftColumn\"";
                    break;
                case textAlignment.right:
                    strResult = " class=\"rightColumn\"";
                    break;
             }
        }
        if (intColumnParam == null)
        {
            columnNumber++;
        }
        return strResult;
    }
    /// <summary>
    /// Markers appended after a sortable heading's text, each preceded by a non-breaking space.
    /// </summary>
    string ARROW_UP = "&nbsp;&#x25B2;";
    string ARROW_DOWN = "&nbsp;&#x25BC;";

    /// <summary>
    /// Reads columnNumber before columnStyle advances it, so the marker belongs to the heading
    /// being written. Past the last column, or with no sort state, it returns empty text.
    /// </summary>
    private string columnSortIndicator()
    {
        if(columnNumber < aryColumn.Count)
        {
            column k = aryColumn[columnNumber];
            if(k.sortState != null)
            {
                switch(aryColumn[columnNumber].sortState)
                {
                    case columnSortStateENUM.down:
                        return ARROW_DOWN;
                    case columnSortStateENUM.up:
                        return ARROW_UP;
                };
            }
        }
        return "";
   }
    /// <summary>
    /// The first heading written while no row is open starts the header row and marks it, so the
    /// next field starts a fresh row. A sortable table colors the header row with the heading
    /// colors and wraps each heading in a link.
    /// </summary>
    public string tableHeader(string theText)
    {
        StringBuilder strResult = new StringBuilder("");
        if (bTableOpen == false)
        {
            global.logError("HTMLBuilder.tableHeader:the field method was called for value " + theText + " before the table was created.", true);
            return "";
        }
        if(bRowOpen == false)
        {
            if(bTableSortable == true)
            {
                strResult.Append(string.Format("<tr style=\" background-color:rgba({0},{1},{2},{3});color:rgba({4},{5},{6},{7});font-family:'Helvetica';font-weight:900;font-size:14px;\">", tableHeadingBackgroundcolorComponents.R, tableHeadingBackgroundcolorComponents.G, tableHeadingBackgroundcolorComponents.B, tableHeadingBackgroundcolorComponents.A, tableHeadingTextComponents.R, tableHeadingTextComponents.G, tableHeadingTextComponents.B, tableHeadingTextComponents.A));
            }
            else
            {
                strResult.Append("<tr>");
            }
            columnNumber = 0;
            bRowOpen = true;
            bTableHeaderOpen = true;
        }
        string strArrow = columnSortIndicator();
        strResult.Append("<th " + columnStyle(false));
        if (bTableSortable == true)
        {
            // columnStyle has already advanced columnNumber, so columnNumber - 1 is this heading's
            // index; the first heading gets id and href HEADING_0.
            strResult.Append(string.Format(" id=\"HEADING_{0}\"><a href=\"HEADING_{1}\">{2}{3}</a></th>", columnNumber - 1, columnNumber - 1,bold(theText),strArrow));
        }
        else
        {
            strResult.Append(">" + bold(theText) + "</th>");
        }

        return strResult.ToString();
    }
    /// <summary>
    /// Sortable tables flip the stripe parity on every call, so their first row gets the
    /// alternative background, the second gets none, and so on. An explicit style overrides the
    /// stripe. An open row is closed in the same fragment, and the header flag is cleared.
    /// </summary>
    public string newRow(string style)
    {
        string strResult = "";
        string strStyle = style;
        if(bTableSortable == true)
        {
            bTableAltRow = !bTableAltRow;
        }
        if(strStyle == null && bTableAltRow == true)
        {
            strStyle = string.Format("background-color:rgba({0},{1},{2},{3});",tableRowAltComponents.R, tableRowAltComponents.G,tableRowAltComponents.B,tableRowAltComponents.A);
        }

        if (bTableOpen == false)
        {
            global.logError("HTMLBuilder.newRow:the newRow method was called before the table was created.", true);
            return "";
        }
        if (bRowOpen == false)
        {
            if (strStyle != null)
            {
                strResult = "<tr style=\"" + strStyle + "\">";
            }
            else
            {
                strResult = "<tr>";
            }
            bRowOpen = true;
            columnNumber = 0;
        }
        else
        {
            if (strStyle != null)
            {
                strResult = "</tr>\n<tr style=\"" + strStyle + "\">";
            }
            else
            {
                strResult = "</tr>\n<tr>";
            }
            bRowOpen = true;
            bTableHeaderOpen = false;
            columnNumber = 0;
        }
        return strResult;
    }
    public string field(string theText, bool newRecord = false, bool hasBorder = false, int? intColumnParam = null, bool bold = false)
    {
        string strResult = "";
        // The bold parameter hides the bold method, which is why this.bold is used here.
        if (bold) theText = this.bold(theText);
        if (bTableOpen == false)
        {
            global.logError("HTMLBuilder.field:the field method was called for value " + theText + " before the table was created.", true);
            return "";
        }
        // With no open row, newRow opens one.
        if (bRowOpen == false)
        {
            strResult = newRow(null);
            bRowOpen = true;
            columnNumber = 0;
        }
        else
        {
            // An open header row, or newRecord, ends the current row and starts another,
            // restarting the column count at 0. Example: after headings A and B, field("x") closes
            // the header row and writes x in column 0.
            if (newRecord == true || bTableHeaderOpen == true)
            {
                // newRow writes the closing tr for the open row.
                strResult = newRow(null);
                bRowOpen = true;
                bTableHeaderOpen = false;
                columnNumber = 0;
            }
        }
            // Cell text is inserted as given. An explicit intColumnParam styles that column
            // without moving the automatic count.
            strResult += "<td " + columnStyle(hasBorder, intColumnParam) + ">" + theText + "</td>";
        return strResult;
    }
    /// <summary>
    /// Closes the open row and then the table, writing each part only if it is open, so repeated
    /// calls return empty text.
    /// </summary>
    public string tableClose()
    {
        string strResult = "";
        if(bRowOpen == true)
        {
            bRowOpen = false;
            bTableHeaderOpen = false;
            strResult += "</tr>\n";
        }
        if(bTableOpen == true)
        {
            bTableOpen = false;
            strResult += "</table>\n";
        }
        return strResult;
    }
    /// <summary>
    /// Encodes characters such as &lt;, &gt; and &amp; through HttpUtility.HtmlEncode, while the
    /// other methods here insert text unencoded.
    /// </summary>
    public string htmlSafeString(string original)
    {
        return HttpUtility.HtmlEncode(original);
    }
}
