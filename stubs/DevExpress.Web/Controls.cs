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
        public ASPxWebControl() : base(HtmlTextWriterTag.Div) { }
        public ASPxWebControl(HtmlTextWriterTag tag) : base(tag) { }

        public bool ClientVisible { get { return (bool)(ViewState["ClientVisible"] ?? true); } set { ViewState["ClientVisible"] = value; } }
        public string ClientInstanceName { get; set; }
        /// <summary>
        /// Theme is only stored: this stub applies no styling, while DevExpress renders the control
        /// in the named theme.
        /// </summary>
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

        /// <summary>Keeps the client event handlers between requests, those set in code as well as the markup's.</summary>
        protected override object SaveViewState()
        {
            List<string> events = new List<string>();
            foreach (KeyValuePair<string, string> handler in clientSideEvents.Handlers) { events.Add(handler.Key); events.Add(handler.Value); }
            return new Pair(base.SaveViewState(), events.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            string[] events = (string[])state.Second;
            for (int i = 0; i < events.Length; i += 2)
                if (!clientSideEvents.Handlers.ContainsKey(events[i]))
                    clientSideEvents.Handlers[events[i]] = events[i + 1];
        }

        /// <summary>
        /// Writes the control's client object: its members, its JSProperties as fields, and, when
        /// this request was the control's callback (a postback here), the markup's EndCallback.
        /// </summary>
        protected string Json(object value) { return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(value); }

        /// <summary>The markup's handler of a client event, called with the client object, or "" when there is none.</summary>
        protected string ClientEvent(string handler, string args)
        {
            return string.IsNullOrEmpty(handler) ? "" : "(" + handler + ")(window['" + ClientName + "']," + args + ");";
        }

        /// <summary>Runs a script once the page, with every client object, has loaded.</summary>
        protected static string OnPageLoad(string script)
        {
            return "window.addEventListener('load',function(){" + script + "});";
        }

        protected string PostBackScript(string argument)
        {
            return "__doPostBack('" + UniqueID + "'," + Json(argument) + ")";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        protected void RenderClientObject(HtmlTextWriter writer, string members, bool endCallback)
        {
            System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
            writer.Write("<script type=\"text/javascript\">window['" + ClientName + "']={" + members);
            foreach (KeyValuePair<string, object> p in jsProperties)
                writer.Write("," + json.Serialize(p.Key) + ":" + json.Serialize(p.Value));
            writer.Write("};");
            if (endCallback && !string.IsNullOrEmpty(ClientSideEvents.EndCallback))
                writer.Write(OnPageLoad(ClientEvent(ClientSideEvents.EndCallback, "{}")));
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

    public class ASPxButton : ASPxWebControl, IPostBackEventHandler
    {
        public ASPxButton() : base(HtmlTextWriterTag.Input) { }
        public string Text { get { return (string)ViewState["Text"] ?? ""; } set { ViewState["Text"] = value; } }
        public bool UseSubmitBehavior { get { return (bool)(ViewState["UseSubmitBehavior"] ?? true); } set { ViewState["UseSubmitBehavior"] = value; } }
        public bool AutoPostBack { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public event EventHandler Click;
        public event CommandEventHandler Command;
        protected virtual void OnClick(EventArgs e) { if (Click != null) Click(this, e); }
        protected virtual void OnCommand(CommandEventArgs e) { if (Command != null) Command(this, e); }

        public void RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
            OnCommand(new CommandEventArgs(CommandName, CommandArgument));
        }

        /// <summary>A submit button; with a client Click handler, a button that runs it and posts back when it leaves processOnServer true.</summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (string.IsNullOrEmpty(ClientSideEvents.Click) && UseSubmitBehavior)
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            else
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "var e={processOnServer:" + (string.IsNullOrEmpty(ClientSideEvents.Click) || AutoPostBack ? "true" : "false") + "};"
                    + ClientEvent(ClientSideEvents.Click, "e") + "if(e.processOnServer)" + PostBackScript(""));
            }
        }
    }

    /// <summary>Values kept on the client between requests: a hidden input holding them as JSON, and a client object with Set and Get.</summary>
    public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (!string.IsNullOrEmpty(posted))
                values = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, object>>(posted);
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + ClientID + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Json(values)) + "\" />");
            writer.Write("<script type=\"text/javascript\">window['" + ClientName + "']={input:document.getElementById('" + ClientID + "'),"
                + "Get:function(k){return JSON.parse(this.input.value)[k];},Set:function(k,v){var o=JSON.parse(this.input.value);o[k]=v;this.input.value=JSON.stringify(o);},"
                + "Contains:function(k){return k in JSON.parse(this.input.value);}};</script>");
        }

        public void Set(string key, object value) { values[key] = value; }
        public object Get(string key) { object v; values.TryGetValue(key, out v); return v; }
        public bool TryGet(string key, out object value) { return values.TryGetValue(key, out value); }
        public bool Contains(string key) { return values.ContainsKey(key); }
    }

    public class ASPxHint : ASPxWebControl
    {
        /// <summary>
        /// This stub renders an empty div and never shows Content, while a DevExpress hint shows
        /// Content over the elements that TargetSelector matches.
        /// </summary>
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

    /// <summary>A panel whose PerformCallback(p) posts back with p, raising Callback; the markup's EndCallback runs after.</summary>
    public class ASPxCallbackPanel : ASPxPanel, IPostBackEventHandler
    {
        bool raised;
        public event CallbackEventHandlerBase Callback;
        protected virtual void OnCallback(CallbackEventArgsBase e) { if (Callback != null) Callback(this, e); }

        public void RaisePostBackEvent(string eventArgument)
        {
            raised = true;
            OnCallback(new CallbackEventArgsBase(eventArgument));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            RenderClientObject(writer, "PerformCallback:function(p){" + PostBackScript("").Replace("\"\")", "String(p))") + "}", raised);
        }
    }

    /// <summary>A popup: a box shown when ShowOnPageLoad is set, with client Show and Hide.</summary>
    public class ASPxPopupControl : ASPxWebControl
    {
        public bool ShowOnPageLoad { get { return (bool)(ViewState["ShowOnPageLoad"] ?? false); } set { ViewState["ShowOnPageLoad"] = value; } }
        public string HeaderText { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "popup");
            if (!ShowOnPageLoad)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(HeaderText))
                writer.Write("<h3>" + System.Web.HttpUtility.HtmlEncode(HeaderText) + "</h3>");
            base.RenderContents(writer);
            RenderClientObject(writer, "Show:function(){document.getElementById('" + ClientID + "').style.display='';},Hide:function(){document.getElementById('" + ClientID + "').style.display='none';}", false);
        }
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

    /// <summary>A file input; a posted file raises FileUploadComplete, and the markup's client FileUploadComplete gets its CallbackData.</summary>
    public class ASPxUploadControl : ASPxWebControl, IPostBackDataHandler
    {
        string callbackData;
        /// <summary>
        /// UploadMode is ignored here. The file goes up with a full form submit from the stub's own
        /// button, unlike DevExpress, which uploads through a callback without reposting the page.
        /// </summary>
        public string UploadMode { get; set; }
        public event FileUploadCompleteEventHandler FileUploadComplete;
        protected virtual void OnFileUploadComplete(FileUploadCompleteEventArgs e) { if (FileUploadComplete != null) FileUploadComplete(this, e); }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            System.Web.HttpPostedFile file = Page.Request.Files[UniqueID];
            return file != null && file.ContentLength > 0;
        }

        public void RaisePostDataChangedEvent()
        {
            FileUploadCompleteEventArgs e = new FileUploadCompleteEventArgs(new UploadedFile(Page.Request.Files[UniqueID]));
            OnFileUploadComplete(e);
            callbackData = e.CallbackData;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"file\" name=\"" + UniqueID + "\" /><input type=\"submit\" value=\"رفع\" />");
            if (callbackData != null)
                writer.Write("<script type=\"text/javascript\">" + OnPageLoad(ClientEvent(ClientSideEvents.FileUploadComplete, "{callbackData:" + Json(callbackData) + "}")) + "</script>");
        }
    }

    public class ASPxPager : ASPxWebControl
    {
        /// <summary>
        /// This stub renders no page links and never raises PageIndexChanged, while a DevExpress
        /// pager raises it when the user picks a page.
        /// </summary>
        public event EventHandler PageIndexChanged;
    }

    /// <summary>Base of the editors (what a grid's CellEditorInitialize hands over as e.Editor).</summary>
    /// <summary>An editor: an input whose posted text becomes its value (an empty one null), with a client object (GetValue, SetValue, GetText).</summary>
    public class ASPxEditBase : ASPxWebControl, IPostBackDataHandler
    {
        public ASPxEditBase() : base(HtmlTextWriterTag.Input) { }
        public virtual object Value { get { return ViewState["Value"]; } set { ViewState["Value"] = value; } }
        public virtual string Text { get { return Value == null ? "" : Value.ToString(); } set { Value = value; } }
        public bool ReadOnly { get { return (bool)(ViewState["ReadOnly"] ?? false); } set { ViewState["ReadOnly"] = value; } }
        public string ErrorText { get { return (string)ViewState["ErrorText"]; } set { ViewState["ErrorText"] = value; } }
        public bool AutoPostBack { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }

        public virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null || ReadOnly)
                return false;
            if (posted == Text)
            {
                if (posted == "")
                    Value = null;
                return false;
            }
            SetPostedText(posted);
            return true;
        }

        protected internal virtual void SetPostedText(string posted) { Value = posted == "" ? null : posted; }

        public void RaisePostDataChangedEvent() { OnValueChanged(EventArgs.Empty); }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (ReadOnly)
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            AddClientEvents(writer);
        }

        protected void AddClientEvents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ClientSideEvents.KeyDown))
                writer.AddAttribute("onkeydown", ClientEvent(ClientSideEvents.KeyDown, "{htmlEvent:event}"));
            string changed = ClientEvent(ClientSideEvents.ValueChanged ?? ClientSideEvents.SelectedIndexChanged, "{}") + (AutoPostBack ? PostBackScript("") : "");
            if (changed != "")
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, changed);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!string.IsNullOrEmpty(ErrorText))
                writer.Write("<span class=\"error\" style=\"color:red\">" + System.Web.HttpUtility.HtmlEncode(ErrorText) + "</span>");
            RenderClientObject(writer, "el:document.getElementById('" + ClientID + "'),GetValue:function(){return this.el.value;},GetText:function(){return this.el.value;},SetValue:function(v){this.el.value=v==null?'':v;},SetText:function(v){this.el.value=v;},Focus:function(){this.el.focus();}", false);
        }
        /// <summary>
        /// NullText is stored but never rendered, while a DevExpress editor shows it as a prompt
        /// when empty.
        /// </summary>
        public string NullText { get; set; }
        public event EventHandler ValueChanged;
        /// <summary>
        /// Nothing in this stub raises Validation, so its handlers never run and ErrorText appears
        /// only when code sets it; DevExpress editors raise it when they are validated.
        /// </summary>
        public event ValidationEventHandler Validation;
        protected virtual void OnValueChanged(EventArgs e) { if (ValueChanged != null) ValueChanged(this, e); }
        protected virtual void OnValidation(ValidationEventArgs e) { if (Validation != null) Validation(this, e); }
    }

    public class ASPxTextBox : ASPxEditBase { }

    /// <summary>
    /// This stub renders a plain text box with no spin buttons, so ButtonClick is never raised, and
    /// Value holds the posted text; the DevExpress spin editor holds a number.
    /// </summary>
    public class ASPxSpinEdit : ASPxEditBase
    {
        public event ButtonEditClickEventHandler ButtonClick;
        protected virtual void OnButtonClick(ButtonEditClickEventArgs e) { if (ButtonClick != null) ButtonClick(this, e); }
    }

    /// <summary>A date editor: its Value a DateTime, its Text the ISO date that the SQL's date() reads.</summary>
    public class ASPxDateEdit : ASPxEditBase
    {
        public override string Text
        {
            get { return Value is DateTime ? ((DateTime)Value).ToString("yyyy-MM-dd") : base.Text; }
            set { Value = value; }
        }

        protected internal override void SetPostedText(string posted)
        {
            DateTime d;
            Value = DateTime.TryParse(posted, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d) ? (object)d : null;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // The browser's own date input stands in for the DevExpress drop-down calendar.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
        }
    }

    /// <summary>Lets markup name a type, as ValueType="System.Int32".</summary>
    public class TypeNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) { return Type.GetType((string)value, true); }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor); }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(Type).GetMethod("GetType", new Type[] { typeof(string) }), new object[] { ((Type)value).AssemblyQualifiedName });
        }
    }

    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public ListEditItem FindByValue(object value) { return Find(i => i.Value != null && value != null && i.Value.ToString() == value.ToString()); }
        public ListEditItem FindByText(string text) { return Find(i => i.Text == text); }
    }

    /// <summary>An editor choosing among items (from markup or bound from a data source); values are of ValueType.</summary>
    public class ASPxListEdit : ASPxEditBase
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        bool bound;
        /// <summary>The items; a list with a DataSourceID binds them the first time they are asked for.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get
            {
                if (!bound && items.Count == 0 && !string.IsNullOrEmpty(DataSourceID) && NamingContainer != null)
                    DataBind();
                return items;
            }
        }
        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
        [TypeConverter(typeof(TypeNameConverter))]
        public Type ValueType { get; set; }

        public virtual int SelectedIndex
        {
            get { ListEditItem item = Items.FindByValue(Value); return item == null ? -1 : items.IndexOf(item); }
            set { Value = value >= 0 && value < Items.Count ? items[value].Value : null; }
        }

        /// <summary>The selected item's text; a text no item has is kept as it is, and becomes the value only of an editor without one.</summary>
        public override string Text
        {
            get
            {
                ListEditItem item = Items.FindByValue(Value);
                return item != null ? item.Text : (string)ViewState["CustomText"] ?? base.Text;
            }
            set
            {
                ListEditItem item = Items.FindByText(value);
                ViewState["CustomText"] = item == null ? value : null;
                if (item != null)
                    Value = item.Value;
                else if (Value == null)
                    Value = value;
            }
        }

        protected object Typed(object value)
        {
            if (value == null || value is DBNull || ValueType == null || ValueType.IsInstanceOfType(value))
                return value is DBNull ? null : value;
            try { return Convert.ChangeType(value, ValueType, System.Globalization.CultureInfo.InvariantCulture); }
            catch (FormatException) { return value; }
        }

        protected internal override void SetPostedText(string posted)
        {
            ListEditItem item = Items.FindByValue(posted) ?? items.FindByText(posted);
            ViewState["CustomText"] = null;
            Value = item != null ? item.Value : posted == "" ? null : Typed(posted);
        }

        /// <summary>Fills the items from DataSource or DataSourceID.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            object source = DataSource;
            if (source == null && !string.IsNullOrEmpty(DataSourceID))
                ((IDataSource)NamingContainer.FindControl(DataSourceID)).GetView("").Select(DataSourceSelectArguments.Empty, data => source = data);
            if (source is System.Data.DataTable)
                source = ((System.Data.DataTable)source).DefaultView;
            if (source == null)
                return;
            bound = true;
            items.Clear();
            foreach (object row in (System.Collections.IEnumerable)source)
            {
                object value = DataBinder.Eval(row, ValueField ?? TextField), text = DataBinder.Eval(row, TextField ?? ValueField);
                items.Add(new ListEditItem(Convert.ToString(text), Typed(value)));
            }
        }

        public void DataBindItems() { DataBind(); }

        /// <summary>Keeps the items, bound from the data source first if nothing asked for them yet.</summary>
        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Items.ConvertAll(i => new Pair(i.Text, i.Value)).ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            items.Clear();
            foreach (Pair i in (Pair[])state.Second)
                items.Add(new ListEditItem((string)i.First, i.Second));
            bound = true;
        }
    }

    public class ASPxRadioButtonList : ASPxListEdit
    {
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Span; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!ClientVisible)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ListEditItem item in Items)
                writer.Write("<label><input type=\"radio\" name=\"" + UniqueID + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Convert.ToString(item.Value)) + "\""
                    + (Equals(Convert.ToString(item.Value), Convert.ToString(Value)) ? " checked=\"checked\"" : "") + (ReadOnly ? " disabled=\"disabled\"" : "") + " />"
                    + System.Web.HttpUtility.HtmlEncode(item.Text) + "</label> ");
        }
    }

    /// <summary>A combo box: a list to pick from, or with DropDownStyle DropDown a text input that also takes a typed text.</summary>
    public class ASPxComboBox : ASPxListEdit, IPostBackEventHandler
    {
        public string DropDownStyle { get; set; }
        public event CallbackEventHandlerBase Callback;
        /// <summary>
        /// This stub renders no editor buttons, so ButtonClick is never raised; in DevExpress,
        /// clicking a combo box button raises it.
        /// </summary>
        public event ButtonEditClickEventHandler ButtonClick;
        public event ListEditItemsRequestedByFilterConditionEventHandler ItemsRequestedByFilterCondition;
        public event ListEditItemRequestedByValueEventHandler ItemRequestedByValue;
        protected virtual void OnCallback(CallbackEventArgsBase e) { if (Callback != null) Callback(this, e); }
        protected virtual void OnButtonClick(ButtonEditClickEventArgs e) { if (ButtonClick != null) ButtonClick(this, e); }
        protected virtual void OnItemsRequestedByFilterCondition(ListEditItemsRequestedByFilterConditionEventArgs e) { if (ItemsRequestedByFilterCondition != null) ItemsRequestedByFilterCondition(this, e); }
        protected virtual void OnItemRequestedByValue(ListEditItemRequestedByValueEventArgs e) { if (ItemRequestedByValue != null) ItemRequestedByValue(this, e); }

        public void RaisePostBackEvent(string eventArgument)
        {
            OnCallback(new CallbackEventArgsBase(eventArgument));
        }

        /// <summary>Asks the page for the items (as the dropdown does when it opens), then for the item of a value they lack.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            // This stub raises both requests on every render with an empty filter and rows 0 to
            // 100. DevExpress raises them only when the client asks for items, for example when
            // the list is opened or filtered.
            OnItemsRequestedByFilterCondition(new ListEditItemsRequestedByFilterConditionEventArgs("", 0, 100));
            if (Value != null && Items.FindByValue(Value) == null)
                OnItemRequestedByValue(new ListEditItemRequestedByValueEventArgs(Value));
            base.OnPreRender(e);
        }

        protected override HtmlTextWriterTag TagKey { get { return DropDownStyle == "DropDown" ? HtmlTextWriterTag.Input : HtmlTextWriterTag.Select; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (DropDownStyle == "DropDown")
            {
                base.AddAttributesToRender(writer);
                writer.AddAttribute("list", ClientID + "_items");
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!ClientVisible)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            if (ReadOnly)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            AddClientEvents(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (DropDownStyle == "DropDown")
                return;
            if (Value == null)
                writer.Write("<option value=\"\"></option>");
            else if (Items.FindByValue(Value) == null)
                writer.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Convert.ToString(Value)) + "\" selected=\"selected\">" + System.Web.HttpUtility.HtmlEncode(Text) + "</option>");
            foreach (ListEditItem item in Items)
                writer.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Convert.ToString(item.Value)) + "\""
                    + (item.Value != null && Value != null && item.Value.ToString() == Value.ToString() ? " selected=\"selected\"" : "") + ">" + System.Web.HttpUtility.HtmlEncode(item.Text) + "</option>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (DropDownStyle == "DropDown" && Visible)
            {
                writer.Write("<datalist id=\"" + ClientID + "_items\">");
                foreach (ListEditItem item in Items)
                    writer.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(item.Text) + "\"></option>");
                writer.Write("</datalist>");
            }
        }
    }

    public enum FormLayoutAdaptivityMode { Off, SingleColumnWindowLimit }

    public class FormLayoutAdaptivitySettings
    {
        /// <summary>
        /// The adaptivity settings are only stored, so this stub always renders the same layout.
        /// DevExpress switches to a single column when the window is narrower than
        /// AdaptivityModeWindowLimit.
        /// </summary>
        public FormLayoutAdaptivityMode AdaptivityMode { get; set; }
        public int AdaptivityModeWindowLimit { get; set; }
    }

    public class LayoutItemBase
    {
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    public class LayoutItemCollection : List<LayoutItemBase> { }

    public class LayoutGroup : LayoutItemBase
    {
        readonly LayoutItemCollection items = new LayoutItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LayoutItemCollection Items { get { return items; } }
    }

    public class LayoutItemNestedControlContainer : ContentControl { }
    public class LayoutItemNestedControlCollection : List<LayoutItemNestedControlContainer> { }

    public class LayoutItem : LayoutItemBase
    {
        readonly LayoutItemNestedControlCollection controls = new LayoutItemNestedControlCollection();
        public string FieldName { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LayoutItemNestedControlCollection LayoutItemNestedControlCollection { get { return controls; } }
    }

    /// <summary>A form of captioned items and groups; DataBind puts the data source's first row into each item's editor by FieldName.</summary>
    public class ASPxFormLayout : ASPxWebControl
    {
        readonly FormLayoutAdaptivitySettings settingsAdaptivity = new FormLayoutAdaptivitySettings();
        readonly LayoutItemCollection items = new LayoutItemCollection();
        public FormLayoutAdaptivitySettings SettingsAdaptivity { get { return settingsAdaptivity; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public LayoutItemCollection Items { get { return items; } }
        public string DataSourceID { get; set; }
        public event LayoutItemDataBoundEventHandler LayoutItemDataBound;
        protected virtual void OnLayoutItemDataBound(LayoutItemDataBoundEventArgs e) { if (LayoutItemDataBound != null) LayoutItemDataBound(this, e); }

        IEnumerable<LayoutItemBase> All(LayoutItemCollection list)
        {
            foreach (LayoutItemBase item in list)
            {
                yield return item;
                if (item is LayoutGroup)
                    foreach (LayoutItemBase inner in All(((LayoutGroup)item).Items))
                        yield return inner;
            }
        }

        public LayoutItemBase FindItemOrGroupByName(string name)
        {
            foreach (LayoutItemBase item in All(items))
                if (item.Name == name)
                    return item;
            return null;
        }

        protected override void OnInit(EventArgs e)
        {
            foreach (LayoutItemBase item in All(items))
                if (item is LayoutItem)
                    foreach (LayoutItemNestedControlContainer c in ((LayoutItem)item).LayoutItemNestedControlCollection)
                        Controls.Add(c);
            base.OnInit(e);
        }

        static ASPxEditBase Editor(Control c)
        {
            foreach (Control child in c.Controls)
            {
                ASPxEditBase editor = child as ASPxEditBase ?? Editor(child);
                if (editor != null)
                    return editor;
            }
            return null;
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            System.Collections.IEnumerable rows = null;
            if (!string.IsNullOrEmpty(DataSourceID))
                ((IDataSource)NamingContainer.FindControl(DataSourceID)).GetView("").Select(DataSourceSelectArguments.Empty, data => rows = data);
            object row = null;
            if (rows != null)
                foreach (object r in rows) { row = r; break; }
            foreach (LayoutItemBase item in All(items))
            {
                LayoutItem layoutItem = item as LayoutItem;
                if (layoutItem == null)
                    continue;
                if (row != null && !string.IsNullOrEmpty(layoutItem.FieldName))
                    foreach (LayoutItemNestedControlContainer c in layoutItem.LayoutItemNestedControlCollection)
                    {
                        ASPxEditBase editor = Editor(c);
                        if (editor != null)
                        {
                            object value = DataBinder.Eval(row, layoutItem.FieldName);
                            editor.Value = value is DBNull ? null : value;
                        }
                    }
                OnLayoutItemDataBound(new LayoutItemDataBoundEventArgs(layoutItem));
            }
        }

        protected override object SaveViewState()
        {
            List<string> captions = new List<string>();
            foreach (LayoutItemBase item in All(items))
                captions.Add(item.Caption);
            return new Pair(base.SaveViewState(), captions.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            string[] captions = (string[])state.Second;
            int i = 0;
            foreach (LayoutItemBase item in All(items))
                if (i < captions.Length)
                    item.Caption = captions[i++];
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Render(writer, items);
        }

        void Render(HtmlTextWriter writer, LayoutItemCollection list)
        {
            foreach (LayoutItemBase item in list)
            {
                string caption = System.Web.HttpUtility.HtmlEncode(item.Caption);
                if (item is LayoutGroup)
                {
                    writer.Write("<fieldset><legend>" + caption + "</legend>");
                    Render(writer, ((LayoutGroup)item).Items);
                    writer.Write("</fieldset>");
                    continue;
                }
                writer.Write("<div class=\"layout-item\"><label>" + caption + "</label> ");
                foreach (LayoutItemNestedControlContainer c in ((LayoutItem)item).LayoutItemNestedControlCollection)
                    c.RenderControl(writer);
                writer.Write("</div>");
            }
        }
    }
}
