/*
 * Plain data shape for one sales invoice header, read as JSON by SalesService.
 */
namespace RENNERIX;

public class Sales
{
    public int InvID { get; set; }
    public string InvNo { get; set; }
    public DateTime InvDate { get; set; }
    public string Party { get; set; }
    public float Qty { get; set; }
    public double BillAmt { get; set; }
    public int UserID { get; set; }
}
