// Caller-facing transaction inputs for the sync engine.

namespace Welnovik.Sync;

/// <summary>
/// One line of a refund.
/// </summary>
public sealed record RefundLineInput(
    long ProductId,
    decimal Quantity,
    decimal UnitPrice,
    decimal TaxRate,
    string? Sku = null,
    string? Name = null);

/// <summary>
/// One line received against a purchase order. <c>PoItemServerId</c> is the server id of the
/// purchase order item this delivery was drawn against.
/// </summary>
public sealed record PoReceiveLine(long PoItemServerId, long ProductId, decimal QtyReceived);

/// <summary>One counted line for a stock count.</summary>
public sealed record StockCountLine(long ProductId, decimal ActualQuantity);
