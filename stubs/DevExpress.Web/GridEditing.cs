// Stand-in for the DevExpress grid (continued): the edit form and the detail rows.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.UI;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public partial class ASPxGridView
    {
        bool editing, newRow;
        object editKey;
        OrderedDictionary initValues = new OrderedDictionary();
        readonly List<string> expanded = new List<string>();
        readonly Dictionary<string, ASPxEditBase> editors = new Dictionary<string, ASPxEditBase>();
        readonly Dictionary<string, GridViewDetailRowTemplateContainer> details = new Dictionary<string, GridViewDetailRowTemplateContainer>();
        string rowError;

        object SaveEditState()
        {
            object[] init = new object[initValues.Count * 2];
            int n = 0;
            foreach (System.Collections.DictionaryEntry v in initValues) { init[n++] = v.Key; init[n++] = v.Value; }
            return new object[] { editing, newRow, editKey, expanded.ToArray(), init };
        }

        void LoadEditState(object state)
        {
            object[] s = (object[])state;
            editing = (bool)s[0];
            newRow = (bool)s[1];
            editKey = s[2];
            expanded.AddRange((string[])s[3]);
            object[] init = (object[])s[4];
            for (int i = 0; i < init.Length; i += 2)
                initValues[init[i]] = init[i + 1];
        }

        int IndexOfKey(object key)
        {
            for (int i = 0; i < Rows.Count; i++)
                if (Convert.ToString(Rows[i][KeyFieldName]) == Convert.ToString(key))
                    return i;
            return -1;
        }

        /// <summary>Opens the edit form for a new row, with the values InitNewRow gives.</summary>
        public void AddNewRow()
        {
            ASPxDataInitNewRowEventArgs e = new ASPxDataInitNewRowEventArgs();
            if (InitNewRow != null)
                InitNewRow(this, e);
            initValues = e.NewValues;
            editing = newRow = true;
            editKey = null;
            CreateEditors(null);
        }

        public void StartEdit(int visibleIndex)
        {
            if (visibleIndex < 0 || visibleIndex >= Rows.Count)
                return;
            editing = true;
            newRow = false;
            editKey = Rows[visibleIndex][KeyFieldName];
            CreateEditors(null);
        }

        public void CancelEdit()
        {
            editing = false;
            foreach (ASPxEditBase editor in editors.Values)
                Controls.Remove(editor);
            editors.Clear();
        }

        /// <summary>
        /// Saves the edit form: RowValidating, then RowInserting or RowUpdating; unless the handler
        /// cancels, the data source inserts or updates the row and the form closes.
        /// </summary>
        public void UpdateEdit()
        {
            if (!editing)
                return;
            OrderedDictionary newValues = new OrderedDictionary(), keys = new OrderedDictionary(), oldValues = new OrderedDictionary();
            foreach (KeyValuePair<string, ASPxEditBase> editor in editors)
                newValues[editor.Key] = editor.Value.Value;
            int index = newRow ? -1 : IndexOfKey(editKey);
            if (index >= 0)
            {
                keys[KeyFieldName] = Rows[index][KeyFieldName];
                foreach (DataColumn c in Rows.Table.Columns)
                    oldValues[c.ColumnName] = Rows[index][c.ColumnName];
            }
            ASPxDataValidationEventArgs validation = new ASPxDataValidationEventArgs(keys, oldValues, newValues);
            if (RowValidating != null)
                RowValidating(this, validation);
            foreach (KeyValuePair<GridViewColumn, string> error in validation.Errors)
            {
                GridViewDataColumn column = error.Key as GridViewDataColumn;
                if (column != null && editors.ContainsKey(column.FieldName))
                    editors[column.FieldName].ErrorText = error.Value;
            }
            rowError = validation.RowError;
            if (validation.Errors.Count > 0 || !string.IsNullOrEmpty(rowError))
                return;
            System.ComponentModel.CancelEventArgs e;
            IDataSource source = string.IsNullOrEmpty(DataSourceID) ? null : (IDataSource)NamingContainer.FindControl(DataSourceID);
            if (BeforePerformDataSelect != null)
                BeforePerformDataSelect(this, EventArgs.Empty); // as this grid's own callback does, whatever other grids selected since
            if (newRow)
            {
                ASPxDataInsertingEventArgs inserting = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null)
                    RowInserting(this, inserting);
                e = inserting;
                if (!e.Cancel && source != null)
                    source.GetView("").Insert(newValues, (n, ex) => ex == null);
            }
            else
            {
                ASPxDataUpdatingEventArgs updating = new ASPxDataUpdatingEventArgs(keys, oldValues, newValues);
                if (RowUpdating != null)
                    RowUpdating(this, updating);
                e = updating;
                if (!e.Cancel && source != null)
                    source.GetView("").Update(keys, newValues, oldValues, (n, ex) => ex == null);
            }
            if (!e.Cancel)
                CancelEdit();
            DataBind();
        }

        /// <summary>Makes an editor for each column the edit form shows, its value posted, initial or the row's; raises CellEditorInitialize for each.</summary>
        void CreateEditors(NameValueCollection posted)
        {
            foreach (ASPxEditBase old in editors.Values)
                Controls.Remove(old);
            editors.Clear();
            int index = newRow ? -1 : IndexOfKey(editKey);
            foreach (GridViewColumn column in Columns)
            {
                GridViewDataColumn data = column as GridViewDataColumn;
                if (data == null || !column.EditFormSettings.Visible)
                    continue;
                ASPxEditBase editor;
                GridViewDataComboBoxColumn combo = column as GridViewDataComboBoxColumn;
                if (combo != null)
                {
                    ASPxComboBox box = new ASPxComboBox { ValueType = combo.PropertiesComboBox.ValueType, TextField = combo.PropertiesComboBox.TextField, ValueField = combo.PropertiesComboBox.ValueField };
                    box.Items.AddRange(combo.PropertiesComboBox.Items);
                    foreach (KeyValuePair<string, string> handler in combo.PropertiesComboBox.ClientSideEvents.Handlers)
                        box.ClientSideEvents.Handlers[handler.Key] = handler.Value;
                    string id = combo.PropertiesComboBox.DataSourceID;
                    object source = combo.PropertiesComboBox.DataSource;
                    if (source == null && !string.IsNullOrEmpty(id))
                        ((IDataSource)NamingContainer.FindControl(id)).GetView("").Select(DataSourceSelectArguments.Empty, d => source = d);
                    if (source != null)
                    {
                        box.DataSource = source;
                        box.DataBind();
                    }
                    editor = box;
                }
                else
                    editor = new ASPxTextBox();
                editor.ID = "ed_" + data.FieldName;
                editor.ReadOnly = data.ReadOnly;
                Controls.Add(editor);
                object value = newRow ? initValues[data.FieldName] : index >= 0 ? Rows[index][data.FieldName] : null;
                editor.Value = value is DBNull ? null : value;
                if (posted != null && posted[editor.UniqueID] != null)
                    editor.SetPostedText(posted[editor.UniqueID]);
                editors[data.FieldName] = editor;
                if (CellEditorInitialize != null)
                    CellEditorInitialize(this, new ASPxGridViewEditorEventArgs(data, index, editor, editKey, editor.Value));
            }
        }

        void RenderEditForm(HtmlTextWriter writer)
        {
            if (!editing)
                return;
            writer.Write("<div class=\"editform\"><table>");
            foreach (GridViewColumn column in Columns)
            {
                GridViewDataColumn data = column as GridViewDataColumn;
                if (data == null || !editors.ContainsKey(data.FieldName))
                    continue;
                writer.Write("<tr><td>" + HttpUtility.HtmlEncode(data.Caption ?? data.FieldName) + "</td><td>");
                editors[data.FieldName].RenderControl(writer);
                writer.Write("</td></tr>");
            }
            writer.Write("</table>");
            if (!string.IsNullOrEmpty(rowError))
                writer.Write("<div class=\"error\" style=\"color:red\">" + HttpUtility.HtmlEncode(rowError) + "</div>");
            // The captions of both buttons are fixed here. In DevExpress the page can set the edit
            // form's Update and Cancel button texts, and they are localized.
            writer.Write("<button type=\"button\" name=\"update\" onclick=\"" + HttpUtility.HtmlAttributeEncode(PostBackScript("update")) + "\">حفظ</button>");
            writer.Write("<button type=\"button\" name=\"cancel\" onclick=\"" + HttpUtility.HtmlAttributeEncode(PostBackScript("cancel")) + "\">إلغاء</button></div>");
        }

        /// <summary>The value an editor of the open edit form holds (the client reads the same with GetEditValue).</summary>
        public object GetEditValue(string fieldName)
        {
            ASPxEditBase editor;
            return editors.TryGetValue(fieldName, out editor) ? editor.Value : null;
        }

        void ToggleDetailRow(string key)
        {
            if (!expanded.Remove(key))
                expanded.Add(key);
            CreateDetailRows();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CreateDetailRows();
        }

        /// <summary>Instantiates the detail row template for every expanded row, keeping the detail rows already made.</summary>
        void CreateDetailRows()
        {
            List<string> keys = new List<string>();
            if (templates.DetailRow != null)
                for (int i = 0; i < Rows.Count; i++)
                    keys.Add(Convert.ToString(Rows[i][KeyFieldName]));
            foreach (string key in new List<string>(details.Keys))
                if (!expanded.Contains(key) || !keys.Contains(key))
                {
                    Controls.Remove(details[key]);
                    details.Remove(key);
                }
            for (int i = 0; i < keys.Count; i++)
                if (expanded.Contains(keys[i]) && !details.ContainsKey(keys[i]))
                {
                    GridViewDetailRowTemplateContainer container = new GridViewDetailRowTemplateContainer(Rows[i][KeyFieldName]) { ID = "dr" + keys[i] };
                    templates.DetailRow.InstantiateIn(container);
                    Controls.Add(container);
                    details[keys[i]] = container;
                }
        }

        void RenderDetailButton(HtmlTextWriter writer, int index)
        {
            if (templates.DetailRow == null)
                return;
            object key = Rows[index][KeyFieldName];
            ASPxGridViewDetailRowButtonEventArgs e = new ASPxGridViewDetailRowButtonEventArgs(index, key);
            if (DetailRowGetButtonVisibility != null)
                DetailRowGetButtonVisibility(this, e);
            writer.Write("<td>");
            if (e.ButtonState != GridViewDetailRowButtonState.Hidden)
                writer.Write("<a class=\"detail\" href=\"javascript:" + HttpUtility.HtmlAttributeEncode(PostBackScript("detail|" + key)) + "\">" + (details.ContainsKey(Convert.ToString(key)) ? "−" : "+") + "</a>");
            writer.Write("</td>");
        }

        void RenderDetailRow(HtmlTextWriter writer, int index, int columns)
        {
            GridViewDetailRowTemplateContainer container;
            if (!details.TryGetValue(Convert.ToString(Rows[index][KeyFieldName]), out container))
                return;
            writer.Write("<tr class=\"detail-row\"><td colspan=\"" + columns + "\">");
            container.RenderControl(writer);
            writer.Write("</td></tr>");
        }
    }
}
