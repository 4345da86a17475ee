/*
 * Page deriving from PageBase whose load handler is empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class pages_logs : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
