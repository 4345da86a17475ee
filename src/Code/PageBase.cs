/*
 * Gives the application's pages the signed-in user's session values, page rights and a data object
 * tied to the session; VerifyPermission sets all four flags false for an anonymous visitor or a
 * page with no rights row.
 */
using System;
using System.Web.UI;

/// <summary>Base of the application's pages: the session values and the page permissions.</summary>
public class PageBase : Page
{
    protected bool pageView, pageAdd, pageEdit, pageDelete;

    public void reset_sessions_info()
    {
        mohaseb.Permissions.reset_sessions_info(Context);
    }

    public void VerifyPermission(int page_id)
    {
        bool[] rights = mohaseb.Permissions.get(Context, page_id);
        pageView = rights[0];
        pageAdd = rights[1];
        pageEdit = rights[2];
        pageDelete = rights[3];
    }

    public DB.fun define_db()
    {
        // Passing the session lets recreate_items_calc keep the item balance there.
        return new DB.fun(Context.Session);
    }
}
