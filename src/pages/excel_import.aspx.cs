/*
 * Checks permission 2 on the first load and sends users without view rights to login, passing this
 * page's URL as the return address.
 */
using System;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
using DB;

public partial class pages_excel_import : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(2);
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }
}
