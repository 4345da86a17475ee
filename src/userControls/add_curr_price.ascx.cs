/*
 * Saves the price typed in the popup for a currency and date, and closes the popup only when a row
 * was inserted.
 */
using System;
using DevExpress.Web;

public partial class userControls_add_curr_price : mohaseb.ControlBase
{
    /// <summary>Adds the currency's price for the date.</summary>
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, CallbackEventArgsBase e)
    {
        double price;
        // An empty callback parameter, or a price that is not an invariant-culture number, does
        // nothing and leaves the popup open.
        if (e.Parameter.Length == 0 || !double.TryParse(curr_price_value.Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out price))
            return;
        DB.fun d = define_db();
        // The currency is chosen by name inside the insert. An unknown name inserts 0 rows and a
        // failed insert gives -1, so in both cases the popup stays open.
        int row = d.excute_query_update_del("insert into curr_price(curr_id,date_,price) select id,date(@p1),@p2 from currencies where name=@p0", curr_name_.Text, curr_price_date_.Text, price);
        if (row > 0)
            ASPxPopupControl_add_curr.ShowOnPageLoad = false;
    }
}
