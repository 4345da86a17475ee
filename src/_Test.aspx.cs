/*
 * On first load the page checks permission 2 through PageBase. If the page may not be viewed, it
 * signs the user out and redirects to login, passing the current absolute URL, encoded, as the
 * return address.
 */
using DevExpress.Web;
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.Owin.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using mohaseb;
using Mohaseb;

public partial class _Test : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if(!IsPostBack) {
            VerifyPermission(2);
            
            if (!pageView) {
                Context.GetOwinContext().Authentication.SignOut("ApplicationCookie");
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }
    protected void ASPxButton1_Click(object sender, EventArgs e)
    {

    }
}
