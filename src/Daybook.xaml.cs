/*
 * Lists the current user's sales invoices between two picked dates. Clicking show runs
 * LoadProduct, which queries tblSales through dbConnection on a background task, turns each
 * returned row into a Sales object and binds the list to the list view, while any failure is
 * reported in an alert instead.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace RENNERIX
{
    public partial class Daybook : ContentPage
    {
        public Daybook()
        {
            InitializeComponent();
        }
        private async void btnShow_Clicked(object sender, EventArgs e)
        {
            await LoadProduct();
        }
        private async Task LoadProduct()
        {
            try
            {
                DateTime frm = dtpFrom.Date.Value;
                DateTime tDt = dtpTo.Date.Value;
                // The to date arrives at midnight, so it is moved to the last second of that day;
                // a to date of 5 March 00:00 becomes 5 March 23:59:59, and BETWEEN then includes
                // that day's invoices.
                tDt = tDt.AddHours(23);
                tDt = tDt.AddMinutes(59);
                tDt = tDt.AddSeconds(59);
                dbConnection cn = new dbConnection();
                string strQuery = "SET DATEFORMAT dmy " +
                    " SELECT [InvID],[InvNo],[InvDate],[Party],[Qty],[BillAmt],[UserID]" +
                    " FROM [tblSales] WHERE [UserID]=@UserID" +
                    " AND [InvDate] BETWEEN @FromDate AND @ToDate ORDER BY [InvID]";
                // Task.Run keeps the blocking ADO.NET call off the UI thread, and the dates travel
                // as typed DateTime parameters rather than as text.
                DataSet ds = await Task.Run(() => cn.ExecuteSelectQuery(strQuery,
                    new SqlParameter("@UserID", AppSettings.UserID),
                    new SqlParameter("@FromDate", SqlDbType.DateTime) { Value = frm },
                    new SqlParameter("@ToDate", SqlDbType.DateTime) { Value = tDt }));
                List<Sales> lstPro = new List<Sales>();
                // An empty result still yields an empty list, which clears any rows shown before.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    lstPro.Add(new Sales
                    {
                        InvID = Convert.ToInt32(row["InvID"]),
                        InvNo = row["InvNo"].ToString(),
                        InvDate = Convert.ToDateTime(row["InvDate"]),
                        Party = row["Party"].ToString(),
                        Qty = Convert.ToSingle(row["Qty"]),
                        BillAmt = Convert.ToDouble(row["BillAmt"]),
                        UserID = Convert.ToInt32(row["UserID"]),
                    });
                }
                lv.ItemsSource = lstPro;
            }
            catch (Exception ex)
            {
                // Shows the exception message with an empty title.
                await DisplayAlert("", ex.Message ?? "", "cancel");
            }
        }
    }
}
