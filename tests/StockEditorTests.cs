using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class StockEditorTests
{
    const string Editor = "pages/add_adj2.aspx?t=11";

    /// <summary>Two items in stock at branch 1 (a receipt of 20 of item 901 at 15), and a saved issue 9101 of 3 x 901 at 10.</summary>
    static void Seed()
    {
        Site.Scalar(@"insert into items(id,name,item_type_id,unit_id,comp_id) values(901,'صنف أول',1,1,1),(902,'صنف ثان',1,1,1) on conflict do nothing;
            insert into unit_item values(901,1,1),(901,2,12),(902,1,1) on conflict do nothing;
            delete from bill_transactions where bill_id in (9100,9101); delete from bills where id in (9100,9101);
            insert into bills(id,tr_type,date_,amount,bill_no2,remarks,br_id,comp_id,user_id,r_user_id,curr_id,discount_id) values
              (9100,21,'2026-12-01',300,9100,'توريد للرصيد',1,1,1,1,0,1),(9101,11,'2026-12-05',30,77,'صرف تجريبي',1,1,1,1,0,1);
            insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,u_cost2) values
              (9100,901,1,20,20,20,15,0,1,1,1,-1,0,1,0,0),(9101,901,1,3,3,3,10,0,1,1,1,-1,0,1,0,0)");
        Site.Scalar("insert into customers(name,acc_p_id,acc_no,comp_id) select 'مورد المحرر',221,'2219',1 where not exists(select 1 from customers where name='مورد المحرر')");
    }

    /// <summary>The admin with issue 9101 opened from the list.</summary>
    static Site OpenIssue()
    {
        Seed();
        var site = Site.Admin();
        site.Get("pages/report_adj2.aspx?t=11");
        var keys = Regex.Matches(site.Html, "data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToList();
        site.Grid("pages/report_adj2.aspx?t=11", "toolbar|Edit", keys.IndexOf("9101"));
        Assert.Equal("/pages/add_adj2.aspx?t=11", site.Location);
        site.Get(Editor);
        return site;
    }

    static string Value(Site site, string name) => WebUtility(Regex.Match(site.Html, "name=\"[^\"]*\\$" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
    static string WebUtility(string s) => System.Net.WebUtility.HtmlDecode(s);
    static string Cell(Site site, string row, string field) => site.Field("ASPxGridView1$b" + row + "$" + field);
    static string Sum(Site site, string tag) => Regex.Match(site.Html, "data-tag=\"" + tag + "\">([^<]*)").Groups[1].Value;
    static string Line(Site site) => Regex.Match(site.Html, "name=\"[^\"]*ASPxGridView1\\$b(\\d+)\\$qty\"").Groups[1].Value;

    [Fact]
    public void A_saved_issue_opens_with_its_header_and_lines()
    {
        var site = OpenIssue();
        Assert.Equal("9101", Value(site, "tr_id"));
        Assert.Equal("77", Value(site, "doc_ref_no"));
        Assert.Equal("2026-12-05", Value(site, "date_"));
        Assert.Equal("صرف تجريبي", Value(site, "remarks"));
        Assert.Contains("<legend>صرف مخزني</legend>", site.Html);
        Assert.Equal("صنف أول", Value(site, "b" + Line(site) + "$item_id"));
        Assert.Equal("3", Value(site, "b" + Line(site) + "$qty"));
        Assert.Equal("30", Sum(site, "C1_Sum"));
    }

    [Fact]
    public void Lines_are_changed_added_and_deleted_one_at_a_time_in_the_session_buffer_with_the_totals()
    {
        var site = OpenIssue();
        string line = Line(site);
        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> { [Cell(site, line, "qty")] = "4" });
        string session = (string)Site.Scalar("select session_id from items_temp where no_=@p0", int.Parse(line));
        Assert.Equal(4m, Site.Scalar("select qty from items_temp where no_=@p0", int.Parse(line)));
        Assert.Equal(1L, Site.Scalar("select count(*) from items_temp where session_id=@p0", session));
        Assert.Equal("40", Sum(site, "C1_Sum"));

        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> {
            [Cell(site, "new", "item_id")] = "صنف أول", [Cell(site, "new", "unit_id")] = "كرتون", [Cell(site, "new", "qty")] = "1", [Cell(site, "new", "item_price")] = "120" });
        Assert.Equal(12m, Site.Scalar("select u_val from items_temp where session_id=@p0 and qty=1", session));
        Assert.Equal("160", Sum(site, "C1_Sum"));

        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> { [site.Field("ASPxGridView1$del" + line)] = "on" });
        Assert.Equal(1L, Site.Scalar("select count(*) from items_temp where session_id=@p0", session));
        Assert.Equal("120", Sum(site, "C1_Sum"));
    }

    [Fact]
    public void An_issue_above_the_branch_balance_is_refused()
    {
        var site = OpenIssue();
        Thread.Sleep(1500); // the balance is computed on a worker thread when the editor opens
        site.Get(Editor);
        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> {
            [Cell(site, "new", "item_id")] = "صنف أول", [Cell(site, "new", "unit_id")] = "حبة", [Cell(site, "new", "qty")] = "18", [Cell(site, "new", "item_price")] = "20" });
        Assert.Contains("الكمية المتاحة : 17", site.Html);
        Assert.Equal(1L, Site.Scalar("select count(*) from items_temp where session_id=(select session_id from items_temp where no_=@p0)", int.Parse(Line(site))));
    }

    [Fact]
    public void Saving_and_deleting_are_refused_by_the_licence_and_write_nothing()
    {
        var site = OpenIssue();
        long bills = (long)Site.Scalar("select count(*) from bills");
        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> { [Cell(site, Line(site), "qty")] = "5" });
        site.Event(Editor, "ASPxCallbackPanel1", "1", new Dictionary<string, string> { [site.Field("cus_name")] = "مورد المحرر" });
        Assert.Equal("/pages/contact_us.aspx", site.Location);
        Assert.Equal(3m, Site.Scalar("select qty from bill_transactions where bill_id=9101"));

        // With the customer box cleared, saving goes as far as the licence too.
        site.Get(Editor);
        site.Event(Editor, "ASPxCallbackPanel1", "1", new Dictionary<string, string> { [site.Field("cus_name")] = "" });
        Assert.Equal("/pages/contact_us.aspx", site.Location);

        site.Get(Editor);
        site.Event(Editor, "ASPxCallbackPanel1", "-1");
        Assert.Equal("/pages/contact_us.aspx", site.Location);
        Assert.Equal(bills, Site.Scalar("select count(*) from bills"));
        site.Get("pages/contact_us.aspx");
        Assert.Contains("الترخيص غير مفعل", site.Html);
    }

    [Fact]
    public void The_page_methods_answer_for_an_item()
    {
        var site = OpenIssue();
        Thread.Sleep(1500);
        var qty = Call(site, "add_adj", "ProcessRequest_qty", new { item_id_ = "901", unit_name_ = "حبة", curr_name_ = "0", tr_type_ = "11", is_back_ = false, branch_id_ = "1" });
        Assert.Equal("15", qty[0].GetString());
        Assert.Equal("17", qty[1].GetString());
        var id = Call(site, "add_adj", "ProcessRequest_item_id", new { item_name_ = "صنف ثان" });
        Assert.Equal(new[] { "902", "صنف ثان" }, id.EnumerateArray().Select(e => e.GetString()));
        var units = Call(site, "add_adj", "ProcessRequest_units", new { item_id_ = 901 });
        Assert.Equal(new[] { "حبة", "كرتون" }, units.EnumerateArray().Select(e => e.GetProperty("name").GetString()));
    }

    /// <summary>A page method of a page in pages/, called as ASP.NET AJAX calls it; its answer is d.</summary>
    static JsonElement Call(Site site, string page, string method, object args)
    {
        var r = site.Http.PostAsync("pages/" + page + ".aspx/" + method, new StringContent(JsonSerializer.Serialize(args), System.Text.Encoding.UTF8, "application/json")).Result;
        return JsonDocument.Parse(r.Content.ReadAsStringAsync().Result).RootElement.GetProperty("d");
    }

    [Fact]
    public void An_item_received_in_pieces_and_in_cartons_costs_the_same_per_piece()
    {
        Site.Scalar(@"insert into items(id,name,item_type_id,unit_id,comp_id) values(906,'صنف بوحدتين',1,1,1) on conflict do nothing;
            insert into unit_item values(906,1,1),(906,2,12) on conflict do nothing;
            delete from bill_transactions where bill_id=9105; delete from bills where id=9105;
            insert into bills(id,tr_type,date_,amount,bill_no2,br_id,comp_id,user_id,r_user_id,curr_id) values(9105,21,'2026-12-01',480,9105,1,1,1,1,0);
            insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,unit_id,u_val,base_unit) values
              (9105,906,1,20,20,20,15,0,1,1,1),(9105,906,1,1,1,1,15,0,2,12,1)");
        var site = Site.Admin();
        Assert.Equal("15", Call(site, "add_adj", "ProcessRequest_qty", new { item_id_ = "906", unit_name_ = "حبة", curr_name_ = "0", tr_type_ = "11", is_back_ = false, branch_id_ = "1" })[0].GetString());
        Assert.Equal("180", Call(site, "add_design", "ProcessRequest_qty", new { item_id_ = "906", unit_name_ = "كرتون", curr_name_ = "0", tr_type_ = "41", is_back_ = false, branch_id_ = "1", b_tr_id = "0" })[0].GetString());
    }

    [Fact]
    public void A_line_added_after_a_discount_is_discounted()
    {
        var site = OpenIssue();
        // The discount field's change marks the document changed in hf_change, then asks the panel to spread it.
        Assert.Matches("\\$discount\"[^>]*onchange=\"\\(function\\(s, e\\) \\{ hf_change.Set\\(&#39;cbVal&#39;, &#39;1&#39;\\); ASPxCallbackPanel1.PerformCallback\\(&#39;2&#39;\\)", site.Html);
        Assert.Contains("window['hf_change']", site.Html);
        site.Event(Editor, "ASPxCallbackPanel1", "2", new Dictionary<string, string> {
            [site.Field("discount_type")] = "0", [site.Field("discount")] = "10", [site.Field("hf_change")] = "{\"cbVal\":\"1\"}" });
        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> {
            [Cell(site, "new", "item_id")] = "صنف أول", [Cell(site, "new", "unit_id")] = "كرتون", [Cell(site, "new", "qty")] = "1", [Cell(site, "new", "item_price")] = "120" });
        Assert.Contains("\"cpHasChnage\":true", site.Html);
        site.Event(Editor, "ASPxCallbackPanel1", "11");
        Assert.Equal(12m, Site.Scalar("select d_val from items_temp where session_id=(select session_id from items_temp where no_=@p0) and u_val=12", int.Parse(Line(site))));
    }

    [Fact]
    public void An_unknown_item_opens_the_add_item_popup_which_adds_it()
    {
        Site.Scalar("delete from unit_item where item_id in (select id from items where name='صنف جديد'); delete from items where name='صنف جديد'");
        var site = OpenIssue();
        site.Event(Editor, "ASPxGridView1", "batch", new Dictionary<string, string> {
            [Cell(site, "new", "item_id")] = "صنف جديد", [Cell(site, "new", "unit_id")] = "حبة", [Cell(site, "new", "qty")] = "1", [Cell(site, "new", "item_price")] = "1" });
        Assert.Contains("صنف جديد:Not found", site.Html);
        // The grid's EndCallback sends the name to the panel, which opens the popup with it.
        Assert.Contains("\"cpAddAccount\":true", site.Html);
        site.Event(Editor, "ASPxCallbackPanel1", "صنف جديد");
        Assert.Equal("صنف جديد", Value(site, "add_item$acc_name_add"));
        // The type is picked among the options the popup's list renders after these postbacks.
        string type = Regex.Match(site.Html, "<select[^>]*add_item\\$acc_parent_add\"[^>]*>.*?<option value=\"(\\d+)\">مخزني</option>", RegexOptions.Singleline).Groups[1].Value;
        site.Event(Editor, "add_item$ASPxCallbackPanel2", "1", new Dictionary<string, string> { [site.Field("add_item$acc_parent_add")] = type });
        Assert.Equal(1L, Site.Scalar("select count(*) from items a join unit_item b on b.item_id=a.id where a.name='صنف جديد' and a.item_type_id=1 and a.comp_id=1"));
    }

    [Fact]
    public void An_unknown_account_opens_the_add_account_popup_which_adds_it_with_the_next_number()
    {
        Site.Scalar("delete from customers where name='حساب من المحرر'");
        var site = OpenIssue();
        site.Event(Editor, "ASPxCallbackPanel1", "1", new Dictionary<string, string> { [site.Field("cus_name")] = "حساب من المحرر" });
        Assert.Equal("حساب من المحرر", Value(site, "add_account$acc_name_add"));
        string next = "123" + ((long)Site.Scalar("select count(*) from customers where acc_p_id=123 and comp_id=1") + 1);
        site.Event(Editor, "add_account$ASPxCallbackPanel2", "1");
        Assert.Equal(next, Site.Scalar("select acc_no from customers where name='حساب من المحرر' and acc_p_id=123 and comp_id=1"));
    }
}
