/*
 * Runs a stock document editor made of a header form (date, currency, account, branch, discount,
 * other cost) and a batch-edited item grid. The grid rows are kept in the items_temp staging
 * table, keyed by session id and user id. The grid's insert, update and delete handlers write to
 * that table. ASPxCallbackPanel1_Callback dispatches numbered client commands for save, delete,
 * print and total recalculation. Saving copies the staged rows into bills and bill_transactions
 * through one ExecuteTransaction call, either updating the bill held in Session["adj2_tr_id"] or
 * inserting a new one. Session keys carry the open bill id, tr_type and cached sys_conf values
 * across postbacks and callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DevExpress.Web.Data;
using System.Collections.Specialized;
using DevExpress.Web;
using DevExpress.Web.Bootstrap;
using System.Data;
using System.Threading;
using System.Windows;
using Microsoft.AspNet.Identity.Owin;

 



public class userControls_adj2_edit : mohaseb.ControlBase
{
    protected ScriptManager ScriptManager1;
    protected ASPxTextBox h_comp_id;
    protected ASPxSpinEdit ASPxFormLayout1_E1;
    protected ASPxSpinEdit doc_ref_no;
    protected ASPxDateEdit date_;
    protected ASPxComboBox curr;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_curr;
    protected ASPxComboBox cus_name;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_accounts;
    protected ASPxComboBox br_name;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_branches;
    protected ASPxSpinEdit curr_price;
    protected ASPxTextBox remarks;
    protected ASPxSpinEdit amount;
    protected ASPxTextBox tr_id;
    protected ASPxHiddenField h_item_id;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_tax;
    protected ASPxHint ASPxHint1;
    protected ASPxGridView ASPxGridView1;
    protected ASPxSpinEdit discount;
    protected ASPxRadioButtonList discount_type;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_discount_type;
    protected ASPxSpinEdit cost2;
    protected ASPxButton btn_add;
    protected ASPxButton btn_delete;
    protected ASPxButton btn_print;
    protected ASPxFormLayout ASPxFormLayout1;
    protected userControls_add_cash_account add_cash_account;
    protected userControls_add_account add_account;
    protected userControls_add_item add_item;
    protected userControls_add_curr_price add_curr_price;
    protected ASPxCallbackPanel ASPxCallbackPanel1;
    protected ASPxHiddenField hf;
    /// <summary>
    /// Client-side copy of the document number of the open bill, or null for a new bill.
    /// </summary>
    protected ASPxHiddenField hf_tr_id;
    /// <summary>
    /// Client-side copy of the open bill id; Page_Load and callback "6" set it.
    /// </summary>
    protected ASPxHiddenField hf_b_tr_id;
    /// <summary>
    /// Holds "1" for a new bill and "2" for an existing one, under key cbVal. hide_controls sets
    /// it, and bill_save and the print methods read it to choose between insert and update.
    /// </summary>
    protected ASPxHiddenField hf_opt;
    protected ASPxHiddenField hf_change;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_gv;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_items;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_units;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

    /// <summary>
    /// Hides the inherited Profile with a typed view of the current context profile. The cast
    /// throws if the profile is of another type.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)base.Context.Profile;
        }
    }

    /// <summary>
    /// Same typed-cast pattern for the application instance.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)base.Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Placeholders until get_user_info copies the session values. Page_Load and the callback
    /// handlers call it first, so the SQL they build uses the caller's company, user and branch.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    /// <summary>
    /// Calls reset_sessions_info first, then reads the three ids. A missing session key throws,
    /// because ToString is called on null.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
         comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Customer lookup SQL. {0} is the company id, filled by string.Format. Callers append a where
    /// clause on the outer alias a, whose columns are id, acc_id, acc_name, acc_parent and phone.
    /// Because the text goes through string.Format, any literal brace added here would need
    /// doubling.
    /// </summary>
    string sql_search = @"
        select a.id ,a.acc_id,a.acc_name  ,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0}
      
        ) as a ";
    
    /// <summary>
    /// Points the item_id column's combo editor at SqlDataSource_items. It shows the name field and
    /// stores item_id as Int32.
    /// </summary>
    private void bind_items()
    {
        GridViewDataComboBoxColumn col2 = (GridViewDataComboBoxColumn)ASPxGridView1.Columns["item_id"];
        col2.PropertiesComboBox.DataSource = this.SqlDataSource_items;
        col2.PropertiesComboBox.TextField = "name";
        col2.PropertiesComboBox.ValueField = "item_id";
        col2.PropertiesComboBox.ValueType = typeof(System.Int32);
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Reloads sys_conf synchronously so that param_15 is current. When param_15 is "0", the price
    /// and total columns become read-only; any other value leaves them as they are.
    /// </summary>
    private void check_item_price_edit()
    {
        get_params();
        if (Session["param_15"].ToString() == "0")
        {
           
            (ASPxGridView1.Columns["item_price"] as GridViewDataSpinEditColumn).ReadOnly = true;
            (ASPxGridView1.Columns["item_total"] as GridViewDataSpinEditColumn).ReadOnly = true;
        }
    }

    /// <summary>
    /// The first block runs only on a plain first request, not on postbacks or DevExpress
    /// callbacks. The permission check at the end runs on every request once tr_type is known.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if (!IsPostBack && !Page.IsCallback)
        {
            get_user_info();
            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // Cleared on each first load. Callback "6" later sets it to the bill the user moved
            // away from.
            Session["b_tr_id"] = "0";
            // A different ?t= transaction type discards the stored bill id, so a bill of the
            // earlier type is not reopened under the new type.
            if (Session["tr_type"] != null )
                if (Session["tr_type"].ToString() != Request.QueryString["t"])
                {
                    Session["adj2_tr_id"] = "";
                    Session["tr_type"] = Request.QueryString["t"];
                     
                } 

            // Any ?id= also clears the stored bill, so the page opens as new. The value of id
            // itself is not read in this method.
            if (Request.QueryString["id"] != null)
            {
                Session["adj2_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
                 
            }
            
            
            // get_params runs twice here: once inside check_item_price_edit and once on a worker
            // thread that is joined. Both finish before the branch below reads the session
            // parameters.
            check_item_price_edit();
            get_params_thread();
            // Edit mode. A non-empty adj2_tr_id reloads that bill's saved lines into items_temp,
            // then binds the header form through SqlDataSource1 filtered by tr_type.
            if (Session["adj2_tr_id"] != null && Session["adj2_tr_id"].ToString() != ""
              && Session["tr_type"] != null
                && Session["adj2_tr_id"].ToString().Length > 0)
                {
               

                tr_id.Text = Session["adj2_tr_id"].ToString();
                // Requires Session["session_id"]. The staged rows for this session are replaced,
                // not merged.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                this.ASPxFormLayout1.DataBind();
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
                check_permissions();
                // false keeps the loaded header values and shows the edit, delete and print
                // buttons according to the page permission flags.
                reset_fields(false);


            }
            else
            {
                 
                // New-bill mode. The hidden fields are nulled so the client sees no open bill.
                Session["adj2_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);

                // Without ?t=, only the bills_in permission is verified. reset_fields(true) below
                // then sets tr_type to 1.
                if (Request.QueryString["t"] != null)
                {
                    Session["tr_type"] = Request.QueryString["t"];
                    check_permissions();
                }
                else
                VerifyPermission((int)PagesEnum.bills_in);
                 


                // Clears staging before binding, so the grid starts empty for the new bill.
                reset_table();
                this.ASPxFormLayout1.DataBind();
                reset_fields(true);


            }
            // Starts the item recalculation in the background. The request does not wait for it.
            item_qty_thread();
            // tr_type 11 and 21 each get their own fixed Arabic title. Other values leave
            // Page.Title unchanged.
            if (Session["tr_type"] != null &&
                Session["tr_type"].ToString() == "11")
            {
                this.Page.Title = "صرف مخزني";
            }
            else
            if (Session["tr_type"] != null &&
                Session["tr_type"].ToString() == "21")
            {
                this.Page.Title = "توريد مخزني";
            }

            // ?r= prefills the form from a bills3 record with tr_type 42: branch, currency, a
            // remark built from its bill_no2, and other cost. Its remaining lines are then staged.
            // The int casts need br_id3 and curr_id to come back as integer columns, and a
            // non-integer r is ignored by TryParse.
            int r_id;
            if (Request.QueryString["r"] != null && int.TryParse(Request.QueryString["r"], out r_id))
            {
                DB.fun db5 = define_db3();
                DataTable dt5 = db5.Get_Data("select a.* from bills3 a  where  a.tr_type=42 and a.comp_id='" + comp_id + "' and a.id=" + r_id);
                if (dt5 != null && dt5.Rows.Count > 0)
                {
                    br_name.Value = (int)dt5.Rows[0]["br_id3"];
                    curr.Value = (int)dt5.Rows[0]["curr_id"];
                    remarks.Text = "توريد لأمر إنتاج #" + dt5.Rows[0]["bill_no2"];
                    cost2.Text = dt5.Rows[0]["cost_t"].ToString();
                    
                    get_item_order_balance_insert(Request.QueryString["r"], dt5.Rows[0]["br_id3"].ToString(), comp_id, Session["session_id"].ToString(), user_id );
                }
                
            }
            
        }
        // Runs on postbacks and callbacks too. check_permissions returns early while the grid
        // itself is in a callback.
        if (Session["tr_type"] != null)
            check_permissions();
    }

    /// <summary>
    /// Stages into items_temp what is still outstanding on a tr_type 42 bills3 record for branch
    /// br_id_. The grid is rebound only when rows were inserted.
    /// </summary>
    public void get_item_order_balance_insert(string tr_id_, string br_id_,
   string comp_id_, string session_id_, string user_id_)
    {
        // Subquery a lists the record's lines. Subquery b sums each item's signed stock movement
        // in the branch: tr_type starting with 2 adds, starting with 1 subtracts, is_back reverses
        // types 1 and 2, type 3 transfers subtract at br_id and add at to_br_id, and type 4 adds
        // for adj_id 2 or 4 and subtracts otherwise. That sum, scaled by u_val and c_val, is
        // subtracted from qty_pr. Example: qty_pr 10, movement 4, u_val and c_val 1 gives 6
        // staged; a movement of 10 gives 0 and the row is dropped by the final > 0 filter.
        string query = @"insert into items_temp  (session_id,user_id,item_id,item_type_id  ,qty,qty_t, price,curr_id,remark,unit_id,u_val,base_unit,qty_pr ) select  
'" + session_id_ + "','" + user_id_ + @"',a.item_id,a.item_type_id  ,COALESCE(b.item_qty,a.qty_pr*a.u_val*a.c_val)  qty,COALESCE(b.item_qty,a.qty_pr*a.u_val*a.c_val)   qty_t, COALESCE(b.cost_price,a.cost_price) price,
COALESCE(b.curr_id,a.curr_id_) curr_id ,COALESCE(b.remarks,a.remark) remarks ,a.unit_id,a.u_val,a.base_unit, COALESCE(b.item_qty,a.qty_pr*a.u_val*a.c_val)  qty_pr  
from  (select a.*,b.curr_id curr_id_ from bill_transactions3_v a,bills3 b   where a.bill_id=b.id and b.id= " + tr_id_ + " and comp_id="+comp_id_+@" and b.tr_type=42 ) 
a left join (select  d.id item_id,d.item_type_id,c.name _id,d.name item_name , f. qty_pr- round(sum(case when substring(a.tr_type::text,1,1)='2' and a.is_back=0 then b.qty_pr*b.u_val*b.c_val 
 when a.tr_type=2 and a.is_back=1 then b.qty_pr*-1*b.u_val*b.c_val 
 when substring(a.tr_type::text,1,1)='1' and a.is_back=0 then b.qty_pr*-1*b.u_val*b.c_val
when a.tr_type=1 and a.is_back=1 then b.qty_pr*b.u_val*b.c_val
when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val 
 when a.tr_type=4 and a.adj_id in(2,4) and c.id=a.br_id then b.qty_pr*b.u_val*b.c_val 
 when a.tr_type=4 and a.adj_id not in(2,4) and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val 
 when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.to_br_id then b.qty_pr*b.u_val*b.c_val 
else 0 end )::numeric,2)*f.u_val*f.c_val  as item_qty,h.curr_id,'' remarks,f.unit_id,f.u_val,f.base_unit,f.cost_price from bills a,bill_transactions_v b,branches c,items d ,bill_transactions3_v f,bills3 h where a.id=b.bill_id  and (c.id=a.br_id or c.id=a.to_br_id)  and b.item_id=d.id and f.item_id=d.id and f.bill_id=h.id and h.tr_type=42 and c.id= " + br_id_ +" and c.comp_id= "+comp_id_+" and h.id="+tr_id_+" and h.comp_id=" + comp_id_ + @" and c.comp_id=h.comp_id 
 group by c.name,d.name,d.id ,d.item_type_id,f.item_id,h.curr_id,f.unit_id,f.u_val,f.c_val,f.base_unit,f.qty_pr,f.cost_price) b on (a.item_id=b.item_id ) 
  where COALESCE(b.item_qty,a.qty_pr)  >0 ";
        // excute_query_update_del returns the affected-row count, so 0 means nothing was
        // outstanding.
        DB.fun db2 = define_db3();
        int v2 = db2.excute_query_update_del(query);
        if (v2 > 0)
            refresh_gv();
    }

    /* push functions in thread */

    private void get_params_thread()
    {
        // Runs get_params on a new thread and blocks on Join. The caller continues only after the
        // session parameters are written.
        ThreadStart ts = new ThreadStart(get_params);
        Thread th = new Thread(ts);
        th.Start();
        th.Join();
    }

    /// <summary>
    /// Last sys_conf snapshot. Each get_params call replaces it.
    /// </summary>
    DataTable dt_param = null;
    /// <summary>
    /// Copies sys_conf ids 7, 13, 15, 16 and 17 into Session["param_N"] as strings. An id missing
    /// from the table leaves any earlier session value in place, and a null table writes nothing.
    /// Later readers call ToString on param_7, param_13 and param_15, so those rows must exist.
    /// </summary>
    private void get_params()
    {

        DB.fun db = define_db();
        dt_param = db.Get_Data("select id,value_ from sys_conf");
        if (dt_param != null)
        {
            DataRow[] dr = dt_param.Select("id = 7");
            if (dr.Length > 0)
                Session["param_7"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 13");
            if (dr.Length > 0)
                Session["param_13"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 15");
            if (dr.Length > 0)
                Session["param_15"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 16");
            if (dr.Length > 0)
                Session["param_16"] = dr[0]["value_"].ToString();

            dr = dt_param.Select("id = 17");
            if (dr.Length > 0)
                Session["param_17"] = dr[0]["value_"].ToString();


        }
    }

    /// <summary>
    /// Writes an Entering or Exiting marker with the calling method's name and
    /// minute:second:millisecond to the ASP.NET trace. Frame 1 of the stack is the method that
    /// called writeTrace.
    /// </summary>
    private void writeTrace(bool enteringFunction)
    {
        if (!this.Trace.IsEnabled)
        {
            // Trace is off, no need to do anything
            return;
        }
        string callingFunction = "Undetermined method";
        string enterOrExit = enteringFunction ? "Entering" : "Exiting";
        try
        {
            // Look up the callstack to get the calling function.
            System.Diagnostics.StackTrace stackTrace =
                new System.Diagnostics.StackTrace();
            callingFunction = stackTrace.GetFrame(1).GetMethod().Name;
        }
        catch (Exception)
        {
            // GetFrame might have returned a null reference
        }
        this.Trace.Write(
            enterOrExit + ":" + callingFunction + "#"
            + DateTime.Now.Minute + ":" + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);
    }


    /// <summary>
    /// tr_type "21" is checked against bills_in; every other value, including "11", is checked
    /// against bills_out. Throws if tr_type is missing from session, so callers check it first.
    /// </summary>
    private void check_permissions()
    {
        if (ASPxGridView1.IsCallback) return;
        if (Session["tr_type"].ToString() == "21")
        {
            VerifyPermission((int)PagesEnum.bills_in);
        }
        else
        {
            VerifyPermission((int)PagesEnum.bills_out);
        }
    }

    /// <summary>
    /// Starts check_permissions on its own thread without waiting for it.
    /// </summary>
    private void check_permissions_thread()
    {
        ThreadStart ts = new ThreadStart(check_permissions);
        Thread th = new Thread(ts);
        th.Start();
    }

    /// <summary>
    /// Starts update_item_qty on its own thread without joining. Page_Load, bill_save, callbacks
    /// "6" and "7", and BatchUpdate all use it.
    /// </summary>
    private void item_qty_thread()
    {
        ThreadStart ts = new ThreadStart(update_item_qty);
        Thread th = new Thread(ts);
        th.Start();
    }

    /// <summary>
    /// Rebuilds the item calculations through recreate_items_calc, then parses adj2_tr_id when it
    /// is set.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        if (Session["adj2_tr_id"] != null &&
              Session["adj2_tr_id"].ToString() != "")
        {
            int.Parse(Session["adj2_tr_id"].ToString());
             
        }
    }

    /// <summary>
    /// Same start-without-waiting pattern for update_items_calc, which reset_fields uses when
    /// param_13 is "1".
    /// </summary>
    private void update_items_calc_thread()
    {
        ThreadStart ts = new ThreadStart(update_items_calc);
        Thread th = new Thread(ts);
        th.Start();
    }

    private void update_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
    }

    /// <summary>
    /// b true means an existing bill: add, delete and print visibility follow pageEdit, pageDelete
    /// and pageView. b false means a new bill: delete and print stay hidden and add follows
    /// pageAdd. The hf_opt value written at the end is what bill_save later reads.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;


        // With submit behaviour off, the buttons do not render as form-submit buttons.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (b)
            remarks.Focus();

        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
        }
        else btn_add.ClientVisible = pageAdd;

        if (!b)// new 
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");

    }

    /// <summary>
    /// Deletes this session's staged rows, limited by the database function check_user against
    /// user_id. Every other staging step assumes it ran first for a new bill.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        string query = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' "
            ,user_id, Session["session_id"]);

        db.excute_query_update_del(query);
    }

    /// <summary>
    /// Null becomes an empty string, and single quotes are doubled so the value can sit inside a
    /// quoted SQL literal. Example: O'Neil becomes O''Neil.
    /// </summary>
    private string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// True only for text that parses as a long. Null, "1.5" and "" all fail, while "-1" passes.
    /// Used before combo values are placed unquoted into SQL.
    /// </summary>
    private bool is_sql_number(object value)
    {
        long n;
        return value != null && long.TryParse(value.ToString(), out n);
    }

    /// <summary>
    /// Builds, but does not run, an update that fills empty tr_p_temps remarks for this session and
    /// p_id with the header remarks. update_row runs it only after a row change succeeds.
    /// </summary>
    private string update_p_remarks()
    {
        string query = string.Format(@"update tr_p_temps set remarks='{2}' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='{3}' ", user_id, Session["session_id"], sql_text(remarks.Text), sql_text(tr_id.Text));
        return query;
    }
    /// <summary>
    /// Replaces this session's staging rows with the saved lines of bill tr_id_. The staged price
    /// is cost_price plus sls_u_price. The delete and insert go to one ExecuteTransaction call,
    /// after reset_table has already cleared the same rows.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        string query,
            query1 = "";

        DB.fun db = define_db();
        query = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ",tr_id_,session_id,user_id_);
        query1 = string.Format(
             @"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,u_cost2,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,u_cost2,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  ",tr_id_,comp_id_,session_id,user_id_);



        db.ExecuteTransaction(new string[] { query, query1});

    }

    /// <summary>
    /// Loads parameters only when param_17 has not yet been cached.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null)
            get_params();
         
    }

    /// <summary>
    /// isNew clears staging and the header inputs and assigns a fresh document number; false keeps
    /// the values of the open bill. Both paths hide the selected column, set the buttons and title,
    /// and start the background recalculation when param_13 is "1".
    /// </summary>
    private void reset_fields(bool isNew)
    {
        (ASPxGridView1.Columns["selected"] as GridViewColumn).Visible = false;
        {
            if (isNew)
            {
                Session["adj2_tr_id"] = "";
                reset_table();
            }
            hide_controls(!isNew);
            DB.fun db = define_db();

            h_comp_id.Text = comp_id;
            if (isNew)
            {

                // Keeps a date or currency already posted back, otherwise defaults to today and
                // currency 0. Currency 0 hides the rate field and stores rate 0; any other
                // currency looks up its rate for the date.
                date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                curr.Value = curr.Value == null ? 0 : curr.Value;
                date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                if ((int)curr.Value == 0)
                {
                    curr_price.Text = "0";
                    curr_price.ClientVisible = false;
                }
                else
                {
                    curr_price.ClientVisible = true;
                    curr_price.Text = db.get_currency_price(curr.Value.ToString(), date_.Text).ToString();
                }


                remarks.Text = "";
                tr_id.Text = "";


                // Clears the account and defaults the branch to the user's session branch unless
                // one is already chosen.
                cus_name.Value = "";
                br_name.Value = br_name.Value == null ? int.Parse(br_id) : br_name.Value;
                if (doc_ref_no.Text.Length == 0)
                    doc_ref_no.Focus();

                // Discount type defaults to "1"; discount and other cost are emptied.
                discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
                discount.Text = "";
                
                cost2.Text = "";

            }
            if (doc_ref_no.Text.Length == 0)
                doc_ref_no.Focus();
            // tr_type is stored here as an int, unlike the string copied from the query string
            // elsewhere. Readers compare it through ToString, so both forms match.
            if (isNew)
            {
                set_default_bill_type();

                if (Request.QueryString["t"] != null)
                    Session["tr_type"] = int.Parse(Request.QueryString["t"]);
                else
                    Session["tr_type"] = 1;
            }

            update_title();
            if (isNew)
                set_doc_no(isNew);
            // get_params runs when the value was never cached. A sys_conf table without id 13
            // would still leave it null here.
            if (Session["param_13"] == null) get_params();
            if (Session["param_13"].ToString() == "1")
                update_items_calc_thread();
        }
    }
    /// <summary>
    /// Lists customers whose phone, account number and name, joined as one text, contain the typed
    /// filter. Quotes in the filter are doubled by sql_text, but % and _ still act as LIKE
    /// wildcards. The {0} in sql_search and the {1} here both come from this single string.Format
    /// call.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db();


        get_user_info();
        if (comp_id == null) return;
        string query = string.Format(sql_search + @" where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'"
            , comp_id, sql_text(e.Filter));

        System.Data.DataTable dt = db.Get_Data(query);
        cus_name.DataSource = dt;
        cus_name.DataBind();
    }
    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
    }

    /// <summary>
    /// Loads every customer of the company into cus_name with no filter.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun db = define_db();
        CustomUserManager manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();

        if (comp_id == null) return;
        string query = string.Format(sql_search, comp_id);
        System.Data.DataTable dt = db.Get_Data(query);
        cus_name.DataSource = dt;
        cus_name.DataBind();


    }

    /// <summary>
    /// The next number is the highest bill_no2 (nulls counted as 0) for this company and tr_type,
    /// plus 1. Example: existing 7 and 12 give 13. With no bills, max returns null, res is empty
    /// and "1" is used. tr_id is overwritten only when it is empty or force_update is set.
    /// </summary>
    private void set_doc_no(bool force_update)
    {

        DB.fun db = define_db();
        string res = db.excute_query(String.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}", comp_id, Session["tr_type"]));
        doc_ref_no.Text = (res == null || res.Length == 0) ? "1" : res;
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = (res == null || res.Length == 0) ? "1" : res;
        
    }

    /// <summary>
    /// Adds one grid row to items_temp and returns the affected-row count. It returns 0 when item,
    /// unit, qty or price is missing, or when item_id, tax_id or the currency is not a whole
    /// number. qty and price are stored as absolute values, so -3 becomes 3.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null
       || NewValues["unit_id"] == null
       || NewValues["qty"] == null
       || NewValues["item_price"] == null
       || !is_number(NewValues["item_id"].ToString())
       || !is_sql_number(NewValues["tax_id"])
       || !is_sql_number(curr.Value))
            return 0;


         
        DB.fun db5 = define_db();

        // Array slots map to placeholders: {0} item, {1} unit name, {2} qty, {3} price, {4}
        // remark, {5} tax id, {10} user, {11} session, {12} currency. Unset slots format as empty
        // text.
        object[] myArray = new object[16];
        myArray[0] = NewValues["item_id"];
        myArray[1] = sql_text(NewValues["unit_id"]);
        myArray[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        myArray[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        myArray[4] = sql_text(NewValues["remark"]);
        myArray[5] = NewValues["tax_id"];
        myArray[6] = NewValues["item_total"];
        myArray[7] = comp_id;
        myArray[10] = user_id;
        myArray[11] = Session["session_id"];
        myArray[12] = curr.Value;

        // The unit arrives as a name and is resolved to its id and u_val. qty fills qty, qty_t and
        // qty_pr alike. base_unit is the item's own unit, the price comes from
        // get_item_base_price, and the tax from get_tax_value on qty times price.
        string query = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),
{10},'{11}')", myArray);

         
        int v5 = db5.excute_query_update_del(query);

        return v5;
    }

    /// <summary>
    /// When selected is "0", the staged row with that no_ is deleted instead of updated. Otherwise
    /// the row is rewritten like insert_row, keyed by no_, session and user. Here tax id and
    /// currency must be whole numbers, or 0 is returned. After a change, empty tr_p_temps remarks
    /// are filled from the header.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null
                  || NewValues["unit_id"] == null
                  || NewValues["qty"] == null
                  || NewValues["item_price"] == null
                  || !is_number(NewValues["item_id"].ToString()))
            return 0;


         
        DB.fun db5 = define_db();


        // The array is sized 50, so placeholder slots up to {17} exist. {16} is the row key,
        // quote-escaped.
        object[] myArray = new object[50];
        myArray[0] = NewValues["item_id"];
        myArray[1] = sql_text(NewValues["unit_id"]);
        myArray[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        myArray[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        myArray[4] = sql_text(NewValues["remark"]);
        myArray[5] = NewValues["tax_id"];
        myArray[6] = NewValues["item_total"];
        myArray[7] = comp_id;
        myArray[10] = user_id;
        myArray[11] = Session["session_id"];
        myArray[12] = curr.Value;
        myArray[16] = sql_text(Keys["id"]);
        myArray[17] = NewValues["selected"];

        string query = "";
        if (myArray[17] != null && myArray[17].ToString() == "0")
            query = string.Format(@"delete from items_temp where no_='{16}' and session_id='{11}' 
and user_id={10};", myArray);
        else
        {
            if (!is_sql_number(myArray[5]) || !is_sql_number(myArray[12]))
                return 0;
            query = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", myArray);
        }

        string query1 = update_p_remarks();
         
        int v5 = db5.excute_query_update_del(query);
        if (v5 > 0)
        {
            db5.excute_query_update_del(query1);
        }
         
         
        return v5;
    }

    /// <summary>
    /// Returns 0 when there is no key id. The no_ deleted is taken from the row values' id and
    /// limited to this session and user.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null )
            return 0;

         
        DB.fun db5 = define_db();

        object[] myArray = new object[50];
        myArray[10] = user_id;
        myArray[11] = Session["session_id"];
        myArray[12] = sql_text(NewValues["id"]);

        string query = string.Format(@"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", myArray);

         
        int v5 = db5.excute_query_update_del(query);
         
        return v5;
    }

    /// <summary>
    /// Rebinds the grid so its rows and footer totals reflect items_temp.
    /// </summary>
    private void refresh_gv()
    {
        this.ASPxGridView1.DataBind();
    }


    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Changes only btn_add's caption; message is not read.
    /// </summary>
    public void ListnerMethod(string message)
    {

        btn_add.Text = "focus";
    }

    /// <summary>
    /// Depth-first search. It tries parent.FindControl, which searches one naming container, then
    /// recurses into each child in order. It returns the first match, or null. The cost grows with
    /// the size of the whole subtree.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control control = parent.FindControl(id);

        if (control == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                control = FindControlDeep(parent.Controls[i], id);
                if (control != null)
                {
                    break;
                }
            }
        }

        return control;
    }

    /// <summary>
    /// Opens the add_account control's popup, prefilled with the typed name and the company id. The
    /// nested FindControl chain must match that control's layout, because each as-cast gives null
    /// if a level is missing. tr_type "2" preselects parent 221, and any other type preselects 123.
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {
        get_user_info();
        ASPxCallbackPanel cp = this.add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popcontrl = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel pm = popcontrl.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox acc_name1 = pm.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add = pm.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton btn_add = pm.FindControl("btn_add") as ASPxButton;

        ASPxHiddenField hf_comp_id = pm.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);
        popcontrl.ShowOnPageLoad = true;

        acc_name1.Text = acc_name_add;
        
        if (Session["tr_type"].ToString() == "2")
            acc_parent_add.Value = "221";
        else
            acc_parent_add.Value = "123";
        acc_parent_add.Focus();
    }

    /// <summary>
    /// Same popup pattern for add_item: empty text opens nothing. The typed text goes into the
    /// popup's acc_name_add box, and focus moves to its acc_parent_add combo.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel cp = this.add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popcontrl = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel pm = popcontrl.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox item_name = pm.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox type_combo = pm.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf_comp_id = pm.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        popcontrl.ShowOnPageLoad = true;

        item_name.Text = doc_ref_no_add;

        type_combo.Focus();
    }

    /// <summary>
    /// Currency 0 needs no rate. Otherwise opens the rate popup prefilled with the currency name
    /// and document date. Callback "1" uses this when no rate exists for that date.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0") return;
        ASPxCallbackPanel cp = this.add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl popcontrl = cp.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel pm = popcontrl.FindControl("ASPxPanel1") as ASPxPanel;

        ASPxTextBox curr_name = pm.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_price_date = pm.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit curr_price_value = pm.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf_comp_id = pm.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        popcontrl.ShowOnPageLoad = true;

        curr_name.Text = curr.Text;
        curr_price_date.Text = date_.Text;

        curr_price_value.Focus();
    }
    /// <summary>
    /// Rebinds after a row delete so footers recompute.
    /// </summary>
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();

    }

    /// <summary>
    /// Null or "11" gets the first caption, and any other tr_type the second. Page_Load sets
    /// Page.Title from the same two values.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "11")//out
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "صرف مخزني";
        else
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "توريد مخزني";
    }

    /// <summary>
    /// Spreads the header discount and other cost over all of this session's staged rows, using
    /// each row's value qty*price*u_val. Discount type "0" passes the full amount to get_disc_value
    /// per row; other types first divide it by the row count. Other cost is divided by the row
    /// count and applied with type 1. Example: cost 90 over 3 rows passes 30 per row. A non-numeric
    /// discount or cost text throws in double.Parse.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {
        if (!is_sql_number(discount_type.Value) || !is_sql_number(curr.Value))
            return;
        DB.fun db = define_db();
        string query = "";
        double disc_value = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));

        double other_cost_amount = Math.Abs(double.Parse(cost2.Text.Length == 0 ? "0" : cost2.Text));


        // {0} and {1} are the session id and user id. The numeric values are concatenated in
        // directly, so they use the server culture's number format.
        query = string.Format(@"update items_temp set " +
            " curr_id='" + curr.Value + @"',"
            + "discount_id='" + discount_type.Value + "',d_val="
            + (discount_type.Value.ToString() == "0" ?
            ("get_disc_value(" + discount_type.Value + ", " + disc_value + ", (qty * price * u_val)::numeric)")
            : ("get_disc_value(" + discount_type.Value + ", " + disc_value + @"/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)"))
            + ",u_cost2=get_disc_value(1, " + other_cost_amount + @"/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)"
            + "   where session_id='{0}' and user_id={1}"
            , Session["session_id"], user_id);
        if (db.excute_query_update_del(query) > 0)
            refresh_gv();
    }

    /// <summary>
    /// Writes the staged rows as a bill. It stops silently when the license check fails (after
    /// requesting a redirect) or when the grid is empty. It sets cp_error when the account,
    /// currency, branch or discount type is not a whole number.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db = define_db();
        if (db.check_lisence() == false)
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0) return;
        if (!is_sql_number(cus_name.Value) || !is_sql_number(curr.Value)
            || !is_sql_number(br_name.Value) || !is_sql_number(discount_type.Value))
        {
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;
            return;
        }
        bool to_be_updated = hf_opt.Get("cbVal").ToString() == "1" ? false : true;


        // {1} net total, {13} tax, {15} discount (both read from grid footers), {16}-{18} account,
        // currency and branch, {21} bill id, {24} rate (0 for currency 0), {25} 1 only for a
        // foreign currency with a non-zero rate.
        object[] myArray = new object[40];
        myArray[0] = tr_id.Text;
        myArray[1] = GetTotalSummaryValue_total();
        myArray[2] = sql_text(remarks.Text);
        myArray[3] = sql_text(doc_ref_no.Text);
        myArray[4] = sql_text(date_.Text);
        myArray[8] = Session["session_id"];
        myArray[9] = user_id;
        myArray[10] = comp_id;
        myArray[11] = user_id;
        myArray[12] = Session["tr_type"];
        myArray[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));//tax
        myArray[14] = discount_type.Value;
        myArray[15] = GetTotalSummaryValue3();//discount

        myArray[16] = cus_name.Value;
        myArray[17] = curr.Value;
        myArray[18] = br_name.Value;
        myArray[22] = sql_text(cus_name.Text);
        myArray[23] = cost2.Text.Length == 0 ? "0" : cost2.Text;
        myArray[24] = (int)curr.Value == 0 ? "0" : curr_price.Text;
        myArray[25] = (int)curr.Value == 0 || curr_price.Text.Equals("0") ? 0 : 1;

        int v5 = 0;

        // Update path: the header is rewritten, and the lines are deleted and reinserted from
        // staging. For tr_type other than 11 or 21, nothing runs, v5 stays 0 and cp_error is set.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["adj2_tr_id"] != null
            && Session["adj2_tr_id"].ToString() != "")
        {
            myArray[21] = Session["adj2_tr_id"];
            if (Session["tr_type"].ToString() == "21" || Session["tr_type"].ToString() == "11")
            {
                string query = string.Format(@"update bills set date_=date('{4}')
,amount={1},discount_id={14},d_amount={15},tax_amount={13},cost2={23}
,cus_id={16},tran_status=2,bill_type=2,
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},
user_id={11} ,param2='{22}',curr_price={24},curr_mod={25}
where id={21}", myArray);
                string p_query = string.Format(@"delete from bill_transactions where bill_id={21}", myArray);
                string f_query = "";
                f_query = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,u_cost2)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,u_cost2
 from items_temp where session_id='{8}' and user_id='{9}' ", myArray);
                v5 = db.ExecuteTransaction(new string[] { query, p_query, f_query });
            }
        }
        else
        {
            // The id is reserved from the sequence first, so the header and line statements can
            // both reference it. For other tr_type values, the second statement is empty.
            myArray[21] = (db.excute_query("select nextval('bills_id_seq')"));
            string query = string.Format(@"insert into bills(id,tr_type,date_,amount,discount_id
,d_amount,tax_amount,cus_id,tran_status,bill_type,
bill_no2,remarks,curr_id,br_id,comp_id,user_id,r_user_id,param2,cost2,curr_price,curr_mod
)
values({21},{12},date('{4}'),{1},{14},{15},{13}
,{16},'2',2,'{3}','{2}',{17},{18},{10},{11},{11},'{22}',{23},{24},{25}

)", myArray);
            string f_query = "";
            if (Session["tr_type"].ToString() == "21" ||
                Session["tr_type"].ToString() == "11")
                f_query = string.Format(@"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,u_cost2)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,u_cost2
 from items_temp where session_id='{8}' and user_id='{9}' ", myArray);
            v5 = db.ExecuteTransaction(new string[] { query, f_query });


        }

        // reset true stores the saved id in p_tr_id and reopens the form as a new bill. reset
        // false keeps the saved bill open in edit mode, which sets hf_opt to "2".
        if (v5 > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            if (reset)
            {
                
                check_item_price_edit();
                Session["p_tr_id"] = myArray[21];
                
                tr_id.Text = "";
                hf_tr_id.Set("cbVal", null);
                this.ASPxFormLayout1.DataBind();
                reset_fields(true);
                item_qty_thread();
            }
            else
            {
                Session["adj2_tr_id"] = myArray[21];
                tr_id.Text = Session["adj2_tr_id"].ToString();
                this.ASPxFormLayout1.DataBind();
                reset_fields(false);


            }
            refresh_gv();

        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // Runs whether or not the save succeeded.
        if (Context.Items["prevPage"] != null)
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }



    /// <summary>
    /// Deletes the open bill's lines, then its header, both limited to this company, this tr_type
    /// and check_user on r_user_id. Returns early on an empty grid or a non-numeric tr_id.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();
        if (db.check_lisence() == false)
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0) return;
        if (!is_number(tr_id.Text)) return;
        object[] myArray = new object[11];
        myArray[0] = tr_id.Text;
        myArray[1] = GetTotalSummaryValue();
        myArray[2] = remarks.Text;
        myArray[3] = doc_ref_no.Text;
        myArray[4] = date_.Text;
        myArray[5] = "-3";
        myArray[6] = Session["tr_type"];
        myArray[8] = Session["session_id"];
        myArray[9] = user_id;
        myArray[10] = comp_id;


        string query = string.Format(
            @"delete from bill_transactions 
where bill_id={0} and  
exists(select * from bills b where b.id=bill_transactions.bill_id and b.tr_type={6} and b.comp_id='{10}' and check_user(b.r_user_id,{9}))
", myArray);

        string query1 = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", myArray);

        string[] proc_array = new string[] { query, query1 };

        int v5 = 0;
        v5 = db.ExecuteTransaction(proc_array);


        // Success needs a positive transaction result and a count of 0 for that id, so a delete
        // filtered out by the company, type or user conditions does not reset the form.
        string c_Query = db.excute_query("select count(*) from bills where id=" + myArray[0]);
        if (v5 > 0 && c_Query.Equals("0"))
        {

            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }

    }

    /// <summary>
    /// Saves with the bill kept open, so hf_opt is "2" afterwards and p_tr_id becomes its id. The
    /// client is then told to redirect to print_bill.aspx.
    /// </summary>
    private void print_bill()
    {
        bill_save(false);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;

        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
    }
    /// <summary>
    /// Saves and resets. On success, reset_fields(true) sets hf_opt to "1", so p_tr_id keeps the
    /// new id that bill_save stored.
    /// </summary>
    private void print_bill2()
    {
        bill_save(true);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;

        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";
    }
    /// <summary>
    /// Commands: -200 shows existing-bill buttons; -300 refreshes as existing; 1 saves; -1 deletes;
    /// 2 and 3 redistribute discount and cost; 5 saves and prints keeping the bill; 13 saves,
    /// resets and prints; 6 remembers the bill and starts a new one dated today; 7 recalculates; 10
    /// commits grid edits; 11 and 12 recompute totals; 14 handles a currency change. Other text is
    /// treated as an item name.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length <= 0)
            return;

        if (e.Parameter.Equals("-200"))
        {
            hide_controls(true);
            return;
        }
        else if (e.Parameter.Equals("-300"))
        {
            reset_fields(false);
            return;
        }
        else if (e.Parameter.Equals("1"))
        {
            // A foreign currency with no stored rate for the date opens the rate popup and stops
            // the save. The client has to send "1" again afterwards.
            if (curr.Value.ToString() != "0" && base.check_curr_price_exist
                     (curr.Value.ToString(), date_.Text) == 0)
            {
                this.add_currency_price();
                return;
            }
            // A non-numeric account value is typed text. An unknown name opens add-account; a
            // known name is replaced by its id before saving.
            if (cus_name.Value != null && !is_number(cus_name.Value.ToString()))
            {
                if (base.check_cus_exist(cus_name.Text, comp_id) == 0)
                {
                    this.add_account_screen(cus_name.Text);
                    return;
                }
                else
                    cus_name.Value = get_cus_id(cus_name.Value.ToString(), comp_id);
            }
            this.bill_save(true);
            return;

        }
        else if (e.Parameter.Equals("-1"))
        {
            this.bill_delete();
            return;
        }
        else if (e.Parameter.Equals("2"))
        {
            this.update_doc_total(false);
            return;
        }
        else if (e.Parameter.Equals("3"))
        {
            // "3" acts only once hf holds cbVal.
            if (hf.Get("cbVal") == null)
            {
                return;
            }
            update_doc_total(false);

            return;
        }
        else if (e.Parameter.Equals("4"))
        {
            return;
        }
        else if (e.Parameter.Equals("5"))
        {
            print_bill();
            return;
        }
        else if (e.Parameter.Equals("13"))
        {
            print_bill2();
            return;
        }
        else if (e.Parameter.Equals("6"))
        {
            Session["b_tr_id"] = Session["adj2_tr_id"];
            hf_b_tr_id.Set("cbVal", Session["adj2_tr_id"].ToString());
            reset_fields(true);
            date_.Value = DateTime.Now.Date;
            item_qty_thread();
            return;
        }
        else if (e.Parameter.Equals("7"))
        {

            item_qty_thread();
            return;

        }
        else if (e.Parameter.Equals("10"))
        {
            ASPxGridView1.UpdateEdit();

            return;
        }
        else if (e.Parameter.Equals("11"))
        {
            // "11" redistributes only when hf_change holds "1".
            if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1") update_doc_total(false);
            update_reset_amount();
            return;
        }
        else if (e.Parameter.Equals("12"))
        {

            update_reset_amount();

            return;
        }
        else if (e.Parameter.Equals("14"))
        {
            // Same rate handling as reset_fields, but the rate comes from the base
            // get_currency_price as text.
            if ((int)curr.Value == 0)
            {
                curr_price.Text = "0";
                curr_price.ClientVisible = false;
            }
            else
            {
                curr_price.ClientVisible = true;
                curr_price.Text = get_currency_price(curr.Value.ToString(), date_.Text);
            }
            update_doc_total(false);
            return;
        }
        else
        {
            // Unknown item text opens the add-item popup; numeric text or a known name does
            // nothing.
            if (!is_number(e.Parameter)
                && check_item_exist(e.Parameter, comp_id) == 0)
            {
                add_item_screen(e.Parameter);
                return;
            }
        }




    }


    private void update_reset_amount()
    {
        if (cost2.Text.Length == 0) return;
        GetTotalSummaryValue_total();
    }
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }

    /// <summary>
    /// Required grid fields, refilled on every RowValidating call.
    /// </summary>
    List<string> col_names = new List<string>();
    /// <summary>
    /// Applies client batch edits to items_temp in a fixed order: deletes, then inserts, then
    /// updates, using the same helpers as the single-row events. If validation set cpHasErrors,
    /// inserts and updates are skipped although deletes already ran. e.Handled stops the grid's own
    /// data source write.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;
        int count = 0;
        foreach (ASPxDataDeleteValues del in e.DeleteValues)
        {
            count = delete_row(del.Values, del.Keys);
            // Flagged even when the helper affected no rows.
            gridView.JSProperties["cpHasChnage"] = true;
        }

        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            gridView.JSProperties["cpHasErrors"] = true;
            e.Handled = true;
            return;
        }

        foreach (ASPxDataInsertValues cmdLine in e.InsertValues)
        {
            count = insert_row(cmdLine.NewValues);
            // A successful insert moves the grid to its last page.
            if (count > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;
            gridView.JSProperties["cpHasChnage"] = true;

        }

        foreach (ASPxDataUpdateValues cmd in e.UpdateValues)
        {
            count = update_row(cmd.NewValues, cmd.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }
        e.Handled = true;
        item_qty_thread();

    }


    protected void OnInit_unit(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Only integer values rebind the combo to its data source.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        int value = 0;
        if (e.Value == null ||
            !int.TryParse(e.Value.ToString(), out value))
            return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }



    /// <summary>
    /// A numeric item in h_item_id loads that item's units, then resets h_item_id to -1 so the next
    /// request takes the other branch. Otherwise, an hf cpVal of the form -1|item|x prices the item
    /// through get_item_price and sends cpPrice and cpQty to the client. The quantity is fixed at
    /// 10 and also shown in ASPxHint1. This needs Session["r_tr_id"].
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;

        Int32 item_id_current = GetCurrentItem();
        string p_array = GetCurrentParam();
        if (item_id_current != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id_current.ToString();
            comboBox.DataSource = SqlDataSource_units;

            comboBox.DataBind();
        }
        else
        {
            if (p_array.Length > 0 && p_array.Contains("|"))
            {

                hf.Set("cbVal", "-1");
                string[] p_array2 = p_array.Split('|');
                if (p_array2[0] == "-1" && p_array2.Length > 2)
                {
                    DB.fun db = define_db();
                    Session["b_tr_id"] = "0";
                    double item_price = db.get_item_price(p_array2[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), p_array2[2]);
                    double item_qty = 10;
                    comboBox.JSProperties["cpPrice"] = item_price;
                    comboBox.JSProperties["cpQty"] = item_qty;
                    ASPxHint1.Content = item_qty.ToString();
                    ASPxHint1.TargetSelector = "qty";

                }
            }
        }
    }

    /// <summary>
    /// Returns -1 when cbVal is absent or not numeric.
    /// </summary>
    private Int32 GetCurrentItem()
    {
        Object itemValue = null;
        if (h_item_id.TryGet("cbVal", out itemValue))
        {
            if (is_number(itemValue.ToString()))
                return Convert.ToInt32(itemValue);
            else
                return -1;
        }
        return -1;
    }
    /// <summary>
    /// Returns hf cpVal as text, or empty when it is absent.
    /// </summary>
    private string GetCurrentParam()
    {
        Object itemValue = null;
        if (hf.TryGet("cpVal", out itemValue))
        {
            return itemValue.ToString();
        }
        return "";
    }

    /// <summary>
    /// New rows start with tax_id -1, which is_sql_number accepts because long parses negatives.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e) { e.NewValues["tax_id"] = -1; }

    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }

    /// <summary>
    /// Marks missing item, unit, qty or price as required. A non-numeric item_id sets cpHasErrors
    /// and cpAddAccount, with the text in cpCusName. For tr_type 11, param_7 "0" rejects quantities
    /// above the branch balance, and param_13 "0" rejects prices below cost.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        DB.fun db = define_db();
        ASPxGridView1.JSProperties["cpHasErrors"] = false;
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");
        bool isValid = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null)
                continue;
            if (col_names.Contains(dataColumn.FieldName) &&
                e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                isValid = false;
            }
        }

        if (!isValid)
            return;

        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null) return;
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
            return;
        }
        if ((Session["tr_type"] != null && Session["tr_type"].ToString() == "11"))
        {
            if (Session["param_7"] == null) get_params();
            if (Session["param_7"].ToString() == "0")
            {
                // Reads the balance from the DataTable cached in Session["item_balance"], matching
                // the item id against column item_name. Example: 24 base units with u_val 12 gives
                // 2 available, so 3 fails. No table or no row leaves 0 available.
                double qty_c = 0;
                double u_val_check = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                DataTable balancedt = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
                if (balancedt != null)
                {
                    var drs = balancedt.Select(String.Format("item_name={0} and br_id={1}", e.NewValues["item_id"], br_name.Value));
                    if (drs.Length > 0)
                        qty_c = double.Parse(drs[0]["item_qty"].ToString()) / u_val_check;
                }
                if (double.Parse(e.NewValues["qty"].ToString()) > qty_c)
                {

                    e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + qty_c;
                    ASPxGridView1.JSProperties["cpHasErrors"] = true;
                }
            }
            if ((Session["tr_type"] != null && Session["tr_type"].ToString() == "11"))
            {
                if (Session["param_13"] == null) get_params();
                if (Session["param_13"].ToString() == "0")
                {
                    // Cost per chosen unit is item cost divided by u_val, then by the currency
                    // rate. Example: cost 120, u_val 12 and rate 2 give 5, so a price of 4 fails.
                    // This error does not set cpHasErrors.
                    double cost_price_ = 0;
                    double u_val_check = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                    cost_price_ = db.get_item_cost(e.NewValues["item_id"].ToString(), date_.Text, comp_id) / u_val_check;

                    double price_ = db.get_currency_price(curr.Value.ToString(), date_.Text);
                    cost_price_ = cost_price_ / price_;
                    if (double.Parse(e.NewValues["item_price"].ToString()) < cost_price_)
                        e.Errors[ASPxGridView1.Columns["item_price"]] = "سعر التكلفة : " + cost_price_;




                }
            }
        }

    }

    /// <summary>
    /// Keeps the first error text per column.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
        
    }
    /// <summary>
    /// Net is footer sum C1 plus tax C2, minus rounded discount C3, plus rounded other cost C4. A
    /// negative tax is first taken off the sum, then added back as its absolute value. Example: sum
    /// 100, tax -15, discount 10.4, cost 5.6 gives 85+15-10+6 = 96. With tax +15 it gives
    /// 100+15-10+6 = 111.
    /// </summary>
    protected Double GetTotalSummaryValue_total()
    {
        String[] Values = new String[4];
        Values[0] =
            GetTotalSummaryValue1().ToString();

        Values[1] = GetTotalSummaryValue2().ToString();
        Values[2] = GetTotalSummaryValue3().ToString();
        Values[3] = GetTotalSummaryValue4().ToString();

        return ((double.Parse(Values[1]) < 0) ?
            (double.Parse(Values[0]) - Math.Abs(double.Parse(Values[1]))) :
            double.Parse(Values[0]))
            + Math.Abs(double.Parse(Values[1])) - Math.Round(double.Parse(Values[2]))
            + Math.Round(double.Parse(Values[3]));
    }

    /// <summary>
    /// Renders the same arithmetic as text, with resource labels. Each part appears only when its
    /// text is not exactly "0", and the net line always appears.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object res = Resources.Resource.total;
        String[] Values = new String[4];
        Values[0] =
            GetTotalSummaryValue1().ToString();

        Values[1] = GetTotalSummaryValue2().ToString();
        Values[2] = GetTotalSummaryValue3().ToString();
        Values[3] = GetTotalSummaryValue4().ToString();

        if (Values[0] != "0")
            res += "= " + format_number(
                ((double.Parse(Values[1]) < 0) ?
                (double.Parse(Values[0]) - Math.Abs(double.Parse(Values[1]))) :
                double.Parse(Values[0])));

        if (Values[1] != "0")
            res += "\n" + Resources.Resource.tax
                            + "=   " + format_number(Math.Abs(double.Parse(Values[1])));
        if (Values[2] != "0")
            res += "\n" + Resources.Resource.discount + "   =  " +
                format_number(Math.Round(double.Parse(Values[2])));

        if (Values[3] != "0")
            res += "\n" + Resources.Resource.other_cost + "   =  " +
                format_number(Math.Round(double.Parse(Values[3])));


        res += "\n" + Resources.Resource.net + "  =  " +
            format_number((((double.Parse(Values[1]) < 0) ?
            (double.Parse(Values[0]) - Math.Abs(double.Parse(Values[1]))) :
            double.Parse(Values[0]))
            + Math.Abs(double.Parse(Values[1])) - Math.Round(double.Parse(Values[2]))
            + Math.Round(double.Parse(Values[3]))));


        return res;
    }

    /// <summary>
    /// Absolute value of the footer tagged C1_Sum. First throws when no summary item has that tag.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        DevExpress.Web.ASPxSummaryItem si_1 =
             ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse
            (ASPxGridView1.GetTotalSummaryValue(si_1).ToString()));
    }

    /// <summary>
    /// The only footer kept signed, which the negative-tax branch of the total depends on.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        DevExpress.Web.ASPxSummaryItem si_1 = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse
             (ASPxGridView1.GetTotalSummaryValue(si_1).ToString());
    }

    protected object GetTotalSummaryValue3()
    {
        DevExpress.Web.ASPxSummaryItem si_1 =
             ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse
            (ASPxGridView1.GetTotalSummaryValue(si_1).ToString()));
    }

    protected object GetTotalSummaryValue4()
    {
        DevExpress.Web.ASPxSummaryItem si_1 =
             ASPxGridView1.TotalSummary.First(i => i.Tag == "C4_Sum");
        return Math.Abs(double.Parse
            (ASPxGridView1.GetTotalSummaryValue(si_1).ToString()));
    }
    /// <summary>
    /// Hides the button while a grid row is being edited.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        (sender as DevExpress.Web.ASPxButton).Visible = !ASPxGridView1.IsEditing;
    }

    /// <summary>
    /// Compares the typed amount with the total's default ToString as text, so 96 typed as "96.00"
    /// does not match "96".
    /// </summary>
    protected void amount_Validation(object sender, DevExpress.Web.ValidationEventArgs e)
    {
        string real_amount = GetTotalSummaryValue_total().ToString();
        if (real_amount.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(real_amount))
        {
            e.IsValid = false;
            e.ErrorText = "*" + real_amount;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0) amount.Text = real_amount;
        }
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Button 0 stores the chosen account id and name in session, with the value "-" stored as "0".
    /// </summary>
    protected void cus_name_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        if (e.ButtonIndex == 0 && cus_name.Value != null)
        {
            Session["cus_details_id"] = cus_name.Value.ToString() == "-" ? "0" : cus_name.Value.ToString();
            Session["cus_details_name"] = cus_name.Text;

        }
    }

    /// <summary>
    /// Price, qty and total cells are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        
        if (e.Column.FieldName == "item_price" || e.Column.FieldName =="qty" || e.Column.FieldName=="item_total")
            e.DisplayText = format_number(e.Value);
    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        object s = e.Parameters.Length;
    }
}
