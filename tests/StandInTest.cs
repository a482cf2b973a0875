using System.Text.RegularExpressions;
using RENNERIX;
using SqlServerStandIn;

// Each test gets its own SQL Server stand-in (in memory, free ports) and local data folder.
public abstract class StandInTest : IDisposable
{
    protected readonly StandIn Server = new(":memory:", 0, 0);

    protected StandInTest()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        AppSettings.ConnectionString = Regex.Replace(AppSettings.ConnectionString, "Data Source=[^;]*", "Data Source=127.0.0.1," + Server.TdsPort);
        AppSettings.BaseAddress = Server.ApiAddress;
    }

    public void Dispose() => Server.Dispose();
}
