using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A browser's view of the site that run.sh started, and the database behind it.</summary>
public class Site
{
    public const string Root = "http://127.0.0.1:8080/";
    public const string Db = "Host=127.0.0.1;Database=mohaseb;Username=mohaseb;Password=mohaseb";
    public static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
    public readonly HttpClient Http;
    public HttpResponseMessage Last;
    public string Html;

    public Site()
    {
        Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Root) };
    }

    public string Get(string url)
    {
        Last = Http.GetAsync(url).Result;
        return Html = Last.Content.ReadAsStringAsync().Result;
    }

    public string Location => Last.Headers.Location?.ToString();

    /// <summary>The name of the form field whose name ends with the given control id.</summary>
    public string Field(string id) => Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"").Groups[1].Value;

    const string Attributes = "((?:[^>\"]|\"[^\"]*\")*)";

    static Dictionary<string, string> Attrs(string tag)
    {
        var a = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(tag, "([\\w-]+)=\"([^\"]*)\""))
            a[m.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(m.Groups[2].Value);
        return a;
    }

    /// <summary>
    /// Posts the page's form back as a browser does: every enabled input with its value (check boxes
    /// and radio buttons only when checked, no buttons or files), every select with its selected
    /// option (else its first), every textarea, then the given fields over them.
    /// </summary>
    public string Post(string url, IDictionary<string, string> fields)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input\\b" + Attributes + ">"))
        {
            var a = Attrs(m.Groups[1].Value);
            string type = a.GetValueOrDefault("type", "text").ToLowerInvariant();
            if (!a.ContainsKey("name") || a.ContainsKey("disabled") || type is "submit" or "button" or "image" or "reset" or "file"
                || type is "checkbox" or "radio" && !a.ContainsKey("checked"))
                continue;
            form[a["name"]] = a.GetValueOrDefault("value", type is "checkbox" or "radio" ? "on" : "");
        }
        foreach (Match m in Regex.Matches(Html, "<select\\b" + Attributes + ">(.*?)</select>", RegexOptions.Singleline))
        {
            var a = Attrs(m.Groups[1].Value);
            var options = Regex.Matches(m.Groups[2].Value, "<option\\b" + Attributes + ">([^<]*)").Select(o => (Attrs(o.Groups[1].Value), WebUtility.HtmlDecode(o.Groups[2].Value))).ToList();
            if (!a.ContainsKey("name") || a.ContainsKey("disabled") || options.Count == 0)
                continue;
            var (option, text) = options.FirstOrDefault(o => o.Item1.ContainsKey("selected"), options[0]);
            form[a["name"]] = option.GetValueOrDefault("value", text);
        }
        foreach (Match m in Regex.Matches(Html, "<textarea\\b" + Attributes + ">(.*?)</textarea>", RegexOptions.Singleline))
        {
            var a = Attrs(m.Groups[1].Value);
            if (a.ContainsKey("name") && !a.ContainsKey("disabled"))
                form[a["name"]] = WebUtility.HtmlDecode(m.Groups[2].Value.StartsWith('\n') ? m.Groups[2].Value[1..] : m.Groups[2].Value);
        }
        foreach (var f in fields)
            form[f.Key] = f.Value;
        Last = Http.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        return Html = Last.Content.ReadAsStringAsync().Result;
    }

    /// <summary>A postback raised by the control whose name ends with target (its client object or a link posts it), with more form fields.</summary>
    public string Event(string url, string target, string argument, IDictionary<string, string> fields = null)
    {
        string name = Regex.Match(Html, "__doPostBack\\((?:&#39;|')([^&']*" + Regex.Escape(target) + ")(?:&#39;|')").Groups[1].Value;
        var form = new Dictionary<string, string>(fields ?? new Dictionary<string, string>()) { ["__EVENTTARGET"] = name, ["__EVENTARGUMENT"] = argument };
        return Post(url, form);
    }

    /// <summary>A postback to the grid on the last page, as its toolbar or client object makes it, with the row the user focused.</summary>
    public string Grid(string url, string argument, int focused = 0, string grid = "ASPxGridView1") =>
        Event(url, grid, argument, new Dictionary<string, string> { [Field(grid + "$FR")] = focused.ToString() });

    public byte[] Bytes => Last.Content.ReadAsByteArrayAsync().Result;

    public Site SignIn(string user, string password, string url = "")
    {
        Get("Account/Login.aspx?url=" + WebUtility.UrlEncode(url));
        Post("Account/Login.aspx?url=" + WebUtility.UrlEncode(url), new Dictionary<string, string> {
            [Field("UserName")] = user, [Field("Password")] = password, [Field("LogIn")] = "دخول" });
        return this;
    }

    /// <summary>A user of company 1 who holds exactly the given (id, c_id, view) permission rows, all other rights on them.</summary>
    public static Site As(string name, params (int id, int c_id, int view)[] rights)
    {
        Scalar("delete from user_priv where user_id=(select id from users where name=@p0)", name);
        Scalar("insert into users(name,password,comp_id,br_id) values(@p0,encode(sha256(convert_to('pw','UTF8')),'hex'),1,1) on conflict (name) do nothing", name);
        foreach (var r in rights)
            Scalar("insert into user_priv select id,@p1,@p2,@p3,1,1,1 from users where name=@p0", name, r.id, r.c_id, r.view);
        return new Site().SignIn(name, "pw");
    }

    public static Site Admin() => new Site().SignIn("admin", "admin");

    public static object Scalar(string sql, params object[] values)
    {
        using var con = new NpgsqlConnection(Db);
        con.Open();
        using var cmd = new NpgsqlCommand(sql, con);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("p" + i, values[i]);
        return cmd.ExecuteScalar();
    }
}
