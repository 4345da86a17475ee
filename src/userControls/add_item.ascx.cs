using System;
using DevExpress.Web;

public partial class userControls_add_item : mohaseb.ControlBase
{
    /// <summary>Adds the company's item with the typed name and chosen type, counted in its first unit.</summary>
    protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
    {
        if (e.Parameter.Length == 0 || acc_name_add.Text.Length == 0 || acc_parent_add.Value == null)
            return;
        reset_sessions_info();
        DB.fun d = define_db();
        int row = d.excute_query_update_del(@"with item as (insert into items(name,item_type_id,unit_id,comp_id) values(@p0,@p1,1,@p2) returning id)
insert into unit_item(item_id,unit_id,u_val) select id,1,1 from item", acc_name_add.Text, acc_parent_add.Value, int.Parse(Session["comp_id"].ToString()));
        if (row > 0)
            ASPxPopupControl2.ShowOnPageLoad = false;
    }
}
