/*
 * Shows a chart of accounts as a DevExpress grid whose rows are either accounts from account_tree
 * or customers attached to an account. GetData returns the children of one parent, and the insert
 * and update handlers choose between the account and customer tables by the acc_type field. Each
 * handler runs its own SQL, then rebinds the grid and cancels the grid's own write. On every data
 * binding, DoSelect stores in Session["SelectResult"] the ids of accounts that have children;
 * DetailRowGetButtonVisibility reads that list to decide which rows get an expand button.
 * CellEditorInitialize keeps the account-number editor so that CustomCallback can fill in a
 * suggested number.
 */
using DevExpress.Web;
using MenuItem = DevExpress.Web.MenuItem;
using mohaseb;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class userControls_account_tree : ControlBase
{
    /// <summary>
    /// Overwritten from Session on every Page_Load, so these defaults matter only before that.
    /// </summary>
    string comp_id = "0", user_id = "1";
    
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Unions customers and accounts under parent reportsTo and sorts them by acc_id. Customer ids
    /// are shifted by 1000000, so customer 5 appears as 1000005 and does not clash with account
    /// ids. Only the customer branch is filtered by company. The acc_type column holds a fixed
    /// label that differs per branch.
    /// </summary>
    public static DataView GetData(int reportsTo, object comp_id)
    {

        
        // The data source is built in code from the "connectionString" configuration entry, and
        // Select with empty arguments hands back its rows as a DataView.
        SqlDataSource ds = new SqlDataSource();
        ds.ConnectionString = System.Configuration.ConfigurationManager.
              ConnectionStrings["connectionString"].ConnectionString;
        ds.ProviderName = System.Configuration.ConfigurationManager
              .ConnectionStrings["connectionString"].ProviderName;
        
        ds.SelectCommand = string.Format(
@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id='{1}'

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id "
            , reportsTo, sql_text(comp_id),reportsTo);
        
          return ds.Select(new DataSourceSelectArguments()) as DataView;


    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Session["comp_id"] and Session["user_id"] must exist, because ToString on a missing entry
    /// throws.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {
            reset_sessions_info();
            // Toolbar buttons are shown or hidden from the pageAdd and pageEdit flags of
            // ControlBase after the permission check.
            VerifyPermission(1);
            ((MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New")).ClientVisible = pageAdd;
            ((MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import")).ClientVisible = pageAdd;
            ((MenuItem)ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit")).ClientVisible = pageEdit;

            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // Selects the first item, whose Value is the company used by inserts, DoSelect and the
            // detail template.
            ASPxComboBox1.DataBind();
                ASPxComboBox1.SelectedIndex = 0;
            this.Page.Title = "دليل الحسابات";
        }
        // Set on every request, postbacks included, and built from the combo box's current value.
        ASPxGridView1.Templates.DetailRow = new MyDetailTemplate(ASPxComboBox1.Value);
    }


    /// <summary>
    /// acc_type "0" adds a child account and "1" adds a customer; any other value falls through to
    /// the grid's default insert.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {

        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun fn = define_db();
            int def_all_id = int.Parse(e.NewValues["parent_id"].ToString());

            // The new id is the parent id followed by the child count plus one, cast to integer:
            // parent 12 with 3 children gives '12'||4, which is 124.
            string query =

            
               @"insert into account_tree(id,name,parent_id,p) values"
               + "(('" + def_all_id + "'||(select count(*)+1 from account_tree where parent_id="+def_all_id+"))::integer,'"+ sql_text(e.NewValues["acc_name"])
               +"'," + def_all_id+",1)";

            fn.excute_query_update_del(query);
            ASPxGridView1.DataBind();

            ASPxGridView1.CancelEdit();
            // Cancelling stops the grid from inserting the row a second time through its data
            // source after the manual insert.
            e.Cancel = true;
        }
        else if (e.NewValues["acc_type"].ToString().Equals("1"))
        {

            DB.fun fn = define_db();
            int def_all_id = int.Parse(e.NewValues["parent_id"].ToString());

            String query = string.Format(@"insert into customers(name,gsm,address,email,acc_p_id,acc_no,comp_id) 
             values('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
            sql_text(e.NewValues["acc_name"]),
            sql_text(e.NewValues["phone"]),
            sql_text(e.NewValues["address"]),
            sql_text(e.NewValues["email"]),
             sql_text(e.NewValues["parent_id"]),
             sql_text(e.NewValues["acc_no"]),
              sql_text(ASPxComboBox1.Value)
            ); 

            fn.excute_query_update_del(query);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Branches on OldValues, so editing acc_type cannot switch a row between tables. The key must
    /// be a boxed int or the cast throws.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();
        int id = (int)e.Keys[0];
        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun fn = define_db();

            int def_all_id = int.Parse(e.NewValues["parent_id"].ToString());

            // Renames only; accounts with admin = 1 keep their name.
            String query = string.Format(@"update account_tree set name='{0}' where id={1} and admin<>1",
            sql_text(e.NewValues["acc_name"]),id 
            );

            fn.excute_query_update_del(query);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        


        }
        else if (e.OldValues["acc_type"].ToString().Equals("1"))
        {
            DB.fun fn = define_db();

            int def_all_id = int.Parse(e.NewValues["parent_id"].ToString());

            // Placeholder {5} is the key and {6} is acc_no, so the argument order differs from the
            // column order.
            String query = string.Format(
                @"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}',acc_no='{6}' where id_no={5} and id>0",
            sql_text(e.NewValues["acc_name"]),
            sql_text(e.NewValues["phone"]),
            sql_text(e.NewValues["address"]),
            sql_text(e.NewValues["email"]),
            sql_text(e.NewValues["parent_id"]), id,sql_text(e.NewValues["acc_no"])
            );

            fn.excute_query_update_del(query);

            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;


        }
    }


    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender,
    DevExpress.Web.ASPxGridViewDetailRowButtonEventArgs e)
        {
            // Relies on DoSelect having stored the list during data binding; rows whose key is not
            // in it get no expand button.
            if (!((ArrayList)Session["SelectResult"]).Contains(e.KeyValue))
                e.ButtonState = GridViewDetailRowButtonState.Hidden;
        }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        DoSelect();
    }
    /// <summary>
    /// Collects ids of accounts that have a customer of the selected company or a child account,
    /// and the union removes duplicates.
    /// </summary>
    void DoSelect()
    {
        string query = string.Format(
            @"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id='{0}'
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id",
        sql_text(ASPxComboBox1.Value));

        DB.fun fn = define_db();    

        ArrayList result = new ArrayList();
        DataTable tbl = fn.Get_Data(query);
        foreach (DataRow Row in tbl.Rows)
            result.Add( Row["id"]);
        Session["SelectResult"] = result;
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
        {
            if (e.Column.FieldName == "acc_name")
                e.Editor.Focus();

            // Kept so that a CustomCallback in the same request can write the suggested number
            // into this editor.
            if (e.Column.FieldName == "acc_no")
           acc_no_edit = e.Editor as ASPxTextBox;
                          
        }


    ASPxTextBox acc_no_edit;
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // "0" refreshes the grid and closes every open detail row.
        if (e.Parameters == "0")
        {

            ASPxGridView1.DataBind();
            ASPxGridView1.DetailRows.CollapseAllRows();

            return;
        }

        // Expects "parent|mode". Mode "0" uses the same parent-plus-count scheme as the insert, so
        // "12|0" with 3 children returns 124; any other mode asks get_acc_no with the parent and
        // company. A non-numeric parent becomes 0.
        if (e.Parameters.Contains("|"))
        {
           string[] para=  e.Parameters.Split('|');
                if (acc_no_edit != null)
                    {
                        ASPxGridView1.DataBind();
                   if (para.Length==2)
                   {DB.fun fn = define_db();
                 int parent_id = 0;
                 int.TryParse(para[0], out parent_id);
                 string qr ="";
                       if (para[1] == "0"){
                         qr = "select '" + parent_id+"'||count(*)+1 from account_tree where parent_id=" + parent_id;
                     }
                     else
                     qr = "select get_acc_no(" + parent_id + "," + comp_id + ")";

                        acc_no_edit.Text = fn.excute_query(qr);
               }     
            }
        }
    }

    /// <summary>
    /// Export items write the grid through Exporter under a fixed file title, and Import leaves for
    /// the import page.
    /// </summary>
    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {
            case "ExportToPDF":

                DB.fun db2 = new DB.fun();
                db2.export_pdf(this, Exporter, "دليل الحسابات");
                break;
            case "ExportToXLS":

                Exporter.WriteXlsToResponse("دليل الحسابات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("دليل الحسابات");
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
        }
    }

}
