/*
 * Shows the latest update notice on first load. It reads the newest app_notif row with action_type
 * 1, puts its action_det and remarks into the label, and loads its url into the iframe.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.UI.HtmlControls;
using System.Data;


public partial class userControls_upgrade_uc : mohaseb.ControlBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            fetch_update();
        
            
    }

    private void fetch_update()
    {



        DB.fun d = define_db();
        // Ordering by id descending with limit 1 picks the single highest-id row.
        DataTable dt = d.Get_Data("select * from app_notif where action_type=1 order by id desc limit 1");
       
        // When no row matches, the label and iframe keep their markup defaults.
        if (dt != null && dt.Rows.Count > 0)
        {
            ASPxLabel_desc.Text = dt.Rows[0]["action_det"].ToString() + " \n "
                + dt.Rows[0]["remarks"].ToString();
            urIframe.Attributes.Add("src", dt.Rows[0]["url"].ToString());
             
        }
       
        
    }


    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {

        if (e.Parameter.Length > 0)
        {
            DB.fun d = define_db();
        } 
    }





}
