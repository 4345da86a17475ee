// Stand-in for Microsoft.Office.Interop.Excel: only the members the account import calls,
// reading the workbook file (.xlsx or .xls) through NPOI.
using System;
using System.IO;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public class Application
    {
        readonly Workbooks workbooks = new Workbooks();
        public Workbooks Workbooks { get { return workbooks; } }
        /// <summary>
        /// Does nothing in this stub, whereas Excel's Quit closes the Excel application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>Opens the workbook file; the other arguments are Excel's options and change nothing here.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            using (FileStream file = File.OpenRead(Filename))
                return new Workbook(WorkbookFactory.Create(file));
        }
    }

    public class Workbook
    {
        readonly IWorkbook book;
        internal Workbook(IWorkbook book) { this.book = book; }
        public Sheets Sheets { get { return new Sheets(book); } }
        /// <summary>
        /// SaveChanges and the other arguments are ignored and nothing is written back to the file,
        /// unlike Excel, which saves the workbook when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { book.Close(); }
    }

    /// <summary>The workbook's sheets, numbered from 1.</summary>
    public class Sheets
    {
        readonly IWorkbook book;
        internal Sheets(IWorkbook book) { this.book = book; }
        public object this[int index] { get { return new Worksheet(book.GetSheetAt(index - 1)); } }
    }

    public class Worksheet
    {
        readonly ISheet sheet;
        internal Worksheet(ISheet sheet) { this.sheet = sheet; }

        /// <summary>The range from A1 to the last used row and column.</summary>
        public Range UsedRange
        {
            get
            {
                int columns = 0;
                for (int r = 0; r <= sheet.LastRowNum; r++)
                    if (sheet.GetRow(r) != null)
                        columns = Math.Max(columns, sheet.GetRow(r).LastCellNum);
                return new Range(sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1, columns, null);
            }
        }

        public Cells Cells { get { return new Cells(sheet); } }
    }

    /// <summary>The cells by row and column, numbered from 1.</summary>
    public class Cells
    {
        readonly ISheet sheet;
        internal Cells(ISheet sheet) { this.sheet = sheet; }

        public object this[int row, int column]
        {
            get
            {
                IRow r = sheet.GetRow(row - 1);
                ICell cell = r == null ? null : r.GetCell(column - 1);
                return new Range(1, 1, cell == null ? null : Value(cell));
            }
        }

        static object Value(ICell cell)
        {
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.String: return cell.StringCellValue;
                // In this stub a date cell comes back as its number and an error cell as null,
                // whereas Excel's Value gives a DateTime and an error code.
                default: return null;
            }
        }
    }

    public class Range
    {
        internal Range(int rows, int columns, object value) { Rows = new Counted(rows); Columns = new Counted(columns); Value = value; }
        public Counted Rows { get; private set; }
        public Counted Columns { get; private set; }
        public object Value { get; private set; }
    }

    public class Counted
    {
        internal Counted(int count) { Count = count; }
        public int Count { get; private set; }
    }
}
