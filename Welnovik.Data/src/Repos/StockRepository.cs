/*
 * Records stock movements and keeps one ProductStock row per product and branch.
 * RecordMovementAsync applies the movement's signed QuantityChange to that row inside a
 * transaction, then stores the resulting balance on the movement itself, so the ledger and the
 * running quantity change together or not at all.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// حركات المخزون: كل حركة تُسجَّل صفاً (QuantityChange و BalanceAfter) ويُحدَّث
/// معها رصيد المنتج في الفرع.
/// </summary>
public sealed class StockRepository
{
    private readonly SqliteLocalDb _db;
    public StockRepository(SqliteLocalDb db) => _db = db;

    /// <summary>يطبّق الحركة ويحدث رصيد المنتج في الفرع في معاملة واحدة.</summary>
    public async Task RecordMovementAsync(StockMovement movement)
    {
        var c = await _db.ConnectionAsync();
        await c.RunInTransactionAsync(tx =>
        {
            var stock = tx.Table<ProductStock>()
                .Where(s => s.ProductId == movement.ProductId && s.BranchId == movement.BranchId)
                .FirstOrDefault();
            // With no row yet, the quantity starts at the change itself, e.g. a change of -3
            // starts it at -3.
            if (stock is null)
            {
                stock = new ProductStock { ProductId = movement.ProductId, BranchId = movement.BranchId, Quantity = movement.QuantityChange };
                tx.Insert(stock);
            }
            else
            {
                stock.Quantity += movement.QuantityChange;
                stock.UpdatedAt = DateTime.UtcNow;
                tx.Update(stock);
            }
            // Set after the update, e.g. a stock of 10 and a change of -4 record BalanceAfter 6.
            movement.BalanceAfter = stock.Quantity;
            tx.Insert(movement);
        });
    }

    public async Task<decimal> CurrentQtyAsync(long productId, long branchId)
    {
        var c = await _db.ConnectionAsync();
        var s = await c.Table<ProductStock>()
            .Where(x => x.ProductId == productId && x.BranchId == branchId)
            .FirstOrDefaultAsync();
        // A product never moved in this branch reports 0.
        return s?.Quantity ?? 0m;
    }

    public async Task<List<StockMovement>> RecentForProductAsync(long productId, int limit = 50)
    {
        var c = await _db.ConnectionAsync();
        return await c.Table<StockMovement>()
            .Where(m => m.ProductId == productId)
            .OrderByDescending(m => m.CreatedAt)
            .Take(limit)
            .ToListAsync();
    }
}
