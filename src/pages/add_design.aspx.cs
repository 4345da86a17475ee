/*
 * Permission-gated page whose check depends on query value t, with page methods for pricing, item
 * id lookup and units. ProcessRequest_qty returns three strings: the price for the given
 * transaction type, the balance converted into the chosen unit, and the price for type 2. The
 * balance comes from Session["item_balance"] and stays 0 without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Data;

public partial class pages_add_design : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Client callbacks are also excluded, so they skip the permission check.
        if (!IsPostBack && !IsCallback)
        {
            // t equal to "1" checks permission 15 and any other value checks 16; a missing t falls
            // back to 15.
            if (Request.QueryString["t"] != null)
            {
                if (Request.QueryString["t"] == "1")
                    VerifyPermission(15);
                else
                    VerifyPermission(16);
            }
            else
                VerifyPermission(15);
            
            if (!pageView)
            {
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }


    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_,string b_tr_id)
    {
        DB.fun db1 = mohaseb.ControlBase.define_db2();
        // tr_type_ is parsed twice and throws if it is not numeric; when is_back_ is false, "0"
        // replaces b_tr_id.
        double item_price = db1.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, is_back_ ? b_tr_id : "0", int.Parse(tr_type_), unit_name_);
        double cal_value = 0;
        long item_id_num;
        long.TryParse(item_id_, out item_id_num);
        // double.Parse throws if no u_val comes back for this item and unit name.
        double qty_ration = double.Parse(db1.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + item_id_num + " and b.name='" + (unit_name_ ?? "").Replace("'", "''") + "' "));

        DataTable mytable = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
        if (mytable != null)
        {
            // item_id_ and branch_id_ go into the filter unquoted and must be numeric text.
            DataRow[] rows = mytable.Select(string.Format("item_name={0} and br_id={1}", item_id_, branch_id_));
            // For example, a stored balance of 24 with u_val 12 yields 2.
            if (rows.Length > 0)
                cal_value = double.Parse(rows[0]["item_qty"].ToString()) / qty_ration;
        }

        // Same item, unit and return settings, but with the type fixed at 2; the result is the
        // third array element.
        double cust_price = db1.get_item_price(item_id_, curr_name_, 2, is_back_, is_back_ ? b_tr_id : "0", 2, unit_name_);

        return new string[] { item_price.ToString(), cal_value.ToString(), cust_price.ToString() };

    }



    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        if (item_name_ == null || item_name_.Length == 0)
            return null;

        DB.fun db = mohaseb.ControlBase.define_db2();
        // Throws if Session["comp_id"] is null; an empty name returns null above.
        return db.get_item_id(item_name_, System.Web.HttpContext.Current.Session["comp_id"].ToString());
    }

    [System.Web.Services.WebMethod]
    public static IEnumerable ProcessRequest_units(int item_id_)
    {
       
        return DataProvider.GetUnits(item_id_);
    }
}
