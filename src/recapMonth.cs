/*
 * Data holder for one month's recap text; strHighLow and strHtml start empty, and the other
 * strings start null.
 */
using System.Data.SQLite;

public class recapMonth
{
    private string _strHighLow = "";
    private string _html = "";

    public string strMonth { get; set; }
    public string strUpDown { get; set; }
    public string strYear { get; set; }
    public string strHighLow { get => _strHighLow; set => _strHighLow = value; }
    public string strHtml { get => _html; set => _html = value; }
}
