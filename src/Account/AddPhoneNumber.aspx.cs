/*
 * Creates a phone-change token for the signed-in user and the entered number. It texts the token
 * when an SMS service is configured, then redirects to the verification page with the number
 * URL-encoded.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Mohaseb;

public partial class AddPhoneNumber : System.Web.UI.Page
{
    protected void PhoneNumber_Click(object sender, EventArgs e)
    {
        var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
        var code = manager.GenerateChangePhoneNumberToken(User.Identity.GetUserId(), PhoneNumber.Text);
        // With no SMS service the token is never sent, but the redirect still happens.
        if (manager.SmsService != null)
        {
            var message = new IdentityMessage
            {
                Destination = PhoneNumber.Text,
                Body = "Your security code is " + code
            };
            manager.SmsService.Send(message);
        }
        Response.Redirect("/Account/VerifyPhoneNumber.aspx?PhoneNumber=" + HttpUtility.UrlEncode(PhoneNumber.Text));
    }
}
