/*
 * Chooses the permission to check from query value t, using PagesEnum members, and redirects users
 * without view rights to login with a return URL. Mobile browsers get Main2.Master.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_report_adj2 : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // t equal to "21" checks bills_in and any other value checks bills_out; a missing t
            // also checks bills_in.
            if (Request.QueryString["t"] != null)
            {
                if (Request.QueryString["t"] == "21")
                    VerifyPermission((int)PagesEnum.bills_in);
                else
                    VerifyPermission((int)PagesEnum.bills_out);
            }
            else
                VerifyPermission((int)PagesEnum.bills_in);
            
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
