/*
 * Builds the side navigation bar on first load and hides the entries the signed-in user may not
 * use. Page_Load binds ASPxNavBar2 and reads the priv_list2 table from MasterBase. For each row it
 * hides one or two items at fixed group and item positions, chosen by the row's id and c_id, and
 * then hides any group left without a visible item. Without a session user_id, every item is
 * hidden instead. ASPxNavBar2_DataBound selects the item for the current page, and
 * ASPxNavBar1_ItemDataBound rewrites URLs for some item names.
 */
using DevExpress.Web;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class MainMaster : mohaseb.MasterBase 
{
    
    /// <summary>
    /// Runs only on the first request, not on postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Binding comes first because the index lookups below assume the bound groups and
            // items already exist.
            ASPxNavBar2.DataBind();

            if (Session["user_id"] != null)
            {
                // Each row names an entry to hide; a null table returns early and leaves every
                // item and group as bound.
                DataTable perms = priv_list2;
                if (perms == null)
                    return;
                // The else-if chain applies at most one rule per row, and the first match wins.
                // For example, id=14 with c_id=2 hides Groups[2].Items[2] and never reaches the
                // later id=14 rule, so Groups[4].Items[0] is hidden only for id=14 with another
                // c_id. Rules for id 3, 5 and 18 to 25 ignore c_id, and unlisted pairs such as
                // id=1 with c_id=1 hide nothing. Both columns must hold boxed int values, or the
                // casts throw InvalidCastException.
                foreach(DataRow row in perms.Rows)
                {
                    //sales invoice
                    if ((int)row["id"] == 1 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[0].Items[0].ClientVisible = false;
                    //sales return
                    else if ((int)row["id"] == 4 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[0].Items[1].ClientVisible = false;
                    //purch
                    else if ((int)row["id"] == 2 && (int)row["c_id"] == 2)
                    {
                        // Positions are hard-coded, so adding or reordering items in the bar's
                        // data shifts which entries every rule here hides.
                        ASPxNavBar2.Groups[0].Items[2].ClientVisible = false;
                        ASPxNavBar2.Groups[0].Items[3].ClientVisible = false;
                    }
                    //veh mov
                    else if ((int)row["id"] == 3)
                        ASPxNavBar2.Groups[0].Items[4].ClientVisible = false;
                    //inv
                    else if ((int)row["id"] == 1 && (int)row["c_id"] == 3)
                        ASPxNavBar2.Groups[0].Items[5].ClientVisible = false;
                    //add adj
                    else if ((int)row["id"] == 5)
                        ASPxNavBar2.Groups[0].Items[6].ClientVisible = false;

                    //recipts
                    else if ((int)row["id"] == 28 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[1].Items[0].ClientVisible = false;
                    else if ((int)row["id"] == 28 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[1].Items[1].ClientVisible = false;
                    //payments
                    else if ((int)row["id"] == 29 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[1].Items[2].ClientVisible = false;
                    else if ((int)row["id"] == 29 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[1].Items[3].ClientVisible = false;
                    //conv
                    else if ((int)row["id"] == 6 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[1].Items[4].ClientVisible = false;
                    else if ((int)row["id"] == 6 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[1].Items[5].ClientVisible = false;
                    //trn
                    else if ((int)row["id"] == 7 && (int)row["c_id"] == 1)
                         ASPxNavBar2.Groups[1].Items[6].ClientVisible = false;
                    else if ((int)row["id"] == 7 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[1].Items[7].ClientVisible = false;
                    //dep
                    else if ((int)row["id"] == 8 && (int)row["c_id"] == 1)
                         ASPxNavBar2.Groups[1].Items[8].ClientVisible = false;
                    else if ((int)row["id"] == 8 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[1].Items[9].ClientVisible = false;

                    //pay
                    else if ((int)row["id"] == 9 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[2].Items[0].ClientVisible = false;
                    //rec
                    else if ((int)row["id"] == 12 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[2].Items[1].ClientVisible = false;
                    //trn purch
                    else if ((int)row["id"] == 14 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[2].Items[2].ClientVisible = false;
                    //trn
                    else if ((int)row["id"] == 13 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[2].Items[3].ClientVisible = false;
                    else if ((int)row["id"] == 13 && (int)row["c_id"] == 2)
                         ASPxNavBar2.Groups[2].Items[4].ClientVisible = false;
                    //recp-pay
                    else if ((int)row["id"] == 26 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[3].Items[0].ClientVisible = false;
                    else if ((int)row["id"] == 26 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[3].Items[1].ClientVisible = false;
                    else if ((int)row["id"] == 27 && (int)row["c_id"] == 1)
                        ASPxNavBar2.Groups[3].Items[2].ClientVisible = false;
                    else if ((int)row["id"] == 27 && (int)row["c_id"] == 2)
                        ASPxNavBar2.Groups[3].Items[3].ClientVisible = false;
                    //pur rep
                   else if ((int)row["id"] == 14)
                       ASPxNavBar2.Groups[4].Items[0].ClientVisible = false;

                    //sales rep
                    else if ((int)row["id"] == 18)
                        ASPxNavBar2.Groups[5].Items[0].ClientVisible = false;
                    else if ((int)row["id"] == 19)
                        ASPxNavBar2.Groups[5].Items[1].ClientVisible = false;
                    else if ((int)row["id"] == 20)
                        ASPxNavBar2.Groups[5].Items[2].ClientVisible = false;
                    else if ((int)row["id"] == 21)
                        ASPxNavBar2.Groups[5].Items[3].ClientVisible = false;
                    else if ((int)row["id"] == 25)
                       ASPxNavBar2.Groups[5].Items[4].ClientVisible = false;

                    //inv rep
                    else if ((int)row["id"] == 22)
                        ASPxNavBar2.Groups[6].Items[0].ClientVisible = false;
                    else if ((int)row["id"] == 23)
                        ASPxNavBar2.Groups[6].Items[1].ClientVisible = false;
                    else if ((int)row["id"] == 24)
                        ASPxNavBar2.Groups[6].Items[2].ClientVisible = false;
                }
                //hide empty group
                for (int i = 0; i < ASPxNavBar2.Groups.Count; i++)
                {
                    // A group stays visible only if at least one of its items is still visible,
                    // and a group with no items is hidden. For example, if Groups[6] holds just
                    // the three items hidden by ids 22, 23 and 24, the group is hidden too.
                    bool visible = false;
                    for (int j = 0; j < ASPxNavBar2.Groups[i].Items.Count; j++)
                    {
                        if (ASPxNavBar2.Groups[i].Items[j].ClientVisible)
                        {
                            visible = true;
                            break;
                        }
                    }
                    ASPxNavBar2.Groups[i].ClientVisible = visible;
                }
            }
            else
            {
                // For anonymous sessions every entry in the bar's Items collection is hidden;
                // group visibility is left as bound.
                for (int i = 0; i < ASPxNavBar2.Items.Count; i++)
                    ASPxNavBar2.Items[i].ClientVisible = false;
            }

        }
    }
    /// <summary>
    /// Any item click resets the session's tr_id to null.
    /// </summary>
    protected void ASPxNavBar2_ItemClick(object source, NavBarItemEventArgs e)
    {
        Session["tr_id"] = null;
    }
    /// <summary>
    /// Gives items new-record URLs with id=0 by name; for example, name 21 leads to
    /// add_adj2.aspx?t=21&amp;id=0. Other names keep their bound NavigateUrl.
    /// </summary>
    protected void ASPxNavBar1_ItemDataBound(object source, NavBarItemEventArgs e)
    {
        if (e.Item.Name == "3")
            e.Item.NavigateUrl = "pages/add_move.aspx?id=0";
        else if (e.Item.Name == "4")
            e.Item.NavigateUrl = "pages/add_adj.aspx?id=0";
        else if (e.Item.Name == "21")
            e.Item.NavigateUrl = "pages/add_adj2.aspx?t=21&id=0";
        else if (e.Item.Name == "11")
            e.Item.NavigateUrl = "pages/add_adj2.aspx?t=11&id=0";
        else if (e.Item.Name == "7")
            e.Item.NavigateUrl = "pages/add_inv.aspx?id=0";
        else if (e.Item.Name == "41")
            e.Item.NavigateUrl = "pages/add_design.aspx?id=0&t=41";
        else if (e.Item.Name == "42")
            e.Item.NavigateUrl = "pages/add_manu.aspx?id=0&t=42";
    }

    /// <summary>
    /// Selects the first item whose NavigateUrl contains the last path segment and activates that
    /// item's group. For /pages/add_inv.aspx the segment is add_inv.aspx, which matches
    /// pages/add_inv.aspx?id=0. Matching is by substring, so a path ending in / yields an empty
    /// segment that matches the first item, and no match leaves the selection unchanged.
    /// </summary>
    protected void ASPxNavBar2_DataBound(object sender, EventArgs e)
    {
        string pageName = Request.Path.Substring(Request.Path.LastIndexOf("/") + 1);
        ASPxNavBar navBar = (ASPxNavBar)sender;
        for (int i = 0; i < navBar.Items.Count; i++)
        {
            if (navBar.Items[i].NavigateUrl.Contains(pageName))
            {
                navBar.ActiveGroup = navBar.Items[i].Group;
                navBar.SelectedItem = navBar.Items[i];
                break;
            }
        }
    }
}
