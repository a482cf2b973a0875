// Stand-in for the company's SQL Server and the sales REST API: not the real servers.
// One SQLite database behind both: SQL Server's part (Tds.cs) speaks just enough of the
// TDS protocol for Microsoft.Data.SqlClient, the API's part serves GET /api/Sales routes.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public record ResultSet(string[] Names, List<object[]> Rows);

public sealed partial class StandIn : IDisposable
{
    readonly SqliteConnection db;
    readonly TcpListener tds;
    readonly HttpListener api = new();

    public int TdsPort => ((IPEndPoint)tds.LocalEndpoint).Port;
    public string ApiAddress { get; }

    // DATABASE is a SQLite file or ":memory:"; a new one gets src/Schema.sql. Port 0 takes a free one.
    public StandIn(string database, int tdsPort, int apiPort)
    {
        bool fresh = !File.Exists(database);
        db = new SqliteConnection("Data Source=" + database);
        db.Open();
        if (fresh)
            RunScript(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
        tds = new TcpListener(IPAddress.Loopback, tdsPort);
        tds.Start();
        if (apiPort == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            apiPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        ApiAddress = $"http://127.0.0.1:{apiPort}";
        api.Prefixes.Add(ApiAddress + "/");
        api.Start();
        _ = AcceptTds();
        _ = ServeApi();
    }

    public void RunScript(string path) => Execute(File.ReadAllText(path), []);

    // Runs T-SQL on SQLite. Translated: a leading SET DATEFORMAT dmy (with its 'dd-MM-yyyy HH:mm:ss'
    // literals) and DateTime values, which are bound in the form dates are stored in.
    public (List<ResultSet> Sets, int Changed) Execute(string sql, IEnumerable<(string Name, object Value)> args)
    {
        var dmy = Regex.Match(sql, @"^\s*SET\s+DATEFORMAT\s+dmy\b", RegexOptions.IgnoreCase);
        if (dmy.Success)
            sql = Regex.Replace(sql[dmy.Length..], @"'(\d\d)-(\d\d)-(\d{4}) (\d\d:\d\d:\d\d)'", "'$3-$2-$1 $4'");
        lock (db)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            foreach (var (name, value) in args)
                cmd.Parameters.AddWithValue(name, value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : value);
            using var reader = cmd.ExecuteReader();
            var sets = new List<ResultSet>();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var set = new ResultSet(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), []);
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    set.Rows.Add(row);
                }
                sets.Add(set);
            } while (reader.NextResult());
            return (sets, reader.RecordsAffected);
        }
    }

    // GET /api/Sales, /api/Sales/{id}, /api/Sales/{from}/{to}.
    async Task ServeApi()
    {
        while (api.IsListening)
        {
            HttpListenerContext context;
            try { context = await api.GetContextAsync(); }
            catch (Exception) { return; }
            var response = context.Response;
            try
            {
                var path = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (path.Length < 2 || !string.Equals(path[0] + "/" + path[1], "api/Sales", StringComparison.OrdinalIgnoreCase))
                    response.StatusCode = 404;
                else
                {
                    var rest = path[2..];
                    var sales = rest.Length switch
                    {
                        0 => Sales("", []),
                        1 => Sales(" WHERE [InvID]=@id", [("@id", rest[0])]),
                        2 => Sales(" WHERE [InvDate] BETWEEN @from AND @to", [("@from", DateTime.Parse(rest[0], CultureInfo.InvariantCulture)),
                            ("@to", DateTime.Parse(rest[1], CultureInfo.InvariantCulture))]),
                        _ => null,
                    };
                    if (sales == null || rest.Length == 1 && sales.Count == 0)
                        response.StatusCode = 404;
                    else
                    {
                        response.ContentType = "application/json";
                        await JsonSerializer.SerializeAsync(response.OutputStream, rest.Length == 1 ? sales[0] : (object)sales);
                    }
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                await response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(ex.Message));
            }
            response.Close();
        }
    }

    List<Dictionary<string, object>> Sales(string where, (string, object)[] args)
    {
        var set = Execute("SELECT * FROM [tblSales]" + where + " ORDER BY [InvID]", args).Sets[0];
        return set.Rows.Select(row => set.Names.Zip(row, (name, value) => KeyValuePair.Create(name,
            name == "InvDate" && value is string date ? DateTime.Parse(date, CultureInfo.InvariantCulture) : value is DBNull ? null : value))
            .ToDictionary()).ToList();
    }

    public void Dispose()
    {
        tds.Stop();
        api.Close();
        db.Dispose();
    }
}
