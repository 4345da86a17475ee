// Stand-in for the DevExpress menus and navigation bar (ASPxMenu, ASPxNavBar) and the
// Bootstrap menu event arguments: only the members this application calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace DevExpress.Web
{
    public delegate void MenuItemEventHandler(object source, MenuItemEventArgs e);
    public delegate void NavBarItemEventHandler(object source, NavBarItemEventArgs e);

    /// <summary>Reads the items of a menu from the XmlDataSource named by DataSourceID: the root's child elements, their attributes as properties.</summary>
    static class MenuData
    {
        /// <summary>
        /// Only an XmlDataSource is read, and items take their values from the fixed attribute
        /// names Name, Text and NavigateUrl. DevExpress menus bind to any hierarchical data source
        /// and let the page map fields through properties such as TextField and NavigateUrlField.
        /// </summary>
        public static XmlElement Root(Control owner, string dataSourceID)
        {
            if (string.IsNullOrEmpty(dataSourceID))
                return null;
            XmlDataSource ds = owner.NamingContainer.FindControl(dataSourceID) as XmlDataSource;
            return ds == null ? null : ds.GetXmlDocument().DocumentElement;
        }

        public static IEnumerable<XmlElement> Children(XmlElement parent)
        {
            foreach (XmlNode n in parent.ChildNodes)
                if (n is XmlElement)
                    yield return (XmlElement)n;
        }

        public static string Attr(XmlElement e, string name)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : null;
        }

        public static void RenderLink(HtmlTextWriter writer, Control owner, string text, string url, bool hidden, string style)
        {
            writer.Write("<li" + (hidden ? " style=\"display:none\"" : "") + ">");
            writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(url) ? "#" : owner.ResolveUrl(url)) + "\"" + (style == "" ? "" : " style=\"" + style + "\"") + ">");
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.Write("</a></li>");
        }
    }

    /// <summary>A menu whose items come from the XmlDataSource named by DataSourceID; one not bound by the page's code binds itself, as a data-bound control does.</summary>
    public abstract class DataBoundMenu : ASPxWebControl
    {
        protected bool Bound;
        public string DataSourceID { get; set; }

        /// <summary>The data source's root element, or null when there is none; the menu counts as bound from then on.</summary>
        protected XmlElement BindRoot()
        {
            XmlElement root = MenuData.Root(this, DataSourceID);
            Bound |= root != null;
            return root;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Bound)
                DataBind();
            base.OnPreRender(e);
        }
    }

    public class ItemFont
    {
        public bool Bold { get; set; }
        public bool Underline { get; set; }
    }

    public class ItemStyle
    {
        readonly ItemFont font = new ItemFont();
        public ItemFont Font { get { return font; } }
    }

    /// <summary>
    /// An item here has no child items, so a menu is one level deep. A DevExpress menu item has its
    /// own Items collection for submenus.
    /// </summary>
    public class MenuItem
    {
        public MenuItem() { ClientVisible = true; Visible = true; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public bool ClientVisible { get; set; }
        public bool Visible { get; set; }
        readonly ItemStyle itemStyle = new ItemStyle();
        public ItemStyle ItemStyle { get { return itemStyle; } }
    }

    public class MenuItemCollection : List<MenuItem>
    {
        public MenuItem FindByName(string name) { return Find(i => i.Name == name); }
    }

    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item) { Item = item; }
        public MenuItem Item { get; private set; }
    }

    public class ASPxMenu : DataBoundMenu
    {
        readonly MenuItemCollection items = new MenuItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return items; } }
        public event MenuItemEventHandler ItemClick;
        public event MenuItemEventHandler ItemDataBound;
        protected virtual void OnItemClick(MenuItemEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        protected virtual void OnItemDataBound(MenuItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }

        /// <summary>Builds the items from the data source, raising ItemDataBound for each.</summary>
        public override void DataBind()
        {
            XmlElement root = BindRoot();
            if (root == null)
                return;
            items.Clear();
            foreach (XmlElement e in MenuData.Children(root))
            {
                MenuItem item = new MenuItem { Name = MenuData.Attr(e, "Name"), Text = MenuData.Attr(e, "Text"), NavigateUrl = MenuData.Attr(e, "NavigateUrl") };
                items.Add(item);
                OnItemDataBound(new MenuItemEventArgs(item));
            }
        }

        protected override object SaveViewState()
        {
            List<object[]> state = items.ConvertAll(i => new object[] { i.Name, i.Text, i.NavigateUrl, i.ClientVisible, i.Visible, i.ItemStyle.Font.Bold, i.ItemStyle.Font.Underline });
            return new Pair(base.SaveViewState(), state);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            Bound = true;
            items.Clear();
            foreach (object[] i in (List<object[]>)pair.Second)
            {
                MenuItem item = new MenuItem { Name = (string)i[0], Text = (string)i[1], NavigateUrl = (string)i[2], ClientVisible = (bool)i[3], Visible = (bool)i[4] };
                item.ItemStyle.Font.Bold = (bool)i[5];
                item.ItemStyle.Font.Underline = (bool)i[6];
                items.Add(item);
            }
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Ul; } }

        /// <summary>
        /// Items are written as plain links, and an item without NavigateUrl links to "#". A click
        /// therefore never posts back to raise ItemClick, which DevExpress can raise on the server
        /// for a clicked item.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (MenuItem item in items)
                if (item.Visible)
                    MenuData.RenderLink(writer, this, item.Text, item.NavigateUrl, !item.ClientVisible,
                        (item.ItemStyle.Font.Bold ? "font-weight:bold;" : "") + (item.ItemStyle.Font.Underline ? "text-decoration:underline;" : ""));
        }
    }

    public class NavBarItem
    {
        public NavBarItem() { ClientVisible = true; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public bool ClientVisible { get; set; }
        public NavBarGroup Group { get; internal set; }
    }

    public class NavBarItemCollection : List<NavBarItem> { }

    public class NavBarGroup
    {
        public NavBarGroup() { ClientVisible = true; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ClientVisible { get; set; }
        readonly NavBarItemCollection items = new NavBarItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public NavBarItemCollection Items { get { return items; } }
    }

    public class NavBarGroupCollection : List<NavBarGroup> { }

    public class NavBarItemEventArgs : EventArgs
    {
        public NavBarItemEventArgs(NavBarItem item) { Item = item; }
        public NavBarItem Item { get; private set; }
    }

    public class ASPxNavBar : DataBoundMenu
    {
        readonly NavBarGroupCollection groups = new NavBarGroupCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public NavBarGroupCollection Groups { get { return groups; } }
        /// <summary>Every item of every group, in order.</summary>
        public NavBarItemCollection Items
        {
            get
            {
                NavBarItemCollection all = new NavBarItemCollection();
                foreach (NavBarGroup g in groups)
                    all.AddRange(g.Items);
                return all;
            }
        }
        public NavBarGroup ActiveGroup { get; set; }
        public NavBarItem SelectedItem { get; set; }
        public event NavBarItemEventHandler ItemClick;
        public event NavBarItemEventHandler ItemDataBound;
        public event EventHandler DataBound;
        protected virtual void OnItemClick(NavBarItemEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        protected virtual void OnItemDataBound(NavBarItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }
        protected virtual void OnNavBarDataBound(EventArgs e) { if (DataBound != null) DataBound(this, e); }

        /// <summary>Builds the groups and items from the data source, raising ItemDataBound for each item, then DataBound.</summary>
        public override void DataBind()
        {
            XmlElement root = BindRoot();
            if (root == null)
                return;
            groups.Clear();
            foreach (XmlElement g in MenuData.Children(root))
            {
                NavBarGroup group = new NavBarGroup { Name = MenuData.Attr(g, "Name"), Text = MenuData.Attr(g, "Text") };
                groups.Add(group);
                foreach (XmlElement e in MenuData.Children(g))
                {
                    NavBarItem item = new NavBarItem { Name = MenuData.Attr(e, "Name"), Text = MenuData.Attr(e, "Text"), NavigateUrl = MenuData.Attr(e, "NavigateUrl"), Group = group };
                    group.Items.Add(item);
                    OnItemDataBound(new NavBarItemEventArgs(item));
                }
            }
            OnNavBarDataBound(EventArgs.Empty);
        }

        protected override object SaveViewState()
        {
            List<object[]> state = new List<object[]>();
            foreach (NavBarGroup g in groups)
                state.Add(new object[] { g.Name, g.Text, g.ClientVisible, g.Items.ConvertAll(i => new object[] { i.Name, i.Text, i.NavigateUrl, i.ClientVisible, i == SelectedItem }) });
            return new Pair(base.SaveViewState(), state);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            Bound = true;
            groups.Clear();
            foreach (object[] g in (List<object[]>)pair.Second)
            {
                NavBarGroup group = new NavBarGroup { Name = (string)g[0], Text = (string)g[1], ClientVisible = (bool)g[2] };
                groups.Add(group);
                foreach (object[] i in (List<object[]>)g[3])
                {
                    NavBarItem item = new NavBarItem { Name = (string)i[0], Text = (string)i[1], NavigateUrl = (string)i[2], ClientVisible = (bool)i[3], Group = group };
                    group.Items.Add(item);
                    if ((bool)i[4])
                        SelectedItem = item;
                }
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (NavBarGroup group in groups)
            {
                writer.Write("<div class=\"navbar-group\"" + (group.ClientVisible ? "" : " style=\"display:none\"") + "><h4>" + HttpUtility.HtmlEncode(group.Text) + "</h4><ul>");
                foreach (NavBarItem item in group.Items)
                    MenuData.RenderLink(writer, this, item.Text, item.NavigateUrl, !item.ClientVisible, item == SelectedItem ? "font-weight:bold;" : "");
                writer.Write("</ul></div>");
            }
        }
    }
}

namespace DevExpress.Web.Bootstrap
{
    using DevExpress.Web;

    public delegate void BootstrapMenuItemEventHandler(object source, BootstrapMenuItemEventArgs e);

    public class BootstrapMenuItem
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
    }

    public class BootstrapMenuItemEventArgs : EventArgs
    {
        public BootstrapMenuItemEventArgs(BootstrapMenuItem item) { Item = item; }
        public BootstrapMenuItem Item { get; private set; }
    }

    public class BootstrapMenu : DataBoundMenu
    {
        readonly List<BootstrapMenuItem> items = new List<BootstrapMenuItem>();
        public List<BootstrapMenuItem> Items { get { return items; } }
        public event BootstrapMenuItemEventHandler ItemClick;
        public event BootstrapMenuItemEventHandler ItemDataBound;
        protected virtual void OnItemClick(BootstrapMenuItemEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        protected virtual void OnItemDataBound(BootstrapMenuItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }

        /// <summary>Builds the items from the data source, raising ItemDataBound for each.</summary>
        public override void DataBind()
        {
            XmlElement root = BindRoot();
            if (root == null)
                return;
            items.Clear();
            foreach (XmlElement e in MenuData.Children(root))
            {
                BootstrapMenuItem item = new BootstrapMenuItem { Name = MenuData.Attr(e, "Name"), Text = MenuData.Attr(e, "Text"), NavigateUrl = MenuData.Attr(e, "NavigateUrl") };
                items.Add(item);
                OnItemDataBound(new BootstrapMenuItemEventArgs(item));
            }
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Ul; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (BootstrapMenuItem item in items)
                MenuData.RenderLink(writer, this, item.Text, item.NavigateUrl, false, "");
        }
    }
}
