/*
 * Records sales, refunds, customer and supplier payments, purchase orders and receipts, stock
 * counts, transfers, attendance check-ins and new customers in the local SQLite database, then
 * queues a JSON copy of each operation in the outbox for the server. Each public method follows
 * the same order: check its input where it has checks (throwing before anything is written), write
 * the local rows through the repositories or the raw connection, enqueue one outbox entry naming
 * the entity and operation, and call FlushSoon last. Payloads use the shared snake_case options.
 * Where a referenced record has no server id yet, BuildPayload attaches a _local_refs map carrying
 * its local id instead. FlushSoon only starts a background flush while the sync orchestrator is
 * running, so recording works the same way offline.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.Sync;

/// <summary>
/// واجهة التسجيل الموحّدة — يحفظ محلياً ثم يضع في الطابور للمزامنة اللاحقة.
/// كلما أمكن، يُحاوِل التنفيذ فوراً (Send-Now) كتحسين للأداء.
///
/// نمط Offline-First + Send-Now:
/// 1. تسجيل محلي فوري
/// 2. إلحاق في الطابور
/// 3. تشغيل المعالج فوراً (best-effort، لا ينتظر)
/// </summary>
public sealed class SyncService
{
    /// <summary>
    /// Connection source used directly for tables that have no repository in this class: customer
    /// payments, customers, supplier payments, suppliers and purchase order items.
    /// </summary>
    private readonly SqliteLocalDb _db;
    private readonly InvoiceRepository _invoices;
    private readonly PurchaseRepository _purchases;
    private readonly StockRepository _stock;
    private readonly AttendanceRepository _attendance;
    private readonly OutboxRepository _outbox;
    /// <summary>
    /// Does the actual outbox flushing; FlushSoon is the only caller.
    /// </summary>
    private readonly IOutboxProcessor _processor;
    /// <summary>
    /// Consulted only for IsRunning in FlushSoon, to decide whether an immediate flush is
    /// attempted.
    /// </summary>
    private readonly SyncOrchestrator _sync;

    public SyncService(
        SqliteLocalDb db,
        InvoiceRepository invoices,
        PurchaseRepository purchases,
        StockRepository stock,
        AttendanceRepository attendance,
        OutboxRepository outbox,
        IOutboxProcessor processor,
        SyncOrchestrator sync)
    {
        _db = db;
        _invoices = invoices;
        _purchases = purchases;
        _stock = stock;
        _attendance = attendance;
        _outbox = outbox;
        _processor = processor;
        _sync = sync;
    }

    /// <summary>
    /// Property names become snake_case lower, and null properties are dropped, so an invoice with
    /// no customer sends no customer_id key. Dictionary keys are written exactly as given because
    /// no DictionaryKeyPolicy is set, which is why the dictionary payloads spell their keys in
    /// snake_case themselves.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    // ============================================================
    // دالة مساعدة: دمج الحقول مع _local_refs إذا وُجدت
    // ============================================================
    private static string BuildPayload(
        Dictionary<string, object?> fields,
        Dictionary<string, (string EntityType, Guid LocalId)>? localRefs)
    {
        // The key is added only for a non-empty map, and it is written into the caller's
        // dictionary. A refund with no server id ends up with original_invoice_id set to 0 plus
        // _local_refs mapping original_invoice_id to an object holding entity "invoice" and the
        // local GUID.
        if (localRefs is not null && localRefs.Count > 0)
        {
            fields["_local_refs"] = localRefs.ToDictionary(
                kv => kv.Key,
                kv => new { entity = kv.Value.EntityType, local_id = kv.Value.LocalId });
        }
        return JsonSerializer.Serialize(fields, JsonOpts);
    }

    // ============================================================
    // العمليات
    // ============================================================

    /// <summary>
    /// يسجل فاتورة كاملة محلياً ويضعها في الطابور.
    /// </summary>
    public async Task<Guid> RecordInvoiceAsync(
        Invoice invoice,
        IEnumerable<InvoiceItem> items,
        IEnumerable<InvoicePayment> payments)
    {
        // Both sequences are materialized once so the repository and the lazily evaluated Select
        // calls in the payload read the same items instead of enumerating the caller's sequence
        // twice.
        var itemsList = items.ToList();
        var paysList = payments.ToList();
        // The repository's local id ties the outbox entry to the stored invoice and is also what
        // the caller receives.
        var localId = await _invoices.CreateWithChildrenAsync(invoice, itemsList, paysList);

        // The payload carries only ids, quantities, prices, discounts and payment details; the
        // totals on the local invoice are not sent.
        var payload = new
        {
            branch_id = invoice.BranchId,
            customer_id = invoice.CustomerId,
            items = itemsList.Select(it => new
            {
                product_id = it.ProductId,
                quantity = it.Quantity,
                unit_price = it.UnitPrice,
                discount_pct = it.DiscountPct,
            }),
            payments = paysList.Select(pm => new
            {
                method = pm.Method,
                amount = pm.Amount,
                reference = pm.Reference,
            }),
        };

        await _outbox.EnqueueAsync(
            entity: "invoice",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: localId);

        FlushSoon();
        return localId;
    }

    /// <summary>
    /// يسجل مرتجع بيع محلياً (أفقد فاتورة سالبة + حركات return_in + طابور).
    /// </summary>
    public async Task<Guid> RecordInvoiceRefundAsync(
        long? originalInvoiceServerId,
        Guid? originalInvoiceLocalId,
        IReadOnlyList<RefundLineInput> lines,
        string refundMethod,
        string? reason,
        long branchId,
        long cashierId)
    {
        // At least one way to find the original invoice is required: a non-zero server id or a
        // local id. A null server id counts as 0 here.
        if ((originalInvoiceServerId ?? 0) == 0 && originalInvoiceLocalId is null)
            throw new ArgumentException("مطلوب معرف الفاتورة الأصلية (server أو local)");
        if (lines.Count == 0)
            throw new ArgumentException("اختر صنف واحد على الأقل للمرتجع");

        // حساب الإجماليات
        decimal grossTotal = 0, taxTotal = 0;
        var refundItems = new List<InvoiceItem>();
        foreach (var l in lines)
        {
            // Line amount is quantity times unit price rounded to two decimals with Math.Round's
            // default midpoint-to-even rule, e.g. 2 × 5.25 = 10.50, while 1.125 would become 1.12.
            var lineGross = Math.Round(l.Quantity * l.UnitPrice, 2);
            // Only the second element of the returned pair is used, as the tax inside the gross
            // line amount, so refund unit prices are handled as tax-inclusive.
            var (_, lineTax) = Welnovik.Core.Helpers.TaxCalculator.ExtractFromGross(lineGross, l.TaxRate);
            grossTotal += lineGross;
            taxTotal += lineTax;
            // Quantity and line total are stored negated so the refund reads as a negative sale;
            // unit price and tax rate stay positive.
            refundItems.Add(new InvoiceItem
            {
                ProductId = l.ProductId,
                SkuSnapshot = l.Sku ?? "",
                NameSnapshot = l.Name ?? "",
                Quantity = -l.Quantity,
                UnitPrice = l.UnitPrice,
                TaxRate = l.TaxRate,
                LineTotal = -lineGross,
            });
        }

        // All totals are negative and subtotal is gross minus tax: gross 10.50 with tax 1.37 gives
        // Subtotal -9.13, TaxTotal -1.37, and GrandTotal and PaidAmount -10.50. The number is the
        // RET-LOC prefix plus the current UTC time to the second.
        var refundInv = new Invoice
        {
            InvoiceNo = $"RET-LOC-{DateTime.UtcNow:yyyyMMddHHmmss}",
            BranchId = branchId,
            CashierId = cashierId,
            IssuedAt = DateTime.UtcNow,
            Subtotal = -(grossTotal - taxTotal),
            TaxTotal = -taxTotal,
            GrandTotal = -grossTotal,
            PaidAmount = -grossTotal,
            Status = "refunded",
            PaymentMethod = refundMethod,
            Notes = reason,
        };

        // One payment row returns the whole gross amount through the chosen refund method.
        var refundPayments = new List<InvoicePayment>
        {
            new()
            {
                Method = refundMethod,
                Amount = -grossTotal,
                Notes = reason,
            },
        };

        // Invoice, items and payment are saved before any stock movement is written.
        var localId = await _invoices.CreateWithChildrenAsync(refundInv, refundItems, refundPayments);

        // حركة مخزون
        foreach (var l in lines)
        {
            // One return_in movement per line with the positive quantity puts the goods back into
            // the branch stock; only RefTable is set, no RefId.
            await _stock.RecordMovementAsync(new StockMovement
            {
                ProductId = l.ProductId,
                BranchId = branchId,
                MovementType = "return_in",
                QuantityChange = l.Quantity,
                UserId = cashierId,
                RefTable = "invoices",
                Notes = reason,
            });
        }

        // Unlike the stored items, the payload carries the caller's positive quantities.
        // original_invoice_id is 0 when only a local id is known.
        var payload = new Dictionary<string, object?>
        {
            ["original_invoice_id"] = originalInvoiceServerId ?? 0,
            ["items"] = lines.Select(l => new { product_id = l.ProductId, quantity = l.Quantity }),
            ["refund_method"] = refundMethod,
            ["reason"] = reason,
        };

        // When the server id is null or 0, the first check guarantees a local id, so the map
        // points original_invoice_id at that local invoice; otherwise no map is built and the
        // server id alone identifies it.
        var localRefs = originalInvoiceServerId is null or 0
            ? new Dictionary<string, (string, Guid)>
            {
                ["original_invoice_id"] = ("invoice", originalInvoiceLocalId!.Value),
            }
            : null;

        var jsonPayload = BuildPayload(payload, localRefs);

        await _outbox.EnqueueAsync(
            entity: "invoice",
            op: "refund",
            payloadJson: jsonPayload,
            localEntityId: localId);

        FlushSoon();
        return localId;
    }

    /// <summary>تسجيل دفعة من عميل (يُخصم من الرصيد).</summary>
    public async Task<Guid> RecordCustomerPaymentAsync(
        long? customerServerId,
        Guid? customerLocalId,
        decimal amount,
        string method = "cash",
        long? invoiceServerId = null,
        string? reference = null,
        string? notes = null)
    {
        // Same identification rule as for refunds; the amount must be strictly positive, so 0 or a
        // negative value is rejected before any write.
        if ((customerServerId ?? 0) == 0 && customerLocalId is null)
            throw new ArgumentException("مطلوب معرف العميل");
        if (amount <= 0) throw new ArgumentException("المبلغ غير صحيح");

        var conn = await _db.ConnectionAsync();

        // يُخصم الرصيد المحلي عند الدفع.
        var payment = new InvoicePayment
        {
            InvoiceLocalId = Guid.Empty,
            Method = method,
            Amount = amount,
            Reference = reference,
            Notes = notes,
        };
        // The payment row is inserted first so its LocalId is available for the outbox entry and
        // the return value.
        await conn.InsertAsync(payment);

        Customer? cust = null;
        // The server id is preferred; a null server id compares false against 0, so the lookup
        // falls through to the local id. If neither finds a row, no balance changes, but the
        // payment is still stored and queued.
        if (customerServerId > 0)
            cust = await conn.Table<Customer>().Where(c => c.ServerId == customerServerId).FirstOrDefaultAsync();
        else if (customerLocalId is not null)
            cust = await conn.FindAsync<Customer>(customerLocalId.Value);

        if (cust is not null)
        {
            // The local balance drops by the amount, e.g. 300 − 120 = 180, and the row is marked
            // Queued with a fresh LocalUpdatedAt.
            cust.CurrentBalance -= amount;
            cust.LocalUpdatedAt = DateTime.UtcNow;
            cust.SyncStatus = SyncStatus.Queued;
            await conn.UpdateAsync(cust);
        }

        // A dictionary is used so BuildPayload can add _local_refs; customer_id is sent as 0 when
        // only a local id is known.
        var payload = new Dictionary<string, object?>
        {
            ["customer_id"] = customerServerId ?? 0,
            ["amount"] = amount,
            ["method"] = method,
            ["invoice_id"] = invoiceServerId,
            ["ref"] = reference,
            ["notes"] = notes,
        };

        // The local reference is built only when the server id is missing or zero, a case where
        // validation already ensured a local id exists.
        var localRefs = customerServerId is null or 0
            ? new Dictionary<string, (string, Guid)> { ["customer_id"] = ("customer", customerLocalId!.Value) }
            : null;

        var jsonPayload = BuildPayload(payload, localRefs);

        await _outbox.EnqueueAsync(
            entity: "customer_payment",
            op: "create",
            payloadJson: jsonPayload,
            localEntityId: payment.LocalId);

        FlushSoon();
        return payment.LocalId;
    }

    /// <summary>تسديد مورد — يُنقص الرصيد.</summary>
    public async Task<Guid> RecordSupplierPaymentAsync(
        long supplierServerId,
        decimal amount,
        string method = "cash",
        long? poServerId = null,
        string? reference = null,
        string? notes = null)
    {
        // Suppliers are identified only by server id, with no local-reference path, so the id must
        // be positive.
        if (supplierServerId <= 0) throw new ArgumentException("مطلوب معرف المورد");
        if (amount <= 0) throw new ArgumentException("المبلغ غير صحيح");

        var conn = await _db.ConnectionAsync();
        var payment = new SupplierPayment
        {
            SupplierId = supplierServerId,
            PoId = poServerId,
            Method = method,
            Amount = amount,
            Reference = reference,
            Notes = notes,
        };
        await conn.InsertAsync(payment);

        // If no local supplier has this server id, the payment is still stored and queued but no
        // local balance is reduced.
        var supp = await conn.Table<Supplier>().Where(s => s.ServerId == supplierServerId).FirstOrDefaultAsync();
        if (supp is not null)
        {
            supp.CurrentBalance -= amount;
            supp.LocalUpdatedAt = DateTime.UtcNow;
            supp.SyncStatus = SyncStatus.Queued;
            await conn.UpdateAsync(supp);
        }

        // Null po_id, reference and notes are omitted from the JSON by the shared options.
        var payload = new
        {
            supplier_id = supplierServerId,
            po_id = poServerId,
            method = method,
            amount = amount,
            reference,
            notes,
        };

        await _outbox.EnqueueAsync(
            entity: "supplier_payment",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: payment.LocalId);

        FlushSoon();
        return payment.LocalId;
    }

    /// <summary>أنشئ أمر شراء (PO) جديد.</summary>
    public async Task<Guid> RecordPurchaseOrderAsync(
        PurchaseOrder po,
        IEnumerable<PurchaseOrderItem> items)
    {
        var itemsList = items.ToList();
        // A positive supplier id and at least one item are both required.
        if (po.SupplierId <= 0 || itemsList.Count == 0)
            throw new ArgumentException("المورد والأصناف مطلوبة");

        // إعادة حساب الإجماليات
        decimal subtotal = 0, taxTotal = 0;
        // Totals are recomputed from the items, overwriting whatever the caller set. Each line is
        // quantity times unit cost rounded to two decimals and treated as net, e.g. 3 × 4.333 =
        // 12.999 becomes 13.00. Tax comes from the first element of AddToNet's result.
        foreach (var it in itemsList)
        {
            var line = Math.Round(it.Quantity * it.UnitCost, 2);
            var (tax, _) = Welnovik.Core.Helpers.TaxCalculator.AddToNet(line, it.TaxRate);
            it.LineTotal = line;
            subtotal += line;
            taxTotal += tax;
        }
        // Grand total is the net subtotal plus the summed line taxes.
        po.Subtotal = subtotal;
        po.TaxTotal = taxTotal;
        po.GrandTotal = subtotal + taxTotal;
        // A local PO number is generated only when the caller supplied none.
        if (string.IsNullOrEmpty(po.PoNo))
            po.PoNo = $"PO-LOC-{DateTime.UtcNow:yyyyMMddHHmmss}";

        var localId = await _purchases.CreateWithItemsAsync(po, itemsList);

        // The payload sends per-line cost and tax rate but none of the totals computed above.
        var payload = new
        {
            supplier_id = po.SupplierId,
            branch_id = po.BranchId,
            expected_at = po.ExpectedAt?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            notes = po.Notes,
            items = itemsList.Select(it => new
            {
                product_id = it.ProductId,
                quantity = it.Quantity,
                unit_cost = it.UnitCost,
                tax_rate = it.TaxRate,
            }),
        };

        await _outbox.EnqueueAsync(
            entity: "purchase_order",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: localId);

        FlushSoon();
        return localId;
    }

    /// <summary>استلام جزئي أو كلي لأمر شراء.</summary>
    public async Task RecordPurchaseReceiveAsync(
        long poServerId,
        IReadOnlyList<PoReceiveLine> lines,
        long branchId,
        long? userId)
    {
        // Receipts can only be recorded against a purchase order the server already knows, and at
        // least one line is required.
        if (poServerId <= 0) throw new ArgumentException("مطلوب معرف أمر الشراء (server id)");
        if (lines.Count == 0) throw new ArgumentException("لا توجد كميات للاستلام");

        var conn = await _db.ConnectionAsync();
        // The local copy of the purchase order may be missing; the receipt still proceeds, and
        // only the status update below is skipped.
        var localPo = await conn.Table<PurchaseOrder>().Where(p => p.ServerId == poServerId).FirstOrDefaultAsync();

        foreach (var l in lines)
        {
            // Lines with zero or negative quantities are skipped here and are also filtered out of
            // the payload.
            if (l.QtyReceived <= 0) continue;

            // The item is matched by server id; if no local item matches, the stock movement is
            // still recorded.
            var item = await conn.Table<PurchaseOrderItem>().Where(i => i.ServerId == l.PoItemServerId).FirstOrDefaultAsync();
            if (item is not null)
            {
                item.ReceivedQty += l.QtyReceived;
                await conn.UpdateAsync(item);
            }

            // Each received line adds a positive purchase_in movement that references the purchase
            // order's server id.
            await _stock.RecordMovementAsync(new StockMovement
            {
                ProductId = l.ProductId,
                BranchId = branchId,
                MovementType = "purchase_in",
                QuantityChange = l.QtyReceived,
                RefTable = "purchase_orders",
                RefId = poServerId,
                UserId = userId,
            });
        }

        if (localPo is not null)
        {
            // Status compares totals over all items after this receipt: ordered 10 and 5, received
            // 10 and 2, gives 12 < 15, so "partial"; reaching 15 gives "received". The comparison
            // is on totals, not line by line.
            var items = await _purchases.ItemsAsync(localPo.LocalId);
            localPo.DeliveryStatus = items.Sum(i => i.ReceivedQty) >= items.Sum(i => i.Quantity)
                ? "received" : "partial";
            localPo.LocalUpdatedAt = DateTime.UtcNow;
            localPo.SyncStatus = SyncStatus.Queued;
            await conn.UpdateAsync(localPo);
        }

        var payload = new
        {
            po_id = poServerId,
            lines = lines.Where(l => l.QtyReceived > 0).Select(l => new
            {
                po_item_id = l.PoItemServerId,
                qty_received = l.QtyReceived,
            }),
        };

        // There is no local entity id because a receipt has no local row of its own.
        await _outbox.EnqueueAsync(
            entity: "purchase_order",
            op: "receive",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: null);

        FlushSoon();
    }

    /// <summary>تسوية مخزون (Stocktake).</summary>
    public async Task RecordStockAdjustmentAsync(
        long branchId,
        IReadOnlyList<StockCountLine> items,
        string? reason,
        long? userId)
    {
        // Branch, at least one line and non-negative counts are all checked before any movement is
        // written.
        if (branchId <= 0) throw new ArgumentException("الفرع مطلوب");
        if (items.Count == 0) throw new ArgumentException("اختر صنف واحد على الأقل");
        if (items.Any(i => i.ActualQuantity < 0))
            throw new ArgumentException("الكمية الفعلية لا يمكن أن تكون سالبة");

        foreach (var it in items)
        {
            // The movement is the counted quantity minus the current one: system 12 and counted 9
            // gives −3, counted 15 gives +3, and equal counts are skipped.
            var current = await _stock.CurrentQtyAsync(it.ProductId, branchId);
            var diff = it.ActualQuantity - current;
            if (diff == 0) continue;

            await _stock.RecordMovementAsync(new StockMovement
            {
                ProductId = it.ProductId,
                BranchId = branchId,
                MovementType = "adjustment",
                QuantityChange = diff,
                RefTable = "manual",
                UserId = userId,
                Notes = reason ?? "Stocktake adjustment",
            });
        }

        // The payload carries the counted quantities for every line, including unchanged ones, not
        // the differences written locally.
        var payload = new
        {
            branch_id = branchId,
            items = items.Select(i => new { product_id = i.ProductId, quantity = i.ActualQuantity }),
            reason,
        };

        await _outbox.EnqueueAsync(
            entity: "stock_adjustment",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts));

        FlushSoon();
    }

    /// <summary>نقل مخزون بين فروع.</summary>
    public async Task RecordStockTransferAsync(
        long fromBranchId,
        long toBranchId,
        IReadOnlyList<TransferLine> items,
        string? notes,
        long? userId)
    {
        // Both branches must be positive and different.
        if (fromBranchId <= 0 || toBranchId <= 0 || fromBranchId == toBranchId)
            throw new ArgumentException("فرع المصدر والوجهة مطلوبان ومختلفان");
        if (items.Count == 0) throw new ArgumentException("اختر صنف واحد على الأقل");

        // Every line is checked before any movement, so one non-positive or short line aborts the
        // whole transfer with nothing written. Each line is compared with the source quantity on
        // its own.
        foreach (var it in items)
        {
            if (it.Quantity <= 0) throw new ArgumentException("بيانات الصنف غير صحيحة");
            var cur = await _stock.CurrentQtyAsync(it.ProductId, fromBranchId);
            if (cur < it.Quantity)
                throw new InvalidOperationException($"الصنف {it.ProductId}: المتاح {cur:0.##} والمطلوب {it.Quantity:0.##}");
        }

        // حركتا transfer-out/transfer-in
        foreach (var it in items)
        {
            // Each line writes a negative transfer_out at the source and a matching positive
            // transfer_in at the destination, so the product's total across branches is unchanged.
            await _stock.RecordMovementAsync(new StockMovement
            {
                ProductId = it.ProductId,
                BranchId = fromBranchId,
                MovementType = "transfer_out",
                QuantityChange = -it.Quantity,
                RefTable = "stock_transfers",
                UserId = userId,
                Notes = notes,
            });
            await _stock.RecordMovementAsync(new StockMovement
            {
                ProductId = it.ProductId,
                BranchId = toBranchId,
                MovementType = "transfer_in",
                QuantityChange = it.Quantity,
                RefTable = "stock_transfers",
                UserId = userId,
                Notes = notes,
            });
        }

        var payload = new
        {
            from_branch_id = fromBranchId,
            to_branch_id = toBranchId,
            items = items.Select(i => new { product_id = i.ProductId, quantity = i.Quantity }),
            notes,
        };

        await _outbox.EnqueueAsync(
            entity: "stock_transfer",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts));

        FlushSoon();
    }

    /// <summary>تسجيل دخول عضو في القاعة.</summary>
    public async Task<Guid> RecordAttendanceCheckInAsync(
        AttendanceEntry entry,
        string? notes = null,
        bool force = false)
    {
        // The member id must be positive. notes and force go only into the server payload, not
        // into the local check-in.
        if (entry.MemberId <= 0) throw new ArgumentException("مطلوب معرف العضو");

        await _attendance.CheckInAsync(entry);

        var payload = new
        {
            member_id = entry.MemberId,
            notes,
            force,
        };

        // entry.LocalId is read after CheckInAsync has stored the entry.
        await _outbox.EnqueueAsync(
            entity: "attendance",
            op: "check_in",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: entry.LocalId);

        FlushSoon();
        return entry.LocalId;
    }

    /// <summary>إنشاء عميل جديد (local-first مع طابور).</summary>
    public async Task<Guid> RecordCustomerCreateAsync(Customer customer)
    {
        var conn = await _db.ConnectionAsync();
        // New customers are inserted as Pending, whereas the balance updates above mark existing
        // rows Queued.
        customer.SyncStatus = SyncStatus.Pending;
        await conn.InsertAsync(customer);

        // The customer's own fields are sent without any id; null fields are dropped.
        var payload = new
        {
            name = customer.Name,
            phone = customer.Phone,
            phone_alt = customer.PhoneAlt,
            email = customer.Email,
            address = customer.Address,
            tier = customer.Tier,
            tax_no = customer.TaxNo,
            credit_limit = customer.CreditLimit,
            notes = customer.Notes,
        };

        await _outbox.EnqueueAsync(
            entity: "customer",
            op: "create",
            payloadJson: JsonSerializer.Serialize(payload, JsonOpts),
            localEntityId: customer.LocalId);

        FlushSoon();
        return customer.LocalId;
    }

    /// <summary>تشغيل معالج الطابور فوراً في الخلفية (best-effort).</summary>
    private void FlushSoon()
    {
        // While the orchestrator is not running nothing is started, and the queued entry waits for
        // a later flush.
        if (!_sync.IsRunning) return;
        // The task is discarded, so the recording method returns without waiting, and errors from
        // this flush do not reach its caller.
        _ = Task.Run(() => _processor.FlushOnceAsync());
    }
}

/// <summary>سطر نقل مخزون بين فرعين.</summary>
public sealed record TransferLine(long ProductId, decimal Quantity);
