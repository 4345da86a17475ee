/*
 * Master page code-behind for LightMaster2; its only handler, Page_Load, is empty.
 */
using DevExpress.Web;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class LightMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

}
