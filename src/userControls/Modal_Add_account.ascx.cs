/*
 * Lets the user add an account from a popup. The company and user ids are read from session on
 * every load. When the callback panel fires with a non-empty parameter, it inserts the typed name
 * under the chosen parent account, and the database function get_acc_no supplies the account
 * number. The popup closes only after a row is inserted. Other code can subscribe to AccountAdded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.UI.HtmlControls;


public partial class userControls_add_account : mohaseb.ControlBase
{
    /// <summary>
    /// These are only defaults until Page_Load replaces them from session; comp_id is later placed
    /// straight into the insert SQL.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)

    {
        
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        VerifyPermission(1);

        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(1);
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // Wires the parent editor's client key-down to the page script function
            // editor_KeyDown.
            acc_parent_add.ClientSideEvents.KeyDown = "editor_KeyDown";
        }

    }

    public event EventHandler AccountAdded;

    protected virtual void OnAccountAdded(EventArgs e)
    {
        // The null check skips raising the event when nothing has subscribed.
        if (this.AccountAdded != null)
            this.AccountAdded(this, e);
    }
    

    protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
    {

        if (e.Parameter.Length > 0)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
           
            DB.fun d = define_db();
            
            // Quotes in the name and parent id are doubled so they stay inside their SQL literals;
            // comp_id is quoted for the column but passed unquoted to get_acc_no.
            string insert = string.Format( @"insert into customers(name,acc_p_id,comp_id,acc_no) values('{0}','{1}','{2}',
get_acc_no('{1}', {2}))", acc_name_add.Text.Replace("'", "''"), acc_parent_add.Value.ToString().Replace("'", "''"), comp_id);


            int row = d.excute_query_update_del(insert);
            // If the insert affects zero rows, the popup stays open.
            if (row > 0)
            {
                ASPxPopupControl2.ShowOnPageLoad = false;

            }
            

           
            
        }

        
    }



}
