/*
 * Tests of database setup and transactions, run against the live site. One test drops the whole
 * schema and restarts the application by touching web.config. It then checks that the first
 * request builds the tables, seed rows, notices and views, and that a second run of the build adds
 * nothing. The other test makes a bill header delete fail through a temporary trigger and checks
 * that the delete of the bill's lines was undone too. Background work is awaited by polling with
 * WaitFor.
 */
using Xunit;

public class DataTests
{
    /// <summary>
    /// Polls twice a second, so the timeout in seconds gives seconds*2 tries; e.g. 120 gives 240
    /// tries spaced 500 ms apart. A PostgresException counts as not ready yet, which covers tables
    /// that have not been created.
    /// </summary>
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
        // Clearing app_ver makes the next request run the setup files again.
        Site.Scalar("delete from app_ver");
        new Site().Get("Default.aspx");
        WaitFor("select count(*) from app_ver");
        Assert.Equal(rows, Convert.ToInt64(Site.Scalar("select (select count(*) from account_tree)+(select count(*) from user_priv)+(select count(*) from units)")));
    }

    [Fact]
    public void A_failing_statement_rolls_the_whole_transaction_back()
    {
        Site.Scalar("delete from bill_transactions where bill_id=9041; delete from bills where id=9041");
        Site.Scalar("insert into bills(id,tr_type,date_,amount,bill_no2,comp_id,r_user_id) values(9041,4,'2026-12-01',1,9041,1,1)");
        Site.Scalar("insert into bill_transactions(bill_id,item_id,qty,qty_pr,cost_price,unit_id,u_val) values(9041,1,1,1,1,1,1)");
        // The header delete fails after the lines delete has run.
        Site.Scalar(@"create or replace function refuse_delete() returns trigger language plpgsql as $$ begin raise exception 'refused'; end $$;
            create trigger refuse_delete before delete on bills for each row when (old.id = 9041) execute function refuse_delete()");
        try
        {
            var site = Site.Admin();
            site.Get("pages/report_adj.aspx");
            var rows = System.Text.RegularExpressions.Regex.Matches(site.Html, "data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToList();
            // Deletes the bill through the report grid, at the row position of key 9041.
            site.Grid("pages/report_adj.aspx", "toolbar|Delete", rows.IndexOf("9041"));
        }
        finally
        {
            // Dropped in finally so the trigger does not outlive this test even if the grid call
            // throws.
            Site.Scalar("drop trigger refuse_delete on bills; drop function refuse_delete()");
        }
        Assert.Equal(1L, Site.Scalar("select count(*) from bills where id=9041"));
        // The line row survives even though its delete ran before the header delete failed,
        // showing both deletes were undone together.
        Assert.Equal(1L, Site.Scalar("select count(*) from bill_transactions where bill_id=9041"));
    }
}
