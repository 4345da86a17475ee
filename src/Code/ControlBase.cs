/*
 * Gives user controls the signed-in user's page rights, a database object tied to the session, and
 * company-scoped look-ups of items, customers and currency prices. VerifyPermission has to run
 * before pageView, pageAdd, pageEdit or pageDelete is read, because until then all four stay
 * false. Most look-ups send their values as @p0/@p1 parameters and turn a failed or empty query
 * into 0 or "0".
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace mohaseb
{
    /// <summary>Base of the application's user controls: session values, permissions and look-ups.</summary>
    public class ControlBase : UserControl
    {
        protected bool pageView, pageAdd, pageEdit, pageDelete;

        public void reset_sessions_info()
        {
            Permissions.reset_sessions_info(Context);
        }

        public void VerifyPermission(int page_id)
        {
            // The order is view, add, edit, delete. An anonymous user, or a page with no user_priv
            // row, gets all four false.
            bool[] rights = Permissions.get(Context, page_id);
            pageView = rights[0];
            pageAdd = rights[1];
            pageEdit = rights[2];
            pageDelete = rights[3];
        }

        public DB.fun define_db()
        {
            return new DB.fun(Context.Session);
        }

        public static DB.fun define_db2()
        {
            // This is static so that callers without a control, such as DataProvider, can use it.
            // Outside a request the session is null.
            return new DB.fun(HttpContext.Current == null ? null : HttpContext.Current.Session);
        }

        public DB.fun define_db3()
        {
            return define_db();
        }

        public string format_number(object value)
        {
            double d;
            // For example, "1234.5" gives "1,234.5" and 1234567.891 gives "1,234,567.89". Text
            // that isn't a number comes back unchanged, and null comes back as "".
            if (value == null || !double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                return value == null ? "" : value.ToString();
            return d.ToString("#,0.##", CultureInfo.InvariantCulture);
        }

        public bool is_number(string value)
        {
            double d;
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        public int check_item_exist(string item_name, string comp_id)
        {
            // A failed query gives null, which is counted as 0. A null comp_id becomes "", which
            // matches no company.
            return int.Parse(define_db().excute_query("select count(*) from items where name=@p0 and comp_id::text=@p1", item_name ?? "", comp_id ?? "") ?? "0");
        }

        public int check_cus_exist(string name, string comp_id)
        {
            return int.Parse(define_db().excute_query("select count(*) from customers where name=@p0 and comp_id::text=@p1", name ?? "", comp_id ?? "") ?? "0");
        }

        public string get_cus_id(string name, string comp_id)
        {
            return define_db().excute_query("select id from customers where name=@p0 and comp_id::text=@p1 order by id limit 1", name ?? "", comp_id ?? "");
        }

        public string get_item_id(string item_name, string comp_id)
        {
            string[] item = define_db().get_item_id(item_name, comp_id);
            // The item is matched by its name or by its id as text; the result is "0" when no item
            // matches.
            return item == null ? "0" : item[0];
        }

        public int check_curr_price_exist(string curr_id, string date)
        {
            return int.Parse(define_db().excute_query("select count(*) from curr_price where curr_id::text=@p0 and date_=date(@p1)", curr_id ?? "", date ?? "") ?? "0");
        }

        public string get_currency_price(string curr_id, string date)
        {
            return define_db().get_currency_price(curr_id, date).ToString(CultureInfo.InvariantCulture);
        }
    }
}
