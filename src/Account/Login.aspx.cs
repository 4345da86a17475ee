using System;
using System.Web.Security;

public partial class Account_Login : System.Web.UI.Page
{
    /// <summary>
    /// Checks the user name and password against the users table, signs the user in, fills the session and goes
    /// back to the page given in url (the home page when there is none).
    /// </summary>
    protected void LogIn_Click(object sender, EventArgs e)
    {
        DB.fun db = new DB.fun();
        string user_id = db.excute_query("select id from users where name=@p0 and password=encode(sha256(convert_to(@p1,'UTF8')),'hex')", UserName.Text, Password.Text);
        if (user_id == null)
        {
            FailureText.Text = "اسم المستخدم أو كلمة المرور غير صحيحة";
            return;
        }
        FormsAuthentication.SetAuthCookie(user_id, false);
        mohaseb.Permissions.fill_session(Context, user_id);
        Response.Redirect(string.IsNullOrEmpty(Request.QueryString["url"]) ? "~/Default.aspx" : Request.QueryString["url"]);
    }
}
