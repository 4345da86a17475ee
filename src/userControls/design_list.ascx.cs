/*
 * Lists bills3 records for two kinds chosen by the query-string value t, which is either 41 or 42
 * and is used as the tr_type. The value of t decides the permission checked, the page title, the
 * New caption, whether status_name is shown, and whether add_design.aspx or add_manu.aspx opens.
 * The selected id travels in Session["bill3_tr_id"]. A delete logs the bill SQL and then removes
 * the bill_transactions3 lines and the bills3 row in one transaction.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using MenuItem = DevExpress.Web.MenuItem;
using System.Web.UI.HtmlControls;
using DevExpress.Web.Data;


public partial class userControls_design_list : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        check_permissions();
        if (!IsPostBack)
        {
            reset_sessions_info();
            
            check_permissions();
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New") as MenuItem).ClientVisible = pageAdd;
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit") as MenuItem).ClientVisible = pageEdit;
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete") as MenuItem).ClientVisible = pageDelete;

            // The raw query-string value, possibly null, is kept in session; RowDeleting later
            // parses it back to an int.
            Session["tr_type"] = Request.QueryString["t"];
            (ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New") as MenuItem).Text = Request.QueryString["t"] == "41" ? "إضافة تصميم منتج" : "إضافة أمر إنتاج";
            ASPxGridView1.DataBind();
            // Only 41 hides status_name. If t is missing or is neither 41 nor 42, the title keeps
            // its default.
            if (Request.QueryString["t"] != null && Request.QueryString["t"] == "41")
            {
                Page.Title = "تصميم منتج";
                ASPxGridView1.Columns["status_name"].Visible = false;
            }
            else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "42")
                Page.Title = "أمر إنتاج";
        }

    }
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        // The title stays empty when t is missing or is neither 41 nor 42, so exports are then
        // given an empty name.
        string title = "";
        if (Request.QueryString["t"] != null && Request.QueryString["t"] == "41")
            title = "تصميم منتج";
        else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "42")
            title = "أمر إنتاج";

        switch (e.Item.Name)
        {
            case "ExportToPDF":

                  DB.fun d = new DB.fun();
                  d.export_pdf(this, Exporter, title);
                
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse(title);
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse(title);
                break;

            case "New":
                Session["bill3_tr_id"] = "";
                // A missing t counts as 41 here, so New then opens add_design.aspx?t=41. Any other
                // value goes to add_manu.aspx with that value; for example, t=42 opens
                // add_manu.aspx?t=42.
                if ((Request.QueryString["t"] ?? "41").Equals("41"))
                    Response.Redirect("add_design.aspx?t=" + (Request.QueryString["t"] ?? "41"));
                else
                    Response.Redirect("add_manu.aspx?t=" + Request.QueryString["t"]);
                break;
            case "Edit":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["bill3_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                if ((Request.QueryString["t"] ?? "41").Equals("41"))
                    Response.Redirect("add_design.aspx?t=" + (Request.QueryString["t"] ?? "41"));
                else
                    Response.Redirect("add_manu.aspx?t=" + Request.QueryString["t"]);


                break;
            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["bill3_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                // Both kinds print through print_design.aspx, using the client-side redirect
                // properties.
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_design.aspx";
                break;


            default:
                break;
        }
    }

    /// <summary>
    /// Requires permission 26 when t is 41 or missing, and 27 for every other value, including
    /// values other than 42.
    /// </summary>
    private void check_permissions()
    {
        if (Request.QueryString["t"] != null)
        {
            if (Request.QueryString["t"] == "41")
            {
                VerifyPermission(26);
            }
            else
            {
                VerifyPermission(27);
            }


        }
        else { VerifyPermission(26); }



    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length > 0)
        {
            if (e.Parameters == "1")
            {
                // Routes the same way as the Edit item, but through RedirectOnCallback because it
                // runs in a grid callback.
                Session["bill3_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                if ((Request.QueryString["t"] ?? "41").Equals("41"))
                    DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_design.aspx?t=" + (Request.QueryString["t"] ?? "41"));
                else
                    DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_manu.aspx?t=" + Request.QueryString["t"]);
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
        object[] paramArray = new object[11];
        paramArray[0] = e.Keys["id"];
        int tr_type;
        // TryParse leaves tr_type at 0 when the session value is null or not a number, and the
        // filters then match only bills with tr_type 0.
        int.TryParse(Convert.ToString(Session["tr_type"]), out tr_type);
        paramArray[6] = tr_type;
        paramArray[9] = Session["user_id"];
        paramArray[10] = Session["comp_id"];


        string sql_tran = string.Format(@"delete from bill_transactions3 
where bill_id={0} and bill_id in (select id from bills3 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", paramArray);
        string sql_bill = string.Format(@"delete from bills3 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", paramArray);
        // Only the bill delete statement is logged, before anything runs.
        d.insert_log("query=" + sql_bill);

        int row = d.ExecuteTransaction(new string[] { sql_tran, sql_bill });
        if (row > 0)
            e.Cancel = true;






    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Formats the amount the same way as the other lists.
        if (e.Column.FieldName == "amount")
            e.DisplayText = format_number(e.Value);


    }
}
