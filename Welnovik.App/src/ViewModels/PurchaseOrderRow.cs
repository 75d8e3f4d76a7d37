/*
 * Holds one purchase order row as read from snake_case JSON, plus a derived flag that decides from
 * the delivery status whether the order may be returned.
 */
using System.Text.Json.Serialization;

namespace Welnovik.App.ViewModels;

public sealed class PurchaseOrderRow
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("po_no")] public string PoNo { get; set; } = "";
    [JsonPropertyName("issued_at")] public string IssuedAt { get; set; } = "";
    [JsonPropertyName("supplier_id")] public long SupplierId { get; set; }
    [JsonPropertyName("supplier_name")] public string SupplierName { get; set; } = "";
    [JsonPropertyName("payment_status")] public string PaymentStatus { get; set; } = "";
    /// <summary>
    /// Defaults to empty, which CanReturn treats as returnable because only "pending" and
    /// "cancelled" are excluded.
    /// </summary>
    [JsonPropertyName("delivery_status")] public string DeliveryStatus { get; set; } = "";
    [JsonPropertyName("item_count")] public int ItemCount { get; set; }
    [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
    [JsonPropertyName("paid_amount")] public decimal PaidAmount { get; set; }

    /// <summary>لن يُعاد سوى ما تم استلامه.</summary>
    public bool CanReturn => DeliveryStatus != "pending" && DeliveryStatus != "cancelled";
}
