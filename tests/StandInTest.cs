using AndroidHostStandIn;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // MAUI's state is static

// Each test gets its own SQL Server stand-in (in memory, free ports) and local data folder.
public abstract class StandInTest : IDisposable
{
    protected readonly StandIn Server = new(":memory:", 0, 0);

    protected StandInTest()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        AppHost.PointAt("127.0.0.1," + Server.TdsPort, Server.ApiAddress);
    }

    public void Dispose() => Server.Dispose();
}
