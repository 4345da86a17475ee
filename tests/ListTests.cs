/*
 * Drives the document list pages as a signed-in browser through Site, after seeding rows straight
 * into the database with Site.Scalar. Bill writes a bills row with one bill_transactions line for
 * a named user and company. Each test loads a list page, reads the row keys from its HTML with
 * Keys, and posts grid toolbar commands that focus a row by its position in that key list.
 * Assertions check the returned HTML and the table counts afterwards. Every seeding step first
 * deletes its fixed ids, so the tests can be rerun on the same database.
 */
using System.IO.Compression;
using System.Text;
using Xunit;

public class ListTests
{
    /// <summary>
    /// Clears any earlier rows under the id, bill lines before the bill, then reinserts both.
    /// user_id and r_user_id come from the users row with the given name through insert ... select,
    /// so an unknown name inserts no bill while the line insert still runs. The amount is fixed at
    /// 1234.5, which the list shows as 1,234.5.
    /// </summary>
    static void Bill(int id, int trType, string remarks, string user = "admin", int comp = 1)
    {
        Site.Scalar("delete from bill_transactions where bill_id=@p0; delete from bills where id=@p0", id);
        Site.Scalar("insert into bills(id,tr_type,date_,amount,bill_no2,remarks,br_id,comp_id,user_id,r_user_id) select @p0,@p1,'2026-12-01',1234.5,@p0,@p2,1,@p3,id,id from users where name=@p4", id, trType, remarks, comp, user);
        Site.Scalar("insert into bill_transactions(bill_id,item_id,qty,qty_pr,cost_price,unit_id,u_val) values(@p0,1,2,2,10,1,1)", id);
    }

    /// <summary>
    /// Returns the data-key values in page order, so a key's index here is the focused-row number
    /// that Grid posts for that row.
    /// </summary>
    static List<string> Keys(string html) => System.Text.RegularExpressions.Regex.Matches(html, "data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToList();

    [Fact]
    public void Each_list_shows_the_documents_of_the_users_company()
    {
        // The company-1 documents of three types and one company-2 document give each list rows it
        // must show and rows it must leave out.
        Bill(9001, 4, "تسوية للاختبار");
        Bill(9002, 11, "صرف للاختبار");
        Bill(9003, 21, "توريد للاختبار");
        Bill(9004, 4, "شركة أخرى", comp: 2);
        // The asserts below read bills2 rows on report_inv and bills3 rows on report_design; 9006
        // and 9007 differ in tr_type and status, so the design list is checked per type.
        Site.Scalar("delete from bills2 where id=9005; insert into bills2(id,tr_type,date_,bill_no2,remarks,br_id,comp_id,r_user_id) values(9005,7,'2026-12-01',1,'جرد للاختبار',1,1,1)");
        Site.Scalar("delete from bills3 where id in (9006,9007); insert into bills3(id,tr_type,date_,bill_no2,param2,qty,cost_t,comp_id,r_user_id,status) values(9006,41,'2026-12-01',1,'منتج للاختبار',1,10,1,1,0),(9007,42,'2026-12-01',1,'أمر للاختبار',1,10,1,1,1)");
        var site = Site.Admin();

        // report_adj lists type 4 of the admin's company only, so 9002 (type 11) and 9004 (company
        // 2) are absent.
        site.Get("pages/report_adj.aspx");
        Assert.Contains("data-key=\"9001\"", site.Html);
        Assert.Contains("<td>1,234.5</td>", site.Html);
        Assert.DoesNotContain("data-key=\"9004\"", site.Html);
        Assert.DoesNotContain("data-key=\"9002\"", site.Html);
        // report_adj2 takes its type from t, so with t=11 the type-21 document 9003 is left out.
        site.Get("pages/report_adj2.aspx?t=11");
        Assert.Contains("data-key=\"9002\"", site.Html);
        Assert.DoesNotContain("data-key=\"9003\"", site.Html);
        Assert.Contains("إضافة صرف مخزني", site.Html);
        site.Get("pages/report_adj2.aspx?t=21");
        Assert.Contains("data-key=\"9003\"", site.Html);
        site.Get("pages/report_inv.aspx");
        Assert.Contains("data-key=\"9005\"", site.Html);
        // The status column header appears for t=42 and is absent for t=41.
        site.Get("pages/report_design.aspx?t=41");
        Assert.Contains("data-key=\"9006\"", site.Html);
        Assert.DoesNotContain("<th>الحالة</th>", site.Html);
        site.Get("pages/report_design.aspx?t=42");
        Assert.Contains("data-key=\"9007\"", site.Html);
        Assert.Contains("<th>الحالة</th>", site.Html);
        Assert.Contains("قيد التنفيذ", site.Html);
    }

    [Fact]
    public void Delete_removes_the_users_document_and_its_lines_and_leaves_another_users()
    {
        // The clerk holds just these two permission rows; one document below belongs to the clerk
        // and one to admin, so delete is checked per owner.
        var clerk = Site.As("stock_clerk", (7, 0, 1), (29, 0, 1));
        Bill(9011, 4, "مستند الموظف", "stock_clerk");
        Bill(9012, 4, "مستند المدير", "admin");
        clerk.Get("pages/report_adj.aspx");
        var rows = Keys(clerk.Html);

        clerk.Grid("pages/report_adj.aspx", "toolbar|Delete", rows.IndexOf("9011"));
        Assert.Equal(0L, Site.Scalar("select count(*) from bills where id=9011"));
        Assert.Equal(0L, Site.Scalar("select count(*) from bill_transactions where bill_id=9011"));
        Assert.DoesNotContain("data-key=\"9011\"", clerk.Html);

        // The deleted row is gone from the refreshed grid, so its key is dropped to keep the
        // indexes aligned: if 9011 sat at 0 and 9012 at 1, 9012 is now at 0.
        rows.Remove("9011");
        // Deleting admin's document as the clerk leaves the bill and its line in place, and the
        // row stays listed.
        clerk.Grid("pages/report_adj.aspx", "toolbar|Delete", rows.IndexOf("9012"));
        Assert.Equal(1L, Site.Scalar("select count(*) from bills where id=9012"));
        Assert.Equal(1L, Site.Scalar("select count(*) from bill_transactions where bill_id=9012"));
        Assert.Contains("data-key=\"9012\"", clerk.Html);

        // An issue of another user keeps its lines too.
        Bill(9013, 11, "صرف المدير", "admin");
        clerk.Get("pages/report_adj2.aspx?t=11");
        // Keys are read again because the t=11 list holds other rows than report_adj.
        rows = Keys(clerk.Html);
        clerk.Grid("pages/report_adj2.aspx?t=11", "toolbar|Delete", rows.IndexOf("9013"));
        Assert.Equal(1L, Site.Scalar("select count(*) from bill_transactions where bill_id=9013"));
    }

    [Fact]
    public void A_user_without_delete_permission_gets_no_delete_entry_and_a_delete_posted_anyway_deletes_nothing()
    {
        // The Site returned by As is dropped; the new sign-in comes after the update, so the
        // session opens with p_delete already 0.
        Site.As("viewer", (7, 0, 1), (26, 0, 1), (29, 0, 1));
        Site.Scalar("update user_priv set p_delete=0 where user_id=(select id from users where name='viewer')");
        var viewer = new Site().SignIn("viewer", "pw");
        viewer.Get("pages/report_adj.aspx");
        // The Delete button is still rendered but hidden; the check is repeated after a refresh
        // callback, while Edit stays clickable.
        Assert.Contains("<button type=\"button\" name=\"Delete\" style=\"display:none\"", viewer.Html);
        viewer.Grid("pages/report_adj.aspx", "cb|refresh");
        Assert.Contains("<button type=\"button\" name=\"Delete\" style=\"display:none\"", viewer.Html);
        Assert.Contains("<button type=\"button\" name=\"Edit\" onclick", viewer.Html);

        Bill(9041, 4, "تسوية المشاهد", "viewer");
        Bill(9042, 11, "صرف المشاهد", "viewer");
        Site.Scalar(@"delete from bills3 where id=9044; insert into bills3(id,tr_type,date_,bill_no2,comp_id,r_user_id) select 9044,41,'2026-12-01',1,1,id from users where name='viewer'");
        // Each tuple pairs a list page with a document the viewer owns and its table; even for the
        // viewer's own rows, a posted delete must leave the count at 1.
        foreach (var (page, id, table) in new[] { ("pages/report_adj.aspx", 9041, "bills"), ("pages/report_adj2.aspx?t=11", 9042, "bills"), ("pages/report_design.aspx?t=41", 9044, "bills3") })
        {
            viewer.Get(page);
            var rows = Keys(viewer.Html);
            viewer.Grid(page, "toolbar|Delete", rows.IndexOf(id.ToString()));
            Assert.Equal(1L, Site.Scalar("select count(*) from " + table + " where id=@p0", id));
        }
    }

    [Fact]
    public void Edit_puts_the_document_in_the_session_and_opens_the_editor()
    {
        Bill(9021, 4, "مستند للتعديل");
        var site = Site.Admin();
        site.Get("pages/report_adj.aspx");
        var rows = Keys(site.Html);
        // Edit answers with a redirect instead of a page, and the print page then shows this
        // document's remarks, so the chosen document is carried between requests.
        site.Grid("pages/report_adj.aspx", "toolbar|Edit", rows.IndexOf("9021"));
        Assert.Equal("/pages/add_adj.aspx", site.Location);
        site.Get("pages/add_adj.aspx");
        Assert.Equal(System.Net.HttpStatusCode.OK, site.Last.StatusCode);
        site.Get("pages/print_adj.aspx");
        Assert.Contains("مستند للتعديل", site.Html);

        // Print answers with the print page's address for the client to follow.
        site.Get("pages/report_adj.aspx");
        site.Grid("pages/report_adj.aspx", "toolbar|Print", rows.IndexOf("9021"));
        Assert.Contains("\"cp_redirect_url\":\"print_adj.aspx\"", site.Html);

        // The design list opened without its type opens the design editor.
        site.Get("pages/report_design.aspx");
        site.Grid("pages/report_design.aspx", "toolbar|New");
        Assert.Equal("/pages/add_design.aspx?t=41", site.Location);
    }

    [Fact]
    public void Exports_answer_with_files_holding_the_rows()
    {
        Bill(9031, 4, "مستند للتصدير");
        var site = Site.Admin();
        site.Get("pages/report_adj.aspx");
        // The list HTML is kept because after an export Html holds the file body, and each later
        // export must post the list page's form again.
        string page = site.Html;

        site.Grid("pages/report_adj.aspx", "toolbar|ExportToXLSX");
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", site.Last.Content.Headers.ContentType.MediaType);
        // An XLSX file is a zip archive whose cell text sits in the sharedStrings part, so the
        // remarks are searched there.
        using (var zip = new ZipArchive(new MemoryStream(site.Bytes)))
        using (var reader = new StreamReader(zip.Entries.First(e => e.FullName.Contains("sharedStrings")).Open()))
            Assert.Contains("مستند للتصدير", reader.ReadToEnd());

        site.Html = page;
        site.Grid("pages/report_adj.aspx", "toolbar|ExportToXLS");
        Assert.Equal("application/vnd.ms-excel", site.Last.Content.Headers.ContentType.MediaType);
        // The XLS answer is checked only by its first four bytes.
        Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, site.Bytes.Take(4));

        site.Html = page;
        site.Grid("pages/report_adj.aspx", "toolbar|ExportToPDF");
        Assert.Equal("application/pdf", site.Last.Content.Headers.ContentType.MediaType);
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(site.Bytes, 0, 4));
    }
}
