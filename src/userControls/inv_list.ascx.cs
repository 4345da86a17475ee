/*
 * Lists the bills2 records whose tr_type is 7, following the same pattern as the other lists. It
 * offers toolbar exports, New, Edit and Print passing the id in Session["inv_tr_id"], a callback
 * "1" that opens the focused row, and a delete that removes the bill_transactions2 lines and the
 * bills2 row together. It also has a Post item. No permission check runs here, and the toolbar
 * items are not hidden.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.UI.HtmlControls;
using DevExpress.Web.Data;


public partial class userControls_inv_list : mohaseb.ControlBase
{
    

    protected void Page_Load(object sender, EventArgs e)

    {
        reset_sessions_info();

        if (!IsPostBack)
        {
            reset_sessions_info();
            // The value 7 goes into session before the grid binds, and again before each redirect
            // to add_inv.aspx.
            Session["tr_type"] = 7;
          

            ASPxGridView1.DataBind();
        }

    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
                  switch (e.Item.Name)
        {
            case "ExportToPDF":

                  DB.fun d = new DB.fun();
                  // PDF goes through the helper's export_pdf; the Excel formats are written
                  // directly by Exporter.
                  d.export_pdf(this, Exporter, "جرد مخزني");
                
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("جرد مخزني");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("جرد مخزني");
                break;

            case "New":
                // New hands on an empty id, where Edit and Print pass the focused row's id.
                Session["inv_tr_id"] = "";
                Session["tr_type"] = 7;
                Response.Redirect("add_inv.aspx");
                break;
            case "Edit":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = 7;
                Response.Redirect("add_inv.aspx");
                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                // Print leaves the redirect to client script through the cp_redirect properties.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_inv.aspx";
                break;

            case "Post":
                // Post requires a focused row but stores no id, and goes to add_inv_check.aspx
                // through RedirectOnCallback.
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_inv_check.aspx");
                break;
            default:
                break;
        }
    }

    

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                Session["inv_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = 7;
                DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_inv.aspx");
            }
        }

    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        // Deletion has no pageDelete check; the SQL limits it to the session company, type 7 and
        // check_user.
        DB.fun d = define_db();
        object[] paramArray = new object[11];
        paramArray[0] = e.Keys["id"];
        paramArray[6] = 7;
        paramArray[9] = Session["user_id"];
        paramArray[10] = Session["comp_id"];


        // Lines are removed first, and only for a bill that passes the same filters as the bill
        // delete.
        string sql_tran = string.Format(@"delete from bill_transactions2 
where bill_id={0} and bill_id in (select id from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", paramArray);
        string sql_bill = string.Format(@"delete from bills2 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", paramArray);


        int row = d.ExecuteTransaction(new string[] { sql_tran, sql_bill });
        // When rows were affected, e.Cancel stops the grid from running its own delete.
        if (row > 0)
            e.Cancel = true;





    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);

    }
}
