/*
 * Opens only for users with add rights under permission 23, checked via pageAdd rather than
 * pageView; other users are redirected to login with a return URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DB;

public partial class pages_backup_db : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(23);
            if (!pageAdd)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }
}
