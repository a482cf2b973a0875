using AndroidHostStandIn;
using RENNERIX;
using Xunit;

// The jobs as a user does them: through the app as the host starts it.
public class AppTests : StandInTest
{
    readonly StringWriter output = new();

    public AppTests() => new dbConnection().ExecuteQuery(
        "INSERT INTO [tblUser] VALUES (7,'sam','secret','True'),(8,'ann','pw','True');" +
        "INSERT INTO [tblSales] VALUES (1,'A-1','2026-12-10 23:59:59','Shop One',3,150.5,7),(2,'A-2','2026-11-30 23:59:59','Early',1,5,7)," +
        "(3,'A-3','2026-12-01 00:00:00','Shop Two',2,80,7),(4,'A-4','2026-12-11 00:00:00','Late',1,5,7),(5,'B-1','2026-12-05 10:00:00','Other',1,5,8);" +
        "INSERT INTO [tblSalesItem] VALUES (1,1,'P1','Pen',2,10,20,7),(1,2,'B1','Book',1,130.5,130.5,7),(3,1,'P1','Pen',2,40,80,7)," +
        "(3,2,'B1','Book',5,19.8,99,7),(4,1,'P1','Pen',9,9,81,7),(5,1,'P1','Pen',9,9,81,8)");

    AppHost LogIn(string password = "secret", bool save = true)
    {
        var host = new AppHost(output);
        Run(host, "set txtUserName sam", "set txtPassword " + password, $"set chkSavePassword {save}", "tap btnLogin");
        return host;
    }

    string Run(AppHost host, params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (var command in commands)
            host.Run(command);
        return output.ToString();
    }

    [Fact]
    public void StartShowsLoginAndFillsInTheLoginSavedWithSavePassword()
    {
        var login = Assert.IsType<Login>(new AppHost(output).Visible);
        Assert.IsType<NavigationPage>(login.Parent);
        string Started()
        {
            output.GetStringBuilder().Clear();
            new AppHost(output).Show();
            return output.ToString();
        }
        LogIn(save: true);
        Assert.Equal("== Login ==\ntxtUserName: sam\ntxtPassword: secret\nchkSavePassword: True\nbtnLogin: [Login]\n", Started());
        LogIn(save: false);
        Assert.Equal("== Login ==\ntxtUserName: \ntxtPassword: \nchkSavePassword: False\nbtnLogin: [Login]\n", Started());
    }

    [Fact]
    public void LogInChecksTheUserSavesTheLoginAndShowsTheShell()
    {
        var host = LogIn(password: "wrong");
        Assert.Contains("ALERT Login: User Name or Password maybe incorrect [Cancel]", output.ToString());
        Assert.IsType<Login>(host.Visible);
        Assert.Empty(new LoginService().ReadAll());

        host = LogIn();
        Assert.Equal((7, "sam", "secret"), (AppSettings.UserID, AppSettings.UserName, AppSettings.Password));
        var saved = Assert.Single(new LoginService().ReadAll());
        Assert.Equal((7, "sam", "secret", true), (saved.UserID, saved.UserName, saved.Password, saved.SavePassword));
        Assert.IsType<MainPage>(host.Visible);
        Assert.IsType<AppShell>(host.Visible.Parent.Parent.Parent.Parent);
    }

    [Fact]
    public void FlyoutMovesBetweenHomeDaybookAndItemWise()
    {
        var host = LogIn();
        host.Run("open Daybook");
        Assert.IsType<Daybook>(host.Visible);
        host.Run("open ItemWise");
        Assert.IsType<ItemWise>(host.Visible);
        host.Run("open Home");
        Assert.IsType<MainPage>(host.Visible);
    }

    [Fact]
    public void DaybookShowsTheUsersInvoicesFromTheStartOfFromToTheEndOfTo()
    {
        Assert.EndsWith("lv: \n  10-Dec-2026 | A-1 | Shop One | 3.00 | 150.50\n  01-Dec-2026 | A-3 | Shop Two | 2.00 | 80.00\n",
            Run(LogIn(), "open Daybook", "set dtpFrom 01-12-2026", "set dtpTo 10-12-2026", "tap btnShow"));
    }

    [Fact]
    public void ItemWiseTotalsTheUsersItemsBetweenTheDates()
    {
        Assert.EndsWith("lv: \n  Book | 6.00 | 75.15 | 229.50\n  Pen | 4.00 | 25.00 | 100.00\n",
            Run(LogIn(), "open ItemWise", "set dtpFrom 01-12-2026", "set dtpTo 10-12-2026", "tap btnShow"));
    }

    [Fact]
    public void LoginDaybookAndItemWiseShowTheErrorWhenSqlServerCannotBeReached()
    {
        var host = LogIn();
        AppHost.PointAt("127.0.0.1,1", Server.ApiAddress);
        var shown = Run(host, "open Daybook", "tap btnShow", "open ItemWise", "tap btnShow");
        Assert.Equal(2, shown.Split("ALERT : A network-related or instance-specific error").Length - 1);
        Assert.IsType<Login>(LogIn().Visible);
        Assert.Contains("ALERT Login: A network-related or instance-specific error", output.ToString());
    }
}
