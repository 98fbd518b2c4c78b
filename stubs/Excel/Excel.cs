// Stand-in for Microsoft.Office.Interop.Excel (no COM and no Excel on this machine): only the
// members TransactionForm calls, writing a real .xlsx through ClosedXML.
using System.Drawing;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10 }

    public enum XlHAlign { xlHAlignLeft = -4131 }

    public class Application
    {
        XLWorkbook workbook;

        public Workbooks Workbooks { get { return new Workbooks(this); } }

        public object ActiveSheet { get; private set; }

        internal void Add()
        {
            workbook = new XLWorkbook();
            ActiveSheet = new Worksheet(workbook.AddWorksheet("Лист1"));
        }

        public void Quit()
        {
            workbook.Dispose();
        }
    }

    public class Workbooks
    {
        readonly Application application;

        internal Workbooks(Application application) { this.application = application; }

        /// <summary>
        /// The template argument is ignored and each Add replaces the single workbook, where
        /// Excel's Workbooks.Add bases a new workbook on the template and keeps earlier ones open.
        /// </summary>
        public void Add(object template) { application.Add(); }
    }

    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet) { this.sheet = sheet; }

        public Range Cells { get { return new Range(sheet, null); } }

        public void SaveAs(string filename) { sheet.Workbook.SaveAs(filename); }
    }

    /// <summary>
    /// Cells[row, column] (column a number or a letter) is one cell, returned as dynamic as the
    /// embedded interop types do; setting it sets the cell's value.
    /// </summary>
    public class Range
    {
        readonly IXLWorksheet sheet;
        readonly IXLCell cell;

        internal Range(IXLWorksheet sheet, IXLCell cell) { this.sheet = sheet; this.cell = cell; }

        public dynamic this[object row, object column]
        {
            get { return new Range(sheet, Cell(row, column)); }
            set { Cell(row, column).Value = value; }
        }

        IXLCell Cell(object row, object column)
        {
            return column is string ? sheet.Cell((int)row, (string)column) : sheet.Cell((int)row, (int)column);
        }

        public Interior Interior { get { return new Interior(cell); } }

        public Borders Borders { get { return new Borders(cell); } }

        public Column EntireColumn { get { return new Column(cell.WorksheetColumn()); } }

        public Style Style { get { return new Style(cell); } }
    }

    public class Interior
    {
        readonly IXLCell cell;

        internal Interior(IXLCell cell) { this.cell = cell; }

        public Color Color { set { cell.Style.Fill.BackgroundColor = XLColor.FromColor(value); } }
    }

    public class Borders
    {
        readonly IXLCell cell;

        internal Borders(IXLCell cell) { this.cell = cell; }

        public Border this[XlBordersIndex index] { get { return new Border(cell.Style.Border, index); } }
    }

    public class Border
    {
        readonly IXLBorder border;
        readonly XlBordersIndex index;

        internal Border(IXLBorder border, XlBordersIndex index) { this.border = border; this.index = index; }

        public Color Color
        {
            set
            {
                XLColor color = XLColor.FromColor(value);
                switch (index)
                {
                    case XlBordersIndex.xlEdgeLeft: border.SetLeftBorder(XLBorderStyleValues.Thin).Border.SetLeftBorderColor(color); break;
                    case XlBordersIndex.xlEdgeTop: border.SetTopBorder(XLBorderStyleValues.Thin).Border.SetTopBorderColor(color); break;
                    case XlBordersIndex.xlEdgeBottom: border.SetBottomBorder(XLBorderStyleValues.Thin).Border.SetBottomBorderColor(color); break;
                    default: border.SetRightBorder(XLBorderStyleValues.Thin).Border.SetRightBorderColor(color); break;
                }
            }
        }
    }

    public class Column
    {
        readonly IXLColumn column;

        internal Column(IXLColumn column) { this.column = column; }

        public double ColumnWidth { set { column.Width = value; } }
    }

    public class Style
    {
        readonly IXLCell cell;

        internal Style(IXLCell cell) { this.cell = cell; }

        /// <summary>
        /// The assigned value is ignored and the cell is always left-aligned, where Excel applies
        /// the alignment given.
        /// </summary>
        public XlHAlign HorizontalAlignment { set { cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left; } }
    }
}
