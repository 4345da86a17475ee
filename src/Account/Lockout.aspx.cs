/*
 * Code-behind for a page whose load handler does nothing.
 */
using System;

public partial class Lockout : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
