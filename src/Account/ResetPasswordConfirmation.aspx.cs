using System.Web.UI;
using DevExpress.Web;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using DB;
using mohaseb;

public partial class ResetPasswordConfirmation : System.Web.UI.Page
{
}
