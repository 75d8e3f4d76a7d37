/*
 * Keeps a local queue of pending operations, each an OutboxEntry holding an entity name, an
 * operation and a JSON payload. Callers enqueue after local writes, read unsynced entries oldest
 * first, then mark each one synced, rejected or merely attempted. After success,
 * BackmapServerIdAsync writes the server id onto the matching local row, and ResolveServerIdAsync
 * reads it back. SyncedAt, NeedsAttention, AttemptCount and LastError are the entry state these
 * methods share.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// قائمة الانتظار: كل كتابة محلية تُسجَّل هنا، ويقرأ محرك المزامنة ما عليه
/// إرساله إلى الخادم بترتيب تصاعدي بتاريخ الإنشاء.
/// </summary>
public sealed class OutboxRepository
{
    private readonly SqliteLocalDb _db;
    public OutboxRepository(SqliteLocalDb db) => _db = db;

    public async Task<Guid> EnqueueAsync(string entity, string op, string payloadJson, Guid? localEntityId = null)
    {
        var c = await _db.ConnectionAsync();
        var entry = new OutboxEntry
        {
            Entity = entity,
            Op = op,
            PayloadJson = payloadJson,
            LocalEntityId = localEntityId,
        };
        await c.InsertAsync(entry);
        // Returns the ClientOpId the inserted entry carries; the Mark methods later use it to find
        // the entry again.
        return entry.ClientOpId;
    }

    public async Task<List<OutboxEntry>> PendingBatchAsync(int limit = 50)
    {
        var c = await _db.ConnectionAsync();
        // Filters only on SyncedAt, so entries flagged NeedsAttention still come back in each
        // batch alongside fresh ones.
        return await c.Table<OutboxEntry>()
            .Where(o => o.SyncedAt == null)
            .OrderBy(o => o.CreatedAt)
            .Take(limit)
            .ToListAsync();
    }

    public async Task MarkSyncedAsync(Guid clientOpId, long? serverId)
    {
        var c = await _db.ConnectionAsync();
        var e = await c.FindAsync<OutboxEntry>(clientOpId);
        // An unknown clientOpId is ignored silently, and the same holds in the other Mark methods.
        if (e is null) return;
        e.SyncedAt = DateTime.UtcNow;
        e.ServerId = serverId;
        // Clears any earlier rejection flag, so a retried entry that finally succeeds drops out of
        // the needs-attention count.
        e.NeedsAttention = false;
        await c.UpdateAsync(e);
    }

    public async Task MarkRejectedAsync(Guid clientOpId, string serverError)
    {
        var c = await _db.ConnectionAsync();
        var e = await c.FindAsync<OutboxEntry>(clientOpId);
        if (e is null) return;
        e.AttemptCount++;
        e.LastAttemptAt = DateTime.UtcNow;
        // A blank or whitespace server message is replaced by a fixed Arabic text, so LastError is
        // never empty after a rejection.
        e.LastError = string.IsNullOrWhiteSpace(serverError) ? "رفض الخادم العملية" : serverError;
        e.NeedsAttention = true;
        await c.UpdateAsync(e);
    }

    public async Task<int> CountNeedsAttentionAsync()
    {
        var c = await _db.ConnectionAsync();
        // Counts only entries that are still unsynced and flagged; synced entries are excluded
        // even if they were flagged earlier.
        return await c.Table<OutboxEntry>().Where(o => o.SyncedAt == null && o.NeedsAttention).CountAsync();
    }

    public async Task<List<OutboxEntry>> NeedsAttentionAsync(int limit = 50)
    {
        var c = await _db.ConnectionAsync();
        return await c.Table<OutboxEntry>()
            .Where(o => o.SyncedAt == null && o.NeedsAttention)
            .OrderBy(o => o.CreatedAt)
            .Take(limit)
            .ToListAsync();
    }

    /// <summary>
    /// Unlike MarkRejectedAsync, this records the failure but leaves NeedsAttention as it was, so a
    /// transient error does not flag the entry.
    /// </summary>
    public async Task MarkAttemptedAsync(Guid clientOpId, string lastError)
    {
        var c = await _db.ConnectionAsync();
        var e = await c.FindAsync<OutboxEntry>(clientOpId);
        if (e is null) return;
        e.AttemptCount++;
        e.LastAttemptAt = DateTime.UtcNow;
        e.LastError = lastError;
        await c.UpdateAsync(e);
    }

    public async Task<int> CountPendingAsync()
    {
        var c = await _db.ConnectionAsync();
        return await c.Table<OutboxEntry>().Where(o => o.SyncedAt == null).CountAsync();
    }

    /// <summary>يُترجم معرّف الصف المحلي إلى معرّف الخادم إن وُجد.</summary>
    public async Task<long?> ResolveServerIdAsync(string entity, Guid localId)
    {
        var c = await _db.ConnectionAsync();
        // Returns null for an unknown entity name, for a missing local row, and for a row that has
        // no ServerId yet.
        return entity switch
        {
            "invoice" => (await c.FindAsync<Invoice>(localId))?.ServerId,
            "customer" => (await c.FindAsync<Customer>(localId))?.ServerId,
            "supplier" => (await c.FindAsync<Supplier>(localId))?.ServerId,
            "purchase_order" => (await c.FindAsync<PurchaseOrder>(localId))?.ServerId,
            "customer_payment" => (await c.FindAsync<InvoicePayment>(localId))?.ServerId,
            "supplier_payment" => (await c.FindAsync<SupplierPayment>(localId))?.ServerId,
            "attendance" => (await c.FindAsync<AttendanceEntry>(localId))?.ServerId,
            _ => null,
        };
    }

    /// <summary>يكتب معرّف الخادم على الصف المحلي، ويعلّم الفواتير والعملاء والموردين
    /// وأوامر الشراء متزامنة.</summary>
    public async Task BackmapServerIdAsync(string entity, Guid localId, long serverId)
    {
        var c = await _db.ConnectionAsync();
        // Only invoices, customers, suppliers and purchase orders are also set to Synced; payments
        // and attendance rows get just the ServerId, and unknown entity names change nothing.
        switch (entity)
        {
            case "invoice":
                var inv = await c.FindAsync<Invoice>(localId);
                if (inv is null) return;
                inv.ServerId = serverId;
                inv.SyncStatus = SyncStatus.Synced;
                await c.UpdateAsync(inv);
                break;
            case "customer":
                var cust = await c.FindAsync<Customer>(localId);
                if (cust is null) return;
                cust.ServerId = serverId;
                cust.SyncStatus = SyncStatus.Synced;
                await c.UpdateAsync(cust);
                break;
            case "supplier":
                var sup = await c.FindAsync<Supplier>(localId);
                if (sup is null) return;
                sup.ServerId = serverId;
                sup.SyncStatus = SyncStatus.Synced;
                await c.UpdateAsync(sup);
                break;
            case "purchase_order":
                var po = await c.FindAsync<PurchaseOrder>(localId);
                if (po is null) return;
                po.ServerId = serverId;
                po.SyncStatus = SyncStatus.Synced;
                await c.UpdateAsync(po);
                break;
            case "customer_payment":
                var ip = await c.FindAsync<InvoicePayment>(localId);
                if (ip is null) return;
                ip.ServerId = serverId;
                await c.UpdateAsync(ip);
                break;
            case "supplier_payment":
                var sp = await c.FindAsync<SupplierPayment>(localId);
                if (sp is null) return;
                sp.ServerId = serverId;
                await c.UpdateAsync(sp);
                break;
            case "attendance":
                var ae = await c.FindAsync<AttendanceEntry>(localId);
                if (ae is null) return;
                ae.ServerId = serverId;
                await c.UpdateAsync(ae);
                break;
        }
    }
}
