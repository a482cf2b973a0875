using RENNERIX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void CreateMauiAppShowsLoginInsideNavigationPage()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        var app = (App)MauiProgram.CreateMauiApp().Services.GetService(typeof(Microsoft.Maui.IApplication));
        var nav = Assert.IsType<NavigationPage>(app.MainPage);
        Assert.IsType<Login>(nav.CurrentPage);
    }
}
