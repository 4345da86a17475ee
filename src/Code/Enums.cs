/// <summary>Permission ids of the pages that VerifyPermission checks.</summary>
public enum PagesEnum
{
    bills_in = 28,
    bills_out = 29
}

namespace ASP
{
    /// <summary>The application class; the code-behind files only cast Context.ApplicationInstance to it.</summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}

/// <summary>Users of the stock editors' look-ups.</summary>
public class CustomUserManager : Microsoft.AspNet.Identity.UserManager<object>
{
}

namespace Mohaseb
{
    /// <summary>The user manager of the account pages.</summary>
    public class ApplicationUserManager : Microsoft.AspNet.Identity.UserManager<object>
    {
    }
}

namespace dortenor
{
    /// <summary>The same base as mohaseb.ControlBase under the name design_edit uses.</summary>
    public class ControlBase : mohaseb.ControlBase
    {
    }
}
