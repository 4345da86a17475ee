/*
 * Master page code-behind for RootMaster2, whose load handler is empty. get_app_ver returns the
 * ver of the newest app_notif row with action_type=1. Logout signs out the ApplicationCookie
 * authentication type, and menu binding points items named 1 and 2 at add_bill.aspx with t=1 or
 * t=2 and id=0.
 */
using DevExpress.Web;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class RootMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    static public string get_app_ver()
    {
        string que = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = mohaseb.ControlBase.define_db2();
        return db.excute_query(que);
    }

    protected void HeadLoginStatus_LoggingOut(object sender, LoginCancelEventArgs e)
    {
        Context.GetOwinContext().Authentication.SignOut("ApplicationCookie");
    }
    protected void ASPxMenu1_ItemClick(object source, MenuItemEventArgs e)
    {
    }
    protected void ASPxMenu1_ItemDataBound(object source, MenuItemEventArgs e)
    {
        if (e.Item.Name == "1")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";
        else if (e.Item.Name == "2")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
    }
}
