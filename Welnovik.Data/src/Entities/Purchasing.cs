using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>
/// A purchase order. SupplierId and BranchId are server ids; items link to the order by its
/// LocalId.
/// </summary>
[Table("purchase_orders")]
public class PurchaseOrder : SyncEntity
{
    public string PoNo { get; set; } = "";
    public long SupplierId { get; set; }
    public long BranchId { get; set; }
    public DateTime IssuedAt { get; set; } = DateTime.UtcNow;
    public DateTime? ExpectedAt { get; set; }
    public decimal Subtotal { get; set; }
    public decimal TaxTotal { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }
    public string PaymentStatus { get; set; } = "unpaid";
    public string DeliveryStatus { get; set; } = "pending";
    public string? Notes { get; set; }
    public long CreatedBy { get; set; }
}

/// <summary>
/// A purchase order line. ServerId is matched on pull, so a line is found again even when it
/// moves to another order.
/// </summary>
[Table("purchase_order_items")]
public class PurchaseOrderItem
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public long? ServerId { get; set; }
    [Indexed]
    public Guid PoLocalId { get; set; }
    public long ProductId { get; set; }
    public decimal Quantity { get; set; }
    public decimal ReceivedQty { get; set; }
    public decimal UnitCost { get; set; }
    public decimal TaxRate { get; set; }
    public decimal LineTotal { get; set; }
}

/// <summary>A payment to a supplier, optionally against one purchase order (PoId, a server id).</summary>
[Table("supplier_payments")]
public class SupplierPayment
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    public long? ServerId { get; set; }
    public long SupplierId { get; set; }
    public long? PoId { get; set; }
    public string Method { get; set; } = "";
    public decimal Amount { get; set; }
    public string? Reference { get; set; }
    public string? Notes { get; set; }
}
