/*
 * Binds the top menu on first load and uses its ninth item as a version notice. get_app_ver reads
 * the ver of the newest app_notif row with action_type=1. The item is hidden when that value is
 * null or equals DB.fun.app_ver, and is underlined and bold otherwise. An item click clears the
 * session's tr_id, and item binding sets add_move, add_adj, add_inv or add_bill URLs by item name.
 */
using DevExpress.Web;
using DevExpress.Web.Bootstrap;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class MainMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Any exception from binding, from the query, or from a menu with fewer than nine
            // items is swallowed, and the menu is left as bound.
            try
            {
                ASPxMenu1.DataBind();
                string app_ver = get_app_ver();
                if (app_ver == null || app_ver == DB.fun.app_ver)
                    ASPxMenu1.Items[8].Visible = false;
                else
                {
                    ASPxMenu1.Items[8].ItemStyle.Font.Underline = true;
                    ASPxMenu1.Items[8].ItemStyle.Font.Bold = true;
                }
            }
            catch (Exception) { }
        }

    }

    static public string get_app_ver()
    {
        string que = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = mohaseb.ControlBase.define_db2();
        return db.excute_query(que);
    }

    protected void ASPxNavBar2_ItemClick(object source, BootstrapMenuItemEventArgs e)
    {
        Session["tr_id"] = null;
    }

    protected void ASPxNavBar2_ItemDataBound(object source, BootstrapMenuItemEventArgs e)
    {
        if (e.Item.Name == "3")
            e.Item.NavigateUrl = "pages/add_move.aspx?id=0";
        else if (e.Item.Name == "4")
            e.Item.NavigateUrl = "pages/add_adj.aspx?id=0";
        else if (e.Item.Name == "7")
            e.Item.NavigateUrl = "pages/add_inv.aspx?id=0";
    }
    protected void ASPxMenu1_ItemDataBound(object source, MenuItemEventArgs e)
    {
        if (e.Item.Name == "1")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";
        else if (e.Item.Name == "2")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
    }
}
