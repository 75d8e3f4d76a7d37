using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>
/// A sales invoice. BranchId, CustomerId and CashierId are server ids; items and payments link to
/// the invoice by its LocalId.
/// </summary>
[Table("invoices")]
public class Invoice : SyncEntity
{
    public string InvoiceNo { get; set; } = "";
    public long BranchId { get; set; }
    public long? CustomerId { get; set; }
    public long CashierId { get; set; }
    public DateTime IssuedAt { get; set; }
    public decimal Subtotal { get; set; }
    public decimal DiscountTotal { get; set; }
    public decimal TaxTotal { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal ChangeAmount { get; set; }
    public string Status { get; set; } = "draft";
    public string PaymentMethod { get; set; } = "cash";
    public string? Notes { get; set; }
    public string? EInvoiceUuid { get; set; }
    public string EInvoiceStatus { get; set; } = "not_sent";
}

/// <summary>
/// An invoice line. The SKU and name are copied at sale time so later catalogue edits do not
/// change the printed invoice.
/// </summary>
[Table("invoice_items")]
public class InvoiceItem
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public Guid InvoiceLocalId { get; set; }
    public long ProductId { get; set; }
    public string SkuSnapshot { get; set; } = "";
    public string NameSnapshot { get; set; } = "";
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal DiscountPct { get; set; }
    public decimal TaxRate { get; set; }
    public decimal LineTotal { get; set; }
}

/// <summary>
/// A payment on an invoice. A customer payment that is not tied to one invoice keeps
/// InvoiceLocalId as Guid.Empty.
/// </summary>
[Table("invoice_payments")]
public class InvoicePayment
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    public long? ServerId { get; set; }
    [Indexed]
    public Guid InvoiceLocalId { get; set; }
    public string Method { get; set; } = "";
    public decimal Amount { get; set; }
    public string? Reference { get; set; }
    public string? Notes { get; set; }
}

/// <summary>Links a refund invoice to the invoice it refunds; all ids are server ids.</summary>
[Table("invoice_refunds")]
public class InvoiceRefund : SyncEntity
{
    public long OriginalInvoice { get; set; }
    public long RefundInvoice { get; set; }
    public long RefundedBy { get; set; }
    public string? Reason { get; set; }
    public DateTime RefundedAt { get; set; }
}

/// <summary>A cart parked at the till; PayloadJson holds its lines as the server sent them.</summary>
[Table("held_carts")]
public class HeldCart : SyncEntity
{
    public string Label { get; set; } = "";
    public long BranchId { get; set; }
    public long CashierId { get; set; }
    public long? CustomerId { get; set; }
    public string PayloadJson { get; set; } = "";
    public DateTime CreatedAt { get; set; }
}

/// <summary>
/// Cash in or out of a drawer session, linked by the session's LocalId. Kind is free text; the
/// expected amount counts sale, cash_in, refund, expense and cash_out.
/// </summary>
[Table("drawer_movements")]
public class DrawerMovement
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public Guid SessionLocalId { get; set; }
    public string Kind { get; set; } = "";
    public decimal Amount { get; set; }
    public string? RefTable { get; set; }
    public string? Notes { get; set; }
}

/// <summary>Only the table exists offline; no columns beyond the sync ones are read.</summary>
[Table("loyalty_transactions")]
public class LoyaltyTransaction : SyncEntity
{
}
