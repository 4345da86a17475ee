/*
 * Lists the bills whose tr_type is 4. Page_Load checks permission 7 and sets the visibility of the
 * New, Edit and Delete items from the base-class flags. The toolbar and the custom callback pass
 * the chosen bill id to add_adj.aspx or print_adj.aspx through Session["adj_tr_id"]; New passes an
 * empty string. A delete removes the bill's transaction lines and then the bill in one
 * transaction, limited to the session company and to the check_user database function.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using MenuItem = DevExpress.Web.MenuItem;
using System.Web.UI.HtmlControls;
using DevExpress.Web.Data;


public partial class userControls_adj_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        VerifyPermission(7);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(7);
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New") as MenuItem).ClientVisible = pageAdd;
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit") as MenuItem).ClientVisible = pageEdit;
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete") as MenuItem).ClientVisible = pageDelete;



            // The value 4 goes into session before the grid binds, and again in each branch that
            // leaves for add_adj.aspx.
            Session["tr_type"] = 4;

            ASPxGridView1.DataBind();
        }

    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
                  switch (e.Item.Name)
        {
            case "ExportToPDF":

                  DB.fun d = new DB.fun();
                  // PDF goes through the helper's export_pdf; the XLS and XLSX cases write
                  // straight from Exporter.
                  d.export_pdf(this, Exporter, "تسوية مخزنية");
                
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("تسوية مخزنية");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("تسوية مخزنية");
                break;

            case "New":
                // New hands on an empty id, where Edit and Print hand on the focused row's id.
                Session["adj_tr_id"] = "";
                Session["tr_type"] = 4;
                Response.Redirect("add_adj.aspx");
                break;
            case "Edit":
                // FocusedRowIndex is negative when no row is focused, so Edit and Print then do
                // nothing.
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = 4;
                Response.Redirect("add_adj.aspx");
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                // Print does not redirect on the server; it returns cp_redirect and
                // cp_redirect_url as client properties for the grid's client script.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_adj.aspx";
                break;

          
            default:
                break;
        }
    }

    

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            // "1" is the only parameter handled. It opens the focused row for editing, using
            // RedirectOnCallback because this code runs inside a grid callback.
            if (e.Parameters == "1")
            {
                Session["adj_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = 4;
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_adj.aspx");
            }
        }

    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        if (!pageDelete)
        {
            e.Cancel = true;
            return;
        }

        DB.fun d = define_db();
        // The array has eleven slots so that the format strings can use indices 0, 6, 9 and 10;
        // the other slots are never referenced.
        object[] paramArray = new object[11];
        paramArray[0] = e.Keys["id"];
        paramArray[6] = 4;
        paramArray[9] = Session["user_id"];
        paramArray[10] = Session["comp_id"];


        // Lines are deleted only when their parent bill passes the same company, type and
        // check_user filters as the bill delete, and they are deleted before the bill.
        string sql_tran = string.Format(@"delete from bill_transactions 
where bill_id={0} and bill_id in (select id from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", paramArray);
        string sql_bill = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", paramArray);


        // Both statements run in order in one transaction. When it reports affected rows, e.Cancel
        // stops the grid from running its own delete.
        int row = d.ExecuteTransaction(new string[] { sql_tran, sql_bill });
        if (row > 0)
            e.Cancel = true;
       




    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column is reformatted, using the base class's format_number.
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);
      
    }
}
