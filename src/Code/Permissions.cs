using System;
using System.Data;
using System.Web;

namespace mohaseb
{
    /// <summary>The signed-in user's session values and permissions, shared by PageBase, ControlBase and MasterBase.</summary>
    public static class Permissions
    {
        /// <summary>Fills the session for the signed-in user; an anonymous visitor is sent to the login page.</summary>
        public static void reset_sessions_info(HttpContext context)
        {
            string user_id = context.User != null && context.User.Identity.IsAuthenticated ? context.User.Identity.Name : null;
            if (user_id == null || !fill_session(context, user_id))
                context.Response.Redirect("~/Account/Login.aspx?url=" + HttpUtility.UrlEncode(context.Request.Url.AbsoluteUri));
        }

        /// <summary>Fills Session user_id, comp_id, br_id and session_id from the user's row; false when there is none.</summary>
        public static bool fill_session(HttpContext context, string user_id)
        {
            DataTable dt = new DB.fun().Get_Data("select id,comp_id,br_id from users where id::text=@p0", user_id);
            if (dt == null || dt.Rows.Count == 0)
                return false;
            context.Session["user_id"] = dt.Rows[0]["id"].ToString();
            context.Session["comp_id"] = dt.Rows[0]["comp_id"].ToString();
            context.Session["br_id"] = dt.Rows[0]["br_id"].ToString();
            context.Session["session_id"] = context.Session.SessionID;
            return true;
        }

        /// <summary>The view, add, edit and delete rights of the signed-in user on a page.</summary>
        public static bool[] get(HttpContext context, int page_id)
        {
            bool[] rights = new bool[4];
            if (context.User == null || !context.User.Identity.IsAuthenticated)
                return rights;
            DataTable dt = new DB.fun().Get_Data("select p_view,p_add,p_edit,p_delete from user_priv where user_id::text=@p0 and id=@p1 and c_id=0", context.User.Identity.Name, page_id);
            if (dt != null && dt.Rows.Count > 0)
                for (int i = 0; i < 4; i++)
                    rights[i] = Convert.ToInt32(dt.Rows[0][i]) == 1;
            return rights;
        }

        /// <summary>The signed-in user's denied entries (columns id and c_id), or null for an anonymous visitor.</summary>
        public static DataTable denied(HttpContext context, string sql)
        {
            if (context.Session["user_id"] == null)
                return null;
            return new DB.fun().Get_Data(sql, context.Session["user_id"].ToString());
        }
    }

    public class MasterBase : System.Web.UI.MasterPage
    {
        /// <summary>The top menu entries the user may not open: id N is the menu's entry N.</summary>
        public DataTable priv_list
        {
            get { return Permissions.denied(Context, "select id from user_priv where user_id::text=@p0 and c_id=0 and p_view=0"); }
        }

        /// <summary>The navigation entries the user may not open, as id and c_id.</summary>
        public DataTable priv_list2
        {
            get { return Permissions.denied(Context, "select id,c_id from user_priv where user_id::text=@p0 and p_view=0"); }
        }
    }
}
