// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web): only the members this
// application calls or its markup sets. Each control derives from the nearest System.Web
// control and renders plain HTML; what DevExpress does in the browser is a plain postback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);
    public delegate void ButtonEditClickEventHandler(object source, ButtonEditClickEventArgs e);
    public delegate void ListEditItemsRequestedByFilterConditionEventHandler(object source, ListEditItemsRequestedByFilterConditionEventArgs e);
    public delegate void ListEditItemRequestedByValueEventHandler(object source, ListEditItemRequestedByValueEventArgs e);
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
    public delegate void LayoutItemDataBoundEventHandler(object sender, LayoutItemDataBoundEventArgs e);
    public delegate void FileUploadCompleteEventHandler(object sender, FileUploadCompleteEventArgs e);

    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }
    public class ButtonEditClickEventArgs : EventArgs
    {
        public ButtonEditClickEventArgs(int buttonIndex) { ButtonIndex = buttonIndex; }
        public int ButtonIndex { get; private set; }
    }
    public class ListEditItemsRequestedByFilterConditionEventArgs : EventArgs
    {
        public ListEditItemsRequestedByFilterConditionEventArgs(string filter, int beginIndex, int endIndex) { Filter = filter; BeginIndex = beginIndex; EndIndex = endIndex; }
        public string Filter { get; private set; }
        public int BeginIndex { get; private set; }
        public int EndIndex { get; private set; }
    }
    public class ListEditItemRequestedByValueEventArgs : EventArgs
    {
        public ListEditItemRequestedByValueEventArgs(object value) { Value = value; }
        public object Value { get; private set; }
    }
    public class ValidationEventArgs : EventArgs
    {
        public ValidationEventArgs(object value) { Value = value; IsValid = true; }
        public object Value { get; set; }
        public bool IsValid { get; set; }
        public string ErrorText { get; set; }
    }
    public class LayoutItemDataBoundEventArgs : EventArgs
    {
        public LayoutItemDataBoundEventArgs(LayoutItem item) { LayoutItem = item; }
        public LayoutItem LayoutItem { get; private set; }
    }
    public class UploadedFile
    {
        System.Web.HttpPostedFile file;
        public UploadedFile(System.Web.HttpPostedFile file) { this.file = file; }
        public string FileName { get { return System.IO.Path.GetFileName(file.FileName); } }
        public long ContentLength { get { return file.ContentLength; } }
        public void SaveAs(string fileName) { file.SaveAs(fileName); }
    }
    public class FileUploadCompleteEventArgs : EventArgs
    {
        public FileUploadCompleteEventArgs(UploadedFile file) { UploadedFile = file; }
        public UploadedFile UploadedFile { get; private set; }
        public string CallbackData { get; set; }
    }

    /// <summary>Client-side event handlers set in markup; each is the body of a JavaScript function(s, e).</summary>
    public class ClientSideEvents
    {
        readonly Dictionary<string, string> handlers = new Dictionary<string, string>();
        string this[string name] { get { string v; handlers.TryGetValue(name, out v); return v; } set { handlers[name] = value; } }
        public string Click { get { return this["Click"]; } set { this["Click"] = value; } }
        public string EndCallback { get { return this["EndCallback"]; } set { this["EndCallback"] = value; } }
        public string KeyDown { get { return this["KeyDown"]; } set { this["KeyDown"] = value; } }
        public string ValueChanged { get { return this["ValueChanged"]; } set { this["ValueChanged"] = value; } }
        public string SelectedIndexChanged { get { return this["SelectedIndexChanged"]; } set { this["SelectedIndexChanged"] = value; } }
        public string ToolbarItemClick { get { return this["ToolbarItemClick"]; } set { this["ToolbarItemClick"] = value; } }
        public string FileUploadComplete { get { return this["FileUploadComplete"]; } set { this["FileUploadComplete"] = value; } }
        public string ButtonClick { get { return this["ButtonClick"]; } set { this["ButtonClick"] = value; } }
        public string Init { get { return this["Init"]; } set { this["Init"] = value; } }
        public string RowDblClick { get { return this["RowDblClick"]; } set { this["RowDblClick"] = value; } }
        public IDictionary<string, string> Handlers { get { return handlers; } }
    }

    /// <summary>Base of the stand-in controls: client visibility, the client object and its JSProperties.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxWebControl : WebControl
    {
        public ASPxWebControl() : base(HtmlTextWriterTag.Div) { ClientVisible = true; }
        public ASPxWebControl(HtmlTextWriterTag tag) : base(tag) { ClientVisible = true; }

        public bool ClientVisible { get; set; }
        public string ClientInstanceName { get; set; }
        public string Theme { get; set; }

        readonly ClientSideEvents clientSideEvents = new ClientSideEvents();
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ClientSideEvents ClientSideEvents { get { return clientSideEvents; } }

        readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        public Dictionary<string, object> JSProperties { get { return jsProperties; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!ClientVisible)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        public string ClientName { get { return string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName; } }

        /// <summary>
        /// Writes the control's client object: its members, its JSProperties as fields, and, when
        /// this request was the control's callback (a postback here), the markup's EndCallback.
        /// </summary>
        protected void RenderClientObject(HtmlTextWriter writer, string members, bool endCallback)
        {
            System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
            writer.Write("<script type=\"text/javascript\">window['" + ClientName + "']={" + members);
            foreach (KeyValuePair<string, object> p in jsProperties)
                writer.Write("," + json.Serialize(p.Key) + ":" + json.Serialize(p.Value));
            writer.Write("};");
            if (endCallback && !string.IsNullOrEmpty(ClientSideEvents.EndCallback))
                writer.Write("(" + ClientSideEvents.EndCallback + ")(window['" + ClientName + "'],{});");
            writer.Write("</script>");
        }

        /// <summary>Ends the request (a postback here) with a redirect to <paramref name="url"/>.</summary>
        public static void RedirectOnCallback(string url)
        {
            System.Web.HttpContext.Current.Response.Redirect(url, false);
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }

    public class ASPxLabel : ASPxWebControl
    {
        public ASPxLabel() : base(HtmlTextWriterTag.Span) { }
        public string Text { get { return (string)ViewState["Text"] ?? ""; } set { ViewState["Text"] = value; } }
        protected override void RenderContents(HtmlTextWriter writer) { writer.Write(System.Web.HttpUtility.HtmlEncode(Text)); }
    }

    public class ASPxButton : ASPxWebControl
    {
        public ASPxButton() : base(HtmlTextWriterTag.Input) { UseSubmitBehavior = true; }
        public string Text { get; set; }
        public bool UseSubmitBehavior { get; set; }
        public bool AutoPostBack { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public event EventHandler Click;
        public event CommandEventHandler Command;
        protected virtual void OnClick(EventArgs e) { if (Click != null) Click(this, e); }
        protected virtual void OnCommand(CommandEventArgs e) { if (Command != null) Command(this, e); }
    }

    public class ASPxHiddenField : ASPxWebControl
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Set(string key, object value) { values[key] = value; }
        public object Get(string key) { object v; values.TryGetValue(key, out v); return v; }
        public bool TryGet(string key, out object value) { return values.TryGetValue(key, out value); }
        public bool Contains(string key) { return values.ContainsKey(key); }
    }

    public class ASPxHint : ASPxWebControl
    {
        public string Content { get; set; }
        public string TargetSelector { get; set; }
    }

    /// <summary>A content area of a panel or popup: its markup's controls are its children.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class ContentControl : Control { }
    public class PanelContent : ContentControl { }
    public class PopupControlContentControl : ContentControl { }
    public class PanelCollection : List<PanelContent> { }
    public class ContentCollection : List<PopupControlContentControl> { }

    public class ASPxPanel : ASPxWebControl
    {
        readonly PanelCollection panelCollection = new PanelCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public PanelCollection PanelCollection { get { return panelCollection; } }

        protected override void OnInit(EventArgs e)
        {
            foreach (PanelContent content in panelCollection)
                Controls.Add(content);
            base.OnInit(e);
        }
    }

    public class ASPxCallbackPanel : ASPxPanel
    {
        public event CallbackEventHandlerBase Callback;
        protected virtual void OnCallback(CallbackEventArgsBase e) { if (Callback != null) Callback(this, e); }
    }

    public class ASPxPopupControl : ASPxWebControl
    {
        public bool ShowOnPageLoad { get; set; }
        public string HeaderText { get; set; }
        readonly ContentCollection contentCollection = new ContentCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentCollection ContentCollection { get { return contentCollection; } }

        protected override void OnInit(EventArgs e)
        {
            foreach (PopupControlContentControl content in contentCollection)
                Controls.Add(content);
            base.OnInit(e);
        }
    }

    public class ASPxUploadControl : ASPxWebControl
    {
        public string UploadMode { get; set; }
        public event FileUploadCompleteEventHandler FileUploadComplete;
        protected virtual void OnFileUploadComplete(FileUploadCompleteEventArgs e) { if (FileUploadComplete != null) FileUploadComplete(this, e); }
    }

    public class ASPxPager : ASPxWebControl
    {
        public event EventHandler PageIndexChanged;
    }

    /// <summary>Base of the editors (what a grid's CellEditorInitialize hands over as e.Editor).</summary>
    public class ASPxEditBase : ASPxWebControl
    {
        public ASPxEditBase() : base(HtmlTextWriterTag.Input) { }
        public virtual object Value { get; set; }
        public virtual string Text { get { return Value == null ? "" : Value.ToString(); } set { Value = value; } }
        public bool ReadOnly { get; set; }
        public string ErrorText { get; set; }
        public string NullText { get; set; }
        public event EventHandler ValueChanged;
        public event ValidationEventHandler Validation;
        protected virtual void OnValueChanged(EventArgs e) { if (ValueChanged != null) ValueChanged(this, e); }
        protected virtual void OnValidation(ValidationEventArgs e) { if (Validation != null) Validation(this, e); }
    }

    public class ASPxTextBox : ASPxEditBase { }

    public class ASPxSpinEdit : ASPxEditBase
    {
        public event ButtonEditClickEventHandler ButtonClick;
        protected virtual void OnButtonClick(ButtonEditClickEventArgs e) { if (ButtonClick != null) ButtonClick(this, e); }
    }

    public class ASPxDateEdit : ASPxEditBase { }

    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem> { }

    public class ASPxListEdit : ASPxEditBase
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        public Type ValueType { get; set; }
        public virtual int SelectedIndex { get; set; }
        public void DataBindItems() { DataBind(); }
    }

    public class ASPxRadioButtonList : ASPxListEdit { }

    public class ASPxComboBox : ASPxListEdit
    {
        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public event CallbackEventHandlerBase Callback;
        public event ButtonEditClickEventHandler ButtonClick;
        public event ListEditItemsRequestedByFilterConditionEventHandler ItemsRequestedByFilterCondition;
        public event ListEditItemRequestedByValueEventHandler ItemRequestedByValue;
        protected virtual void OnCallback(CallbackEventArgsBase e) { if (Callback != null) Callback(this, e); }
        protected virtual void OnButtonClick(ButtonEditClickEventArgs e) { if (ButtonClick != null) ButtonClick(this, e); }
        protected virtual void OnItemsRequestedByFilterCondition(ListEditItemsRequestedByFilterConditionEventArgs e) { if (ItemsRequestedByFilterCondition != null) ItemsRequestedByFilterCondition(this, e); }
        protected virtual void OnItemRequestedByValue(ListEditItemRequestedByValueEventArgs e) { if (ItemRequestedByValue != null) ItemRequestedByValue(this, e); }
    }

    public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }

    public class FormLayoutAdaptivitySettings
    {
        public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
        public int AdaptivityModeWindowLimit { get; set; }
    }

    public class LayoutItemBase
    {
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    public class LayoutItem : LayoutItemBase
    {
        public string FieldName { get; set; }
    }

    public class ASPxFormLayout : ASPxWebControl
    {
        readonly FormLayoutAdaptivitySettings settingsAdaptivity = new FormLayoutAdaptivitySettings();
        readonly List<LayoutItemBase> items = new List<LayoutItemBase>();
        public FormLayoutAdaptivitySettings SettingsAdaptivity { get { return settingsAdaptivity; } }
        public string DataSourceID { get; set; }
        public LayoutItemBase FindItemOrGroupByName(string name) { return items.Find(i => i.Name == name); }
        public event LayoutItemDataBoundEventHandler LayoutItemDataBound;
        protected virtual void OnLayoutItemDataBound(LayoutItemDataBoundEventArgs e) { if (LayoutItemDataBound != null) LayoutItemDataBound(this, e); }
    }
}
