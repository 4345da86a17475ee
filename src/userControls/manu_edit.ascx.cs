/*
 * Edits one bills3 record of tr_type 41 or 42 and its item lines through a header form, a
 * batch-edit grid and a callback panel. Item lines are staged per session in items_temp. They are
 * loaded from bill_transactions3 for an existing record, or copied from a type-41 record picked by
 * product and bill_no2 and scaled to the requested quantity. They are edited in the grid and
 * written back by bill_save. Most actions arrive as a parameter code in
 * ASPxCallbackPanel1_Callback, which selects save, delete, print, recalculation or a status step
 * from 0 to 1 to 2 to 3. State is shared through Session keys (session_id, tr_type, bill3_tr_id,
 * param_N) and hidden fields (hf_opt, hf_factor, hf_tr_id, hf_b_tr_id), so get_user_info must run
 * before any query that uses comp_id or user_id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

public partial class userControls_manu_edit : mohaseb.ControlBase
{
    /// <summary>
    /// These defaults hold only until get_user_info copies the Session values; Page_Load and the
    /// callback handlers call it before they query.
    /// </summary>
    private string comp_id = "0", user_id="1", br_id = "0";
    /// <summary>
    /// Holds the whole sys_conf table from the last get_params call; only get_params reads it.
    /// </summary>
    DataTable dt_param;
    /// <summary>
    /// Lists the company's customers with their parent account name from account_tree. {0} is
    /// filled with comp_id, and callers may append a where clause on alias a. gsm is coalesced to
    /// '' because a PostgreSQL || concatenation with a null yields null, which would drop the row
    /// from the phone/number/name filter.
    /// </summary>
    string sql_search =@"
        select a.id ,a.acc_id,a.acc_name  ,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0}
      
        ) as a ";

    /// <summary>
    /// Refilled by ASPxGridView1_RowValidating with the field names a grid row must supply.
    /// </summary>
    List<string> col_names = new List<string> {};        

    /// <summary>
    /// Returns "" for null, otherwise the text with each single quote doubled so it can sit inside
    /// a quoted SQL literal: O'Neil becomes O''Neil. Braces are left as they are, so callers that
    /// splice the result into a string.Format pattern must double them too.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? "" : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Session["x"].ToString() throws NullReferenceException when a key is missing, so this needs
    /// comp_id, user_id and br_id already in the session.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }

    /// <summary>
    /// Points the item_id combo column of the grid at SqlDataSource_items, showing the name field
    /// and storing item_id as an int.
    /// </summary>
    private void bind_items()
    {
        GridViewDataComboBoxColumn column = (GridViewDataComboBoxColumn)ASPxGridView1.Columns["item_id"];
        column.PropertiesComboBox.DataSource = SqlDataSource_items;
        column.PropertiesComboBox.TextField = "name";
        column.PropertiesComboBox.ValueField = "item_id";
        column.PropertiesComboBox.ValueType = typeof(int);
    }

    protected void Page_Init(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Reloads sys_conf first so param_15 is current. Only the exact text "0" locks the price and
    /// total columns; any other value leaves them editable.
    /// </summary>
    private void check_item_price_edit()
    {
        get_params();
        if (Session["param_15"].ToString() == "0")
        {
            ((GridViewDataColumn)ASPxGridView1.Columns["item_price"]).ReadOnly = true;
            ((GridViewDataColumn)ASPxGridView1.Columns["item_total"]).ReadOnly = true;
         
        }
    }
    /// <summary>
    /// Runs on every request, but the block below runs only on the first GET; postbacks and
    /// callbacks go straight to the final permission check.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        if(!(IsPostBack||Page.IsCallback))
        {
            get_user_info();


            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // b_tr_id is cleared on every first load; callback "6" and the price lookup set it
            // later.
            Session["b_tr_id"] = "0";
            // A change of t in the query string clears bill3_tr_id, so a record of the previous
            // type is not reopened under the new one.
            if(Session["tr_type"]!=null)
            {
                if(Session["tr_type"].ToString()!=Request.QueryString["t"])
                {
                    Session["bill3_tr_id"] = "";
                    Session["tr_type"] = Request.QueryString["t"];
                }
            }
            
            // Any id query parameter, whatever its value, forces a blank form.
            if(Request.QueryString["id"]!=null)
            {
                Session["bill3_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
 
            }
            
            // check_item_price_edit and get_params_thread both run get_params. The thread version
            // waits on Join, so the param_N values are in place before the code below reads them.
            check_item_price_edit();
            get_params_thread();
            // Existing-record path: bill3_tr_id holds an id kept from an earlier save or load.
            if (Session["bill3_tr_id"] != null && Session["bill3_tr_id"].ToString() != ""
            && Session["tr_type"] != null && Session["bill3_tr_id"].ToString().Length>0)
            {
                tr_id.Text = Session["bill3_tr_id"].ToString();
                // Lines are staged into items_temp before the layout binds, so the grid shows the
                // record's lines on first render.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                // SqlDataSource1 filters on tr_type; the form layout binds its header fields from
                // it.
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                ASPxFormLayout1.DataBind();
                // The hidden fields pass the document number and record id to client script.
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
  
                check_permissions();

                reset_fields(false);
            }
            else
            {
                // New-record path: the hidden ids are cleared so the client treats the form as
                // unsaved.
                Session["bill3_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);
                // Without t, permission 27 is checked and tr_type is left as is;
                // reset_fields(true) below then sets it to 42.
                if(Request.QueryString["t"]!=null)
                {
                    Session["tr_type"] = Request.QueryString["t"];
                    check_permissions();
                }
                else
                    VerifyPermission(27);
            
                // The session's staged lines are cleared before binding, and reset_fields(true)
                // assigns the next document number.
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
           // Starts recalculation in the background; the page does not wait for it.
           item_qty_thread();
           // tr_type 41 and 42 each get their own title; any other value leaves the page title
           // unchanged.
           if (Session["tr_type"] != null && Session["tr_type"].ToString() == "41")
               this.Page.Title = "تصميم منتج";
           else if(Session["tr_type"] != null && Session["tr_type"].ToString() == "42")
               this.Page.Title = "أمر إنتاج";
           // r names a type-41 record whose product, unit, quantity and bill_no2 prefill the form.
           // A non-numeric r leaves r_id at 0.
           if (Request.QueryString["r"] != null)
           {
               DB.fun db = define_db3();
               int r_id;
               int.TryParse(Request.QueryString["r"], out r_id);
               // cus_name comes from item_id as text, or from param2 when item_id is null.
               string s1 = @"select id,bill_no2, (select name from units where id=a.unit_id) unit_name,COALESCE(a.item_id::text,a.param2) cus_name,a.* from bills3 a where a.tr_type=41 and a.comp_id='" + comp_id + @"' 
               and a.id=" + r_id;
               DataTable dt = db.Get_Data(s1);
               if (dt != null && dt.Rows.Count > 0)
               {                 
                   cus_name.Value = dt.Rows[0]["cus_name"].ToString();
                   tr_unit.Text = dt.Rows[0]["unit_name"].ToString();
                   tr_qty.Text = dt.Rows[0]["qty"].ToString();
                   order_id.Value = dt.Rows[0]["id"].ToString();
                   order_id.Text = dt.Rows[0]["bill_no2"].ToString();
                   
               }
               // Once product and order are set, get_temp_TRS2 stages that record's lines scaled
               // to tr_qty.
               if(order_id.Value!=null && cus_name.Value!=null)
                   get_temp_TRS2(Session["session_id"].ToString(), comp_id, user_id, cus_name.Value.ToString(), order_id.Text, tr_unit.Text, tr_qty.Text); 
           }
        }
        // Repeated on every request, including callbacks, whenever tr_type is known.
        if (Session["tr_type"] != null)
            check_permissions();
    }

    /// <summary>
    /// Runs get_params on a new thread and waits on Join, so the caller continues only after the
    /// param_N session values are written.
    /// </summary>
    private void get_params_thread()
    {
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(get_params);
        System.Threading.Thread childThread = new System.Threading.Thread(childref);
        childThread.Start();
        childThread.Join();
    }

    /// <summary>
    /// Loads all of sys_conf and copies the values of ids 7, 13, 15, 16 and 17 into
    /// Session["param_7"] and the like, as strings. An id with no row leaves its earlier session
    /// value untouched, and a null table changes nothing.
    /// </summary>
    private void get_params()
    {
        DB.fun db = define_db();
        dt_param = db.Get_Data(@"select id,value_ from sys_conf");
        if (dt_param != null)
        {
            DataRow[] rows;
            rows = dt_param.Select("id = 7");
            if (rows.Length > 0)
                Session["param_7"] = rows[0]["value_"].ToString();
            rows = dt_param.Select("id = 13");
            if (rows.Length > 0)
                Session["param_13"] = rows[0]["value_"].ToString();
            rows = dt_param.Select("id = 15");
            if (rows.Length > 0)
                Session["param_15"] = rows[0]["value_"].ToString();
            rows = dt_param.Select("id = 16");
            if (rows.Length > 0)
                Session["param_16"] = rows[0]["value_"].ToString();
            rows = dt_param.Select("id = 17");
            if (rows.Length > 0)
                Session["param_17"] = rows[0]["value_"].ToString();
        }
     
    }

    /// <summary>
    /// Writes nothing unless ASP.NET tracing is on. Stack frame 1 is the method that called this
    /// one; if it can't be read, the text "Undetermined method" is kept. The entry ends with
    /// minute:second:millisecond.
    /// </summary>
    private void writeTrace(bool enteringFunction)
    {
        if (!Trace.IsEnabled)
            return;

        string caller = "Undetermined method";
        string enterOrExit = enteringFunction ? "Entering" : "Exiting";

        try
        {
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            caller = stackTrace.GetFrame(1).GetMethod().Name;
        }
        catch (Exception)
        {
        }
        Trace.Write(enterOrExit + ":" + caller + "#" + DateTime.Now.Minute + ":" + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);
    }

    /// <summary>
    /// Skipped during grid callbacks. tr_type "41" requires permission 26 and every other value
    /// requires 27; a null tr_type throws, so callers check it first.
    /// </summary>
    private void check_permissions()
    {
        if (ASPxGridView1.IsCallback)
            return;

        if (Session["tr_type"].ToString() == "41")
        {            
             VerifyPermission(26);
        }
        else
            VerifyPermission(27);
    }

    /// <summary>
    /// Starts check_permissions on a new thread without waiting for it.
    /// </summary>
    private void check_permissions_thread()
    {
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(check_permissions);
        System.Threading.Thread childThread = new System.Threading.Thread(childref);
        childThread.Start();
    }

    /// <summary>
    /// Starts update_item_qty without Join, so nothing after this call can rely on the
    /// recalculation having finished.
    /// </summary>
    private void item_qty_thread()
    {
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(update_item_qty);
        System.Threading.Thread childThread = new System.Threading.Thread(childref);
        childThread.Start();
    }

    /// <summary>
    /// Rebuilds item calculations through recreate_items_calc whether or not a record is loaded.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
        if (Session["bill3_tr_id"] != null && Session["bill3_tr_id"].ToString() != "")
        {
            int.Parse(Session["bill3_tr_id"].ToString());
        }
    }

    /// <summary>
    /// Starts the recalculation without waiting; reset_fields uses this when param_13 is "1".
    /// </summary>
    private void update_items_calc_thread()
    {
        System.Threading.ThreadStart childref = new System.Threading.ThreadStart(update_items_calc);
        System.Threading.Thread childThread = new System.Threading.Thread(childref);
        childThread.Start();
    }

    private void update_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();
    }

    /// <summary>
    /// b is true when an existing record is shown. Buttons are first set from the page permission
    /// flags pageAdd, pageEdit and pageDelete, and tr_status then overrides them. hf_opt becomes
    /// "1" for a new record and "2" for an existing one; print_bill and bill_save read it later.
    /// </summary>
    public void hide_controls(bool b)
    {
        // These first visibility values are overwritten by the permission and status branches
        // below.
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_start.ClientVisible = b;

        // With submit behaviour off, the buttons act through client script and callbacks and do
        // not post the whole form.
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_start.UseSubmitBehavior = false;
        btn_finish.UseSubmitBehavior = false;
        btn_insert.UseSubmitBehavior = false;
        if (b)
            remarks.Focus();

        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
        }
        else
            btn_add.ClientVisible = pageAdd;

        // hf_opt "1" marks an unsaved record for bill_save and the print handlers.
        if (!b)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");

        // An empty status means no stored record, so no status buttons are shown and the header
        // stays editable.
        if (tr_status.Text.Equals(""))
        {
            btn_start.ClientVisible = false;
            btn_finish.ClientVisible = false;
            btn_insert.ClientVisible = false;
            read_only(false);
        }
        else if (tr_status.Text.Equals("0"))
        {
            // Status 0 is saved but not started: only start is offered and the header stays
            // editable.
            btn_start.ClientVisible = true;
            btn_finish.ClientVisible = false;
            btn_insert.ClientVisible = false;

            read_only(false);
        }
        else if (tr_status.Text.Equals("1"))
        {
            // Status 1 is started: only finish is offered, and the header is locked.
            btn_add.ClientVisible = false;
            btn_start.ClientVisible = false;
            btn_finish.ClientVisible = true;
            btn_insert.ClientVisible = false;
            btn_delete.ClientVisible = false;
            read_only(true);
        }
        else if ((tr_status.Text.Equals("2")|| tr_status.Text.Equals("3")))
        {
            // Statuses 2 and 3 offer the insert button while qty_rest is not the text "0". For
            // example, qty_rest "5" gives a caption ending in "(5)".
            if(!qty_rest.Text.Equals("0"))
            { 
                btn_add.ClientVisible = false;
                btn_start.ClientVisible = false;
                btn_finish.ClientVisible = false;
                btn_insert.ClientVisible = true;
                btn_insert.Text = string.Format("توريد ({0})", qty_rest.Text);
                btn_delete.ClientVisible = false;
                read_only(true);
            }
            else if (qty_rest.Text.Equals("0"))
            {
                // Nothing is left to add, so every action button is hidden.
                btn_add.ClientVisible = false;
                btn_start.ClientVisible = false;
                btn_finish.ClientVisible = false;
                btn_insert.ClientVisible = false;
                btn_delete.ClientVisible = false;
                read_only(true);
            }
         }

    }

    /// <summary>
    /// Locks or unlocks all header editors together; hide_controls calls it with true for statuses
    /// 1, 2 and 3.
    /// </summary>
    private void read_only(bool ck)
    {
        doc_ref_no.ReadOnly = ck;
        date_.ReadOnly = ck;
        br_name.ReadOnly = ck;        
        cus_name.ReadOnly = ck;
        tr_unit.ReadOnly = ck;
        tr_qty.ReadOnly = ck;
        order_id.ReadOnly = ck;
        remarks.ReadOnly = ck;
    }
    /// <summary>
    /// Deletes this session's staged lines for rows whose user_id passes check_user for the current
    /// user; other sessions' rows are kept.
    /// </summary>
    private void reset_table()
    {
        DB.fun db = define_db();
        string s1 = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ",
        user_id,
        Session["session_id"]);
        db.excute_query_update_del(s1);
    }

    /// <summary>
    /// Builds an UPDATE statement without running it. The statement copies the header remarks into
    /// tr_p_temps rows of this user, session and p_id whose remarks are empty. Braces in the text
    /// are doubled because the text is part of the format pattern; a bare { would make
    /// string.Format throw FormatException.
    /// </summary>
    private string update_p_remarks()
    {
        string s = string.Format(@"update tr_p_temps set remarks='" + sql_text(remarks.Text).Replace("{", "{{").Replace("}", "}}") + "' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='" + sql_text(tr_id.Text).Replace("{", "{{").Replace("}", "}}") + "' ", 
        user_id,
        Session["session_id"]);
        return s;
    }

    /// <summary>
    /// Stages the lines of record tr_id_ into items_temp for this session. price is set to
    /// cost_price plus sls_u_price, and quantities are copied unscaled.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {

        reset_table();
        DB.fun db = define_db();
       
        string s1 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ",
tr_id_, session_id, user_id_);

       string s2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{2}','{3}'
             from bill_transactions3 
where bill_id='{0}'  ", sql_text(tr_id_), comp_id_, session_id, user_id_);

        // The clearing delete and the insert run in one ExecuteTransaction call.
        db.ExecuteTransaction(new string[] { s1, s2 });
    }

    /// <summary>
    /// Stages the lines of the type-41 record matching product item_id_ and bill_no2_, with qty,
    /// qty_t and qty_pr multiplied by a factor. The factor is the ordered base quantity divided by
    /// the template's qty*u_val. For example, a unit factor of 12 times an order quantity of 5
    /// gives 60; a template of 10 at u_val 1 gives factor 6, so a template line of 2 becomes 12.
    /// </summary>
    private void get_temp_TRS2(string session_id, string comp_id_, string user_id_, string item_id_,string bill_no2_,string unit_name_, string qty_)
    {
        // The factor is reset first, so an early return leaves 0 in hf_factor, and bill_save then
        // scales cost1 to cost3 by 0.
        hf_factor.Set("cbVal", 0);
        reset_table();
        DB.fun db = define_db();
        // Any empty input returns after reset_table has already cleared the staged lines.
        if (item_id_.Length == 0 || qty_.Length == 0 || bill_no2_.Length == 0 || unit_name_.Length==0)
            return;
        string sql_str = db.excute_query(@"select qty*u_val from bills3 where tr_type=41 and comp_id='" + comp_id_ + @"' and bill_no2='" + sql_text(bill_no2_) + @"'");
        string sql_str2 = db.excute_query(@"select cost_t from bills3 where tr_type=41 and comp_id='" + comp_id_ + @"' and bill_no2='" + sql_text(bill_no2_) + @"'");
        // With no template row, a denominator of 1 makes the factor equal to the full base
        // quantity, and the template cost counts as 0.
        if (sql_str == null )
            sql_str = "1";
        if (sql_str2 == null)
            sql_str2 = "0";

        double item_factor = db.get_item_u_val(item_id_, unit_name_, comp_id_);
        double order_qty= double.Parse(qty_);
        double total = item_factor * order_qty;
        // The factor is stored in hf_factor so bill_save can scale the template's cost1 to cost3
        // the same way.
        double cus_factor =  total /double.Parse(sql_str);
        hf_factor.Set("cbVal", cus_factor);
        string s1 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ",
"0", session_id, user_id_);

        // {6} is the factor. Lines come from every type-41 bills3 row with this product, company
        // and bill_no2.
        string s2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,session_id,user_id)
             select item_id,item_type_id,qty*{6},qty_t*{6},qty_pr*{6},cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,discount_id,d_val,'{4}','{3}'
             from bill_transactions3 
where  exists(select * from bills3 bb where bb.tr_type=41 and bb.item_id='{1}' and bb.comp_id='{2}'
and bb.bill_no2='{5}' 
and bb.id=bill_transactions3.bill_id )  ",
        "0",sql_text(item_id_), comp_id_, user_id_,session_id,sql_text(bill_no2_),cus_factor);

        db.ExecuteTransaction(new string[] { s1, s2 });
        // cost_t is the template's cost_t times the same factor, for example 300 × 6 = 1800.
        cost_t.Text = (double.Parse(sql_str2) * cus_factor).ToString();
        // Rebinds the grid so the newly staged lines show in this callback.
        refresh_gv();
    }
    
    /// <summary>
    /// Loads sys_conf only when param_17 is not yet in the session.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null)
            get_params();        
    }

    /// <summary>
    /// With isNew true, the form is cleared, staged lines are deleted, tr_type is defaulted and a
    /// new number is assigned. With false, only the button states, title and recalculation run.
    /// hide_controls receives !isNew.
    /// </summary>
    private void reset_fields(bool isNew)
    {

        // The selected column, used by update_row to delete a line, is always hidden here.
        ASPxGridView1.Columns["selected"].Visible = false;
        if (isNew)
        {
            // Clearing bill3_tr_id makes the next bill_save insert a new bills3 row instead of
            // updating one.
            Session["bill3_tr_id"] = "";
            hf_factor.Set("cbVal", 0);
            reset_table();
        }
        hide_controls(!isNew);
        DB.fun db = define_db();
        h_comp_id.Text = comp_id;
        if (isNew)
        {
            // An existing date is kept, and only a null date takes today.
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            br_name.Value = "0";
            tr_qty.Text = "";
            if(isNew)
            {
                date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
                tr_qty.Text = "";
                remarks.Text = "";
                tr_id.Text = "";
                cus_name.Value = "";
                tr_unit.Value = "";
                cost_t.Text = "";
            }
            
            if (doc_ref_no.Text.Length == 0)
                doc_ref_no.Focus();

            // discount_type defaults to "1", which update_doc_total treats as a discount split
            // across lines.
            discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
            discount.Text = "";
        }
        if (doc_ref_no.Text.Length == 0)
            doc_ref_no.Focus();

        if (isNew)
        {
            set_default_bill_type();
            // int.Parse throws on a non-numeric t. tr_type is stored as an int here but as a
            // string elsewhere; every comparison goes through ToString, so both forms match.
            if (Request.QueryString["t"] != null)
                Session["tr_type"] = int.Parse(Request.QueryString["t"]);
            else
                Session["tr_type"] = 42;            
        }

        update_title();
        // set_doc_no(true) also overwrites tr_id with the new number.
        if (isNew)
            set_doc_no(isNew);

        // If param_13 is still missing after get_params, the ToString below throws.
        if (Session["param_13"] == null)
            get_params();
        if (Session["param_13"].ToString() == "1")
            update_items_calc_thread();
    }

    /// <summary>
    /// Filters customers by a substring of phone, account number and name joined together. For
    /// example, "055" matches a row where any of them contains it. The filter goes in as a format
    /// argument after quote doubling.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {

        var db = define_db();
        get_user_info();
        if (comp_id == null)
            return;        
        string s = string.Format(sql_search
             + @" where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_text(e.Filter));
        DataTable dt = db.Get_Data(s);
        cus_name.DataSource = dt;
        cus_name.DataBind();
       
    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
    }

    /// <summary>
    /// Binds every customer of the company to cus_name with no filter.
    /// </summary>
    private void populate_search_data()
    {
        var db = define_db();        
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();
        if (comp_id == null)
            return;
        string s = string.Format(sql_search
             , comp_id);

        DataTable dt = db.Get_Data(s);
        cus_name.DataSource = dt;
        cus_name.DataBind();
    }

    /// <summary>
    /// The next number is the largest bill_no2 for the company and tr_type plus one: existing
    /// numbers 7 and 12 give 13. With no rows the query yields null and "1" is used.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db = define_db();
        string s = db.excute_query(string.Format(@"select max(COALESCE(bill_no2,0)::numeric)+1  from bills3
where comp_id={0} and tr_type='{1}'",
        comp_id,
        sql_text(Session["tr_type"])));
        doc_ref_no.Text = s == null || s.Length==0 ? "1" :s;
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = s == null || s.Length == 0 ? "1" : s;
    }

    /// <summary>
    /// Stages one new grid row and returns the affected row count, or 0 when item_id, unit_id, qty
    /// or item_price is missing. unit_id holds a unit name, which is resolved through units.name.
    /// qty_t and qty_pr repeat qty. tax is get_tax_value(tax_id, qty*price).
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;
        DB.fun db = define_db();
        // Indexes match the {n} placeholders in the statement below; unfilled slots stay null.
        object[] o = new object[16];
        o[0] = NewValues["item_id"];
        o[1] = sql_text(NewValues["unit_id"]);
        // Math.Abs turns a negative entry of -3 into 3; double.Parse throws on non-numeric text.
        o[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        o[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        o[4] = sql_text(NewValues["remark"]);
        o[5] = NewValues["tax_id"];
        o[6] = NewValues["item_total"];
        o[7] = comp_id;
        o[10] = user_id;
        o[11] = Session["session_id"];
        o[12] = 0;

        string s = string.Format(@"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),
{10},'{11}')", o);
        return (db.excute_query_update_del(s));
    }

    /// <summary>
    /// Changes one staged line identified by Keys["id"] against no_, limited to this session and
    /// user. A selected value of "0" deletes the line instead. Returns the affected row count, or 0
    /// when a required field is missing.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {

        if (NewValues["item_id"] == null || NewValues["unit_id"] == null || NewValues["qty"] == null || NewValues["item_price"] == null)
            return 0;
        DB.fun db = define_db();

        object[] o = new object[20];
        o[0] = NewValues["item_id"];
        o[1] = sql_text(NewValues["unit_id"]);
        o[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        o[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        o[4] = sql_text(NewValues["remark"]);
        o[5] = NewValues["tax_id"];
        o[6] = NewValues["item_total"];
        o[7] = comp_id;
        o[10] = user_id;
        o[11] = Session["session_id"];
        o[12] = 0;
        o[16] = Keys["id"];
        o[17] = NewValues["selected"];


        string s = "";

        // The selected column works as a keep flag: "0" removes the row, and null or any other
        // value updates it.
        if (o[17] != null && o[17].ToString() == "0")
            s = string.Format(@"delete from items_temp where no_='{16}' and session_id='{11}' 
and user_id={10};", o);
        else
            s = string.Format(@"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};", o);
        // The remarks statement runs only after the line statement affected at least one row.
        string s2 = update_p_remarks();
        int result = db.excute_query_update_del(s);
        if (result > 0)
            db.excute_query_update_del(s2);


        return result;
    }

    /// <summary>
    /// Returns 0 when Keys has no id. The delete matches no_ against the id in the values
    /// collection, within this session and user.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
            return 0;
        DB.fun db = define_db();

        object[] o = new object[13];

        o[10] = user_id;
        o[11] = Session["session_id"];
        o[12] = NewValues["id"];
        string s = string.Format(
        @"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", o);
        return db.excute_query_update_del(s);
    }

    /// <summary>
    /// Rebinding re-reads items_temp through the grid's data source.
    /// </summary>
    private void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }

    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }

    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";
    }

    /// <summary>
    /// Tries parent.FindControl first, then searches each child in order, depth first, and returns
    /// the first match or null.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control result = parent.FindControl(id);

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
    /// Opens the add-account popup inside the add_account control with the name prefilled. Each
    /// lookup uses as, so a missing inner control gives null and the next member access throws.
    /// tr_type "2" presets parent account "221"; any other type presets "123".
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {
        get_user_info();
        ASPxCallbackPanel cp =
        add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl m_popup =
        cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel Panel1 =
        m_popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add_2 =
          Panel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add_2 =
          Panel1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton btn_add_ =
          Panel1.FindControl("btn_add") as ASPxButton;

        ASPxHiddenField hf_comp_id =
          Panel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        m_popup.ShowOnPageLoad = true;
        acc_name_add_2.Text = acc_name_add;
        if (Session["tr_type"].ToString()=="2")
            acc_parent_add_2.Value ="221";
        else
            acc_parent_add_2.Value = "123";            
        acc_parent_add_2.Focus();
    }

    /// <summary>
    /// Opens the add_item popup with the typed name prefilled; an empty name does nothing. Unlike
    /// add_account_screen, no parent value is preset.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;
        ASPxCallbackPanel cp =
        add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl m_popup =
        cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;

        ASPxPanel Panel1 =
        m_popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_add_2 =
          Panel1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_add_2 =
          Panel1.FindControl("acc_parent_add") as ASPxComboBox;

        ASPxHiddenField hf_comp_id =
          Panel1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        m_popup.ShowOnPageLoad = true;
        acc_name_add_2.Text = doc_ref_no_add;
        acc_parent_add_2.Focus();
    }

    private void add_currency_price()
    {
    }

    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }

    /// <summary>
    /// A null tr_type or "41" gets the first caption; every other value gets the second.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "41" )
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = @"تصميم منتج";
        else
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = @"أمر إنتاج";
    }

    private void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db();
        string sql = "";
        double discount_count = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        sql = string.Format(@"update items_temp set  discount_id=@p0::integer,d_val=" +
                   (discount_type.Value.ToString() == "0" ? "get_disc_value(@p0::integer, @p1::numeric, (qty * price * u_val)::numeric)" : "get_disc_value(@p0::integer, @p1::numeric/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)") +
                  @"   where session_id='{0}' and user_id={1}", Session["session_id"], user_id);
        if (db.excute_query_update_del(sql, discount_type.Value.ToString(), discount_count) > 0)
            refresh_gv();
        
    }

    private void refresh_form_layout()
    {
        Session["tr_type"] = "42";
        SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
        ASPxFormLayout1.DataBind();
        hf_tr_id.Set("cbVal", doc_ref_no.Text);
        hf_b_tr_id.Set("cbVal", tr_id.Text);
        reset_fields(false);
    }

    /// <summary>
    /// Saves the header and, for tr_type 42, replaces its lines with the staged ones. An existing
    /// record is updated only while tr_status is "0"; otherwise a new id is taken from
    /// bills3_id_seq and inserted. On success the new id becomes bill3_tr_id and the form reloads;
    /// on failure cp_error is sent to the client.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db = define_db();

        // A failed licence check redirects the callback to the contact page before anything is
        // written.
        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        // With no rows in the grid, nothing is saved and no client flag is set.
        if (ASPxGridView1.VisibleRowCount == 0)
            return;

        if(hf_opt.Get("cbVal").ToString()=="1")
            reset=true;


        // Key slots: {1} net total, {13} absolute tax, {16} product id, {22} product text, {24}
        // and {25} quantity and unit, {29} cost_t, {30} and {33} order value and text, {31}
        // branch, {32} the hf_factor scale.
        object[] o = new object[40];
            o[0] = tr_id.Text;
            o[1] = GetTotalSummaryValue_total();
            o[2] = sql_text(remarks.Text);
            o[3] = sql_text(doc_ref_no.Text);
            o[4] = sql_text(date_.Text);
            o[8] = Session["session_id"];
            o[9] = user_id;
            o[10] = comp_id;
            o[11] = user_id;
            o[12] = sql_text(Session["tr_type"]);
            o[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
            o[14] = discount_type.Value;
            o[15] = GetTotalSummaryValue3();
            o[16] =sql_text(cus_name.Value);
        o[20] = "0";
        o[22] = sql_text(cus_name.Text);
        o[23] = sql_text(cost_t.Text.Length == 0 ? "0" : cost_t.Text);
        o[24] = sql_text(tr_qty.Text);
        o[25] = sql_text(tr_unit.Value);
        o[29] = sql_text(cost_t.Text.Length == 0 ? "0" : cost_t.Text);
            
            o[30] = sql_text(order_id.Value);
            o[31] = sql_text(br_name.Value);
            o[32] = sql_text(hf_factor.Get("cbVal"));
            o[33] = sql_text(order_id.Text);

        int result = 0;
        string s1 = "";
        string s2 = "";
        // Update path: bill3_tr_id is set only after a load or a successful save.
        if (tr_id.Text.Length > 0 && Session["bill3_tr_id"] != null &&
        Session["bill3_tr_id"].ToString() != "" )
        {
            o[21] = Session["bill3_tr_id"];
            // cost1 to cost3 are copied from the type-41 record whose bill_no2 is the order text,
            // each multiplied by the factor: a template cost1 of 200 at factor 6 becomes 1200.
            s1 = string.Format(@"update bills3 set date_=date('{4}')
,amount={1},tax_amount={13},qty='{24}',
unit_id='{25}',base_unit=(select unit_id from items where id='{16}' and comp_id='{10}'),
u_val=(select u_val from unit_item where item_id='{16}' and unit_id='{25}'),
item_id='{16}',tran_status=2,bill_type=2,
bill_no2='{3}',remarks='{2}',
bill_no={20},user_id={11} ,param2='{22}'
,cost_t='{29}',order_id='{30}',br_id3='{31}'
,cost1=(select cost1*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
,cost2=(select cost2*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
,cost3=(select cost3*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
where id={21}", o);
            // Lines are replaced wholesale by deleting all of the record's lines and reinserting
            // from items_temp in the same transaction.
            s2 = string.Format(@"delete from bill_transactions3 where bill_id={21}", o);
            string s3 = "";
            // Only tr_type "42" copies staged lines; for other types s3 stays an empty string.
            if (Session["tr_type"].ToString() == "42")
                s3 = string.Format(@"insert into bill_transactions3(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", o);
            // A record past status 0 is not written, so result stays 0 and the client gets
            // cp_error.
            if (tr_status.Text.Equals("0"))
                result =db.ExecuteTransaction(new string[] { s1, s2, s3 });
        }
        else
        {
            // The id is taken before the insert so the header and its lines share it in one
            // transaction.
            o[21] = db.excute_query(@"select nextval('bills3_id_seq')");
            string s4 = string.Format(@"insert into bills3(id,tr_type,date_,amount,tax_amount,item_id,tran_status,
bill_type,bill_no2,remarks,bill_no,comp_id,user_id,r_user_id,param2
,qty,unit_id,u_val,base_unit,cost_t,order_id,br_id3,cost1,cost2,cost3,curr_id)
values({21},'{12}',date('{4}'),{1},{13}
,'{16}','2',2,'{3}','{2}',{20},{10},{11},{11},'{22}','{24}',
'{25}',
(select u_val from unit_item where item_id='{16}' and unit_id='{25}'),
(select unit_id from items where id='{16}' and comp_id='{10}')
,'{29}','{30}','{31}'
,(select cost1*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
,(select cost2*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
,(select cost3*'{32}' from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)
,(select curr_id from bills3 where comp_id={10} and bill_no2='{33}'  and tr_type=41)

)", o);
            string s5 = "";
            if (Session["tr_type"].ToString() == "42")
                s5 = string.Format(@"insert into bill_transactions3(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val
 from items_temp where session_id='{8}' and user_id='{9}' ", o);
            result = db.ExecuteTransaction(new string[] { s4,s5});
        }
        // Storing the new id in bill3_tr_id makes a later save update this record instead of
        // inserting another.
        if (result > 0)
        {
            ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            Session["bill3_tr_id"] = o[21];
            tr_id.Text = Session["bill3_tr_id"].ToString();
            refresh_form_layout();
            refresh_gv();
        }
        else
            ASPxCallbackPanel1.JSProperties["cp_error"] = true;
        // Redirects the callback when a previous page is set in Context.Items.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }


    /// <summary>
    /// Deletes the loaded record and its lines only when the header matches the company and tr_type
    /// and r_user_id passes check_user; the grid must have rows. On success the form is reset to a
    /// new, empty record.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();
        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        object[] o1 = new object[11];
        o1[0] = sql_text(tr_id.Text);
        o1[1] = GetTotalSummaryValue();
        o1[2] = remarks.Text;
        o1[3] = doc_ref_no.Text;
        o1[4] = date_.Text;
        o1[5] = "-3";
        o1[6] = sql_text(Session["tr_type"]);
        o1[8] = Session["session_id"];
        o1[9] = user_id;
        o1[10] = comp_id;


        // Lines are removed only when their owning header passes the same conditions as the header
        // delete that follows.
        string s2 = string.Format(@"delete from bill_transactions3 
where bill_id='{0}' and bill_id in (select id from bills3 
where id='{0}' and comp_id='{10}'  and tr_type='{6}' and check_user(r_user_id,{9}))
", o1);
        string s = string.Format(@"delete from bills3 
where id='{0}' and comp_id='{10}'  and tr_type='{6}' and check_user(r_user_id,{9})
", o1);
        int result = db.ExecuteTransaction(new string[] { s2, s });
        if (result > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }

    /// <summary>
    /// Saves, then reads hf_opt. After a successful save, refresh_form_layout has run
    /// hide_controls(true), which sets hf_opt to "2", so p_tr_id gets the id. The client is told to
    /// open print_bill.aspx even if the save failed.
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
    /// Same as print_bill except that bill_save receives true.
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
    /// Dispatches client actions by parameter code: "1" save, "-1" delete, "5" and "13" print, "2",
    /// "3" and "11" discount, "6" copy, "-400" and "-500" rescale, "-600", "-700" and "-800" status
    /// steps. Any other non-numeric text is treated as a typed item name.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        // An empty parameter does nothing.
        if (e.Parameter.Length > 0 )
        {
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
                // Saving requires a product, and the product may not also appear among the staged
                // lines.
                if (cus_name.Value == null)
                {
                    cus_name.ErrorText = "*";
                    return;
                }
                if (check_product_in_details())
                {
                    cus_name.ErrorText = "*Exist in details";
                    cus_name.Text = "";
                    ASPxCallbackPanel1.JSProperties["cp_error"] = true;
                    return;
                }
                else
                      bill_save(true);
                return;
            }
            else if (e.Parameter.Equals("-1"))
            {
                bill_delete();
                return;
            }

            else if (e.Parameter.Equals("2"))
            {
                update_doc_total(false);
                return;
            }
            else if (e.Parameter.Equals("3"))
            {
                if (hf.Get("cbVal") == null)
                    return;
                update_doc_total(false);
                return;
            }
            else if (e.Parameter.Equals("4"))
                return;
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
            else if (e.Parameter.Equals("6"))//copy
            {
                // Copy: the source id is kept in b_tr_id and hf_b_tr_id. reset_fields(true) then
                // clears bill3_tr_id and items_temp, so the next save inserts a new record.
                Session["b_tr_id"] = Session["bill3_tr_id"];
                hf_b_tr_id.Set("cbVal", Session["bill3_tr_id"].ToString());
                reset_fields(true);
                date_.Value = DateTime.Now.Date;
                item_qty_thread();
            }
            else if (e.Parameter.Equals("7"))
            {
                item_qty_thread();
            }
            else if (e.Parameter.Equals("10"))
            {               
                // Commits pending grid edits, which raises ASPxGridView1_BatchUpdate.
                ASPxGridView1.UpdateEdit();
            }
            else if (e.Parameter.Equals("11"))
            {
                // The discount is rewritten only when the client flagged a change in hf_change.
                if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1")
                    update_doc_total(false);
                update_reset_amount();
            }
            else if (e.Parameter.Equals("12"))
            {
                update_reset_amount();
            }
            else if (e.Parameter.Equals("-400"))
            {
                // Product or order changed: tr_qty is reloaded from the type-41 record, then the
                // lines are restaged and scaled. If product or order is missing, the staged lines
                // are cleared.
                if (order_id.Value != null)
                {
                    DB.fun db3 = define_db3();
                    string s = string.Format(@"select qty from bills3 where tr_type=41 and comp_id={0} and item_id='{1}' and bill_no2='{2}' ",
                    comp_id, sql_text(cus_name.Value), sql_text(order_id.Text));
                    tr_qty.Text = db3.excute_query(s);
                }
                if (order_id.Value != null && cus_name.Value != null)
                {
                    get_temp_TRS2(Session["session_id"].ToString(), comp_id, user_id, cus_name.Value.ToString(), order_id.Text, tr_unit.Text, tr_qty.Text); 
                }
                else
                    reset_table();
            }
            else if (e.Parameter.Equals("-500"))
            {
                // Quantity changed: restages with the typed tr_qty without reloading it.
                if (order_id.Value != null && cus_name.Value!= null)
                {
                    get_temp_TRS2(Session["session_id"].ToString(), comp_id, user_id, cus_name.Value.ToString(), order_id.Text, tr_unit.Text, tr_qty.Text); 
                }
                else
                    reset_table();
            }
            else if (e.Parameter.Equals("-600"))//start
            {
                // Start: get_item_order_balance returns lines still short at the chosen branch. If
                // any remain, the client is sent to add_adj2.aspx with r set to this record and
                // the status is left as is. Otherwise status moves from 0 to 1 and the lines are
                // restaged.
                Session["bill3_tr_id"] = tr_id.Text;
                DB.fun db3 = define_db3();

                DataTable dt3 = get_item_order_balance(tr_id.Text, Convert.ToString(br_name.Value), comp_id);
               
                if (dt3 != null && dt3.Rows.Count > 0)
                {
                    ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
                    ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "add_adj2.aspx?t=21&id=0&r=" + tr_id.Text;
                    refresh_form_layout(); 
                }
                else
                {
                    // Only a type-42 row still at status 0 moves. When no row is affected, the
                    // callback ends without refreshing.
                    string s = string.Format(@"update bills3 set status=1 where status=0 and tr_type=42 and comp_id={0} and id='{1}'  ",
                    comp_id, sql_text(tr_id.Text));
                    int result1 = db3.excute_query_update_del(s);
                
                    if (result1 <= 0)
                    {
                        return;
                    }
                    get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);

                    refresh_form_layout();                
                }     
            }
            else if (e.Parameter.Equals("-700"))//finish
            {
                 DB.fun db3 = define_db3();
// Finish: only a row at status 1 moves to 2; otherwise the callback ends.
string s = string.Format(@"update bills3 set status=2 where status=1 and tr_type=42 and comp_id={0} and id='{1}'  ",
comp_id, sql_text(tr_id.Text));
                int result1 = db3.excute_query_update_del(s);
                if (result1 <= 0)
                {
                    return;
                }
refresh_form_layout(); 

            }
            else if (e.Parameter.Equals("-800"))//insert
            {
                 DB.fun db3 = define_db3();
                 // Adds the item_type_add quantity to qty_p and records it in qty_t, only while
                 // qty minus qty_p covers it. With qty 100 and qty_p 60, adding 30 gives 90, and
                 // adding 50 changes nothing.
                 string s = string.Format(@"update bills3 set qty_t='{2}',qty_p=qty_p+'{2}' where tr_type=42 and status=2 and comp_id={0} and id='{1}'  and qty-qty_p>='{2}'::real  ",
comp_id, sql_text(tr_id.Text),sql_text(item_type_add.Text));
                int result1 = db3.excute_query_update_del(s);
                if (result1 <= 0)
                {
                    return;
                }
                // When qty_p reaches qty, status becomes 3, so hide_controls then hides every
                // action button.
                s = string.Format(@"update bills3 set status=3  where tr_type=42 and status=2 and comp_id={0} and id='{1}'  and qty=qty_p  ",
comp_id, sql_text(tr_id.Text));
                 db3.excute_query_update_del(s);
                 refresh_form_layout();


            }
            else if (!is_number(e.Parameter))
            {
                if (check_item_exist(e.Parameter, comp_id) == 0)
                {
                    add_item_screen(e.Parameter);
                }
            }
        }
    }

    /// <summary>
    /// Returns the lines of type-42 record tr_id_ whose remaining quantity is above zero. Remaining
    /// is the line's qty_pr minus the branch's summed movements, rounded and scaled by u_val and
    /// c_val. Each movement's sign depends on its tr_type prefix, is_back and adj_id, and on
    /// whether the branch is source or target. A line with no movements at the branch keeps qty_pr.
    /// </summary>
    private DataTable get_item_order_balance(string tr_id_, string br_id_ ,string comp_id_)
    {
        string sql = string.Format(@"select  
a.item_id,a.item_type_id  ,COALESCE(b.item_qty,a.qty_pr)  qty,COALESCE(b.item_qty,a.qty_pr)   qty_t, COALESCE(b.sls_u_price,a.sls_u_price) price,
COALESCE(b.curr_id,a.curr_id_) curr_id ,COALESCE(b.remarks,a.remark) remarks ,a.unit_id,a.u_val,a.base_unit, COALESCE(b.item_qty,a.qty_pr)  qty_pr  
from  (select a.*,b.curr_id curr_id_ from bill_transactions3_v a,bills3 b   where a.bill_id=b.id and b.id='{0}' and b.comp_id='{2}' and b.tr_type=42 ) 
a left join (select  d.id item_id,d.item_type_id,c.name _id,d.name item_name ,f. qty_pr- round(sum(case when substring(a.tr_type::text,1,1)='2' and a.is_back=0 then b.qty_pr*b.u_val*b.c_val 
 when a.tr_type=2 and a.is_back=1 then b.qty_pr*-1*b.u_val*b.c_val 
 when substring(a.tr_type::text,1,1)='1' and a.is_back=0 then b.qty_pr*-1*b.u_val*b.c_val
when a.tr_type=1 and a.is_back=1 then b.qty_pr*b.u_val*b.c_val 
when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val 
 when a.tr_type=4 and a.adj_id in(2,4) and c.id=a.br_id then b.qty_pr*b.u_val*b.c_val 
 when a.tr_type=4 and a.adj_id not in(2,4) and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val 
when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.to_br_id then b.qty_pr*b.u_val*b.c_val else 0 end )::numeric,2)*f.u_val*f.c_val  as item_qty,h.curr_id,'' remarks,f.unit_id,f.u_val,f.base_unit,f.sls_u_price from bills a,bill_transactions_v b,branches c,items d ,bill_transactions3_v f,bills3 h
where a.id=b.bill_id  and (c.id=a.br_id or c.id=a.to_br_id)  and b.item_id=d.id and f.item_id=d.id and f.bill_id=h.id and h.tr_type=42
and c.id={1} and c.comp_id='{2}'
and h.id='{0}'
and h.comp_id='{2}'
 group by c.name,d.name,d.id ,d.item_type_id,f.item_id,h.curr_id,f.unit_id,f.u_val,f.c_val,f.base_unit,f.qty_pr,f.sls_u_price) b on (a.item_id=b.item_id )   where COALESCE(b.item_qty,a.qty_pr)  >0 ", sql_text(tr_id_),br_id_,comp_id_);
        DB.fun db3 = define_db3();
        return db3.Get_Data(sql);
    }

    /// <summary>
    /// Counts the session's staged lines whose item_id equals the chosen product; any count above
    /// zero means it is already a component.
    /// </summary>
    private  bool check_product_in_details()
    {
        DB.fun db3 = define_db3();
        string s = string.Format(@"select count(*)
from items_temp where check_user(user_id,{0}) and session_id='{1}' and item_id='{2}' ",user_id,
        Session["session_id"],sql_text(cus_name.Value));
        int k=int.Parse(db3.excute_query(s));
        if (k > 0)
            return true;

      
        return false;
    }

    /// <summary>
    /// Returns at once when cost_t is empty; otherwise it computes the grid net total.
    /// </summary>
    private void update_reset_amount()
    {
        if (cost_t.Text.Length == 0)
            return;
        GetTotalSummaryValue_total();

    }

    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }


    #region "gridview events"
    /// <summary>
    /// Sets Cancel on the event and leaves grid edit mode.
    /// </summary>
    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }

    /// <summary>
    /// Applies the grid's batch in a fixed order: deletions, the validation-error check,
    /// insertions, then updates. Every processed row sets cpHasChnage for the client. e.Handled
    /// stops the grid from also writing through its own data source.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;
        int result = 0;
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
        {
            result = delete_row(values.Values, values.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }
        // cpHasErrors comes from RowValidating when an item is unknown. Deletions have already
        // run, but insertions and updates are skipped.
        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            gridView.JSProperties["cpHasErrors"] = true;
            e.Handled = true;
            return;
        }
        foreach (ASPxDataInsertValues values in e.InsertValues)
        {
            result = insert_row(values.NewValues);
            // A successful insert moves the grid to its last page so the new row is in view.
            if (result > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;
            gridView.JSProperties["cpHasChnage"] = true;
        }
        foreach (ASPxDataUpdateValues values in e.UpdateValues)
        {
            result = update_row(values.NewValues, values.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }
        e.Handled = true;
        item_qty_thread();

    }


    protected void OnInit_unit(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Rebinds only when the requested value parses as an int; otherwise the combo is left as is.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        int value;
        if (e.Value == null || !int.TryParse(e.Value.ToString(), out value))
            return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();

    }

    /// <summary>
    /// If h_item_id holds a numeric item, units for that item are listed and h_item_id is reset to
    /// "-1" so the next request does not reuse it. Otherwise, an hf cpVal of the form "-1|item|x"
    /// triggers a price lookup, and cpPrice and a fixed cpQty of 10 are returned to the client.
    /// </summary>
    protected void OnItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        
        ASPxComboBox comboBox = source as ASPxComboBox;
        int item_id_current = GetCurrentItem();
        string cur_param = GetCurrentParam();
        if (item_id_current != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id_current.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();

        }
        else
        {
            if (cur_param.Length > 0 && cur_param.Contains("|"))
            {
                hf.Set("cbVal", "-1");
                string[] cur_param_ = cur_param.Split(new char[] { '|' });
                // The text needs at least three parts: for "-1|25|x", 25 is the item and x is
                // passed as the last argument of get_item_price.
                if (cur_param_[0] == "-1" && cur_param_.Length > 2)
                {
                    DB.fun db = define_db();
                    Session["b_tr_id"] = "0";
                    double item_price = db.get_item_price(cur_param_[1], "0", int.Parse(Session["tr_type"].ToString()), false, Session["r_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), cur_param_[2]);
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
    /// Returns the item id in h_item_id when it is numeric, and -1 when it is absent or not a
    /// number.
    /// </summary>
    private int GetCurrentItem()
    {
        object val = null;
        if (h_item_id.TryGet("cbVal", out val))
        {
            if (is_number(val.ToString()))
                return Convert.ToInt32(val);
            else
                return -1;
        }
        return -1;
    }

    /// <summary>
    /// Returns the text of hf cpVal, or "" when it is not set.
    /// </summary>
    private string GetCurrentParam()
    {
        object val = null;
        if (hf.TryGet("cpVal", out val))
            return val.ToString();
        return "";

    }



    /// <summary>
    /// New grid rows start with tax_id -1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["tax_id"] = -1;
    }

    /// <summary>
    /// Writes a single-row edit through update_row; its row count is not checked.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);
    }

    /// <summary>
    /// Marks each of item_id, unit_id, qty and item_price that is null as required. A non-numeric
    /// item_id is reported as not found and flagged with cpAddAccount and cpCusName so the client
    /// can offer to add it.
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
        if (!isValid)
            return;
        if (e.NewValues["item_id"] == null || e.NewValues["unit_id"] == null)
            return;
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + @":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }

    }

    /// <summary>
    /// Keeps the first error per column and ignores later ones.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }    

    /// <summary>
    /// Net = base + |tax| - round(discount) + round(cost_t), where base is the C1 sum, minus |tax|
    /// when the C2 tax sum is negative. With C1 1000, tax -150, discount 20.4 and cost 50: 850 +
    /// 150 - 20 + 50 = 1030. With tax +150 the result is 1180.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {
            string[] t = new string[4];
            t[0] = GetTotalSummaryValue1().ToString();
            t[1] = GetTotalSummaryValue2().ToString();
            t[2] = GetTotalSummaryValue3().ToString();
            t[3] = GetTotalSummaryValue4().ToString();
            double result = (double.Parse(t[1]) < 0 ? double.Parse(t[0]) - Math.Abs(double.Parse(t[1])) : double.Parse(t[0])) + Math.Abs(double.Parse(t[1]))
                - Math.Round(double.Parse(t[2])) + Math.Round((double.Parse(t[3])));
            return result;
    }

    /// <summary>
    /// Builds a multi-line text starting with the total resource label. Lines for total, tax,
    /// discount and other cost appear only when their value text is not "0". The net line is always
    /// added and uses the same formula as GetTotalSummaryValue_total.
    /// </summary>
    protected object GetTotalSummaryValue()
    {        
        object result = Resources.Resource.total;

        string[] sum_val = new string[6];

        sum_val[0] = GetTotalSummaryValue1().ToString();
        sum_val[1] = GetTotalSummaryValue2().ToString();
        sum_val[2] = GetTotalSummaryValue3().ToString();
        sum_val[3] = GetTotalSummaryValue4().ToString();

        if (sum_val[0] != "0")
            result = result + "= " + format_number(double.Parse(sum_val[1]) < 0 ? double.Parse(sum_val[0]) - Math.Abs(double.Parse(sum_val[1])) : double.Parse(sum_val[0]));
        if (sum_val[1] != "0")
            result += "\n" + Resources.Resource.tax + "=   " + format_number(Math.Abs(double.Parse(sum_val[1])));
        if (sum_val[2] != "0")
            result += "\n" + Resources.Resource.discount + "   =  " + format_number(Math.Round(double.Parse(sum_val[2])));
        if (sum_val[3] != "0")
            result += "\n" + Resources.Resource.other_cost + "   =  " + format_number(Math.Round(double.Parse(sum_val[3])));

        result += "\n" + Resources.Resource.net + "  =  " + format_number((double.Parse(sum_val[1]) < 0 ? double.Parse(sum_val[0]) - Math.Abs(double.Parse(sum_val[1])) : double.Parse(sum_val[0])) + Math.Abs(double.Parse(sum_val[1]))
            - Math.Round(double.Parse(sum_val[2])) + Math.Round((double.Parse(sum_val[3]))));            
        return result;


    }

    /// <summary>
    /// First throws when no summary item has the tag "C1_Sum"; the sum is returned as an absolute
    /// value.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }

    /// <summary>
    /// The tax sum keeps its sign, because the total formulas treat a negative tax as included in
    /// the line sum.
    /// </summary>
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString());
    }

    /// <summary>
    /// The discount sum is returned as an absolute value.
    /// </summary>
    protected object GetTotalSummaryValue3()
    {
        ASPxSummaryItem item = ASPxGridView1.TotalSummary.First(i => i.Tag == "C3_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(item).ToString()));
    }

    /// <summary>
    /// Other cost comes from cost_t, with empty text counted as 0.
    /// </summary>
    protected object GetTotalSummaryValue4()
    {
        return Math.Abs(double.Parse(cost_t.Text.Length == 0 ? "0" : cost_t.Text));
    }

    /// <summary>
    /// The add button is hidden while the grid is in edit mode.
    /// </summary>
    protected void btnAdd_Load(object sender, System.EventArgs e)
    {
        ASPxButton btnAdd = (ASPxButton)sender;
        btnAdd.Visible = !ASPxGridView1.IsEditing;
    }

    /// <summary>
    /// amount must equal the net total as produced by double.ToString. For a net of 1030, "1030"
    /// passes and "1,030" fails with the error "*1030".
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string summary = GetTotalSummaryValue_total().ToString();
        if (summary.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(summary))
        {
            e.IsValid = false;
            e.ErrorText = "*" + summary;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length == 0)
                amount.Text = summary;
        }
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {

    }
    #endregion

    #region "View Aspx events"
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
    }
    #endregion
    #region "pager"
    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    #endregion
    #region "combo boxes"

    /// <summary>
    /// The first button stores the chosen product for a details view, with a value of "-" stored as
    /// "0".
    /// </summary>
    protected void cus_name_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        if (e.ButtonIndex == 0 && cus_name.Value != null)
        {
            Session["cus_details_id"] = (cus_name.Value.ToString() == "-" ? "0" : cus_name.Value.ToString());
            Session["cus_details_name"] = cus_name.Text;
        }
    }

    #endregion

    #region "format"
    /// <summary>
    /// Price, quantity and total cells show format_number output instead of raw values.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);        
    }
    #endregion

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
    }





    #region "events"
    /// <summary>
    /// Sets item_id on SqlDataSource_branches, rebinds the unit combo, and selects the first entry
    /// when nothing is selected.
    /// </summary>
    protected void FillUnitCombo(ASPxComboBox cmb, int item_id)
    {
        if (string.IsNullOrEmpty(item_id.ToString()))
            return;
        SqlDataSource_branches.SelectParameters["item_id"].DefaultValue = item_id.ToString();
        cmb.DataBindItems();
        if (cmb.Items.Count > 0 && cmb.SelectedIndex == -1)
            cmb.SelectedIndex = 0;
    }

     /// <summary>
     /// Same as FillUnitCombo but through SqlDataSource_design. No entry is auto-selected when an r
     /// query parameter exists, so the order prefilled by Page_Load stays.
     /// </summary>
     protected void FillOrdersCombo(ASPxComboBox cmb, int item_id)
     {
         if (string.IsNullOrEmpty(item_id.ToString()))
             return;
         SqlDataSource_design.SelectParameters["item_id"].DefaultValue = item_id.ToString();
         cmb.DataBindItems();
         if (cmb.Items.Count > 0 && cmb.SelectedIndex == -1 && Request.QueryString["r"]==null)
             cmb.SelectedIndex = 0;
     }

    protected void FillitemsGv(ASPxComboBox cmb, int item_id_,string bill_no_)
    {
        if (string.IsNullOrEmpty(item_id_.ToString()))
            return;
    }

    #endregion

    /// <summary>
    /// Shared by the order_id and tr_unit combos. The item id is resolved from the product text
    /// with get_item_id, and int.Parse throws if that result is not numeric.
    /// </summary>
    protected void tr_unit_ItemsRequestedByFilterCondition(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db3 = define_db3();
        if (cus_name.Text != null && cus_name.Text.Length>0)
        {
            int item_id_ = int.Parse(get_item_id(cus_name.Text,comp_id));
            if (source as ASPxComboBox == order_id)
            {
                FillOrdersCombo(source as ASPxComboBox, item_id_);
            }
            else if (source as ASPxComboBox == tr_unit)
                FillUnitCombo(source as ASPxComboBox, item_id_);

        }
    }

    protected void tr_unit_ItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
       
    }
    protected void order_id_ValueChanged(object sender, EventArgs e)
    {
        
    }
}
