// Stand-in for the company's SQL Server and the sales REST API (see StandIn.cs).
// dotnet run --project stubs/SqlServer -- [DATABASE [SCRIPT...]]
using SqlServerStandIn;

var standIn = new StandIn(args.Length > 0 ? args[0] : ":memory:", 14330, 8081);
foreach (var script in args.Skip(1))
    standIn.RunScript(script);
Console.WriteLine($"SQL Server stand-in on 127.0.0.1,{standIn.TdsPort}");
Console.WriteLine($"Sales API stand-in on {standIn.ApiAddress}");
await Task.Delay(Timeout.Infinite);
