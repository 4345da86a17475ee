using Xunit;

public class DataTests
{
    static void WaitFor(string sql, int seconds = 120)
    {
        for (int i = 0; i < seconds * 2; i++)
        {
            try { if (Convert.ToInt64(Site.Scalar(sql)) > 0) return; } catch (Npgsql.PostgresException) { }
            Thread.Sleep(500);
        }
        Assert.Fail("timed out waiting for: " + sql);
    }

    [Fact]
    public void Home_page_builds_the_schema_seed_and_notices_on_a_fresh_database()
    {
        Site.Scalar("drop schema public cascade; create schema public");
        // A changed web.config restarts the application, as a fresh start of the site does.
        File.SetLastWriteTimeUtc(Path.Combine(Site.Src, "web.config"), DateTime.UtcNow);
        Thread.Sleep(2000);
        new Site().Get("Default.aspx");

        WaitFor("select count(*) from app_ver where name='1.0'");
        WaitFor("select count(*) from app_notif where action_type=1 and ver='1.1'");
        Assert.Equal(1L, Site.Scalar("select count(*) from users where name='admin' and is_admin=1"));
        Assert.Equal(17L, Site.Scalar("select count(*) from user_priv where user_id=1 and p_view=1 and p_delete=1"));
        Assert.Equal("العملة المحلية", Site.Scalar("select name from currencies where id=0"));
        Assert.Equal(5L, Site.Scalar("select count(*) from sys_conf where id in (7,13,15,16,17)"));
        Assert.Equal("العملاء", Site.Scalar("select name from account_tree where id=123"));
        Assert.Equal(true, Site.Scalar("select check_user(2, 1)"));
        Assert.Equal(2L, Site.Scalar("select count(*) from pg_views where viewname in ('bill_transactions_v','bill_transactions3_v')"));

        // Running the files again changes nothing.
        long rows = Convert.ToInt64(Site.Scalar("select (select count(*) from account_tree)+(select count(*) from user_priv)+(select count(*) from units)"));
        Site.Scalar("delete from app_ver");
        new Site().Get("Default.aspx");
        WaitFor("select count(*) from app_ver");
        Assert.Equal(rows, Convert.ToInt64(Site.Scalar("select (select count(*) from account_tree)+(select count(*) from user_priv)+(select count(*) from units)")));
    }
}
