// Stand-in for the DevExpress grid (ASPxGridView), its columns, toolbars, summaries, event
// arguments and exporter: only the members this application calls or its markup sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);
    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);
    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);
    public delegate void ASPxGridViewDetailRowButtonEventHandler(object sender, ASPxGridViewDetailRowButtonEventArgs e);
    public delegate void ASPxGridToolbarItemClickEventHandler(object source, ASPxGridToolbarItemClickEventArgs e);

    public enum GridViewDetailRowButtonState { Default, Visible, Hidden }

    public class GridViewColumn
    {
        public GridViewColumn() { Visible = true; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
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
        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public Type ValueType { get; set; }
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
        readonly List<int> expanded = new List<int>();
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

    public class ASPxGridToolbarItemClickEventArgs : EventArgs
    {
        public ASPxGridToolbarItemClickEventArgs(GridViewToolbarItem item) { Item = item; }
        public GridViewToolbarItem Item { get; private set; }
    }

    public class ASPxGridView : ASPxWebControl
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly GridViewToolbarCollection toolbars = new GridViewToolbarCollection();
        readonly ASPxSummaryItemCollection totalSummary = new ASPxSummaryItemCollection();
        readonly GridViewTemplates templates = new GridViewTemplates();
        readonly GridViewDetailRows detailRows = new GridViewDetailRows();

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
        public int PageCount { get; private set; }
        public int VisibleRowCount { get; private set; }
        public bool IsCallback { get; private set; }
        public bool IsEditing { get; private set; }

        public object GetRowValues(int visibleIndex, params string[] fieldNames) { throw new NotImplementedException(); }
        public object GetRowValuesByKeyValue(object keyValue, params string[] fieldNames) { throw new NotImplementedException(); }
        public object GetMasterRowKeyValue() { throw new NotImplementedException(); }
        public object GetTotalSummaryValue(ASPxSummaryItem item) { throw new NotImplementedException(); }
        public void CancelEdit() { throw new NotImplementedException(); }
        public void UpdateEdit() { throw new NotImplementedException(); }

        public event ASPxGridToolbarItemClickEventHandler ToolbarItemClick;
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
    }

    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }
        public void WriteXlsToResponse(string fileName) { throw new NotImplementedException(); }
        public void WriteXlsxToResponse(string fileName) { throw new NotImplementedException(); }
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
    public delegate void ASPxGridViewToolbarItemClickEventHandler(object source, ASPxGridViewToolbarItemClickEventArgs e);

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

    public class ASPxGridViewToolbarItemClickEventArgs : EventArgs
    {
        public ASPxGridViewToolbarItemClickEventArgs(GridViewToolbarItem item) { Item = item; }
        public GridViewToolbarItem Item { get; private set; }
    }
}
