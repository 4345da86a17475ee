// Stand-in for the DevExpress menus and navigation bar (ASPxMenu, ASPxNavBar) and the
// Bootstrap menu event arguments: only the members this application calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public delegate void MenuItemEventHandler(object source, MenuItemEventArgs e);
    public delegate void NavBarItemEventHandler(object source, NavBarItemEventArgs e);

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

    public class ASPxMenu : ASPxWebControl
    {
        readonly MenuItemCollection items = new MenuItemCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get { return items; } }
        public string DataSourceID { get; set; }
        public event MenuItemEventHandler ItemClick;
        public event MenuItemEventHandler ItemDataBound;
        protected virtual void OnItemClick(MenuItemEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        protected virtual void OnItemDataBound(MenuItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }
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

    public class ASPxNavBar : ASPxWebControl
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
        public string DataSourceID { get; set; }
        public NavBarGroup ActiveGroup { get; set; }
        public NavBarItem SelectedItem { get; set; }
        public event NavBarItemEventHandler ItemClick;
        public event NavBarItemEventHandler ItemDataBound;
        public event EventHandler DataBound;
        protected virtual void OnItemClick(NavBarItemEventArgs e) { if (ItemClick != null) ItemClick(this, e); }
        protected virtual void OnItemDataBound(NavBarItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }
        protected virtual void OnNavBarDataBound(EventArgs e) { if (DataBound != null) DataBound(this, e); }
    }
}

namespace DevExpress.Web.Bootstrap
{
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
}
