/*
 * Lists stock bills of one direction chosen by the query-string value t, either "11" or "21", and
 * sets the permission check, toolbar visibility, button text and page title from it. New and Edit
 * put a bill id, or an empty string for New, in Session["adj2_tr_id"] and send the user to
 * add_adj2.aspx with the same t. Print stores the bill id and type and leaves the redirect to
 * client script through grid properties. Delete removes the bill's transaction lines and then the
 * bill in one transaction, both limited by company, type and the check_user test.
 */
using mohaseb;
using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI;

public partial class userControls_adj2_list : ControlBase
{


    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();

        // Runs on every request, postbacks included, not only on the first load.
        check_permissions();

        if (!IsPostBack)
        {
            reset_sessions_info();

            check_permissions();

            ((DevExpress.Web.MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")).ClientVisible = pageAdd;
            ((DevExpress.Web.MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit")).ClientVisible = pageEdit;
            ((DevExpress.Web.MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete")).ClientVisible = pageDelete;


            // RowDeleting reads this value back to limit which bills can be deleted.
            Session["tr_type"] = Request.QueryString["t"];

            ((DevExpress.Web.MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")).Text = Request.QueryString["t"] == "11" ? "إضافة صرف مخزني" : "إضافة توريد مخزني";
            ASPxGridView1.DataBind();
            if (Request.QueryString["t"] != null && Request.QueryString["t"] == "11")
            { this.Page.Title = "صرف مخزني"; }

            else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "21")
                this.Page.Title = "توريد مخزني";


        }

    }

    /// <summary>
    /// t "21" needs bills_in, any other value needs bills_out, and a missing t falls back to
    /// bills_in.
    /// </summary>
    private void check_permissions()
    {
        if (Request.QueryString["t"]!= null)
        {
           if(Request.QueryString["t"]=="21")
            VerifyPermission((int)PagesEnum.bills_in);
            else
                        VerifyPermission((int)PagesEnum.bills_out);
         }
        else
            VerifyPermission((int)PagesEnum.bills_in);

    }

    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        string f_name = "";
        // Any other t leaves the export title empty.
        if (Request.QueryString["t"] != null && Request.QueryString["t"] == "11")
            f_name = "صرف مخزني"; 
        else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "21")
           f_name = "توريد مخزني";


        switch (e.Item.Name)
        {
            case "ExportToPDF":

                DB.fun db2 = new DB.fun();
                db2.export_pdf(this, Exporter, f_name);
                break;
            case "ExportToXLS":

                Exporter.WriteXlsToResponse(f_name);
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse(f_name);
                break;
         
            case "New":

           

                Session["adj2_tr_id"] = "";
                // A missing t defaults to "21" so the edit page always receives a type.
                Response.Redirect("add_adj2.aspx?t=" + (Request.QueryString["t"] ?? "21"));
                break;
            case "Edit":

                // Without a focused row there is nothing to edit.
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["adj2_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();

                Response.Redirect("add_adj2.aspx?t=" + (Request.QueryString["t"] ?? "21"));
                break;

            case "Print":
                if (ASPxGridView1.FocusedRowIndex < 0)
                    return;
                Session["p_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();
               Session["tr_type"] = Request.QueryString["t"] ?? "21";
                // The client reads cp_redirect and cp_redirect_url to open the print page.
                ASPxGridView1.JSProperties["cp_redirect"] = true;
                ASPxGridView1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
                break;
        }
    }

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        // "1" opens the focused row for editing, and RedirectOnCallback performs the redirect
        // inside a callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {

            Session["adj2_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "id" }).ToString();

            DevExpress.Web.ASPxWebControl.RedirectOnCallback("add_adj2.aspx?t=" + (Request.QueryString["t"] ?? "21"));

        }

    }
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        if (!pageDelete)
        {
            e.Cancel = true;
            return;
        }
        DB.fun fn = define_db();

        int tr_type = 0;
        int.TryParse(Convert.ToString(Session["tr_type"]), out tr_type);

        // Sized 11 so that format indices 0, 6, 9 and 10 match; the other slots are not referenced
        // by the templates.
        object[] args = new object[11];
        args[0] = e.Keys["id"];
        args[6] = tr_type;
        args[9] = Session["user_id"];
        args[10] = Session["comp_id"];

        // Lines are deleted before their bill, and both statements repeat the company, type and
        // check_user conditions so a bill outside them is left intact.
        string[] query = new string[] { 
        string.Format(@"delete from bill_transactions 
where bill_id={0} and bill_id in (select id from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", args),
                
        string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", args)
        };
        int retVal = fn.ExecuteTransaction(query);
        // A positive result cancels the grid's own delete; otherwise the grid goes on to delete
        // through its data source.
        if (retVal > 0)

            e.Cancel = true;


    }

    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the amount column gets custom text, formatted by format_number.
        if (e.Column.FieldName == "amount")
            e.DisplayText = this.format_number(e.Value); 
    }
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
}
