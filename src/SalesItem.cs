/*
 * Plain data shape for one invoice line, carrying an InvID with the item code, name, quantity,
 * rate and amount.
 */
namespace RENNERIX;

public class SalesItem
{
    public int InvID { get; set; }
    public int ItemID { get; set; }
    public string ItemCode { get; set; }
    public string ItemName { get; set; }
    public float Qty { get; set; }
    public float Rate { get; set; }
    public double Amount { get; set; }
    public int UserID { get; set; }
}
