using Xunit;

public class BuildTests
{
    [Fact]
    public void Home_page_is_answered_by_the_projects_default_page()
    {
        var site = new Site();
        site.Get("Default.aspx");
        // _Default's Page_Load sends an anonymous visitor to the login page with its own address.
        Assert.Equal(System.Net.HttpStatusCode.Found, site.Last.StatusCode);
        Assert.StartsWith("/Account/Login.aspx?url=", site.Location);
        Assert.Contains("Default.aspx", System.Net.WebUtility.UrlDecode(site.Location));
    }
}
