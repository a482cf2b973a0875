/*
 * Shows a per-item sales summary for the current user over a chosen date range. The button handler
 * runs a grouped SQL query on a background thread, turns each result row into a SalesItem and
 * binds the list to lv. Any exception is shown in an alert.
 */
using System.Data;
using System.Globalization;

namespace RENNERIX;

public partial class ItemWise : ContentPage
{
    public ItemWise()
    {
        InitializeComponent();
    }

    private async void btnShow_Clicked(object sender, EventArgs e)
    { await LoadProduct(); }

    async Task LoadProduct()
    {
        try
        {
            DateTime fromDate = dtpFrom.Date.Value;
            DateTime toDate = dtpTo.Date.Value;
            // Adding 23:59:59 to a midnight date lets BETWEEN cover the whole last day; picking 5
            // March gives an upper bound of 05-03-yyyy 23:59:59.
            toDate = toDate.AddHours(23);
            toDate = toDate.AddMinutes(59);
            toDate = toDate.AddSeconds(59);
            dbConnection dbObj = new dbConnection();
            // SET DATEFORMAT dmy makes the server read the dd-MM-yyyy literals as day-month-year.
            // Rate is the average of line rates, not Amount divided by Qty.
            string SelectQ = "SET DATEFORMAT dmy "
                        + "SELECT [tblSalesItem].[ItemName],"
                            + "SUM([tblSalesItem].[Qty]) AS [Qty],"
                            + "AVG([tblSalesItem].[Rate]) AS [Rate],"
                            + "SUM([tblSalesItem].[Amount]) AS [Amount] "
                        + " FROM "
                            + "[tblSales],[tblSalesItem] WHERE "
                            + "[tblSales].[InvID]=[tblSalesItem].[InvID] AND "
                            + "[tblSales].[UserID]=" + AppSettings.UserID.ToString()
                            + " AND [tblSales].[InvDate] BETWEEN "
                            + "'" + fromDate.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "' AND '" + toDate.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "' "
                        + " GROUP BY [tblSalesItem].[ItemName] ORDER BY [tblSalesItem].[ItemName]";
            // Task.Run keeps the query off the UI thread. Only the first returned table is read.
            DataSet ds = await Task.Run(() => dbObj.ExecuteSelectQuery(SelectQ));
            List<SalesItem> lists = new List<SalesItem>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                lists.Add(new SalesItem()
                {
                    ItemName = dr["ItemName"].ToString(),
                    Qty = Convert.ToSingle(dr["Qty"]),
                    Rate = Convert.ToSingle(dr["Rate"]),
                    Amount = Convert.ToDouble(dr["Amount"])
                });
            }
            lv.ItemsSource = lists;
        }
        catch (Exception ex)
        { await DisplayAlert("", ex.Message ?? "", "cancel"); }
    }
}
