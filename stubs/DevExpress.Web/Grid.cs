// Stand-in for the DevExpress grid (ASPxGridView), its columns, toolbars, summaries, event
// arguments and exporter: only the members this application calls or its markup sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    /// <summary>
    /// Imitates the DevExpress grid with ordinary server postbacks. ASPxGridView selects its rows
    /// once per request, from DataSource or from the data source control named by DataSourceID. It
    /// renders them as an HTML table with toolbar buttons, a hidden focused-row field and summary
    /// spans, and turns each postback argument of the form kind|value into the matching command or
    /// event. Column visibility, read-only flags and toolbar item state are restored from view
    /// state by position, so the columns and items must be declared in the same order on every
    /// request. ASPxGridViewExporter takes the grid's visible columns and display texts and sends
    /// them as an XLS, XLSX or PDF download that ends the response.
    /// </summary>
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);
    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);
    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);
    public delegate void ASPxGridViewDetailRowButtonEventHandler(object sender, ASPxGridViewDetailRowButtonEventArgs e);
    public delegate void ASPxGridToolbarItemClickEventHandler(object source, ASPxGridToolbarItemClickEventArgs e);

    public enum GridViewDetailRowButtonState { Default, Visible, Hidden }

    public class GridViewColumn
    {
        readonly GridViewEditFormSettings editFormSettings = new GridViewEditFormSettings();
        public GridViewColumn() { Visible = true; }
        public GridViewEditFormSettings EditFormSettings { get { return editFormSettings; } }
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
    }

    public class GridViewEditFormSettings
    {
        public GridViewEditFormSettings() { Visible = true; }
        public bool Visible { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }
    public class GridViewDataDateColumn : GridViewDataColumn { }
    public class GridViewDataSpinEditColumn : GridViewDataColumn { }
    public class GridViewDataCheckColumn : GridViewDataColumn { }

    public class ComboBoxProperties
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public string DropDownStyle { get; set; }
        [TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; }
        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
    }

    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        readonly ComboBoxProperties properties = new ComboBoxProperties();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox { get { return properties; } }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string name]
        {
            get { return Find(c => c.Name == name || (c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == name)); }
        }
    }

    public class ASPxSummaryItem
    {
        public string FieldName { get; set; }
        public string Tag { get; set; }
        public string SummaryType { get; set; }
    }

    public class ASPxSummaryItemCollection : List<ASPxSummaryItem> { }

    public class GridViewToolbarItem : MenuItem
    {
        public string Command { get; set; }
    }

    public class GridViewToolbarItemCollection : List<GridViewToolbarItem>
    {
        public GridViewToolbarItem FindByName(string name) { return Find(i => i.Name == name); }
    }

    public class GridViewToolbar
    {
        public string Name { get; set; }
        readonly GridViewToolbarItemCollection items = new GridViewToolbarItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewToolbarItemCollection Items { get { return items; } }
    }

    public class GridViewToolbarCollection : List<GridViewToolbar>
    {
        public GridViewToolbar FindByName(string name) { return Find(t => t.Name == name); }
    }

    public class GridViewTemplates
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer))]
        public ITemplate DetailRow { get; set; }
    }

    public class GridViewDetailRowTemplateContainer : Control, INamingContainer
    {
        public GridViewDetailRowTemplateContainer(object keyValue) { KeyValue = keyValue; }
        public object KeyValue { get; private set; }
    }

    public class GridViewDetailRows
    {
        readonly List<string> expanded;
        internal GridViewDetailRows(List<string> expanded) { this.expanded = expanded; }
        public void CollapseAllRows() { expanded.Clear(); }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn column, int visibleIndex, object value) { Column = column; VisibleIndex = visibleIndex; Value = value; }
        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }
    }

    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, int visibleIndex, ASPxEditBase editor, object keyValue, object value) { Column = column; VisibleIndex = visibleIndex; Editor = editor; KeyValue = keyValue; Value = value; }
        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        public ASPxEditBase Editor { get; private set; }
        public object KeyValue { get; private set; }
        public object Value { get; private set; }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        public ASPxGridViewTableRowEventArgs(int visibleIndex, object keyValue) { VisibleIndex = visibleIndex; KeyValue = keyValue; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }
    }

    public class ASPxGridViewDetailRowButtonEventArgs : EventArgs
    {
        public ASPxGridViewDetailRowButtonEventArgs(int visibleIndex, object keyValue) { VisibleIndex = visibleIndex; KeyValue = keyValue; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }
        public GridViewDetailRowButtonState ButtonState { get; set; }
    }

    public delegate void ASPxGridViewToolbarItemClickEventHandler(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e);

    public class ASPxGridToolbarItemClickEventArgs : EventArgs
    {
        public ASPxGridToolbarItemClickEventArgs(GridViewToolbarItem item) { Item = item; }
        public GridViewToolbarItem Item { get; private set; }
    }

    /// <summary>
    /// The grid: rows from DataSource or DataSourceID, a focused row the user picks (kept in a
    /// hidden field), toolbars, and the server events DevExpress raises on callbacks, raised here
    /// by postbacks whose argument names the event (toolbar|Name, cb|parameter).
    /// </summary>
    public partial class ASPxGridView : ASPxWebControl, IPostBackEventHandler, IPostBackDataHandler, INamingContainer
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly GridViewToolbarCollection toolbars = new GridViewToolbarCollection();
        readonly ASPxSummaryItemCollection totalSummary = new ASPxSummaryItemCollection();
        readonly GridViewTemplates templates = new GridViewTemplates();
        readonly GridViewDetailRows detailRows;
        DataView rows;
        bool raised;

        public ASPxGridView() { FocusedRowIndex = -1; detailRows = new GridViewDetailRows(expanded); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewToolbarCollection Toolbars { get { return toolbars; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxSummaryItemCollection TotalSummary { get { return totalSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates { get { return templates; } }
        public GridViewDetailRows DetailRows { get { return detailRows; } }

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }
        public int FocusedRowIndex { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// In this stub, PageCount is fixed at 1 and PageIndex selects no rows, so every row is
        /// rendered. In DevExpress, the pager splits the rows into pages of the pager's page size.
        /// </summary>
        public int PageCount { get { return 1; } }
        public int VisibleRowCount { get { return Rows.Count; } }
        /// <summary>
        /// In this stub, IsCallback turns true only once a postback event has been raised on this
        /// grid during the request. In DevExpress, it tells whether the current request is a
        /// callback of the grid.
        /// </summary>
        public bool IsCallback { get { return raised; } }
        public bool IsEditing { get { return editing; } }

        /// <summary>The bound rows, selected from the data source (after DataBinding) the first time they are asked for in a request.</summary>
        protected DataView Rows
        {
            get
            {
                if (rows == null)
                {
                    OnDataBinding(EventArgs.Empty);
                    if (BeforePerformDataSelect != null)
                        BeforePerformDataSelect(this, EventArgs.Empty);
                    object source = DataSource;
                    if (source == null && !string.IsNullOrEmpty(DataSourceID))
                    {
                        IDataSource ds = (IDataSource)NamingContainer.FindControl(DataSourceID);
                        ds.GetView("").Select(DataSourceSelectArguments.Empty, data => source = data);
                    }
                    if (source is DataTable)
                        source = ((DataTable)source).DefaultView;
                    rows = source as DataView ?? new DataTable().DefaultView;
                }
                return rows;
            }
        }

        /// <summary>Selects the rows again (raising DataBinding) when they are next asked for.</summary>
        public override void DataBind()
        {
            rows = null;
        }

        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            if (visibleIndex < 0 || visibleIndex >= Rows.Count)
                return null;
            DataRowView row = Rows[visibleIndex];
            if (fieldNames.Length == 1)
                return row[fieldNames[0]];
            return Array.ConvertAll(fieldNames, f => row[f]);
        }

        public object GetRowValuesByKeyValue(object keyValue, params string[] fieldNames)
        {
            return GetRowValues(IndexOfKey(keyValue), fieldNames);
        }
        /// <summary>The key of the master row whose detail row holds this grid.</summary>
        public object GetMasterRowKeyValue()
        {
            for (Control c = Parent; c != null; c = c.Parent)
                if (c is GridViewDetailRowTemplateContainer)
                    return ((GridViewDetailRowTemplateContainer)c).KeyValue;
            return null;
        }
        /// <summary>The summary of the item's field over the bound rows (Sum, Count, Min, Max or Average).</summary>
        public object GetTotalSummaryValue(ASPxSummaryItem item)
        {
            List<double> values = new List<double>();
            for (int i = 0; i < Rows.Count; i++)
                if (!(Rows[i][item.FieldName] is DBNull))
                    values.Add(Convert.ToDouble(Rows[i][item.FieldName]));
            switch (item.SummaryType)
            {
                case "Count": return values.Count;
                case "Min": return values.Count == 0 ? 0 : values.Min();
                case "Max": return values.Count == 0 ? 0 : values.Max();
                case "Average": return values.Count == 0 ? 0 : values.Average();
                default: return values.Sum();
            }
        }

        public event ASPxGridViewToolbarItemClickEventHandler ToolbarItemClick;
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event ASPxDataDeletingEventHandler RowDeleting;
        public event ASPxDataDeletedEventHandler RowDeleted;
        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event ASPxDataValidationEventHandler RowValidating;
        public event ASPxDataInitNewRowEventHandler InitNewRow;
        public event ASPxDataBatchUpdateEventHandler BatchUpdate;
        public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event ASPxGridViewEditorEventHandler CellEditorInitialize;
        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;
        public event ASPxGridViewDetailRowButtonEventHandler DetailRowGetButtonVisibility;
        public event EventHandler BeforePerformDataSelect;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            int index;
            if (int.TryParse(postCollection[UniqueID + "$FR"], out index))
                FocusedRowIndex = index;
            if (editing)
                CreateEditors(postCollection);
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        public void RaisePostBackEvent(string eventArgument)
        {
            raised = true;
            int bar = eventArgument.IndexOf('|');
            string kind = bar < 0 ? eventArgument : eventArgument.Substring(0, bar), value = bar < 0 ? "" : eventArgument.Substring(bar + 1);
            if (kind == "toolbar")
            {
                GridViewToolbarItem item = ToolbarItems.Find(i => i.Name == value);
                if (item != null && item.Command == "Delete")
                    DeleteRow(FocusedRowIndex);
                else if (item != null && item.Command == "New")
                    AddNewRow();
                else if (item != null && item.Command == "Edit")
                    StartEdit(FocusedRowIndex);
                else if (item != null && ToolbarItemClick != null)
                    ToolbarItemClick(this, new ASPxGridViewToolbarItemClickEventArgs(item));
            }
            else if (kind == "update")
                UpdateEdit();
            else if (kind == "batch")
                BatchUpdateRows();
            else if (kind == "cancel")
                CancelEdit();
            else if (kind == "detail")
                ToggleDetailRow(value);
            else if (kind == "cb" && CustomCallback != null)
                CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(value));
        }

        /// <summary>Raises RowDeleting for the row; unless cancelled, the data source deletes it. Then RowDeleted, and the rows are selected again.</summary>
        public void DeleteRow(int visibleIndex)
        {
            if (visibleIndex < 0 || visibleIndex >= Rows.Count)
                return;
            System.Collections.Specialized.OrderedDictionary keys = new System.Collections.Specialized.OrderedDictionary(), values = new System.Collections.Specialized.OrderedDictionary();
            DataRowView row = Rows[visibleIndex];
            keys[KeyFieldName] = row[KeyFieldName];
            foreach (DataColumn c in Rows.Table.Columns)
                values[c.ColumnName] = row[c.ColumnName];
            ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs(keys, values);
            if (RowDeleting != null)
                RowDeleting(this, e);
            int affected = 0;
            if (!e.Cancel && !string.IsNullOrEmpty(DataSourceID))
                ((IDataSource)NamingContainer.FindControl(DataSourceID)).GetView("").Delete(keys, values, (n, ex) => { affected = n; return ex == null; });
            if (RowDeleted != null)
                RowDeleted(this, new ASPxDataDeletedEventArgs(affected));
            DataBind();
        }

        /// <summary>The text of a cell: its value, or what CustomColumnDisplayText makes of it.</summary>
        public string GetDisplayText(int visibleIndex, GridViewDataColumn column)
        {
            object value = Rows[visibleIndex][column.FieldName];
            ASPxGridViewColumnDisplayTextEventArgs e = new ASPxGridViewColumnDisplayTextEventArgs(column, visibleIndex, value);
            if (CustomColumnDisplayText != null)
                CustomColumnDisplayText(this, e);
            if (e.DisplayText != null)
                return e.DisplayText;
            GridViewDataComboBoxColumn combo = column as GridViewDataComboBoxColumn;
            ListEditItem item = combo == null ? null : ComboItems(combo).FindByValue(value);
            if (item != null)
                return item.Text;
            // Dates always show as yyyy-MM-dd in this stub, whatever the column's settings.
            // DevExpress formats a cell by the column's display format and the current culture.
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value);
        }

        public List<GridViewDataColumn> VisibleDataColumns
        {
            // Columns keep their declaration order in this stub and VisibleIndex is ignored.
            // DevExpress orders the visible columns by VisibleIndex.
            get { return columns.FindAll(c => c.Visible && c is GridViewDataColumn).ConvertAll(c => (GridViewDataColumn)c); }
        }

        List<GridViewToolbarItem> ToolbarItems
        {
            get { List<GridViewToolbarItem> all = new List<GridViewToolbarItem>(); foreach (GridViewToolbar t in toolbars) all.AddRange(t.Items); return all; }
        }

        /// <summary>Keeps what the code set on columns and toolbar items across postbacks.</summary>
        protected override object SaveViewState()
        {
            return new Triplet(new Pair(base.SaveViewState(), SaveEditState()), columns.ConvertAll(c => new bool[] { c.Visible, c is GridViewDataColumn && ((GridViewDataColumn)c).ReadOnly }).ToArray(),
                ToolbarItems.ConvertAll(i => new object[] { i.ClientVisible, i.Visible, i.Text }).ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Triplet state = (Triplet)savedState;
            base.LoadViewState(((Pair)state.First).First);
            LoadEditState(((Pair)state.First).Second);
            bool[][] saved = (bool[][])state.Second;
            for (int i = 0; i < saved.Length && i < columns.Count; i++)
            {
                columns[i].Visible = saved[i][0];
                if (columns[i] is GridViewDataColumn)
                    ((GridViewDataColumn)columns[i]).ReadOnly = saved[i][1];
            }
            object[] items = (object[])state.Third;
            List<GridViewToolbarItem> all = ToolbarItems;
            for (int i = 0; i < items.Length && i < all.Count; i++)
            {
                object[] item = (object[])items[i];
                all[i].ClientVisible = (bool)item[0];
                all[i].Visible = (bool)item[1];
                all[i].Text = (string)item[2];
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            CreateDetailRows();
            if (FocusedRowIndex < 0 && Rows.Count > 0)
                FocusedRowIndex = 0;
            if (FocusedRowIndex >= Rows.Count)
                FocusedRowIndex = Rows.Count - 1;
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string focused = ClientID + "_FR";
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$FR\" id=\"" + focused + "\" value=\"" + FocusedRowIndex + "\" />");
            foreach (GridViewToolbar toolbar in toolbars)
            {
                writer.Write("<div class=\"toolbar\">");
                foreach (GridViewToolbarItem item in toolbar.Items)
                    if (item.Visible)
                        writer.Write("<button type=\"button\" name=\"" + HttpUtility.HtmlAttributeEncode(item.Name) + "\"" + (item.ClientVisible ? "" : " style=\"display:none\"")
                            + " onclick=\"" + HttpUtility.HtmlAttributeEncode(PostBackScript("toolbar|" + item.Name)) + "\">" + HttpUtility.HtmlEncode(item.Text) + "</button>");
                writer.Write("</div>");
            }
            RenderEditForm(writer);
            List<GridViewDataColumn> visible = VisibleDataColumns;
            writer.Write("<table border=\"1\"><tr>");
            if (templates.DetailRow != null || Batch)
                writer.Write("<th></th>");
            foreach (GridViewDataColumn c in visible)
                writer.Write("<th>" + HttpUtility.HtmlEncode(c.Caption ?? c.FieldName) + "</th>");
            writer.Write("</tr>");
            for (int i = 0; i < Rows.Count; i++)
            {
                writer.Write("<tr data-key=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(Rows[i][KeyFieldName])) + "\""
                    + (i == FocusedRowIndex ? " class=\"focused\" style=\"background:#cde\"" : "")
                    + " onclick=\"document.getElementById('" + focused + "').value=" + i + ";var r=this.parentNode.rows;for(var j=1;j<r.length;j++)r[j].style.background='';this.style.background='#cde';\""
                    + (string.IsNullOrEmpty(ClientSideEvents.RowDblClick) ? "" : " ondblclick=\"" + HttpUtility.HtmlAttributeEncode("document.getElementById('" + focused + "').value=" + i + ";(" + ClientSideEvents.RowDblClick + ")(window['" + ClientName + "'],{});") + "\"")
                    + ">");
                RenderDetailButton(writer, i);
                if (Batch)
                    writer.Write("<td><input type=\"checkbox\" name=\"" + UniqueID + "$del" + HttpUtility.HtmlAttributeEncode(Convert.ToString(Rows[i][KeyFieldName])) + "\" /></td>");
                foreach (GridViewDataColumn c in visible)
                    if (Batch && Editable(c))
                        RenderBatchCell(writer, Convert.ToString(Rows[i][KeyFieldName]), c, Rows[i][c.FieldName]);
                    else
                        writer.Write("<td>" + HttpUtility.HtmlEncode(GetDisplayText(i, c)) + "</td>");
                writer.Write("</tr>");
                RenderDetailRow(writer, i, visible.Count + 1);
            }
            RenderBatchNewRow(writer, visible);
            writer.Write("</table>");
            if (Batch)
                writer.Write("<button type=\"button\" name=\"batch\" onclick=\"" + HttpUtility.HtmlAttributeEncode(PostBackScript("batch")) + "\">حفظ التغييرات</button>");
            foreach (ASPxSummaryItem item in totalSummary)
                writer.Write("<span class=\"summary\" data-tag=\"" + HttpUtility.HtmlAttributeEncode(item.Tag) + "\">" + HttpUtility.HtmlEncode(Convert.ToString(GetTotalSummaryValue(item), System.Globalization.CultureInfo.InvariantCulture)) + "</span> ");
            RenderClientObject(writer, "PerformCallback:function(p){__doPostBack('" + UniqueID + "','cb|'+p);},"
                + "UpdateEdit:function(){" + PostBackScript("update") + "},"
                + "SetVisible:function(v){document.getElementById('" + ClientID + "').style.display=v?'':'none';},"
                + "GetEditValue:function(f){var e=document.getElementsByName('" + UniqueID + "$ed_'+f)[0];return e?e.value:null;}", raised);
        }
    }

    /// <summary>Writes the rows of the grid named by GridViewID, as the grid shows them, to the response as a file.</summary>
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }
        public bool Landscape { get; set; }

        ASPxGridView Grid { get { return (ASPxGridView)NamingContainer.FindControl(GridViewID); } }

        /// <summary>The caption row, then a row of cell texts for every grid row.</summary>
        public List<string[]> GetTable()
        {
            ASPxGridView grid = Grid;
            List<GridViewDataColumn> columns = grid.VisibleDataColumns;
            List<string[]> table = new List<string[]> { columns.ConvertAll(c => c.Caption ?? c.FieldName).ToArray() };
            for (int i = 0; i < grid.VisibleRowCount; i++)
                table.Add(columns.ConvertAll(c => grid.GetDisplayText(i, c)).ToArray());
            return table;
        }

        public void WriteXlsToResponse(string fileName) { WriteWorkbook(new NPOI.HSSF.UserModel.HSSFWorkbook(), fileName + ".xls", "application/vnd.ms-excel"); }

        public void WriteXlsxToResponse(string fileName) { WriteWorkbook(new NPOI.XSSF.UserModel.XSSFWorkbook(), fileName + ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"); }

        void WriteWorkbook(NPOI.SS.UserModel.IWorkbook book, string fileName, string contentType)
        {
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet("Sheet1");
            sheet.IsRightToLeft = true;
            List<string[]> table = GetTable();
            for (int r = 0; r < table.Count; r++)
            {
                NPOI.SS.UserModel.IRow row = sheet.CreateRow(r);
                for (int c = 0; c < table[r].Length; c++)
                    row.CreateCell(c).SetCellValue(table[r][c]);
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            book.Write(stream, false);
            WriteToResponse(stream.ToArray(), fileName, contentType);
        }

        public void WritePdfToResponse(string fileName)
        {
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new FileFontResolver();
            List<string[]> table = GetTable();
            PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
            PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("DejaVu Sans", 9);
            PdfSharp.Pdf.PdfPage page = null;
            PdfSharp.Drawing.XGraphics gfx = null;
            double y = 0, cell = 0;
            for (int r = 0; r < table.Count; r++)
            {
                if (page == null || y > page.Height.Point - 40)
                {
                    page = document.AddPage();
                    page.Orientation = Landscape ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
                    gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                    y = 40;
                    cell = (page.Width.Point - 80) / Math.Max(1, table[0].Length);
                }
                // Right to left: the first column at the right edge.
                for (int c = 0; c < table[r].Length; c++)
                    gfx.DrawString(Visual(table[r][c]), font, PdfSharp.Drawing.XBrushes.Black,
                        new PdfSharp.Drawing.XRect(page.Width.Point - 40 - (c + 1) * cell, y, cell, 16), PdfSharp.Drawing.XStringFormats.CenterRight);
                y += 18;
            }
            if (page == null)
                document.AddPage();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            document.Save(stream, false);
            WriteToResponse(stream.ToArray(), fileName + ".pdf", "application/pdf");
        }

        /// <summary>Arabic text in the left-to-right order the PDF draws glyphs in.</summary>
        static string Visual(string text)
        {
            foreach (char ch in text)
                if (ch >= '\u0600' && ch <= '\u06FF')
                {
                    char[] chars = text.ToCharArray();
                    Array.Reverse(chars);
                    return new string(chars);
                }
            return text;
        }

        static void WriteToResponse(byte[] data, string fileName, string contentType)
        {
            System.Web.HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(fileName));
            response.BinaryWrite(data);
            response.End();
        }

        /// <summary>Gives PDFsharp the DejaVu Sans font files of this machine (they hold the Arabic letters).</summary>
        class FileFontResolver : PdfSharp.Fonts.IFontResolver
        {
            const string Folder = "/usr/share/fonts/truetype/dejavu/";

            public PdfSharp.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new PdfSharp.Fonts.FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName) { return System.IO.File.ReadAllBytes(Folder + faceName + ".ttf"); }
        }
    }
}

namespace DevExpress.Web.Data
{
    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
    public delegate void ASPxDataDeletedEventHandler(object sender, ASPxDataDeletedEventArgs e);
    public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);
    public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);
    public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);
    public delegate void ASPxDataInitNewRowEventHandler(object sender, ASPxDataInitNewRowEventArgs e);
    public delegate void ASPxDataBatchUpdateEventHandler(object sender, ASPxDataBatchUpdateEventArgs e);

    public class ASPxDataDeletingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public class ASPxDataDeletedEventArgs : EventArgs
    {
        public ASPxDataDeletedEventArgs(int affectedRecords) { AffectedRecords = affectedRecords; }
        public int AffectedRecords { get; private set; }
    }

    public class ASPxDataInsertingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues) { Keys = keys; OldValues = oldValues; NewValues = newValues; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues) { Keys = keys; OldValues = oldValues; NewValues = newValues; Errors = new Dictionary<GridViewColumn, string>(); }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
        public Dictionary<GridViewColumn, string> Errors { get; private set; }
        public string RowError { get; set; }
    }

    public class ASPxDataInitNewRowEventArgs : EventArgs
    {
        public ASPxDataInitNewRowEventArgs() { NewValues = new OrderedDictionary(); }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataDeleteValues
    {
        public ASPxDataDeleteValues() { Keys = new OrderedDictionary(); Values = new OrderedDictionary(); }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    public class ASPxDataInsertValues
    {
        public ASPxDataInsertValues() { NewValues = new OrderedDictionary(); }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdateValues
    {
        public ASPxDataUpdateValues() { Keys = new OrderedDictionary(); NewValues = new OrderedDictionary(); }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataBatchUpdateEventArgs : EventArgs
    {
        public ASPxDataBatchUpdateEventArgs() { DeleteValues = new List<ASPxDataDeleteValues>(); InsertValues = new List<ASPxDataInsertValues>(); UpdateValues = new List<ASPxDataUpdateValues>(); }
        public List<ASPxDataDeleteValues> DeleteValues { get; private set; }
        public List<ASPxDataInsertValues> InsertValues { get; private set; }
        public List<ASPxDataUpdateValues> UpdateValues { get; private set; }
        public bool Handled { get; set; }
    }

    public class ASPxGridViewToolbarItemClickEventArgs : ASPxGridToolbarItemClickEventArgs
    {
        public ASPxGridViewToolbarItemClickEventArgs(GridViewToolbarItem item) : base(item) { }
    }
}
