/*
 * Stores purchase orders and their items. CreateWithItemsAsync writes an order and its items
 * together, stamping each item's PoLocalId with the order's LocalId, which ItemsAsync then filters
 * on.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class PurchaseRepository : RepositoryBase<PurchaseOrder>
{
    public PurchaseRepository(SqliteLocalDb db) : base(db) { }

    public async Task<Guid> CreateWithItemsAsync(PurchaseOrder po, IEnumerable<PurchaseOrderItem> items)
    {
        var c = await Db.ConnectionAsync();
        // If any insert throws, the whole transaction rolls back, so no order is stored without
        // its items; the order is marked Local with a fresh LocalUpdatedAt.
        await c.RunInTransactionAsync(tx =>
        {
            po.LocalUpdatedAt = DateTime.UtcNow;
            po.SyncStatus = SyncStatus.Local;
            tx.Insert(po);
            foreach (var it in items)
            {
                it.PoLocalId = po.LocalId;
                tx.Insert(it);
            }
        });
        return po.LocalId;
    }

    public async Task<List<PurchaseOrderItem>> ItemsAsync(Guid poLocalId)
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<PurchaseOrderItem>().Where(it => it.PoLocalId == poLocalId).ToListAsync();
    }

    public async Task<List<PurchaseOrder>> OutstandingAsync()
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<PurchaseOrder>()
            .Where(po => po.PaymentStatus != "paid")
            .OrderByDescending(po => po.IssuedAt)
            .ToListAsync();
    }
}
