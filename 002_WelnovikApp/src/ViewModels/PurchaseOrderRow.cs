namespace Welnovik.App.ViewModels;

/// <summary>
/// CanReturn is true for every delivery status except pending and cancelled, including an empty
/// one.
/// </summary>
public sealed class PurchaseOrderRow
{
    public long Id { get; set; }
    public string PoNo { get; set; } = "";
    public string IssuedAt { get; set; } = "";
    public string SupplierName { get; set; } = "";
    public string PaymentStatus { get; set; } = "";
    public string DeliveryStatus { get; set; } = "";
    public int ItemCount { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }

    /// <summary>لن يُعاد سوى ما تم استلامه.</summary>
    public bool CanReturn => DeliveryStatus != "pending" && DeliveryStatus != "cancelled";
}
