using System.Net;
using Xunit;

public class SignInTests
{
    const string Iphone = "Mozilla/5.0 (iPhone; CPU iPhone OS 16_0 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) Mobile/15E148";

    [Fact]
    public void Right_password_signs_in_and_returns_to_url_wrong_one_does_not()
    {
        var site = new Site().SignIn("admin", "admin", Site.Root + "pages/logs.aspx");
        Assert.Equal(Site.Root + "pages/logs.aspx", site.Location);
        site.Get("pages/report_daily.aspx");
        Assert.Equal(HttpStatusCode.OK, site.Last.StatusCode);

        var wrong = new Site().SignIn("admin", "nope");
        Assert.Equal(HttpStatusCode.OK, wrong.Last.StatusCode);
        Assert.Contains("غير صحيحة", wrong.Html);
        wrong.Get("pages/report_daily.aspx");
        Assert.StartsWith("/Account/Login.aspx?url=", wrong.Location);
    }

    [Fact]
    public void Page_is_refused_without_its_permission_and_shown_with_it()
    {
        var clerk = Site.As("clerk", (3, 0, 1));
        clerk.Get("pages/report_daily.aspx");
        Assert.Contains("تقرير القيود اليومية", clerk.Html);
        clerk.Get("pages/backup_db.aspx");
        Assert.Equal("/Account/Login.aspx?url=" + Site.Root + "pages/backup_db.aspx", WebUtility.UrlDecode(clerk.Location));
    }

    [Fact]
    public void Denied_menu_entries_are_hidden_in_both_masters()
    {
        // (1,2) denies the sales invoice entry of the navigation bar, (3,0) the top menu's third entry.
        var clerk = Site.As("clerk2", (1, 2, 0), (3, 0, 0), (7, 0, 1));
        clerk.Get("pages/add_adj.aspx");
        Assert.Contains("<li style=\"display:none\"><a href=\"/pages/add_daily.aspx\">", clerk.Html);
        Assert.Contains("<li style=\"display:none\"><a href=\"/pages/add_bill.aspx?t=1&amp;id=0\">فاتورة مبيعات", clerk.Html);
        Assert.Contains("<li><a href=\"/pages/add_bill.aspx?t=2&amp;id=0\">فاتورة مشتريات</a></li><li><a href=\"/pages/add_bill.aspx?t=2&amp;id=0&amp;b=1\">", clerk.Html);
        // The current page's entry is selected.
        Assert.Contains("<a href=\"/pages/add_adj.aspx?id=0\" style=\"font-weight:bold;\">", clerk.Html);
    }

    [Fact]
    public void Mobile_browser_gets_the_mobile_master_with_the_new_version_entry()
    {
        var site = Site.Admin();
        site.Http.DefaultRequestHeaders.UserAgent.ParseAdd(Iphone);
        site.Get("pages/report_daily.aspx");
        Assert.Contains("href=\"/pages/add_inv.aspx?id=0\">جرد مخزني", site.Html);
        string newest = (string)Site.Scalar("select ver from app_notif where action_type=1 order by id desc limit 1");
        Assert.Equal(newest != "1.0", site.Html.Contains("style=\"font-weight:bold;text-decoration:underline;\">إصدار جديد"));
    }

    [Fact]
    public void Update_page_shows_the_newest_notice()
    {
        Site.Scalar("insert into app_notif values(900,1,'9.9','إصدار تجريبي','ملاحظات الإصدار','/vendor/notes.html') on conflict do nothing");
        var site = Site.Admin();
        site.Get("pages/upgrade.aspx");
        Site.Scalar("delete from app_notif where id=900");
        Assert.Contains("إصدار تجريبي", site.Html);
        Assert.Contains("ملاحظات الإصدار", site.Html);
        Assert.Contains("src=\"/vendor/notes.html\"", site.Html);
    }

    [Fact]
    public void Adding_a_phone_number_makes_a_token_and_redirects_with_the_number_encoded()
    {
        var site = Site.Admin();
        site.Get("Account/AddPhoneNumber.aspx");
        site.Post("Account/AddPhoneNumber.aspx", new Dictionary<string, string> { [site.Field("PhoneNumber")] = "+966 500", [site.Field("Submit")] = "x" });
        Assert.Equal("/Account/VerifyPhoneNumber.aspx?PhoneNumber=%2b966+500", site.Location);
    }
}
