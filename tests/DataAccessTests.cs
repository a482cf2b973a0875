using System.Data;
using Microsoft.Data.SqlClient;
using RENNERIX;
using Xunit;

public class DataAccessTests : StandInTest
{
    [Fact]
    public void RunsStatementsAndQueriesWithAndWithoutParameters()
    {
        var db = new dbConnection();
        Assert.Equal(3, db.ExecuteQuery("INSERT INTO [tblSales] VALUES (1,'A-1','2026-12-01 10:00:00','One',2,50.5,1)," +
            "(2,'A-2','2026-12-02 10:00:00','Two',1,20,1),(3,'B-1','2026-12-01 11:00:00','Three',4,10,2)"));

        DataTable all = db.ExecuteSelectQuery("SELECT [InvID],[Party],[BillAmt] FROM [tblSales] ORDER BY [InvID]").Tables[0];
        Assert.Equal(new object[] { 1L, "One", 50.5 }, all.Rows[0].ItemArray);
        Assert.Equal(3, all.Rows.Count);

        DataTable some = db.ExecuteSelectQuery("SELECT [InvNo] FROM [tblSales] WHERE [UserID]=@UserID AND [InvDate] < @Before",
            new SqlParameter("@UserID", 1),
            new SqlParameter("@Before", SqlDbType.DateTime) { Value = new DateTime(2026, 12, 2) }).Tables[0];
        Assert.Equal("A-1", Assert.Single(some.Rows.Cast<DataRow>())["InvNo"]);
    }

    [Fact]
    public void CountsRowsAndGivesZeroWhenTheQueryFails()
    {
        var db = new dbConnection();
        db.ExecuteQuery("INSERT INTO [tblUser] VALUES (1,'a','p','True'),(2,'b','p','False')");
        Assert.Equal(1, db.GetCount("[tblUser]", "*", "WHERE [Active]='True'"));
        Assert.Equal(0, db.GetCount("[tblMissing]", "*"));
        var error = Assert.Throws<SqlException>(() => db.ExecuteQuery("DELETE FROM [tblMissing]"));
        Assert.Contains("no such table: tblMissing", error.Message);
    }
}
