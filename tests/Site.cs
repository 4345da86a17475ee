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
