/*
 * End-to-end tests of the chart of accounts, company branches and the spreadsheet account import,
 * run through a signed-in admin Site. Each test first deletes or inserts rows with Site.Scalar so
 * it starts from a known database state. It then drives the pages: Get loads a page, Grid sends a
 * grid callback, and Post sends a postback whose target is scraped from the returned HTML. Each
 * step replaces site.Html, so every later field name, row key or postback target is read from the
 * newest response. The results are checked in the database and, for the tree, in the rendered row
 * keys.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

public class AccountTests
{
    const string Tree = "pages/add_account_tree.aspx";

    /// <summary>
    /// Finds the posted name of an edit-form input whose name ends in "$ed_" plus the field, so the
    /// test need not know the grid's naming prefix.
    /// </summary>
    static string Editor(Site site, string field) => Regex.Match(site.Html, "name=\"([^\"]*\\$ed_" + field + ")\"").Groups[1].Value;

    /// <summary>Fills the chart's edit form and saves it.</summary>
    static void Save(Site site, string name, int type, int parent)
    {
        // The editor names are read from the edit form before the callback on the next line
        // replaces site.Html.
        var form = new Dictionary<string, string> { [Editor(site, "acc_name")] = name, [Editor(site, "acc_type")] = type.ToString(), [Editor(site, "parent_id")] = parent.ToString() };
        // Sends parent and type as "cb|parent|type"; the account number is then read from the HTML
        // that this callback returns.
        site.Grid(Tree, "cb|" + parent + "|" + type);
        form[Editor(site, "acc_no")] = Regex.Match(site.Html, "ed_acc_no\" value=\"([^\"]*)\"").Groups[1].Value;
        // Adds the grid's own postback target, found in the page, with the argument "update", so
        // the filled form is saved as a new row.
        site.Post(Tree, form.Concat(new Dictionary<string, string> { ["__EVENTTARGET"] = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*ASPxGridView1)&#39;").Groups[1].Value, ["__EVENTARGUMENT"] = "update" }).ToDictionary(p => p.Key, p => p.Value));
    }

    /// <summary>
    /// Row keys in document order, so a row's position in the list is the index passed to Grid and
    /// nested rows follow their parent.
    /// </summary>
    static List<string> Keys(string html) => Regex.Matches(html, "data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToList();

    [Fact]
    public void Main_and_sub_accounts_are_added_under_their_parent_and_a_detail_row_lists_exactly_the_children()
    {
        // Only rows with admin=0 are removed, so seeded accounts stay and the new bank account
        // gets the first free number under 122.
        Site.Scalar("delete from account_tree where parent_id=122 and admin=0; delete from customers where name='عميل الشجرة'");
        var site = Site.Admin();
        site.Get(Tree);
        site.Grid(Tree, "toolbar|New");
        // Type 0 makes a main account in account_tree, and type 1 under 123 makes a customer row;
        // the asserts below check both tables.
        Save(site, "بنك الاختبار", 0, 122);
        site.Get(Tree);
        site.Grid(Tree, "toolbar|New");
        Save(site, "عميل الشجرة", 1, 123);
        // With 122's added children cleared, the first one is numbered as parent 122 followed by
        // 1, giving 1221.
        Assert.Equal(1221, Site.Scalar("select id from account_tree where name='بنك الاختبار' and parent_id=122"));
        string acc_no = (string)Site.Scalar("select acc_no from customers where name='عميل الشجرة' and acc_p_id=123 and comp_id=1");
        // A customer's number is its parent followed by the count of company 1's customers under
        // that parent, e.g. "123" and 7 give "1237".
        Assert.Equal("123" + Site.Scalar("select count(*) from customers where acc_p_id=123 and comp_id=1"), acc_no);

        // Expanding 1, then 12, then 122 and 123 shows each level's children and no other row.
        site.Get(Tree);
        // Expands account 1; each nested level is expanded through the postback target of the
        // detail grid inside the row just opened.
        site.Grid(Tree, "detail|1");
        string level1 = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*dr1\\$detail_grid)&#39;").Groups[1].Value;
        site.Post(Tree, new Dictionary<string, string> { ["__EVENTTARGET"] = level1, ["__EVENTARGUMENT"] = "detail|12" });
        string level2 = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*dr12\\$detail_grid)&#39;").Groups[1].Value;
        site.Post(Tree, new Dictionary<string, string> { ["__EVENTTARGET"] = level2, ["__EVENTARGUMENT"] = "detail|122" });
        // 123 is also a child of 12, so it is expanded through the same nested grid as 122.
        site.Post(Tree, new Dictionary<string, string> { ["__EVENTTARGET"] = level2, ["__EVENTARGUMENT"] = "detail|123" });
        var keys = Keys(site.Html);
        // Keys after `from` up to, but not including, `to`, or up to the end when `to` never
        // follows.
        List<string> Between(string from, string to) => keys.Skip(keys.IndexOf(from) + 1).TakeWhile(k => k != to).ToList();
        // Keeping only three-digit keys drops the rows under the expanded 122 and 123, leaving
        // exactly the children of 12.
        Assert.Equal(new[] { "121", "122", "123", "124" }, Between("12", "2").Where(k => k.Length == 3));
        // The only key between 122 and its sibling 123 must be 1221, so no customer or other
        // account appears under 122.
        Assert.Equal(new[] { "1221" }, Between("122", "123"));
        var customers = new List<string>();
        using (var con = new Npgsql.NpgsqlConnection(Site.Db))
        {
            con.Open();
            // In the tree, customers are keyed as their id plus 1000000, e.g. id 5 becomes
            // 1000005; ordering by that value gives the order the grid is expected to list them
            // in.
            using var reader = new Npgsql.NpgsqlCommand("select id + 1000000 from customers where acc_p_id=123 and comp_id=1 order by 1", con).ExecuteReader();
            while (reader.Read())
                customers.Add(reader.GetInt32(0).ToString());
        }
        Assert.Contains((1000000 + (int)Site.Scalar("select id from customers where name='عميل الشجرة'")).ToString(), customers);
        // The rows between 123 and 124 must be exactly company 1's customers under 123, in that
        // order.
        Assert.Equal(customers, Between("123", "124"));
    }

    [Fact]
    public void An_added_account_is_renamed_but_a_fixed_one_is_not()
    {
        // Clears earlier top-level test accounts so that the lookup by name below finds a single
        // row.
        Site.Scalar("delete from account_tree where parent_id=0 and admin=0");
        var site = Site.Admin();
        site.Get(Tree);
        site.Grid(Tree, "toolbar|New");
        Save(site, "حساب مؤقت", 0, 0);
        int id = (int)Site.Scalar("select id from account_tree where name='حساب مؤقت'");
        site.Get(Tree);
        // The added account is renamed first, then seeded account 1, using the same steps for
        // both.
        foreach (var (key, name) in new[] { (id.ToString(), "حساب بعد التعديل"), ("1", "أصول معدلة") })
        {
            // The row index is read from the newest HTML, since the previous iteration's post
            // replaced it.
            site.Grid(Tree, "toolbar|Edit", Keys(site.Html).IndexOf(key));
            site.Post(Tree, new Dictionary<string, string> { [Editor(site, "acc_name")] = name, ["__EVENTTARGET"] = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*ASPxGridView1)&#39;").Groups[1].Value, ["__EVENTARGUMENT"] = "update" });
        }
        Assert.Equal("حساب بعد التعديل", Site.Scalar("select name from account_tree where id=@p0", id));
        // Account 1 keeps its seeded name even though an update was posted for it.
        Assert.Equal("الأصول", Site.Scalar("select name from account_tree where id=1"));
    }

    [Fact]
    public void A_new_branch_is_added_active_under_its_own_company_while_another_is_open()
    {
        // The second company is inserted only once, so repeated runs do not duplicate it.
        Site.Scalar("delete from branches where name='فرع الاختبار'; insert into companies(name) select 'شركة ثانية' where not exists(select 1 from companies where name='شركة ثانية')");
        var site = Site.Admin();
        site.Get("pages/comp_branch.aspx");
        site.Grid("pages/comp_branch.aspx", "detail|1");
        // Opening the second company last means the branch grid targeted below belongs to a detail
        // row that is not the most recently opened one.
        site.Grid("pages/comp_branch.aspx", "detail|" + Site.Scalar("select id from companies where name='شركة ثانية'"));
        // The target is the branch grid inside company 1's detail row (dr1), so the new branch
        // must be saved with comp_id 1.
        string branches = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*dr1\\$ASPxGridView2)&#39;").Groups[1].Value;
        site.Post("pages/comp_branch.aspx", new Dictionary<string, string> { ["__EVENTTARGET"] = branches, ["__EVENTARGUMENT"] = "toolbar|New" });
        site.Post("pages/comp_branch.aspx", new Dictionary<string, string> { [Editor(site, "name")] = "فرع الاختبار", ["__EVENTTARGET"] = branches, ["__EVENTARGUMENT"] = "update" });
        Assert.Equal(1, Site.Scalar("select is_active from branches where name='فرع الاختبار' and comp_id=1"));

        // The user's own company stays in the session: an item look-up still finds the company's item.
        Site.Scalar("insert into items(id,name,item_type_id,unit_id,comp_id) values(907,'صنف الشركة',1,1,1) on conflict do nothing");
        // Calls the page method directly with a JSON body; the item id is expected in the reply as
        // the string "907", showing the session still holds company 1 after another company was
        // expanded.
        var found = site.Http.PostAsync("pages/add_design.aspx/ProcessRequest_item_id", new StringContent("{\"item_name_\":\"صنف الشركة\"}", System.Text.Encoding.UTF8, "application/json")).Result;
        Assert.Contains("\"907\"", found.Content.ReadAsStringAsync().Result);
    }

    /// <summary>An .xlsx file of one sheet holding the given rows as text.</summary>
    static byte[] Workbook(params string[][] rows)
    {
        var stream = new MemoryStream();
        // The archive must be disposed before ToArray so that its central directory is written,
        // and leaveOpen keeps the stream readable afterwards.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            void Part(string name, string xml) { using var w = new StreamWriter(zip.CreateEntry(name).Open()); w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml); }
            Part("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
            Part("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Part("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"s\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            Part("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
            // Cell references use 'A' + j, so each row holds at most 26 cells;
            // SecurityElement.Escape keeps values containing < or & well-formed XML.
            Part("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                + string.Concat(rows.Select((r, i) => "<row r=\"" + (i + 1) + "\">" + string.Concat(r.Select((v, j) => "<c r=\"" + (char)('A' + j) + (i + 1) + "\" t=\"inlineStr\"><is><t>" + System.Security.SecurityElement.Escape(v) + "</t></is></c>")) + "</row>"))
                + "</sheetData></worksheet>");
        }
        return stream.ToArray();
    }

    static void Upload(Site site, byte[] file)
    {
        const string page = "pages/excel_import_account.aspx";
        // The page is loaded first so that its hidden fields can be copied into the upload; the
        // page's state is posted back unchanged.
        site.Get(page);
        var form = new MultipartFormDataContent();
        // Values are HTML-decoded because they are taken from attribute text in the markup.
        foreach (Match m in Regex.Matches(site.Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new StringContent(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        // Posts the workbook under the page's file input name as accounts.xlsx, with a multipart
        // body so the file and fields travel together.
        form.Add(new ByteArrayContent(file), Regex.Match(site.Html, "type=\"file\" name=\"([^\"]*)\"").Groups[1].Value, "accounts.xlsx");
        site.Last = site.Http.PostAsync(page, form).Result;
        site.Html = site.Last.Content.ReadAsStringAsync().Result;
        // The upload's client handler asks the grid to validate.
        site.Grid(page, "cb|1");
    }

    [Fact]
    public void An_uploaded_sheet_imports_good_rows_and_reports_a_bad_one()
    {
        Site.Scalar("delete from customers where name like 'مستورد%'");
        string[] header = { "اسم الحساب", "رقم الحساب الرئيسي", "الجوال", "رصيد مدين", "رصيد دائن", "العنوان" };
        var site = Site.Admin();

        // The second row names parent 999, which has no account, so the whole import must fail,
        // and the valid first row must not be saved either.
        Upload(site, Workbook(header, new[] { "مستورد أول", "123", "0501", "0", "0", "جدة" }, new[] { "مستورد ثان", "999", "0502", "0", "0", "مكة" }));
        Assert.Contains("\"cpFailure\":true", site.Html);
        Assert.Contains("الحساب الرئيسي غير موجود", site.Html);
        // count(*) returns a 64-bit value, hence 0L.
        Assert.Equal(0L, Site.Scalar("select count(*) from customers where name like 'مستورد%'"));

        // The first row has two cells beyond the header, which must not stop the import, and 221
        // is a valid parent.
        Upload(site, Workbook(header, new[] { "مستورد أول", "123", "0501", "0", "0", "جدة", "عمود زائد", "آخر" }, new[] { "مستورد ثان", "221", "0502", "0", "0", "مكة" }));
        // A successful import sends the browser to the chart of accounts page.
        Assert.Equal("/pages/add_account_tree.aspx", site.Location);
        Assert.Equal("0501", Site.Scalar("select gsm from customers where name='مستورد أول' and acc_p_id=123 and comp_id=1"));
        Assert.Equal("221" + Site.Scalar("select count(*) from customers where acc_p_id=221 and comp_id=1"), Site.Scalar("select acc_no from customers where name='مستورد ثان'"));
    }
}
