/*
 * Runs daily database upkeep from the start page. The first non-postback load starts update_db on
 * a new thread, then calls reset_sessions_info. update_db trims the logs table, reloads the SQL
 * XML files when the day or the app version changes, and then runs the block and notify checks.
 * Each check is gated by a date in Application state and a static flag on DB.fun, and a static
 * lock makes runs take turns.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Management;
using System.Security.Cryptography;
using mohaseb;

using System.Threading;

public partial class _Default : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks skip this, so a button click does not start another upkeep run.
        if (!IsPostBack)
        {
            // The thread is not awaited, so the page renders and reset_sessions_info runs while
            // update_db may still be working.
            update_db_thread();
            reset_sessions_info();
        }
    }
    
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Cleared first so that a desktop request does not keep a mobile flag left by an earlier
        // request in the same session.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
    private void read_hard_disk_SR()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
        foreach (ManagementObject wmi_HD in searcher.Get())
        {
            Response.Write( "Model : " + wmi_HD["Model"].ToString() + "***");
            Response.Write("Type : " + wmi_HD["InterfaceType"].ToString() + "***");
            Response.Write("Media Type : " + wmi_HD["MediaType"].ToString() + "***");
            Response.Write( " Serial Number : " + wmi_HD["SerialNumber"].ToString() + "###"); 
        }
    }

    /// <summary>
    /// Static, so it serialises update_db across every request in the application domain, not per
    /// page instance.
    /// </summary>
    static readonly object update_db_lock = new object();

    private void update_db_thread()
    {
        ThreadStart myThreadDelegate = new ThreadStart(() =>
        {
            // Exceptions are caught and written to standard error, because an unhandled exception
            // on a background thread would end the process.
            lock (update_db_lock)
                try { update_db(); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
        });
        Thread myThread = new Thread(myThreadDelegate);
        myThread.Start();

    }

    private void update_db()
    {
        DB.fun db1 = define_db();
        
         db1.excute_query_update_del("create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
         // Keeps only today's rows: a row dated yesterday satisfies date_ <= today - 1 and is
         // deleted.
         db1.excute_query_update_del("delete from logs where date_<=date(now())-1;");

        string version = db1.excute_query("select name from app_ver where name='" + DB.fun.app_ver + "'");
        // The dates are compared as ToShortDateString text, so the test depends on the server
        // culture.
        if ((Application["db_date"] == null) || (Application["db_date"].ToString() != DateTime.Now.ToShortDateString()) || (version == null) || (version != DB.fun.app_ver))
        {
            // The date is stamped before the XML files are read, so a later run on the same day
            // skips the reload even if a read throws.
            Application["db_date"] = DateTime.Now.ToShortDateString();
            db1.read_xml_file(Server.MapPath("sql\\sql.xml"));
            db1.read_xml_file(Server.MapPath("sql\\fn.xml"));
            db1.read_xml_file(Server.MapPath("sql\\all.xml"));
            db1.read_xml_file(Server.MapPath("sql\\tree.xml"));
        }

        if (
               (Application["block_date"] == null)
            || (!DB.fun.block_done)
            || (Application["block_date"].ToString() != DateTime.Now.ToShortDateString()))
        {
            // On a new day block_done is reset, so the check runs again even if it succeeded
            // yesterday.
            if (Application["block_date"] != null)
                if (Application["block_date"].ToString() != DateTime.Now.ToShortDateString())
                    DB.fun.block_done = false;

            db1.read_imei();
            db1.check_black_list_mac(DB.fun.imei);
            // The date is stored only when block_done is true, so a check that does not finish is
            // retried on the next start-page load.
            if (DB.fun.block_done)
                Application["block_date"] = DateTime.Now.ToShortDateString();
        }

        // Returns early once the notify step has succeeded today; with no update_date stored yet,
        // the code falls through.
        if ((Application["update_date"] != null) && (DB.fun.update_done))
            if (Application["update_date"].ToString() == DateTime.Now.ToShortDateString())
            {
                return;
            }

        if (Application["update_date"] != null)
            if (Application["update_date"].ToString() != DateTime.Now.ToShortDateString())
                DB.fun.update_done = false;
        
        db1.check_app_notify(); 
        
        // As with block_date, update_date is recorded only if update_done is true after the call.
        if (DB.fun.update_done)
            Application["update_date"] = DateTime.Now.ToShortDateString();
    }
}
