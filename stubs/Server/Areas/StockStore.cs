// Records of the stock area: purchase returns (made by POST /purchases/{id}/return), and what the
// purchases screens read back from the orders that /sync/push made and received: list rows and
// the detail with each line's received and returned quantities.
using System.Text.Json;

namespace Welnovik.StubServer;

public sealed class PurchaseReturn : Row
{
    public long PoId { get; set; } public long SupplierId { get; set; } public long BranchId { get; set; }
    public decimal Subtotal { get; set; } public decimal TaxTotal { get; set; } public decimal GrandTotal { get; set; }
    public string? Notes { get; set; } public long CreatedBy { get; set; } public DateTime CreatedAt { get; set; }
    public List<PurchaseReturnLine> Lines { get; set; } = new();
}
public sealed class PurchaseReturnLine { public long PurchaseOrderItemId { get; set; } public long ProductId { get; set; } public decimal Quantity { get; set; } public decimal UnitCost { get; set; } public decimal LineTotal { get; set; } }

public sealed partial class Store
{
    public readonly List<PurchaseReturn> PurchaseReturns = new();

    private decimal ReturnedQty(long poId, long itemId) =>
        PurchaseReturns.Where(r => r.PoId == poId).SelectMany(r => r.Lines).Where(l => l.PurchaseOrderItemId == itemId).Sum(l => l.Quantity);

    private string SupplierName(long id) => Suppliers.FirstOrDefault(s => s.Id == id)?.Name ?? "";

    /// <summary>Orders newest first, filtered by supplier, status (delivery or payment) and issue day.</summary>
    public List<Dictionary<string, object?>> PurchaseRows(string? status, long? supplierId, DateTime? from, DateTime? to) =>
        PurchaseOrders
            .Where(p => supplierId is null || p.SupplierId == supplierId)
            .Where(p => string.IsNullOrEmpty(status) || p.DeliveryStatus == status || p.PaymentStatus == status)
            .Where(p => (from is null || p.IssuedAt >= from) && (to is null || p.IssuedAt < to.Value.AddDays(1)))
            .OrderByDescending(p => p.IssuedAt).ThenByDescending(p => p.Id)
            .Select(p => new Dictionary<string, object?>
            {
                ["id"] = p.Id, ["po_no"] = p.PoNo, ["issued_at"] = p.IssuedAt, ["supplier_id"] = p.SupplierId,
                ["supplier_name"] = SupplierName(p.SupplierId), ["branch_id"] = p.BranchId,
                ["payment_status"] = p.PaymentStatus, ["delivery_status"] = p.DeliveryStatus,
                ["item_count"] = p.Items.Count, ["grand_total"] = p.GrandTotal, ["paid_amount"] = p.PaidAmount,
            })
            .ToList();

    public Dictionary<string, object?>? PurchaseDetail(long id)
    {
        var p = PurchaseOrders.FirstOrDefault(x => x.Id == id);
        if (p is null) return null;
        return new Dictionary<string, object?>
        {
            ["id"] = p.Id, ["po_no"] = p.PoNo, ["issued_at"] = p.IssuedAt, ["expected_at"] = p.ExpectedAt,
            ["supplier_id"] = p.SupplierId, ["supplier_name"] = SupplierName(p.SupplierId), ["branch_id"] = p.BranchId,
            ["subtotal"] = p.Subtotal, ["tax_total"] = p.TaxTotal, ["grand_total"] = p.GrandTotal, ["paid_amount"] = p.PaidAmount,
            ["payment_status"] = p.PaymentStatus, ["delivery_status"] = p.DeliveryStatus, ["notes"] = p.Notes,
            ["items"] = p.Items.Select(i => new
            {
                i.Id, i.ProductId, i.Sku, i.ProductName, i.Quantity, i.ReceivedQty, ReturnedQty = ReturnedQty(p.Id, i.Id),
                i.UnitCost, i.TaxRate, i.LineTotal,
            }).ToList(),
        };
    }

    /// <summary>
    /// Returns received goods: each line may take back at most what was received less what earlier
    /// returns took. Stock leaves the order's branch and the supplier's balance drops by the value.
    /// </summary>
    public (object? Data, int Status, string? Error) PurchaseReturnCreate(long poId, JsonElement body, UserCfg user)
    {
        var po = PurchaseOrders.FirstOrDefault(x => x.Id == poId);
        if (po is null) return (null, 404, "أمر الشراء غير موجود");
        var ret = new PurchaseReturn { PoId = po.Id, SupplierId = po.SupplierId, BranchId = po.BranchId, Notes = JsonRead.String(body, "notes"), CreatedBy = user.Id, CreatedAt = DateTime.UtcNow };
        foreach (var l in JsonRead.Array(body, "lines"))
        {
            var itemId = JsonRead.Long(l, "purchase_order_item_id", "po_item_id") ?? 0;
            var qty = JsonRead.Decimal(l, "quantity");
            var item = po.Items.FirstOrDefault(x => x.Id == itemId);
            if (item is null) return (null, 422, $"البند {itemId} ليس من أمر الشراء {po.PoNo}");
            if (qty <= 0) return (null, 422, "كمية المرتجع يجب أن تكون موجبة");
            var left = item.ReceivedQty - ReturnedQty(po.Id, item.Id) - ret.Lines.Where(x => x.PurchaseOrderItemId == item.Id).Sum(x => x.Quantity);
            if (qty > left) return (null, 422, $"{item.ProductName}: المتاح للإرجاع {left:0.##} والمطلوب {qty:0.##}");
            var line = Money.Round(qty * item.UnitCost);
            ret.Lines.Add(new PurchaseReturnLine { PurchaseOrderItemId = item.Id, ProductId = item.ProductId, Quantity = qty, UnitCost = item.UnitCost, LineTotal = line });
            ret.Subtotal += line;
            ret.TaxTotal += Money.AddToNet(line, item.TaxRate).Tax;
        }
        if (ret.Lines.Count == 0) return (null, 422, "لا توجد بنود للإرجاع");
        ret.GrandTotal = ret.Subtotal + ret.TaxTotal;
        Add(PurchaseReturns, ret);
        foreach (var l in ret.Lines) MoveStock(l.ProductId, po.BranchId, -l.Quantity, "purchase_return", "purchase_returns", ret.Id);
        if (Suppliers.FirstOrDefault(s => s.Id == po.SupplierId) is { } sup)
        {
            sup.CurrentBalance -= ret.GrandTotal;
            Touch(sup);
        }
        return (ret, 200, null);
    }
}
