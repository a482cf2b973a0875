// Stand-in for the Android host (see AppHost.cs).
// dotnet run --project stubs/Host -- [SQLSERVER [API]]
using AndroidHostStandIn;

AppHost.PointAt(args.Length > 0 ? args[0] : "127.0.0.1,14330", args.Length > 1 ? args[1] : "http://127.0.0.1:8081");
var host = new AppHost(Console.Out);
host.Show();
try
{
    for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        host.Run(line);
}
catch (Exception ex) // escaped the app's handler: on a phone the app would crash
{
    Console.WriteLine(ex);
    return 1;
}
return 0;
