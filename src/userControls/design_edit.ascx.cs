/*
 * Backs an editor for a bills3 header of transaction type 41 or 42 and its detail lines. The lines
 * are edited in a per-session scratch table, items_temp, and are copied into bill_transactions3
 * only when the header is saved. Page_Load either loads an existing record's lines into items_temp
 * (when Session["bill3_tr_id"] is set) or clears the scratch rows and prepares a new numbered
 * document. Grid edits go through insert_row, update_row and delete_row, and client commands
 * arrive as string codes in ASPxCallbackPanel1_Callback. Session keys (comp_id, user_id,
 * session_id, tr_type, bill3_tr_id, param_N) carry state between requests, and hf_opt tells
 * bill_save whether to update ("2") or insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.Owin.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;

using DevExpress.Web;
using System.Threading;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Globalization;
using dortenor;

public partial class userControls_design_edit : ControlBase
{
    /// <summary>
    /// Defaults that apply only until get_user_info copies the real company, user and branch ids
    /// from Session; the SQL strings built below interpolate these values.
    /// </summary>
    String comp_id = "0";
    String user_id = "1";
    String br_id = "0";

    /// <summary>
    /// Customer lookup with a {0} placeholder that string.Format fills with comp_id. The outer
    /// select over the subquery alias a lets callers append a where clause on a.phone, a.acc_id and
    /// a.acc_name. acc_parent is the name of the account_tree row referenced by acc_p_id, and a
    /// missing gsm becomes an empty phone.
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
    /// Holds the id/value_ rows of sys_conf from the last get_params call; only ids 7, 13, 15, 16
    /// and 17 are copied into Session.
    /// </summary>
    private DataTable dt_param;


    /// <summary>
    /// Requires Session to hold comp_id, user_id and br_id, because ToString on a missing key
    /// throws a NullReferenceException. Handlers call it first so the SQL they build uses the
    /// session's ids rather than the field defaults.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    void bind_items()
    {
        // Binds the grid's item_id combo column to SqlDataSource_items, showing name and storing
        // item_id as Int32 so values match the numeric item ids written by insert_row and
        // update_row.
        GridViewDataComboBoxColumn item_id = (GridViewDataComboBoxColumn)ASPxGridView1.Columns["item_id"];
        item_id.PropertiesComboBox.DataSource = SqlDataSource_items;
        item_id.PropertiesComboBox.TextField = "name";
        item_id.PropertiesComboBox.ValueField = "item_id";
        item_id.PropertiesComboBox.ValueType = typeof(Int32);
    }

    protected void Page_Init(object sender, EventArgs e)
    {

    }

    private void check_item_price_edit()
    {

        // Reloads sys_conf first so that param_15 is present. A value of "0" locks the price and
        // total cells, which leaves only the other columns editable.
        get_params();
        if (Session["param_15"].ToString() == "0")
        {
            (ASPxGridView1.Columns["item_price"] as GridViewDataSpinEditColumn).ReadOnly = true;
            (ASPxGridView1.Columns["item_total"] as GridViewDataSpinEditColumn).ReadOnly = true;
        }

    }

    protected void Page_Load(object sender, EventArgs e)
    {


        get_user_info();
        // The setup block runs only on the first plain request for the page, not on postbacks or
        // grid and panel callbacks, so rows already held in items_temp survive later requests.
        if (!IsPostBack && !Page.IsCallback)
        {
            get_user_info();


            // A mobile session switches the form layout to a single column.
            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            Session["b_tr_id"] = "0";
            // Arriving with a different t than the remembered type, or with an id parameter,
            // discards the remembered record so the page starts a new document of the requested
            // type.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() != Request.QueryString["t"])
            {
                Session["bill3_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }
            if (Request.QueryString["id"] != null)
            {
                Session["bill3_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }
            // Parameters are loaded before the branch below because reset_fields reads param_13
            // and param_17 from Session.
            check_item_price_edit();
            get_params_thread();

            // A non-empty remembered id reopens an existing document. Its lines are copied into
            // items_temp, the header is bound through SqlDataSource1 filtered by tr_type, the
            // hidden fields keep the reference and id for the client, and reset_fields(false) puts
            // the buttons into edit mode.
            if (Session["bill3_tr_id"] != null && Session["bill3_tr_id"].ToString() != "" && Session["tr_type"] != null &&
                Session["bill3_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["bill3_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
                check_permissions();
                reset_fields(false);
            }
            else
            {
                // Otherwise a new document is prepared. The hidden ids are cleared and permission
                // is checked for the requested type (permission 26 when no t is given). Scratch
                // rows are then deleted, and reset_fields(true) fills in defaults and the next
                // document number.
                Session["bill3_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);
                if (Request.QueryString["t"] != null)
                {
                    Session["tr_type"] = Request.QueryString["t"];
                    check_permissions();
                }
                else
                    VerifyPermission(26);

                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);

            }

            // Starts a background recalculation that this request does not wait for.
            item_qty_thread();

            // Type 41 and type 42 each get their own page title; any other type keeps the default
            // title.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "41")
                this.Page.Title = "تصميم منتج";
            else if (Session["tr_type"] != null && Session["tr_type"].ToString() == "42")
                this.Page.Title = "أمر إنتاج";

        }
        // Runs on every request, postbacks and callbacks included, so permission is checked
        // whenever the type is known; check_permissions itself returns early during grid
        // callbacks.
        if (Session["tr_type"] != null)
            check_permissions();
    }
    /// <summary>
    /// Runs get_params on a new thread, but Join blocks until it finishes, so the Session values it
    /// writes are ready when this method returns.
    /// </summary>
    private void get_params_thread()
    {
        ThreadStart methodDelegate = new ThreadStart(get_params);
        Thread methodThread = new Thread(methodDelegate);
        methodThread.Start();
        methodThread.Join();
    }
    private void get_params()
    {
        // Reads all sys_conf rows and copies the selected ids into Session as param_N strings. An
        // id absent from the table leaves any earlier Session value in place, and a null table
        // changes nothing.
        DB.fun db = define_db();
        dt_param =
            db.Get_Data(@"select id,value_ from sys_conf");

        if (dt_param != null)
        {
            DataRow[] result1 = dt_param.Select("id = 7");
            if (result1.Length > 0)
                Session["param_7"] = result1[0]["value_"].ToString();
            result1 = dt_param.Select("id = 13");
            if (result1.Length > 0)
                Session["param_13"] = result1[0]["value_"].ToString();

            result1 = dt_param.Select("id = 15");
            if (result1.Length > 0)
                Session["param_15"] = result1[0]["value_"].ToString();

            result1 = dt_param.Select("id = 16");
            if (result1.Length > 0)
                Session["param_16"] = result1[0]["value_"].ToString();

            result1 = dt_param.Select("id = 17");
            if (result1.Length > 0)
                Session["param_17"] = result1[0]["value_"].ToString();
        }
    }
    private void writeTrace(bool enteringFunction)
    {
        // Does nothing unless page tracing is enabled; the timestamp written has only minute,
        // second and millisecond parts.
        if (Trace.IsEnabled == false) return;

        string msg = "Undetermined method";
        string mode = (enteringFunction ? "Entering" : "Exiting");

        try
        {
            // GetFrame(1) refers to caller - if this is called
            // from constructor, that's the method name
            StackTrace st = new StackTrace();
            msg = st.GetFrame(1).GetMethod().Name;          // get the caller
        }
        catch (Exception)
        {
        }

        // Display time down to milliseconds
        Trace.Write(mode + ":" + msg + "#" + DateTime.Now.Minute + ":"
            + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);

    }


    /// <summary>
    /// Type 41 needs permission 26, and every other type, including 42, needs 27. ToString throws
    /// if Session["tr_type"] is null, so the Page_Load callers check or set it first.
    /// </summary>
    private void check_permissions()
    {
        if (ASPxGridView1.IsCallback)
            return;
        if (Session["tr_type"].ToString() == "41")
        {
            VerifyPermission(26);
        }
        else // 42
        {
        VerifyPermission(27);
        }
    }


    /// <summary>
    /// Starts check_permissions on a new thread without waiting for it.
    /// </summary>
    private void check_permissions_thread()
    {
        ThreadStart methodDelegate = new ThreadStart(check_permissions);
        Thread methodThread = new Thread(methodDelegate);
        methodThread.Start();
    }

    /// <summary>
    /// The thread runs update_item_qty while the request continues, so code after the call cannot
    /// rely on the recalculation having finished.
    /// </summary>
    private void item_qty_thread()
    {
        ThreadStart methodDelegate = new ThreadStart(update_item_qty);
        Thread methodThread = new Thread(methodDelegate);
        methodThread.Start();
    }


    /// <summary>
    /// Asks the database helper to recreate item calculations; it runs on the worker thread started
    /// by item_qty_thread.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        if (Session["bill3_tr_id"] != null && Session["bill3_tr_id"].ToString() != "")
            int.Parse(Session["bill3_tr_id"].ToString());
    }

    private void update_items_calc_thread()
    {
        ThreadStart methodDelegate = new ThreadStart(update_items_calc);
        Thread methodThread = new Thread(methodDelegate);
        methodThread.Start();
    }

    /// <summary>
    /// Same recalculation as update_item_qty; reset_fields starts it when param_13 is "1".
    /// </summary>
    private void update_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
    }

    /// <summary>
    /// b is true when an existing document is shown and false for a new one. Visibility is first
    /// set from b and then narrowed by pageEdit, pageDelete, pageView and pageAdd. Submit behaviour
    /// is turned off, so the buttons do not post the form themselves.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_add_m.ClientVisible = b;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_add_m.UseSubmitBehavior = false;
        if (b)
            remarks.Focus();
        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_add_m.ClientVisible = pageView;
        }
        else
            btn_add.ClientVisible = pageAdd;

        // hf_opt carries the mode to the client and back: "1" for new and "2" for edit. bill_save
        // updates an existing bills3 row only when it reads "2".
        if (!b)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Deletes this session's scratch lines for the current user so the grid starts empty;
    /// get_temp_TRS and reset_fields call it before loading or starting a document.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();

        string sql =
            $@"delete from items_temp where check_user(user_id,{user_id}) and session_id='{Session["session_id"]}' ";
        db.excute_query_update_del(sql);

    }

    /// <summary>
    /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Checks that the value parses as an invariant-culture floating number and returns the trimmed
    /// text, e.g. " 12.50 " gives "12.50". Blank text returns an empty string and null returns
    /// null. Text such as "12a" throws FormatException, so the statement is never built.
    /// </summary>
    private static string sql_number(object value)
    {
        if (value == null)
            return null;
        string text = value.ToString().Trim();
        if (text.Length == 0)
            return text;
        double parsed;
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            throw new FormatException();
        return text;
    }

    /// <summary>
    /// Builds, without running, an update that copies the header remarks into this session's
    /// tr_p_temps rows for p_id, touching only rows whose remarks are still empty.
    /// </summary>
    string update_p_remarks()
    {
        return $@"update tr_p_temps set remarks='{sql_text(remarks.Text)}' where (remarks is null or remarks='') and user_id={user_id} and session_id='{Session["session_id"]}' and p_id='{sql_text(tr_id.Text)}' ";
    }



    /// <summary>
    /// Loads a saved document's lines into items_temp for editing. The delete is repeated inside
    /// the transaction with the copy, so a reload never mixes old and new rows. Each scratch price
    /// is cost_price + sls_u_price, and bill_save later writes items_temp.price back into
    /// cost_price.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();

        DB.fun db = define_db();

        string sql =
            $@"delete from items_temp where  session_id='{session_id}' 
and check_user(user_id,{user_id_}) ";

        string sql2 =
            $@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{session_id}','{user_id_}'
             from bill_transactions3 
where bill_id={tr_id_}  ";

        db.ExecuteTransaction(new string[] { sql, sql2 });
    }


    /// <summary>
    /// Loads parameters only when param_17 is not yet cached in Session.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null)
            get_params();
    }

    /// <summary>
    /// Prepares the form after a load, save, delete or reset. For a new document it clears scratch
    /// rows and header fields, defaults the date to today, the currency to 0 and the discount type
    /// to "1", and takes the type from t. An existing document keeps its bound values. In both
    /// cases it sets the button mode and title, and may start a background recalculation.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        // The selected column stays hidden in both modes.
        ASPxGridView1.Columns["selected"].Visible = false;
        if (isNew)
        {
            Session["bill3_tr_id"] = "";
            reset_table();
        }

        hide_controls(!isNew);
        DB.fun db = define_db();
        h_comp_id.Text = comp_id;
        if (isNew)
        {
            {
                date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                curr.Value = curr.Value == null ? 0 : curr.Value;
                // Currency 0 hides the rate box and stores a rate of "0". Any other currency shows
                // the box and fills curr_price from db.get_currency_price for that currency and
                // the document date.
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
                tr_qty.Text = "";
                if (isNew)
                {
                    date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                    tr_qty.Text = "";
                    remarks.Text = "";
                    tr_id.Text = "";
                    cus_name.Value = "";
                    tr_unit.Value = "";
                    cost1.Text = "";
                    cost2.Text = "";
                    cost3.Text = "";

                }
                if (doc_ref_no.Text.Length == 0)
                    doc_ref_no.Focus();

                discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
                discount.Text = "";
            }
        }

        if (doc_ref_no.Text.Length == 0)
            doc_ref_no.Focus();
        // Here the type is stored as an int parsed from t, or 1 when t is absent, while other code
        // stores strings. Comparisons elsewhere go through ToString, so both forms compare alike.
        if (isNew)
        {
            set_default_bill_type();
        if (Request.QueryString["t"] != null)
                Session["tr_type"] = int.Parse(Request.QueryString["t"]);
            else
                Session["tr_type"] = 1;
        }
        update_title();
        // Only a new document gets a fresh number, and set_doc_no(true) also overwrites tr_id.
        if (isNew)
            set_doc_no(isNew);

        // When param_13 is "1", item calculations are rebuilt in the background after every reset.
        if (Session["param_13"] == null)
            get_params();
        if (Session["param_13"].ToString() == "1")
            update_items_calc_thread();

    }

    /// <summary>
    /// Filters customers by a substring of phone, account number and name joined together. For
    /// example, comp_id 5 and filter "ab" append where (a.phone||a.acc_id::text||a.acc_name) like
    /// '%ab%' to the query for company 5.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source,
        ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db();
        get_user_info();

        if (comp_id == null)
            return;

        string sql = string.Format(sql_search, comp_id) + " where (a.phone||a.acc_id::text||a.acc_name) like '%" + sql_text(e.Filter) + "%'";
        DataTable dt = db.Get_Data(sql);
        cus_name.DataSource = dt;
        cus_name.DataBind();


    }
    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {

    }

    /// <summary>
    /// Binds the company's full customer list to cus_name without a filter.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun db = define_db();
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        if (comp_id == null)
            return;
        string sql = string.Format(sql_search, comp_id);
        DataTable dt = db.Get_Data(sql);
        cus_name.DataSource = dt;
        cus_name.DataBind();
    }
    /// <summary>
    /// The next number is one more than the largest bill_no2 for this company and type, so a
    /// maximum of 17 yields "18". A null or empty result yields "1". tr_id is overwritten only when
    /// it is empty or force_update is true.
    /// </summary>
    private void set_doc_no(bool force_update)


    {
        DB.fun db = define_db();
        string max_no =
            db.excute_query(
                string.Format("select max(COALESCE(bill_no2,0)::numeric)+1  from bills3" +
                              " where comp_id={0} and tr_type={1}",
                comp_id, sql_number(Session["tr_type"]))
                              );

        doc_ref_no.Text = string.IsNullOrEmpty(max_no) ? "1" : max_no;

        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = string.IsNullOrEmpty(max_no) ? "1" : max_no;



    }



    /// <summary>
    /// Adds one grid row to items_temp and returns the affected count. It returns 0 without
    /// touching the database when item, unit, quantity or price is missing. Quantity and price are
    /// stored as absolute values, so -3 becomes 3. The unit is given by name and resolved to its
    /// id, and the stored price is whatever get_item_base_price returns for item, unit name and
    /// typed price.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null ||
            NewValues["unit_id"] == null ||
            NewValues["qty"] == null ||
            NewValues["item_price"] == null)
            return 0;

        DB.fun db = define_db();
        // Array indexes match the {n} placeholders below, and unused slots stay null, which
        // string.Format writes as empty text. Quantity {2} goes into qty, qty_t and qty_pr, and
        // t_val is get_tax_value of tax_id and qty times price.
        object[] values = new object[16];

        values[0] = sql_number(NewValues["item_id"]);
        values[1] = sql_text(NewValues["unit_id"]);
        values[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        values[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        values[4] = sql_text(NewValues["remark"]);
        values[5] = sql_number(NewValues["tax_id"]);
        values[6] = NewValues["item_total"];
        values[7] = comp_id;
        values[10] = user_id;
        values[11] = Session["session_id"];
        values[12] = curr.Value;



        string sql =
            string.Format(
                @"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),
{10},'{11}')", values);



        return db.excute_query_update_del(sql);


    }

    /// <summary>
    /// Rewrites one scratch row identified by its no_ key, applying the same absolute-value and
    /// lookup rules as insert_row. When the row's selected value is "0", the row is deleted instead
    /// of updated.
    /// </summary>
    int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null ||
            NewValues["unit_id"] == null ||
            NewValues["qty"] == null ||
            NewValues["item_price"] == null)
            return 0;

        DB.fun db = define_db();
        object[] values = new object[20];

        values[0] = sql_number(NewValues["item_id"]);
        values[1] = sql_text(NewValues["unit_id"]);

        values[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        values[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));

        values[4] = sql_text(NewValues["remark"]);
        values[5] = sql_number(NewValues["tax_id"]);
        values[6] = NewValues["item_total"];
        values[7] = comp_id;
        values[10] = user_id;
        values[11] = Session["session_id"];
        values[12] = curr.Value;



        values[16] = sql_text(Keys["id"]);
        values[17] = NewValues["selected"];

        string sql = "";

        // selected equal to "0" deletes the row; any other value, null included, updates it.
        if (values[17] != null && values[17].ToString() == "0")
            sql = $@"delete from items_temp where no_='{values[16]}' and session_id='{Session["session_id"]}' 
and user_id={user_id};";
        else
            sql = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", values);
        string sql_remarks = update_p_remarks();
        int return_value = db.excute_query_update_del(sql);
        // The remarks update runs only when the line statement changed at least one row.
        if (return_value > 0)
            db.excute_query_update_del(sql_remarks);
        return return_value;


    }

    /// <summary>
    /// Deletes one scratch row for this session and user and returns the affected count; a null key
    /// deletes nothing and returns 0.
    /// </summary>
    int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;

        DB.fun db = define_db();

        object[] values = new object[13];

        values[10] = user_id;
        values[11] = Session["session_id"];
        values[12] = sql_text(NewValues["id"]);

        string sql = $@"delete from  items_temp  where no_='{values[12]}' and session_id='{values[11]}'
        and user_id={user_id};";

        return db.excute_query_update_del(sql);


    }


    private void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }


    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Sets the add button caption to "focus" regardless of the message.
    /// </summary>
    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";
    }
    /// <summary>
    /// Checks parent's naming container first, then recurses depth-first through each child,
    /// returning the first match or null when none is found.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        var result = parent.FindControl(id);
        if (result == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                result = FindControlDeep(parent.Controls[i], id);
                if (result != null)
                {
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Opens the add-account popup inside add_account, prefilled with the typed name and the
    /// company id. The parent account is preset to "221" for type 2 and "123" otherwise. The nested
    /// ASPxCallbackPanel2, ASPxPopupControl2 and ASPxPanel1 controls must exist, or a cast yields
    /// null and the next member access throws.
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {
        get_user_info();
        ASPxCallbackPanel cp = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = pp.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent = p.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton btn = p.FindControl("btn_add") as ASPxButton;

        ASPxHiddenField hf = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id);

        pp.ShowOnPageLoad = true;
        acc_name.Text = acc_name_add;
        if (Session["tr_type"].ToString() == "2")
            acc_parent.Value = "221";
        else
            acc_parent.Value = "123";
        acc_parent.Focus();
    }

    /// <summary>
    /// Opens the add-item popup with the given text as the name and the company id in its hidden
    /// field; blank text does nothing.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {

        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel cp = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl pp = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel p = pp.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name = p.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent = p.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id);

        pp.ShowOnPageLoad = true;
        acc_name.Text = doc_ref_no_add;
        acc_parent.Focus();
    }

    /// <summary>
    /// Opens the currency-rate popup prefilled with the currency name and the document date;
    /// currency 0 needs no rate and returns at once.
    /// </summary>
    private void add_currency_price()
    {

        if (curr.Value.ToString() == "0")
            return;
        ASPxCallbackPanel cp = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl pp = cp.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel p = pp.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_name = p.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox curr_price_date = p.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit cp_value = p.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf = p.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id);

        pp.ShowOnPageLoad = true;
        curr_name.Text = curr.Text;
        curr_price_date.Text = date_.Text;
        cp_value.Focus();
    }


    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }


    /// <summary>
    /// Type 41, or no type at all, gets the type-41 caption; any other type gets the type-42
    /// caption.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "41")
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "تصميم منتج";
        else
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "أمر إنتاج";
    }

    /// <summary>
    /// Stamps the current currency on every scratch row of this session and user, and rebinds the
    /// grid only when at least one row changed.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db();
        string sql = "";

        Double other_cost_amount =
            Math.Abs(double.Parse(cost2.Text.Length == 0 ? "0" : cost2.Text));

        sql = string.Format(
            @"update items_temp set  curr_id='" + curr.Value +
            @"'   where session_id='{0}' and user_id=" + user_id, Session["session_id"], user_id);
        if (db.excute_query_update_del(sql) > 0)
            refresh_gv();
    }


    /// <summary>
    /// Saves the header and its lines. It needs a passing licence check, otherwise it redirects to
    /// the contact page, and at least one visible grid row. hf_opt "2" with a remembered id updates
    /// that bills3 row, deletes its bill_transactions3 lines and re-inserts them from items_temp in
    /// one transaction. Any other case takes a new id from bills3_id_seq and inserts the header and
    /// lines.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db = define_db();

        if (!db.check_lisence())
        {
            ASPxWebControl.
                RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;


        string opt = hf_opt.Get("cbVal").ToString();

        object[] values = new object[40];

        values[0] = tr_id.Text;
        // amount is the net from GetTotalSummaryValue_total, tax_amount is the absolute C2
        // summary, and cost_t is the sum of the three cost fields. The header item is
        // cus_name.Value, and its text is stored in param2.
        values[1] = GetTotalSummaryValue_total();
        values[2] = sql_text(remarks.Text);
        values[3] = sql_text(doc_ref_no.Text);
        values[4] = sql_text(date_.Text);

        values[8] = Session["session_id"];
        values[9] = user_id;
        values[10] = comp_id;
        values[11] = user_id;
        values[12] = sql_number(Session["tr_type"]);
        values[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        values[14] = discount_type.Value;
        values[15] = GetTotalSummaryValue3();
        values[16] = sql_number(cus_name.Value);
        values[17] = curr.Value;
        values[20] = "0";
        values[22] = sql_text(cus_name.Text);
        // Blank cost fields are saved as 0; any other text must parse as a number or sql_number
        // throws.
        values[23] = cost2.Text.Length == 0 ? "0" : sql_number(cost2.Text);
        values[24] = sql_number(tr_qty.Text);
        values[25] = sql_number(tr_unit.Value);
        values[26] = cost1.Text.Length == 0 ? "0" : sql_number(cost1.Text);
        values[27] = cost2.Text.Length == 0 ? "0" : sql_number(cost2.Text);
        values[28] = cost3.Text.Length == 0 ? "0" : sql_number(cost3.Text);
        values[29] = GetTotalSummaryValue4();
        // A non-zero currency saves the typed rate. curr_mod is 1 only when the currency is
        // non-zero and the rate text is not "0".
        values[30] = (int)curr.Value == 0 ? "0" : sql_number(curr_price.Text);
        values[31] = (int)curr.Value != 0 && !curr_price.Text.Equals("0") ? 1 : 0;

        int return_value = 0;

        if (opt == "2" && Session["bill3_tr_id"] != null && Session["bill3_tr_id"].ToString() != "")
        {
            values[21] = Session["bill3_tr_id"];
            string sql_bill = string.Format(@"update bills3 set date_=date('{4}')
,amount={1},tax_amount={13},qty={24},
unit_id={25},base_unit=(select unit_id from items where id={16} and comp_id='{10}'),
u_val=(select u_val from unit_item where item_id={16} and unit_id={25}),
item_id={16},tran_status=2,bill_type=2,
bill_no2='{3}',remarks='{2}',curr_id={17},
bill_no={20},user_id={11} ,param2='{22}'
,cost1={26},cost2={27},cost3={28},cost_t={29},curr_price={30},curr_mod={31}
where id={21}", values);

            string sql_delete = string.Format("delete from bill_transactions3 where bill_id={21}", values);

            string sql_insert_trs = "";
            // Lines are copied only for types 41 and 42, and each scratch price becomes cost_price
            // in bill_transactions3.
            if (Session["tr_type"].ToString() == "41" || Session["tr_type"].ToString() == "42")
                sql_insert_trs = string.Format(@"insert into bill_transactions3(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", values);

            return_value = db.ExecuteTransaction(new string[] { sql_bill, sql_delete, sql_insert_trs });
        }
        else
        {
            // The id is fetched before the insert so the same value serves the header, the line
            // rows and Session afterwards.
            values[21] = db.excute_query("select nextval('bills3_id_seq')");
            string sql_insert = string.Format(@"insert into bills3(id,tr_type,date_,amount,tax_amount,item_id,tran_status,
bill_type,bill_no2,remarks,curr_id,bill_no,comp_id,user_id,r_user_id,param2
,qty,unit_id,u_val,base_unit,cost1,cost2,cost3,cost_t,curr_price,curr_mod)
values({21},{12},date('{4}'),{1},{13}
,{16},'2',2,'{3}','{2}',{17},{20},{10},{11},{11},'{22}',{24},
{25},
(select u_val from unit_item where item_id={16} and unit_id={25}),
(select unit_id from items where id={16} and comp_id='{10}')
,{26},{27},{28},{29},{30},{31}
)", values);

            string sql_insert_trs = "";
            if (Session["tr_type"].ToString() == "41" || Session["tr_type"].ToString() == "42")
                sql_insert_trs = string.Format(@"insert into bill_transactions3(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", values);

            return_value = db.ExecuteTransaction(new string[] { sql_insert, sql_insert_trs });
        }

        // On success, the saved id becomes the remembered record, the form rebinds, and
        // reset_fields(false) sets hf_opt to "2", so the next save updates this row rather than
        // inserting again. On failure, only cp_error is set for the client.
        if (return_value > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            //  Load new values
            Session["bill3_tr_id"] = values[21];
            tr_id.Text = Session["bill3_tr_id"].ToString();
            SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
            ASPxFormLayout1.DataBind();
            reset_fields(false);
            refresh_gv();
        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;

        // A prevPage entry in the request items redirects the callback afterwards, whether or not
        // the save succeeded.
        if (this.Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(this.Context.Items["prevPage"].ToString());




    }
    /// <summary>
    /// Deletes the document whose id is in tr_id.Text. Both deletes share the same company, type
    /// and check_user conditions, so lines go only when their header qualifies, and both run in one
    /// transaction. On success the form resets to a new document.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();

        if (!db.check_lisence())
        {
            ASPxWebControl.
                RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }

        if (ASPxGridView1.VisibleRowCount == 0)
            return;


        object[] values = new object[11];
        values[0] = sql_number(tr_id.Text);
        values[1] = GetTotalSummaryValue();
        values[2] = remarks.Text;
        values[3] = doc_ref_no.Text;
        values[4] = date_.Text;
        values[5] = "-3";
        values[6] = sql_number(Session["tr_type"]);

        values[8] = Session["session_id"];
        values[9] = user_id;
        values[10] = comp_id;


        string sql = $@"delete from bill_transactions3 
where bill_id={values[0]} and bill_id in (select id from bills3 
where id={values[0]} and comp_id='{comp_id}'  and tr_type={values[6]} and check_user(r_user_id,{user_id}))
";
        string sql_2 = $@"delete from bills3 
where id={values[0]} and comp_id='{comp_id}'  and tr_type={values[6]} and check_user(r_user_id,{user_id})
";

        int return_value = db.ExecuteTransaction(new[] { sql, sql_2 });

        if (return_value > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }


    }

    /// <summary>
    /// Saves, then tells the client to open print_bill.aspx. A successful save leaves hf_opt at
    /// "2", so p_tr_id gets the saved id even for a document that was new.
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
    /// Same as print_bill apart from the argument passed to bill_save.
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
    /// Dispatches client commands by parameter. -200 switches to edit mode, -300 refreshes without
    /// clearing, -600 opens a type-42 page from this one, 1 saves and -1 deletes. 2, 3, 11, 12 and
    /// 14 update currency and totals, 5 and 13 print, 6 starts a new document from the current one,
    /// 7 recalculates and 10 commits grid edits. A non-numeric parameter for which check_item_exist
    /// returns 0 opens the add-item popup, and an empty parameter does nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.Equals("-200"))
            {
                hide_controls(true);
                return;
            }

            else
            if (e.Parameter.Equals("-300"))
            {
                reset_fields(false);

                return;
            }
            else
            if (e.Parameter.Equals("-600"))
            {
                // Requires a saved id. The new page receives it as r and the document number as n,
                // and clearing the remembered id makes this page open fresh next time.
                if (tr_id.Text.Length <= 0)
                    return;
                Session["bill3_tr_id"] = "";
                ASPxWebControl.RedirectOnCallback("add_manu.aspx?t=42&r=" + tr_id.Text + "&n=" + doc_ref_no.Text);

                return;
            }
            else
            if (e.Parameter.Equals("1"))
            {
                // add
                if (curr.Value.ToString() != "0" && base.check_curr_price_exist(curr.Value.ToString(), date_.Text) == 0)
                {
                    add_currency_price();
                    return;
                }

                if (cus_name.Value == null)
                {
                    cus_name.ErrorText = "*";
                    return;
                }

                // The header product may not also appear as a detail line; if it does, the field
                // is cleared and the client receives cp_error.
                if (check_product_in_details()) { 
                    cus_name.ErrorText = "*Exist in details";
                    cus_name.Text = "";
                    ASPxCallbackPanel1.JSProperties["cp_error"] = true;
                    return;
                }

                bill_save(true);



                return;
            }
            else
            if (e.Parameter.Equals("-1"))
            {
                // delete
                bill_delete();


                return;
            }
            else
            if (e.Parameter.Equals("2"))
            {
                // refresh gv data
                update_doc_total(false);
                return;
            }
            else
            if (e.Parameter.Equals("3"))
                //  new_p_id
            {
                // Acts only when hf holds a cbVal value.
                if (hf.Get("cbVal") == null)
                    return;

                update_doc_total(false);
            }
            else
            if (e.Parameter.Equals("4"))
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

            else
            if (e.Parameter.Equals("6"))
            {
                // Keeps the current id in b_tr_id and hf_b_tr_id before reset_fields(true) clears
                // bill3_tr_id, then dates the new document today.
                Session["b_tr_id"] = Session["bill3_tr_id"];
                hf_b_tr_id.Set("cbVal", Session["bill3_tr_id"].ToString());
                reset_fields(true);
                date_.Value = DateTime.Now.Date;
                item_qty_thread();

                return;
            }
            else
            if (e.Parameter.Equals("7"))
            {
                item_qty_thread();
                return;

            }
            else if (e.Parameter.Equals("10"))
            {
                ASPxGridView1.UpdateEdit();


            }
            else if (e.Parameter.Equals("11"))
            {
                // Currency is restamped on lines only when hf_change reports "1".
                if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1")
                    update_doc_total(false);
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
                // Same rate handling as in reset_fields, but the rate comes from the base-class
                // helper; the lines then receive the new currency.
                if ((int)curr.Value == 0)
                {
                    curr_price.Text = "0";
                    curr_price.ClientVisible = false;
                }
                else
                {
                    curr_price.ClientVisible = true;
                    curr_price.Text = base.get_currency_price(curr.Value.ToString(), date_.Text);
                }
                    update_doc_total(false);
                    return;
            }
            else if (!is_number(e.Parameter) && check_item_exist(e.Parameter, comp_id) == 0)
                add_item_screen(e.Parameter);
        }
    }

    /// <summary>
    /// Counts this session's scratch lines whose item_id equals the header product; any count above
    /// zero means the product is a duplicate.
    /// </summary>
    private bool check_product_in_details()
    {

        int product_count = 0;
        DB.fun db2 = define_db3();
        string sql =
            $@"select count(*)
from items_temp where check_user(user_id,{user_id}) and session_id='{Session["session_id"]}' and item_id='{sql_text(cus_name.Value)}' ";

        product_count = int.Parse(db2.excute_query(sql));

        if (product_count > 0)
            return true;
        return false;

    }

    /// <summary>
    /// Recomputes the total only when cost2 has text.
    /// </summary>
    private void update_reset_amount()
    {
        if (cost2.Text.Length == 0)
            return;
        GetTotalSummaryValue_total();
    }

    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }

    /// <summary>
    /// Cancels the pending grid operation and leaves edit mode.
    /// </summary>
    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }



    /// <summary>
    /// Applies client batch edits to items_temp in the order deletes, inserts, updates. If row
    /// validation has set cpHasErrors, inserts and updates are skipped after the deletes. Each
    /// processed row sets cpHasChnage for the client, and e.Handled stops the grid from running its
    /// own data-source commands.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();

        DB.fun db = define_db();

        ASPxGridView gv = sender as ASPxGridView;
        int return_value = 0;

        foreach (var args in e.DeleteValues)
        {
            return_value = delete_row(args.Values, args.Keys);
            gv.JSProperties["cpHasChnage"] = true;
        }
        if (gv.JSProperties.ContainsKey("cpHasErrors") && (Boolean)gv.JSProperties["cpHasErrors"])
        {
            gv.JSProperties["cpHasErrors"] = true;
            e.Handled = true;
            return;
        }
        foreach (var args in e.InsertValues)
        {
            return_value = insert_row(args.NewValues);
            // A successful insert moves the grid to its last page, where the new row appears.
            if (return_value > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;
            gv.JSProperties["cpHasChnage"] = true;
        }

        foreach (var args in e.UpdateValues)
        {
            return_value = update_row(args.NewValues, args.Keys);
            gv.JSProperties["cpHasChnage"] = true;
        }
        e.Handled = true;

        // Quantities are recalculated in the background after every batch.
        item_qty_thread();






    }

    protected void OnInit_unit(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Rebinds the combo only when the value parses as an integer.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        if (e.Value == null)
            return;

        int value;
        if (!Int32.TryParse(e.Value.ToString(), out value))
            return;

        ASPxComboBox cb1 = source as ASPxComboBox;
        cb1.DataBind();
    }
    /// <summary>
    /// Works in two modes. If h_item_id holds a number, the combo is filled with that item's units
    /// and h_item_id is reset to "-1" so the next request does not repeat it. Otherwise, a
    /// parameter shaped like -1|item|value with at least three parts looks up a price and returns
    /// it to the client as cpPrice, along with cpQty.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox source_cmb = source as ASPxComboBox;
        int item_id_current = GetCurrentItem();
        string val = GetCurrentParam();
        if (item_id_current != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id_current.ToString();
            source_cmb.DataSource = SqlDataSource_units;
            source_cmb.DataBind();
        }
        else if (val.Length > 0 && val.Contains("|"))
        {
            hf.Set("cbVal", "-1");
            string[] value_s = val.Split('|');
            if (value_s[0] == "-1" && value_s.Length > 2)
            {

                DB.fun db = define_db();
                Session["b_tr_id"] = "0";
                double item_price =
                    db.get_item_price(value_s[1],
                        "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(),
                        int.Parse(Session["tr_type"].ToString()), value_s[2]);
                // The quantity returned is fixed at 10, and the hint shows it at the element
                // matched by the qty selector.
                double item_qty = 10;

                source_cmb.JSProperties["cpPrice"] = item_price;
                source_cmb.JSProperties["cpQty"] = item_qty;
                ASPxHint1.Content = item_qty.ToString();
                ASPxHint1.TargetSelector = "qty";
            }
        }
    }
    /// <summary>
    /// Returns h_item_id's cbVal as an int when it is numeric; otherwise, including when nothing is
    /// stored, returns -1.
    /// </summary>
    private int GetCurrentItem()
    {
        object val;
        if (h_item_id.TryGet("cbVal", out val))
        {

            if (is_number(val.ToString()))
                return Convert.ToInt32(val);
            return -1;
        }
        return -1;
    }

    /// <summary>
    /// Returns hf's cpVal text, or an empty string when it is absent.
    /// </summary>
    private string GetCurrentParam()
    {
        object val;
        if (hf.TryGet("cpVal", out val))
            return val.ToString();
        return "";
    }



    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        // New rows start with tax_id -1, so the tax placeholder in insert_row has a value.
        e.NewValues["tax_id"] = -1;
    }
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

        update_row(e.NewValues, e.Keys);

    }

    List<string> col_names = new List<string>();

    /// <summary>
    /// Marks each required column whose new value is null, and checks item_id only when all of them
    /// are present. A non-numeric item_id shows the text with ":Not found" and sets cpHasErrors,
    /// cpAddAccount and cpCusName so the client can offer to add it. cpHasErrors also makes
    /// ASPxGridView1_BatchUpdate skip inserts and updates.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        DB.fun db = define_db();
        col_names.Clear();
        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");

        bool isValid = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;

            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
                isValid = false;
            }
        }
        if (!isValid) return;
        if (e.NewValues["item_id"] == null ||
            e.NewValues["unit_id"] == null
            )
            return;

        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
            return;
        }
    }

    /// <summary>
    /// Keeps the first error recorded for a column and ignores later ones.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);


    }

/// <summary>
/// Net = base + |C2| - round(C3) + round(other costs), where base is C1 when C2 is not negative and
/// C1 - |C2| when it is negative. For example, C1 100, C2 15, C3 4.6 and costs 10 give 100+15-5+10
/// = 120. With C2 -15 the base is 85, the tax brings it back to 100, and the net is 105.
/// </summary>
protected Double GetTotalSummaryValue_total()
    {

        string[] values = new string[100];

        values[0] = GetTotalSummaryValue1().ToString();
        values[1] = GetTotalSummaryValue2().ToString();
        values[2] = GetTotalSummaryValue3().ToString();
        values[3] = GetTotalSummaryValue4().ToString();



        return (double.Parse(values[1]) < 0 ? double.Parse(values[0]) - Math.Abs(double.Parse(values[1])) : double.Parse(values[0])) +
               Math.Abs(double.Parse(values[1])) - (Math.Round(double.Parse(values[2]))) + (Math.Round(double.Parse(values[3])));


    }

    /// <summary>
    /// Builds the multi-line summary label from the same four values as GetTotalSummaryValue_total.
    /// Total, tax, discount and other-cost lines appear only when their text is not "0", and the
    /// net line always closes the label.
    /// </summary>
    protected object GetTotalSummaryValue()
    {


        object msg = Resources.Resource.total;
        string[] values = new string[100];

        values[0] = GetTotalSummaryValue1().ToString();
        values[1] = GetTotalSummaryValue2().ToString();
        values[2] = GetTotalSummaryValue3().ToString();
        values[3] = GetTotalSummaryValue4().ToString();



        if (values[0] != "0")
            msg = msg + "= " + format_number((double.Parse(values[1]) < 0 ? double.Parse(values[0]) - Math.Abs(double.Parse(values[1])) : double.Parse(values[0])));
        if (values[1] != "0")
            msg = msg + "\n" + Resources.Resource.tax + "=   " + format_number(Math.Abs(double.Parse(values[1])));
        if (values[2] != "0")
            msg = msg + "\n" + Resources.Resource.discount + "   =  " + format_number(Math.Round(double.Parse(values[2])));
        if (values[3] != "0")
            msg = msg + "\n" + Resources.Resource.other_cost + "   =  " + format_number(Math.Round(double.Parse(values[3])));
        msg = msg + "\n" + Resources.Resource.net + "  =  " +
              format_number((double.Parse(values[1]) < 0 ? double.Parse(values[0]) - Math.Abs(double.Parse(values[1])) : double.Parse(values[0])) +
                            Math.Abs(double.Parse(values[1])) - Math.Round(double.Parse(values[2])) + (Math.Round(double.Parse(values[3]))));


        return msg;


    }

    /// <summary>
    /// Absolute value of the summary item tagged C1_Sum; First throws when no item has that tag.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {

        ASPxSummaryItem item = ASPxGridView1.
                TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C1_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }
    /// <summary>
    /// Returns the C2_Sum total with its sign kept, because the net formula treats a negative value
    /// differently.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {

        ASPxSummaryItem item = ASPxGridView1.
                TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C2_Sum");

        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
    }
    /// <summary>
    /// Absolute value of the C3_Sum total, which the net formula subtracts after rounding.
    /// </summary>
    protected object GetTotalSummaryValue3()
    {

        ASPxSummaryItem item = ASPxGridView1.
           TotalSummary.First<ASPxSummaryItem>(i => i.Tag == "C3_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }

    /// <summary>
    /// Sums the absolute values of cost1, cost2 and cost3, with blank counting as 0; "5", "-3" and
    /// "" give 8.
    /// </summary>
    protected object GetTotalSummaryValue4()
    {

        return Math.Abs(double.Parse(cost1.Text.Length == 0 ? "0" : cost1.Text)) +
                    Math.Abs(double.Parse(cost2.Text.Length == 0 ? "0" : cost2.Text)) +
                    Math.Abs(
                        double.Parse(cost3.Text.Length == 0 ? "0" : cost3.Text));
    }



    /// <summary>
    /// Hides the add button while a grid row is being edited.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        (sender as ASPxButton).Visible = !ASPxGridView1.IsEditing;
    }

    /// <summary>
    /// The amount is valid only when its text equals the computed net's default string, e.g. "105"
    /// for a net of 105. "105.00" would fail, and the error then shows the expected value after
    /// "*".
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)

    {
        string result = GetTotalSummaryValue_total().ToString();
        if (result.Length == 0)
        {
            e.IsValid = true;
            return;
        }


        if (amount.Text.Equals(result))
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = result;
        }
        else
        {
            e.IsValid = false;

            e.ErrorText = "*" + result;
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
    /// The first button stores the selected customer id in Session, mapping "-" to "0", together
    /// with the displayed text.
    /// </summary>
    protected void cus_name_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        if (e.ButtonIndex == 0 && cus_name.Value != null)
        {
            Session["cus_details_id"] = cus_name.Value != null &&
                                        cus_name.Value.ToString() == "-"
                ? "0"
                : cus_name.Value.ToString();
            Session["cus_details_name"] = cus_name.Text;
        }

    }
    /// <summary>
    /// Formats only the price, quantity and total cells through format_number; the underlying
    /// values are unchanged.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price"
            || e.Column.FieldName == "qty"
            || e.Column.FieldName == "item_total")

            e.DisplayText = format_number(e.Value);

    }


    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters.Length == 0)
            return;


    }

    /// <summary>
    /// Acts only on the tr_unit editor while the grid is editing. It attaches the unit callback,
    /// then, for an existing row, reads its comp_id value as an int and passes it to FillUnitCombo
    /// as the item id. A null key or DBNull value leaves the combo unfilled.
    /// </summary>
    protected void grid_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (!ASPxGridView1.IsEditing || e.Column.FieldName != "tr_unit") return;
        ASPxComboBox cmb = e.Editor as ASPxComboBox;

        cmb.Callback += new CallbackEventHandlerBase(cmbUnit_OnCallback);

        if (e.KeyValue == DBNull.Value || e.KeyValue == null) return;
        object val = ASPxGridView1.GetRowValuesByKeyValue(e.KeyValue, new string[] { "comp_id" });
        if (val == DBNull.Value) return;
        int item_id = (int)val;
        FillUnitCombo(cmb, item_id);
    }

    /// <summary>
    /// Points SqlDataSource_branches at the given item id, rebinds the combo and selects its first
    /// entry if there is one.
    /// </summary>
    protected void FillUnitCombo(ASPxComboBox cmb, int item_id)

    {
        if (string.IsNullOrEmpty(item_id.ToString()))
            return;

        SqlDataSource_branches.SelectParameters["item_id"].DefaultValue = item_id.ToString();

        cmb.DataBindItems();

        if (cmb.Items.Count > 0)
            cmb.SelectedIndex = 0;
    }

    /// <summary>
    /// A parameter that is not an integer leaves item_id at 0, because TryParse sets its out value
    /// to 0 on failure.
    /// </summary>
    void cmbUnit_OnCallback(object source, CallbackEventArgsBase e)
    {
        int item_id = -1;
        Int32.TryParse(e.Parameter, out item_id);
        FillUnitCombo(source as ASPxComboBox, item_id);
    }

    /// <summary>
    /// Fills the unit combo for the item whose text is in cus_name, and get_item_id's result must
    /// parse as an int. An empty cus_name does nothing.
    /// </summary>
    protected void tr_unit_ItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db3();

        if (cus_name.Text != null && cus_name.Text.Length > 0)
        {
            int item_id_ =
                int.Parse(get_item_id(cus_name.Text, comp_id));

            FillUnitCombo(source as ASPxComboBox, item_id_);
        }
    }

    protected void tr_unit_ItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {

    }
}
