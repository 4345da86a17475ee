// Stand-in for Microsoft.Office.Interop.Excel: only the members the account import calls.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public class Application
    {
        readonly Workbooks workbooks = new Workbooks();
        public Workbooks Workbooks { get { return workbooks; } }
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            throw new NotImplementedException();
        }
    }

    public class Workbook
    {
        public Sheets Sheets { get; private set; }
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        public object this[int index] { get { throw new NotImplementedException(); } }
    }

    public class Worksheet
    {
        public Range UsedRange { get; private set; }
        public Cells Cells { get; private set; }
    }

    public class Cells
    {
        public object this[int row, int column] { get { throw new NotImplementedException(); } }
    }

    public class Range
    {
        public Counted Rows { get; private set; }
        public Counted Columns { get; private set; }
        public object Value { get; private set; }
    }

    public class Counted
    {
        public int Count { get; private set; }
    }
}
