// Stand-in for the DevExpress grid (continued): batch editing, where every row is edited in
// place and one postback saves the changed, added and deleted rows through BatchUpdate.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using DevExpress.Web.Data;

namespace DevExpress.Web
{
    public class GridViewEditingSettings
    {
        public string Mode { get; set; }
    }

    public partial class ASPxGridView
    {
        readonly GridViewEditingSettings settingsEditing = new GridViewEditingSettings();
        readonly Dictionary<string, string> batchErrors = new Dictionary<string, string>();
        readonly Dictionary<GridViewDataComboBoxColumn, ListEditItemCollection> comboItems = new Dictionary<GridViewDataComboBoxColumn, ListEditItemCollection>();
        NameValueCollection batchPosted;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewEditingSettings SettingsEditing { get { return settingsEditing; } }

        bool Batch { get { return settingsEditing.Mode == "Batch"; } }

        static bool Editable(GridViewDataColumn column) { return column.EditFormSettings.Visible && !column.ReadOnly; }

        /// <summary>The items of a combo box column: its markup items, then its data source's rows.</summary>
        ListEditItemCollection ComboItems(GridViewDataComboBoxColumn column)
        {
            ListEditItemCollection items;
            if (comboItems.TryGetValue(column, out items))
                return items;
            items = new ListEditItemCollection();
            items.AddRange(column.PropertiesComboBox.Items);
            ComboBoxProperties p = column.PropertiesComboBox;
            object source = p.DataSource;
            if (source == null && !string.IsNullOrEmpty(p.DataSourceID))
                ((IDataSource)NamingContainer.FindControl(p.DataSourceID)).GetView("").Select(DataSourceSelectArguments.Empty, d => source = d);
            if (source is IDataSource)
                ((IDataSource)source).GetView("").Select(DataSourceSelectArguments.Empty, d => source = d);
            if (source != null)
                foreach (object row in (System.Collections.IEnumerable)source)
                    items.Add(new ListEditItem(Convert.ToString(DataBinder.Eval(row, p.TextField ?? p.ValueField)), DataBinder.Eval(row, p.ValueField ?? p.TextField)));
            return comboItems[column] = items;
        }

        string CellName(string rowKey, GridViewDataColumn column) { return UniqueID + "$b" + rowKey + "$" + column.FieldName; }

        object Posted(NameValueCollection form, string rowKey, GridViewDataColumn column)
        {
            string text = form[CellName(rowKey, column)];
            if (string.IsNullOrEmpty(text))
                return null;
            GridViewDataComboBoxColumn combo = column as GridViewDataComboBoxColumn;
            ListEditItem item = combo != null && combo.PropertiesComboBox.DropDownStyle == "DropDown" ? ComboItems(combo).FindByText(text) : null;
            if (item != null)
                return item.Value;
            if (combo != null && combo.PropertiesComboBox.ValueType != null)
                try { return Convert.ChangeType(text, combo.PropertiesComboBox.ValueType, System.Globalization.CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            return text;
        }

        bool ValidateRow(string rowKey, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            ASPxDataValidationEventArgs e = new ASPxDataValidationEventArgs(keys, oldValues, newValues);
            if (RowValidating != null)
                RowValidating(this, e);
            foreach (KeyValuePair<GridViewColumn, string> error in e.Errors)
                if (error.Key is GridViewDataColumn)
                    batchErrors[rowKey + "|" + ((GridViewDataColumn)error.Key).FieldName] = error.Value;
            return e.Errors.Count == 0 && string.IsNullOrEmpty(e.RowError);
        }

        /// <summary>
        /// Collects the deleted (ticked), changed and new rows from the posted cells; each changed
        /// or new row passes RowValidating, and only when every one is valid is BatchUpdate raised.
        /// </summary>
        void BatchUpdateRows()
        {
            NameValueCollection form = Page.Request.Form;
            ASPxDataBatchUpdateEventArgs e = new ASPxDataBatchUpdateEventArgs();
            bool valid = true;
            for (int i = 0; i < Rows.Count; i++)
            {
                string key = Convert.ToString(Rows[i][KeyFieldName]);
                OrderedDictionary keys = new OrderedDictionary(), oldValues = new OrderedDictionary(), newValues = new OrderedDictionary();
                keys[KeyFieldName] = Rows[i][KeyFieldName];
                foreach (DataColumn c in Rows.Table.Columns)
                    oldValues[c.ColumnName] = newValues[c.ColumnName] = Rows[i][c.ColumnName];
                if (form[UniqueID + "$del" + key] != null)
                {
                    ASPxDataDeleteValues delete = new ASPxDataDeleteValues();
                    foreach (System.Collections.DictionaryEntry k in keys) delete.Keys[k.Key] = k.Value;
                    foreach (System.Collections.DictionaryEntry v in oldValues) delete.Values[v.Key] = v.Value;
                    e.DeleteValues.Add(delete);
                    continue;
                }
                bool changed = false;
                foreach (GridViewDataColumn c in VisibleDataColumns)
                    if (Editable(c) && form[CellName(key, c)] != null)
                    {
                        newValues[c.FieldName] = Posted(form, key, c);
                        changed |= Convert.ToString(newValues[c.FieldName], System.Globalization.CultureInfo.InvariantCulture) != Convert.ToString(oldValues[c.FieldName] is DBNull ? null : oldValues[c.FieldName], System.Globalization.CultureInfo.InvariantCulture);
                    }
                if (!changed)
                    continue;
                valid &= ValidateRow(key, keys, oldValues, newValues);
                ASPxDataUpdateValues update = new ASPxDataUpdateValues();
                foreach (System.Collections.DictionaryEntry k in keys) update.Keys[k.Key] = k.Value;
                foreach (System.Collections.DictionaryEntry v in newValues) update.NewValues[v.Key] = v.Value;
                e.UpdateValues.Add(update);
            }
            // Only one new row is read here, from the cells keyed "new". DevExpress batch editing
            // lets the user add several new rows before one save.
            ASPxDataInsertValues insert = new ASPxDataInsertValues();
            bool filled = false;
            OrderedDictionary init = NewRowValues();
            foreach (System.Collections.DictionaryEntry v in init) insert.NewValues[v.Key] = v.Value;
            foreach (GridViewDataColumn c in VisibleDataColumns)
                if (Editable(c) && !string.IsNullOrEmpty(form[CellName("new", c)]))
                {
                    filled |= form[CellName("new", c)] != InitText(c, init[c.FieldName]);
                    insert.NewValues[c.FieldName] = Posted(form, "new", c);
                }
            if (filled)
            {
                valid &= ValidateRow("new", new OrderedDictionary(), new OrderedDictionary(), insert.NewValues);
                e.InsertValues.Add(insert);
            }
            if (!valid)
            {
                batchPosted = form;
                return;
            }
            // Only BatchUpdate is raised, and nothing is written to the data source afterwards. In
            // DevExpress, unless the handler sets e.Handled, the grid goes on to raise
            // RowInserting, RowUpdating and RowDeleting for each row and saves them through the
            // data source.
            if (BatchUpdate != null)
                BatchUpdate(this, e);
            DataBind();
        }

        OrderedDictionary NewRowValues()
        {
            ASPxDataInitNewRowEventArgs e = new ASPxDataInitNewRowEventArgs();
            if (InitNewRow != null)
                InitNewRow(this, e);
            return e.NewValues;
        }

        /// <summary>The text a cell shows for a value: the value, or in a drop-down combo the text of its item.</summary>
        string InitText(GridViewDataColumn column, object value)
        {
            string text = value is DBNull || value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            GridViewDataComboBoxColumn combo = column as GridViewDataComboBoxColumn;
            ListEditItem item = combo != null && combo.PropertiesComboBox.DropDownStyle == "DropDown" ? ComboItems(combo).FindByValue(text) : null;
            return item != null ? item.Text : text;
        }

        /// <summary>
        /// Each cell is written as a plain input or select that posts with the whole form.
        /// DevExpress batch editing shows cell text and opens an editor in the browser, sending the
        /// changes from script.
        /// </summary>
        void RenderBatchCell(HtmlTextWriter writer, string rowKey, GridViewDataColumn column, object value)
        {
            string name = CellName(rowKey, column);
            string text = batchPosted != null && batchPosted[name] != null ? batchPosted[name] : InitText(column, value);
            writer.Write("<td>");
            GridViewDataComboBoxColumn combo = column as GridViewDataComboBoxColumn;
            if (combo != null && combo.PropertiesComboBox.DropDownStyle == "DropDown")
            {
                writer.Write("<input type=\"text\" name=\"" + name + "\" list=\"" + ClientID + "_" + column.FieldName + "\" value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\" /><datalist id=\"" + ClientID + "_" + column.FieldName + "\">");
                foreach (ListEditItem item in ComboItems(combo))
                    writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Text) + "\"></option>");
                writer.Write("</datalist>");
            }
            else if (combo != null)
            {
                writer.Write("<select name=\"" + name + "\"><option value=\"\"></option>");
                foreach (ListEditItem item in ComboItems(combo))
                    writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(item.Value)) + "\"" + (Convert.ToString(item.Value) == text ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
                writer.Write("</select>");
            }
            else
                writer.Write("<input type=\"text\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\" />");
            string error;
            if (batchErrors.TryGetValue(rowKey + "|" + column.FieldName, out error))
                writer.Write("<span class=\"error\" style=\"color:red\">" + HttpUtility.HtmlEncode(error) + "</span>");
            writer.Write("</td>");
        }

        void RenderBatchNewRow(HtmlTextWriter writer, List<GridViewDataColumn> visible)
        {
            if (!Batch)
                return;
            OrderedDictionary init = NewRowValues();
            writer.Write("<tr class=\"new-row\"><td>+</td>");
            foreach (GridViewDataColumn c in visible)
                if (Editable(c))
                    RenderBatchCell(writer, "new", c, init[c.FieldName]);
                else
                    writer.Write("<td></td>");
            writer.Write("</tr>");
        }
    }
}
