/*
 * Page deriving from PageBase whose load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mohaseb;
using DB;

public partial class pages_upgrade : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
    }
}
