/*
 * Binds the top menu on first load and hides entries by permission. Each row of priv_list from
 * MasterBase hides one menu item, and anonymous sessions get every item hidden. The class also
 * signs out the ApplicationCookie authentication type on logout and points items named 1 and 2 at
 * add_bill.aspx with t=1 or t=2 and id=0.
 */
using DevExpress.Web;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class RootMaster : mohaseb.MasterBase 
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ASPxMenu1.DataBind();

            if (Session["user_id"] != null)
            {
                DataTable perms = priv_list;
                if (perms != null)
                {
                    foreach(DataRow row in perms.Rows)
                    {
                        // The id is one-based: id=1 hides Items[0], an id equal to Count hides the
                        // last item, and larger ids are skipped.
                        if((int)row["id"] <= ASPxMenu1.Items.Count)
                            ASPxMenu1.Items[(int)row["id"] - 1].ClientVisible = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < ASPxMenu1.Items.Count; i++)
                    ASPxMenu1.Items[i].ClientVisible = false;
            }
        }
    }

    static public string get_app_ver()
    {
        string que = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = mohaseb.ControlBase.define_db2();
        return db.excute_query(que);
    }

    protected void HeadLoginStatus_LoggingOut(object sender, LoginCancelEventArgs e) {
        Context.GetOwinContext().Authentication.SignOut("ApplicationCookie");
    }
    protected void ASPxMenu1_ItemClick(object source, MenuItemEventArgs e)
    {
    }
    protected void ASPxMenu1_ItemDataBound(object source, MenuItemEventArgs e)
    {
        if (e.Item.Name == "1")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";
        else if(e.Item.Name == "2")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
    }
}
