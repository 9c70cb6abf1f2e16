// Stand-in for Telerik UI for WPF: RadGridView, a WPF DataGrid showing its GridViewDataColumns,
// with the grid events the app handles and its export to Excel (ClosedXML) and PDF (PDFsharp).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Documents.Model
{
  // Left unset (0), a page is portrait.
  public enum PageOrientation { Landscape = 1 }
}

namespace Telerik.Windows.Controls.GridView
{
  /// <summary>
  /// These args carry no cells, while Telerik's carry the added and the removed cells.
  /// </summary>
  public class GridViewSelectedCellsChangedEventArgs : EventArgs
  {
    internal GridViewSelectedCellsChangedEventArgs() { }
  }
}

namespace Telerik.Windows.Controls
{
  public class RadGridView : DataGrid
  {
    public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;
    public new event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;
    public event EventHandler<EventArgs> DataLoaded;
    public event EventHandler<GridViewElementExportingToDocumentEventArgs> ElementExportingToDocument;

    // This grid has no grouping, so there is no group panel to show.
    public bool ShowGroupPanel { get; set; }

    public Visibility RowIndicatorVisibility
    {
      get => HeadersVisibility.HasFlag(DataGridHeadersVisibility.Row) ? Visibility.Visible : Visibility.Collapsed;
      set => HeadersVisibility = value == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column;
    }

    // Rows are never grouped here, so there is no group to expand.
    public void ExpandAllGroups() { }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);
      SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.AddedItems));
    }

    protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
    {
      base.OnSelectedCellsChanged(e);
      SelectedCellsChanged?.Invoke(this, new GridViewSelectedCellsChangedEventArgs());
    }

    // Generated columns are GridViewDataColumns too, so they show and export like declared ones.
    protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
    {
      base.OnAutoGeneratingColumn(e);
      e.Column = new GridViewDataColumn { Header = e.Column.Header, DataMemberBinding = new Binding(e.PropertyName) };
    }

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
      base.OnItemsSourceChanged(oldValue, newValue);
      DataLoaded?.Invoke(this, EventArgs.Empty);
    }

    public void ExportToXlsx(Stream stream, GridViewDocumentExportOptions options)
    {
      GridExportTable.WriteXlsx(new GridExportTable(this), stream, options);
    }

    public void ExportToPdf(Stream stream, GridViewPdfExportOptions options)
    {
      GridExportTable.WritePdf(new GridExportTable(this), stream, options);
    }

    /// <summary>
    /// This event is raised for data cells only, each time with Element Record and the row's item;
    /// headers raise none. Of what a handler can style in Telerik, only the cell's Background is
    /// read here.
    /// </summary>
    internal GridViewElementExportingToDocumentEventArgs raiseExporting(ExportElement element, object item)
    {
      if (ElementExportingToDocument == null) return null;
      var args = new GridViewElementExportingToDocumentEventArgs(element, item);
      ElementExportingToDocument(this, args);
      return args;
    }
  }

  public class GridViewDataColumn : DataGridTextColumn
  {
    private Binding _dataMemberBinding;
    private string _dataFormatString;

    public Binding DataMemberBinding { get => _dataMemberBinding; set { _dataMemberBinding = value; updateBinding(); } }

    // A composite format with one item, e.g. "{0:N2}".
    public string DataFormatString { get => _dataFormatString; set { _dataFormatString = value; updateBinding(); } }

    private void updateBinding()
    {
      if (_dataMemberBinding == null) { Binding = null; return; }
      Binding = new Binding
      {
        Path = _dataMemberBinding.Path,
        Mode = _dataMemberBinding.Mode,
        Converter = _dataMemberBinding.Converter,
        ConverterParameter = _dataMemberBinding.ConverterParameter,
        StringFormat = string.IsNullOrEmpty(_dataFormatString) ? _dataMemberBinding.StringFormat : _dataFormatString,
      };
    }

    // The cell text as the grid shows it: the member the binding's path names, formatted.
    internal string exportText(object item)
    {
      object value = item;
      foreach (string name in (_dataMemberBinding?.Path?.Path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
        value = value?.GetType().GetProperty(name)?.GetValue(value);
      if (value == null) return "";
      return string.IsNullOrEmpty(_dataFormatString)
        ? Convert.ToString(value, CultureInfo.CurrentCulture)
        : string.Format(CultureInfo.CurrentCulture, _dataFormatString, value);
    }
  }

  /// <summary>
  /// Only the added items are passed on. Telerik's args also carry the removed ones, which this
  /// stub drops from the DataGrid event.
  /// </summary>
  public class SelectionChangeEventArgs : EventArgs
  {
    internal SelectionChangeEventArgs(IList addedItems) { AddedItems = addedItems; }
    public IList AddedItems { get; }
  }

  public class GridViewDocumentExportOptions
  {
    public bool ShowColumnHeaders { get; set; } = true;
    // The grid has no footers and no groups, so these change nothing.
    public bool ShowColumnFooters { get; set; }
    public bool ShowGroupFooters { get; set; }
    public bool AutoFitColumnsWidth { get; set; }
  }

  public class GridViewPdfExportOptions : GridViewDocumentExportOptions
  {
    public Telerik.Windows.Documents.Model.PageOrientation PageOrientation { get; set; }
  }

  public enum ExportElement { Record }

  public class GridViewElementExportingToDocumentEventArgs : EventArgs
  {
    internal GridViewElementExportingToDocumentEventArgs(ExportElement element, object item)
    {
      Element = element;
      Context = new GridViewExportContext { Current = item };
    }
    public ExportElement Element { get; }
    public GridViewExportContext Context { get; }
    public GridViewExportCell Cell { get; } = new GridViewExportCell();
  }

  public class GridViewExportContext
  {
    public object Current { get; internal set; }
  }

  public class GridViewExportCell
  {
    public System.Drawing.Color? Background { get; set; }
  }

  // The grid's visible data columns and rows as exported text, with each cell's background as
  // set by ElementExportingToDocument (raised once per data cell).
  internal class GridExportTable
  {
    internal class Record
    {
      public string[] Text;
      public System.Drawing.Color?[] Background;
    }

    public List<string> Headers { get; }
    public List<Record> Rows { get; } = new List<Record>();

    public GridExportTable(RadGridView grid)
    {
      var columns = grid.Columns.OfType<GridViewDataColumn>()
        .Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
      Headers = columns.Select(c => Convert.ToString(c.Header, CultureInfo.CurrentCulture) ?? "").ToList();
      foreach (object item in grid.Items)
      {
        if (item == CollectionView.NewItemPlaceholder) continue;
        var record = new Record { Text = new string[columns.Count], Background = new System.Drawing.Color?[columns.Count] };
        for (int c = 0; c < columns.Count; c++)
        {
          record.Text[c] = columns[c].exportText(item);
          record.Background[c] = grid.raiseExporting(ExportElement.Record, item)?.Cell.Background;
        }
        Rows.Add(record);
      }
    }

    public static void WriteXlsx(GridExportTable table, Stream stream, GridViewDocumentExportOptions options)
    {
      using (var workbook = new XLWorkbook())
      {
        var sheet = workbook.Worksheets.Add("Sheet1");
        int row = 1;
        if (options.ShowColumnHeaders)
        {
          for (int c = 0; c < table.Headers.Count; c++)
            sheet.Cell(row, c + 1).Value = table.Headers[c];
          sheet.Row(row).Style.Font.Bold = true;
          row++;
        }
        foreach (var record in table.Rows)
        {
          for (int c = 0; c < record.Text.Length; c++)
          {
            var cell = sheet.Cell(row, c + 1);
            cell.Value = record.Text[c];
            if (record.Background[c] is System.Drawing.Color background)
              cell.Style.Fill.BackgroundColor = XLColor.FromColor(background);
          }
          row++;
        }
        if (options.AutoFitColumnsWidth)
          sheet.Columns().AdjustToContents();
        workbook.SaveAs(stream);
      }
    }

    static GridExportTable()
    {
      // PDFsharp finds no fonts by itself; on Windows it may use the system's.
      if (OperatingSystem.IsWindows() && GlobalFontSettings.FontResolver == null)
        GlobalFontSettings.UseWindowsFontsUnderWindows = true;
    }

    // One table over as many pages as it needs, the header row repeated on each page.
    public static void WritePdf(GridExportTable table, Stream stream, GridViewPdfExportOptions options)
    {
      // The PDF takes nothing from the grid's look. Cells use Arial 8 on fixed margins with light
      // gray borders, and text wider than its cell is clipped at the cell's edge.
      const double margin = 36, padding = 3;
      var font = new XFont("Arial", 8);
      var fontBold = new XFont("Arial", 8, XFontStyleEx.Bold);
      double rowHeight = font.GetHeight() + 2 * padding;
      int columnCount = table.Headers.Count;

      using (var document = new PdfDocument())
      {
        PdfPage page = null;
        XGraphics gfx = null;
        double y = 0, pageWidth = 0, pageBottom = 0;
        double[] widths = null;

        void drawRow(string[] text, System.Drawing.Color?[] background, XFont rowFont, XBrush rowFill)
        {
          double x = margin;
          for (int c = 0; c < columnCount; c++)
          {
            var rect = new XRect(x, y, widths[c], rowHeight);
            XBrush fill = background?[c] is System.Drawing.Color color ? new XSolidBrush(XColor.FromArgb(color.ToArgb())) : rowFill;
            if (fill != null) gfx.DrawRectangle(fill, rect);
            gfx.DrawRectangle(XPens.LightGray, rect);
            var state = gfx.Save();
            gfx.IntersectClip(rect);
            gfx.DrawString(text[c], rowFont, XBrushes.Black, new XRect(x + padding, y + padding, widths[c] - 2 * padding, rowHeight - 2 * padding), XStringFormats.TopLeft);
            gfx.Restore(state);
            x += widths[c];
          }
          y += rowHeight;
        }

        void newPage()
        {
          gfx?.Dispose();
          page = document.AddPage();
          if (options.PageOrientation == Telerik.Windows.Documents.Model.PageOrientation.Landscape)
            page.Orientation = PdfSharp.PageOrientation.Landscape;
          gfx = XGraphics.FromPdfPage(page);
          pageWidth = gfx.PageSize.Width;
          pageBottom = gfx.PageSize.Height - margin;
          y = margin;
          if (widths == null)
            widths = columnWidths(table, gfx, font, fontBold, pageWidth - 2 * margin, padding, options.AutoFitColumnsWidth);
          if (options.ShowColumnHeaders)
            drawRow(table.Headers.ToArray(), null, fontBold, XBrushes.Gainsboro);
        }

        newPage();
        foreach (var record in table.Rows)
        {
          if (y + rowHeight > pageBottom) newPage();
          drawRow(record.Text, record.Background, font, null);
        }
        gfx.Dispose();
        document.Save(stream, false);
      }
    }

    // Equal widths, or (auto-fit) each column as wide as its widest text; either way scaled
    // down to the page's width when wider.
    private static double[] columnWidths(GridExportTable table, XGraphics gfx, XFont font, XFont fontBold, double available, double padding, bool autoFit)
    {
      int count = table.Headers.Count;
      var widths = new double[count];
      for (int c = 0; c < count; c++)
      {
        if (!autoFit) { widths[c] = available / Math.Max(count, 1); continue; }
        double widest = gfx.MeasureString(table.Headers[c], fontBold).Width;
        foreach (var record in table.Rows)
          widest = Math.Max(widest, gfx.MeasureString(record.Text[c], font).Width);
        widths[c] = widest + 2 * padding;
      }
      double total = widths.Sum();
      if (total > available)
        for (int c = 0; c < count; c++) widths[c] *= available / total;
      return widths;
    }
  }
}
