using RENNERIX;
using Xunit;

public class SalesApiTests : StandInTest
{
    [Fact]
    public async Task ReadsAllSalesOneSaleAndSalesBetweenDates()
    {
        new dbConnection().ExecuteQuery("INSERT INTO [tblSales] VALUES (1,'A-1','2026-12-01 10:00:00','One',2,50.5,1)," +
            "(2,'A-2','2026-12-05 10:00:00','Two',1,20,1),(3,'B-1','2026-12-09 11:00:00','Three',4,10,2)");
        var service = new SalesService();

        Assert.Equal(new[] { 1, 2, 3 }, (await service.GetAllSales()).Select(s => s.InvID));
        var sale = await service.GetById(2);
        Assert.Equal(("A-2", new DateTime(2026, 12, 5, 10, 0, 0), "Two", 1f, 20.0, 1), (sale.InvNo, sale.InvDate, sale.Party, sale.Qty, sale.BillAmt, sale.UserID));
        var between = await service.GetByDate(new DateTime(2026, 12, 2), new DateTime(2026, 12, 9, 11, 0, 0));
        Assert.Equal(new[] { 2, 3 }, between.Select(s => s.InvID));
        await Assert.ThrowsAsync<HttpRequestException>(() => service.GetById(9));
    }
}
