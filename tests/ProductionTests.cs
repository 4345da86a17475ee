/*
 * Exercises the design (tr_type 41) and order (tr_type 42) editors stored in bills3 and
 * bill_transactions3. Seed resets a design, an order built from it, and a receipt that stocks just
 * one component at branch 50. Open seeds, signs in as admin, focuses the wanted row in the design
 * list and follows the Edit redirect into the editor. Value and Quantities read field values and
 * line quantities from the editor HTML, and Status reads the order's progress from the database.
 * The tests post ASPxCallbackPanel1 events whose argument selects an action, as the assertions
 * after each one show.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class ProductionTests
{
    /// <summary>A design 9201 of 2 x product 903 from 4 x 904 and 2 x 905, and an order 9202 of 4 from it at branch 50, where only 904 is in stock.</summary>
    static void Seed()
    {
        // Items, units and the branch use on conflict do nothing and persist across runs, while
        // documents and receipts are deleted and reinserted so each test starts alike. The order
        // lines are the design lines doubled (8 and 4 from 4 and 2) because its quantity 4 is
        // twice the design's 2. The unit_item row (904,2,12) gives 904 a second unit worth 12,
        // which the page-method test uses.
        Site.Scalar(@"insert into items(id,name,item_type_id,unit_id,comp_id) values(904,'مكون أول',1,1,1),(905,'مكون ثان',1,1,1),(903,'منتج نهائي',1,1,1) on conflict do nothing;
            insert into unit_item values(904,1,1),(904,2,12),(905,1,1),(903,1,1) on conflict do nothing;
            insert into branches(id,name,comp_id,is_active) values(50,'فرع الإنتاج',1,1) on conflict do nothing;
            delete from bill_transactions3 where bill_id in (9201,9202); delete from bills3 where id in (9201,9202);
            insert into bills3(id,tr_type,date_,item_id,param2,qty,unit_id,u_val,base_unit,cost1,cost2,cost3,cost_t,bill_no2,comp_id,user_id,r_user_id,curr_id,status,amount,order_id,br_id3) values
              (9201,41,'2026-12-01',903,'منتج نهائي',2,1,1,1,10,5,0,15,9201,1,1,1,0,0,50,null,null),
              (9202,42,'2026-12-02',903,'منتج نهائي',4,1,1,1,20,10,0,30,9202,1,1,1,0,0,100,9201,50);
            insert into bill_transactions3(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val) values
              (9201,904,1,4,4,4,5,0,1,1,1,-1,0,1,0),(9201,905,1,2,2,2,15,0,1,1,1,-1,0,1,0),
              (9202,904,1,8,8,8,5,0,1,1,1,-1,0,1,0),(9202,905,1,4,4,4,15,0,1,1,1,-1,0,1,0);
            delete from bill_transactions where bill_id in (9103,9104); delete from bills where id in (9103,9104);");
        // Only 904 gets stock at branch 50, so the order's start finds 905 missing.
        Receipt(9103, 904);
    }

    /// <summary>
    /// A tr_type 21 document at branch 50 with one line of 100 units at cost price 5.
    /// </summary>
    static void Receipt(int id, int item)
    {
        Site.Scalar("insert into bills(id,tr_type,date_,amount,bill_no2,br_id,comp_id,user_id,r_user_id,curr_id) values(@p0,21,'2026-12-01',0,@p0,50,1,1,1,0)", id);
        Site.Scalar("insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,cost_price,curr_id,unit_id,u_val,base_unit) values(@p0,@p1,1,100,100,100,5,0,1,1,1)", id, item);
    }

    /// <summary>
    /// The design list is fetched with the type so the row index of id can be found among its keys;
    /// the Edit postback answers with a redirect, and its Location is loaded to open the editor.
    /// </summary>
    static Site Open(string t, string id)
    {
        Seed();
        var site = Site.Admin();
        site.Get("pages/report_design.aspx?t=" + t);
        var keys = Regex.Matches(site.Html, "data-key=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToList();
        site.Grid("pages/report_design.aspx?t=" + t, "toolbar|Edit", keys.IndexOf(id));
        site.Get(site.Location.TrimStart('/'));
        return site;
    }

    /// <summary>
    /// Finds the first tag whose name ends in $name and returns its decoded value; name must come
    /// before value in the tag, and no match gives an empty string.
    /// </summary>
    static string Value(Site site, string name) => System.Net.WebUtility.HtmlDecode(Regex.Match(site.Html, "name=\"[^\"]*\\$" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
    /// <summary>
    /// Collects the qty inputs of the grid's rows, named b plus a row number, in page order.
    /// </summary>
    static List<string> Quantities(Site site) => Regex.Matches(site.Html, "name=\"[^\"]*ASPxGridView1\\$b\\d+\\$qty\" value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
    /// <summary>
    /// Joined in SQL: status 2 with qty_p 1 gives "2/1".
    /// </summary>
    static string Status() => Site.Scalar("select status || '/' || qty_p from bills3 where id=9202").ToString();

    [Fact]
    public void A_design_opens_with_its_product_lines_and_costs()
    {
        var site = Open("41", "9201");
        Assert.Equal("منتج نهائي", Value(site, "cus_name"));
        Assert.Equal("2", Value(site, "tr_qty"));
        Assert.Equal(new[] { "10", "5", "0" }, new[] { Value(site, "cost1"), Value(site, "cost2"), Value(site, "cost3") });
        Assert.Equal(new[] { "4", "2" }, Quantities(site));
        // The lines' total is 4 × 5 + 2 × 15 = 50.
        Assert.Contains("data-tag=\"C1_Sum\">50<", site.Html);
    }

    [Theory]
    [InlineData("pages/add_design.aspx?id=0&t=41")]
    [InlineData("pages/add_manu.aspx?id=0&t=42")]
    public void Saving_a_new_document_with_the_product_left_empty_marks_the_product(string page)
    {
        // With id=0 the editor is for a new document; posting save (1) without a product returns
        // the page with an error mark after cus_name, not an error status.
        var site = Site.Admin();
        site.Get(page);
        site.Event(page, "ASPxCallbackPanel1", "1");
        Assert.Equal(System.Net.HttpStatusCode.OK, site.Last.StatusCode);
        Assert.Matches("name=\"[^\"]*\\$cus_name\"[^>]*/><span class=\"error\"[^>]*>\\*</span>", site.Html);
    }

    [Fact]
    public void An_order_opened_from_a_design_has_its_lines_scaled_to_the_order_quantity()
    {
        var site = Open("41", "9201");
        // On a design, -600 redirects to a new order carrying 9201 as both r and n.
        site.Event("pages/add_design.aspx?t=41", "ASPxCallbackPanel1", "-600");
        Assert.Equal("/pages/add_manu.aspx?t=42&r=9201&n=9201", site.Location);
        string order = site.Location.TrimStart('/');
        site.Get(order);
        Assert.Contains("<option value=\"9201\" selected=\"selected\">9201</option>", site.Html);
        // The order first copies the design lines (4, 2); -500 with tr_qty 4 scales them by 4/2 to
        // 8 and 4, and cost_t doubles from 15 to 30.
        Assert.Equal(new[] { "4", "2" }, Quantities(site));
        site.Event(order, "ASPxCallbackPanel1", "-500", new Dictionary<string, string> { [site.Field("tr_qty")] = "4" });
        Assert.Equal(new[] { "8", "4" }, Quantities(site));
        Assert.Equal("30", Value(site, "cost_t"));

        // A line's quantity is changed by hand.
        string line = Regex.Match(site.Html, "ASPxGridView1\\$b(\\d+)\\$qty").Groups[1].Value;
        // The batch edit posts one row's qty field; the new value is checked in items_temp under
        // the row number taken from the field name.
        site.Event(order, "ASPxGridView1", "batch", new Dictionary<string, string> { [site.Field("ASPxGridView1$b" + line + "$qty")] = "10" });
        Assert.Equal(10m, Site.Scalar("select qty from items_temp where no_=@p0", int.Parse(line)));
    }

    [Fact]
    public void An_order_is_started_after_its_missing_materials_are_received_then_finished_and_produced()
    {
        const string page = "pages/add_manu.aspx?t=42";
        var site = Open("42", "9202");
        Assert.Equal("0", Value(site, "tr_status"));

        // 905 is missing at the branch: start sends the user to a receipt holding just that line.
        site.Event(page, "ASPxCallbackPanel1", "-600");
        // The redirect URL comes back JSON-escaped in the callback result, so it is unescaped
        // before comparing; the status is still 0/0.
        Assert.Equal("add_adj2.aspx?t=21&id=0&r=9202", Regex.Unescape(Regex.Match(site.Html, "\"cp_redirect_url\":\"([^\"]*)\"").Groups[1].Value));
        Assert.Equal("0/0", Status());
        var receipt = Site.Admin();
        receipt.Get("pages/add_adj2.aspx?t=21&id=0&r=9202");
        // Opened with r=9202, the receipt prefills remarks with the order number and one line of
        // 905 for 4 units, the order's full need since none is in stock.
        Assert.Equal("توريد لأمر إنتاج #9202", Value(receipt, "remarks"));
        Assert.Equal(new[] { "4" }, Quantities(receipt));
        Assert.Equal("مكون ثان", Value(receipt, "b" + Regex.Match(receipt.Html, "\\$b(\\d+)\\$qty").Groups[1].Value + "$item_id"));

        Receipt(9104, 905);
        // With 905 received, -600 moves status to 1 and -700 to 2. Each -800 posts item_type_add:
        // 1 sets qty_p to 1 and leaves qty_rest 3 of 4, 5 changes nothing, and 3 sets status 3
        // with qty_p 4.
        site.Event(page, "ASPxCallbackPanel1", "-600");
        Assert.Equal("1/0", Status());
        site.Event(page, "ASPxCallbackPanel1", "-700");
        Assert.Equal("2/0", Status());
        site.Event(page, "ASPxCallbackPanel1", "-800", new Dictionary<string, string> { [site.Field("item_type_add")] = "1" });
        Assert.Equal("2/1", Status());
        Assert.Equal("3", Value(site, "qty_rest"));
        site.Event(page, "ASPxCallbackPanel1", "-800", new Dictionary<string, string> { [site.Field("item_type_add")] = "5" });
        Assert.Equal("2/1", Status());
        site.Event(page, "ASPxCallbackPanel1", "-800", new Dictionary<string, string> { [site.Field("item_type_add")] = "3" });
        Assert.Equal("3/4", Status());
    }

    [Fact]
    public void Saving_a_design_or_an_order_is_refused_by_the_licence()
    {
        foreach (var (t, id, page) in new[] { ("41", "9201", "pages/add_design.aspx?t=41"), ("42", "9202", "pages/add_manu.aspx?t=42") })
        {
            // Each editor is opened from its seeded row, and both save (1) and -1 answer with a
            // redirect to contact_us.
            var site = Open(t, id);
            site.Event(page, "ASPxCallbackPanel1", "1");
            Assert.Equal("/pages/contact_us.aspx", site.Location);
            // The redirect response holds no form to post from, so the editor is loaded again
            // before the second postback.
            site.Get(page);
            site.Event(page, "ASPxCallbackPanel1", "-1");
            Assert.Equal("/pages/contact_us.aspx", site.Location);
        }
        // Both documents are still at status 0 with all four lines, so neither postback saved
        // anything.
        Assert.Equal(2L, Site.Scalar("select count(*) from bills3 where id in (9201,9202) and status=0"));
        Assert.Equal(4L, Site.Scalar("select count(*) from bill_transactions3 where bill_id in (9201,9202)"));
    }

    [Fact]
    public void The_design_and_order_page_methods_answer_with_the_seventh_argument()
    {
        var site = Open("42", "9202");
        foreach (var page in new[] { "add_design", "add_manu" })
        {
            // The page method takes a JSON body and answers with an object whose d property holds
            // the result array; both editors must answer with the same three elements.
            var r = site.Http.PostAsync("pages/" + page + ".aspx/ProcessRequest_qty", new StringContent(JsonSerializer.Serialize(new
            { item_id_ = "904", unit_name_ = "كرتون", curr_name_ = "0", tr_type_ = "41", is_back_ = false, branch_id_ = "1", b_tr_id = "0" }), System.Text.Encoding.UTF8, "application/json")).Result;
            var d = JsonDocument.Parse(r.Content.ReadAsStringAsync().Result).RootElement.GetProperty("d");
            Assert.Equal(3, d.GetArrayLength());
            // A carton of 904 is 12 units at the received cost of 5.
            Assert.Equal(new[] { "60", "60" }, new[] { d[0].GetString(), d[2].GetString() });
            // Looks up an item id by name; 903 is the seeded product.
            var id = JsonDocument.Parse(site.Http.PostAsync("pages/" + page + ".aspx/ProcessRequest_item_id", new StringContent("{\"item_name_\":\"منتج نهائي\"}", System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("903", id.RootElement.GetProperty("d")[0].GetString());
        }
    }
}
