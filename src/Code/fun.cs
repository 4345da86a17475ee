using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Web.SessionState;
using System.Xml;
using Npgsql;

namespace DB
{
    /// <summary>
    /// The data class: every query of the application runs through it, against the database of
    /// web.config's connectionString. It is also used from worker threads, so it never needs
    /// HttpContext.Current, and a failed query is written to the error log instead of thrown.
    /// </summary>
    public class fun
    {
        public static string app_ver = "1.0";
        public static string imei;
        public static bool block_done { get; set; }
        public static bool update_done { get; set; }

        /// <summary>The session the item balance is kept in; null where there is none.</summary>
        public HttpSessionState session;

        public fun() { }

        public fun(HttpSessionState session) { this.session = session; }

        static string connection_string
        {
            get { return ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString; }
        }

        static string vendor_url
        {
            get { return ConfigurationManager.AppSettings["vendor_url"]; }
        }

        static void log_error(Exception ex, string sql)
        {
            Console.Error.WriteLine(DateTime.Now + " " + ex.Message + "\n" + sql);
        }

        NpgsqlCommand command(NpgsqlConnection con, string sql, object[] values)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, con);
            for (int i = 0; values != null && i < values.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>The first cell of the first row as a string; null when there is no row or the query fails.</summary>
        public string excute_query(string sql, params object[] values)
        {
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(connection_string))
                {
                    con.Open();
                    object o = command(con, sql, values).ExecuteScalar();
                    return o == null ? null : o.ToString();
                }
            }
            catch (Exception ex) { log_error(ex, sql); return null; }
        }

        /// <summary>Runs a statement; the rows it touched, or -1 when it fails.</summary>
        public int excute_query_update_del(string sql, params object[] values)
        {
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(connection_string))
                {
                    con.Open();
                    return command(con, sql, values).ExecuteNonQuery();
                }
            }
            catch (Exception ex) { log_error(ex, sql); return -1; }
        }

        /// <summary>The rows of a query; null when it fails.</summary>
        public DataTable Get_Data(string sql, params object[] values)
        {
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(connection_string))
                {
                    con.Open();
                    DataTable dt = new DataTable();
                    using (NpgsqlDataReader reader = command(con, sql, values).ExecuteReader())
                        dt.Load(reader);
                    return dt;
                }
            }
            catch (Exception ex) { log_error(ex, sql); return null; }
        }

        /// <summary>Runs every non-empty statement in one transaction: 1 when all are committed, 0 when one fails and all are rolled back.</summary>
        public int ExecuteTransaction(string[] sqls)
        {
            string current = null;
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(connection_string))
                {
                    con.Open();
                    using (NpgsqlTransaction tr = con.BeginTransaction())
                    {
                        foreach (string sql in sqls)
                        {
                            current = sql;
                            if (!string.IsNullOrWhiteSpace(sql))
                                new NpgsqlCommand(sql, con, tr).ExecuteNonQuery();
                        }
                        tr.Commit();
                        return 1;
                    }
                }
            }
            catch (Exception ex) { log_error(ex, current); return 0; }
        }

        static readonly object xml_lock = new object();

        /// <summary>Runs each statement (a &lt;q&gt; element) of a schema file in order, each on its own, one file at a time.</summary>
        public void read_xml_file(string path)
        {
            lock (xml_lock)
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path.Replace('\\', Path.DirectorySeparatorChar));
                foreach (XmlNode q in doc.DocumentElement.SelectNodes("q"))
                    excute_query_update_del(q.InnerText);
            }
            catch (Exception ex) { log_error(ex, path); }
        }

        public void insert_log(string name)
        {
            excute_query_update_del("insert into logs(name) values(@p0) on conflict (name) do nothing", name);
        }

        /// <summary>The machine's id for the maker's server: the address of its first network card.</summary>
        public void read_imei()
        {
            try
            {
                imei = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .FirstOrDefault(a => a != "") ?? "";
            }
            catch (Exception ex) { log_error(ex, "read_imei"); imei = ""; }
        }

        static string download(string file)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                return client.DownloadString(vendor_url.TrimEnd('/') + "/" + file);
            }
        }

        /// <summary>Reads the maker's black list; a listed machine is written to the logs. Done once the list was read.</summary>
        public void check_black_list_mac(string mac)
        {
            try
            {
                string list = download("black_list.txt");
                if (list.Split('\n').Any(l => l.Trim() != "" && l.Trim().Equals(mac, StringComparison.OrdinalIgnoreCase)))
                    insert_log("black_list=" + mac);
                block_done = true;
            }
            catch (Exception ex) { log_error(ex, "check_black_list_mac"); }
        }

        /// <summary>Fetches the maker's notices into app_notif (each id once). Done once the feed was read.</summary>
        public void check_app_notify()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(download("notify.xml"));
                foreach (XmlElement n in doc.DocumentElement.SelectNodes("notif"))
                    excute_query_update_del("insert into app_notif(id,action_type,ver,action_det,remarks,url) values(@p0,@p1,@p2,@p3,@p4,@p5) on conflict (id) do nothing",
                        int.Parse(n.GetAttribute("id")), int.Parse(n.GetAttribute("action_type")), n.GetAttribute("ver"),
                        n["action_det"] == null ? "" : n["action_det"].InnerText, n["remarks"] == null ? "" : n["remarks"].InnerText, n.GetAttribute("url"));
                update_done = true;
            }
            catch (Exception ex) { log_error(ex, "check_app_notify"); }
        }

        /// <summary>Asks the maker's licence service about this machine: true only when it answers "1".</summary>
        public bool check_lisence()
        {
            try
            {
                if (imei == null)
                    read_imei();
                return download("licence?imei=" + Uri.EscapeDataString(imei)).Trim() == "1";
            }
            catch (Exception ex) { log_error(ex, "check_lisence"); return false; }
        }

        static double to_double(string s)
        {
            double d;
            return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>The item's cost per base unit: the average price of what came into stock.</summary>
        public double get_item_cost(string item_id)
        {
            return get_item_cost(item_id, DateTime.Now.ToString("yyyy-MM-dd"), null);
        }

        /// <summary>The item's cost per base unit up to a date: the value that came into stock for the company over the base units that came in (each line's price is per base unit).</summary>
        public double get_item_cost(string item_id, string date, string comp_id)
        {
            return to_double(excute_query(@"select COALESCE(sum(b.qty_pr*b.u_val*b.cost_price*COALESCE(e.curr_price,1))/nullif(sum(b.qty_pr*b.u_val),0),0)::text
from bills a join bill_transactions b on a.id=b.bill_id left join bills e on e.id=a.id and e.curr_mod=1
where b.item_id::text=@p0 and substring(a.tr_type::text,1,1)='2' and a.is_back=0 and a.date_<=date(@p1) and (@p2='' or a.comp_id::text=@p2)",
                item_id, date, comp_id ?? ""));
        }

        /// <summary>The item's price in the given unit and currency: its cost per base unit times the unit's value, over the currency's price.</summary>
        public double get_item_price(string item_id, string curr_name, int tr_type, bool is_back, string b_tr_id, int tr_type2, string unit_name)
        {
            double u_val = to_double(excute_query("select a.u_val::text from unit_item a,units b where a.unit_id=b.id and a.item_id::text=@p0 and b.name=@p1", item_id, unit_name ?? ""));
            string curr_id = excute_query("select id::text from currencies where name=@p0", curr_name ?? "");
            double curr_price = curr_id == null || curr_id == "0" ? 1 : get_currency_price(curr_id, DateTime.Now.ToString("yyyy-MM-dd"));
            return Math.Round(get_item_cost(item_id) * (u_val == 0 ? 1 : u_val) / (curr_price == 0 ? 1 : curr_price), 2);
        }

        /// <summary>The id and name of the company's item with that name or number; null when there is none.</summary>
        public string[] get_item_id(string item_name, string comp_id)
        {
            DataTable dt = Get_Data("select id::text,name from items where (name=@p0 or id::text=@p0) and comp_id::text=@p1 order by id limit 1", item_name ?? "", comp_id ?? "");
            if (dt == null || dt.Rows.Count == 0)
                return null;
            return new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString() };
        }

        /// <summary>How many base units the item's unit holds.</summary>
        public double get_item_u_val(string item_id, string unit_name, string comp_id)
        {
            return to_double(excute_query("select a.u_val::text from unit_item a,units b,items c where a.unit_id=b.id and a.item_id=c.id and a.item_id::text=@p0 and b.name=@p1 and c.comp_id::text=@p2", item_id, unit_name ?? "", comp_id ?? ""));
        }

        /// <summary>The currency's price on or before the date; 1 for the local currency, 0 when none was set.</summary>
        public double get_currency_price(string curr_id, string date)
        {
            if (curr_id == "0")
                return 1;
            return to_double(excute_query("select price::text from curr_price where curr_id::text=@p0 and date_<=date(@p1) order by date_ desc, id desc limit 1", curr_id, date));
        }

        /// <summary>Rebuilds the stock balance per item and branch (base units) into Session["item_balance"].</summary>
        public void recreate_items_calc()
        {
            DataTable dt = Get_Data(@"select b.item_id item_name,c.id br_id,round(sum(case when substring(a.tr_type::text,1,1)='2' and a.is_back=0 then b.qty_pr*b.u_val*b.c_val
 when a.tr_type=2 and a.is_back=1 then b.qty_pr*-1*b.u_val*b.c_val
 when substring(a.tr_type::text,1,1)='1' and a.is_back=0 then b.qty_pr*-1*b.u_val*b.c_val
 when a.tr_type=1 and a.is_back=1 then b.qty_pr*b.u_val*b.c_val
 when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val
 when a.tr_type=4 and a.adj_id in(2,4) and c.id=a.br_id then b.qty_pr*b.u_val*b.c_val
 when a.tr_type=4 and a.adj_id not in(2,4) and c.id=a.br_id then b.qty_pr*-1*b.u_val*b.c_val
 when substring(a.tr_type::text,1,1)='3' and a.is_back=0 and c.id=a.to_br_id then b.qty_pr*b.u_val*b.c_val
 else 0 end)::numeric,2)::float8 item_qty
from bills a,bill_transactions_v b,branches c where a.id=b.bill_id and (c.id=a.br_id or c.id=a.to_br_id) group by b.item_id,c.id");
            if (dt == null || session == null)
                return;
            try
            {
                // Worker threads of one request write the session at once.
                lock (session.SyncRoot)
                    session["item_balance"] = dt;
            }
            catch (Exception ex) { log_error(ex, "item_balance"); }
        }

        /// <summary>Writes the exporter's grid rows to the response as a landscape PDF file named by the title.</summary>
        public void export_pdf(System.Web.UI.Control owner, DevExpress.Web.ASPxGridViewExporter exp, string title)
        {
            exp.Landscape = true;
            exp.WritePdfToResponse(title);
        }
    }
}
