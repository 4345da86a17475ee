// Stand-in for OWIN and ASP.NET Identity sign-in (Microsoft.Owin, Microsoft.AspNet.Identity):
// only the members this application calls. The signed-in user is kept in ASP.NET's
// forms-authentication cookie, whose name is the user's id.
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        Microsoft.Owin.Security.IAuthenticationManager Authentication { get; }
    }

    public class OwinContext : IOwinContext
    {
        readonly Microsoft.Owin.Security.IAuthenticationManager authentication = new Microsoft.Owin.Security.AuthenticationManager();
        public Microsoft.Owin.Security.IAuthenticationManager Authentication { get { return authentication; } }
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        void SignOut(params string[] authenticationTypes);
    }

    public class AuthenticationManager : IAuthenticationManager
    {
        /// <summary>Clears the sign-in cookie and the session of the current request.</summary>
        public void SignOut(params string[] authenticationTypes)
        {
            FormsAuthentication.SignOut();
            HttpContext context = HttpContext.Current;
            if (context.Session != null)
                context.Session.Abandon();
            context.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
        }
    }
}

namespace Microsoft.AspNet.Identity
{
    public class IdentityMessage
    {
        public string Destination { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        void Send(IdentityMessage message);
    }

    public class UserManager<TUser> where TUser : class
    {
        /// <summary>The service that sends text messages; null unless one is configured.</summary>
        public IIdentityMessageService SmsService { get; set; }

        /// <summary>A six-digit code tied to the user and the phone number.</summary>
        public virtual string GenerateChangePhoneNumberToken(string userId, string phoneNumber)
        {
            string key = System.Configuration.ConfigurationManager.AppSettings["TokenKey"] ?? MachineKeySecret();
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(userId + "|" + phoneNumber));
                return (BitConverter.ToUInt32(hash, 0) % 1000000).ToString("D6");
            }
        }

        static string MachineKeySecret()
        {
            return Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes("phone-token"), "phone-token")).Substring(0, 16);
        }
    }

    public static class IdentityExtensions
    {
        /// <summary>The signed-in user's id: the name of the forms-authentication identity.</summary>
        public static string GetUserId(this IIdentity identity)
        {
            return identity != null && identity.IsAuthenticated ? identity.Name : null;
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinExtensions
    {
        public static Microsoft.Owin.IOwinContext GetOwinContext(this HttpContext context)
        {
            Microsoft.Owin.IOwinContext owin = context.Items["owin.Context"] as Microsoft.Owin.IOwinContext;
            if (owin == null)
                context.Items["owin.Context"] = owin = new Microsoft.Owin.OwinContext();
            return owin;
        }

        public static T GetUserManager<T>(this Microsoft.Owin.IOwinContext context) where T : class
        {
            return Activator.CreateInstance<T>();
        }
    }
}
