/*
 * Lets only users with view rights open the page, and switches to the mobile master page when a
 * mobile browser asks for it.
 */
using System;

public partial class pages_add_adj2 : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // A t of "21", or no t at all, checks the bills_in right (28); any other value checks
            // bills_out (29).
            VerifyPermission(Request.QueryString["t"] == "21" || Request.QueryString["t"] == null ? (int)PagesEnum.bills_in : (int)PagesEnum.bills_out);
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // This is cleared first so that a desktop request does not keep the flag from an earlier
        // mobile one. MasterPageFile can only be changed during PreInit.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
