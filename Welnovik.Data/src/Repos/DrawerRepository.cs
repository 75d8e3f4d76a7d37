/*
 * Runs cashier drawer sessions: opening one, recording cash movements against it, and closing it
 * with an expected amount and variance derived from those movements.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class DrawerRepository : RepositoryBase<DrawerSession>
{
    public DrawerRepository(SqliteLocalDb db) : base(db) { }

    public async Task<DrawerSession?> CurrentForCashierAsync(long cashierId, long branchId)
    {
        var all = await (await Db.ConnectionAsync())
            .Table<DrawerSession>()
            .Where(s => s.CashierId == cashierId && s.ClosedAt == null)
            .ToListAsync();

        // لا ينبغي وجود يومية مفتوحة إلا واحدة لكل كاشير، لكن إن صار — نفضّل الحالية
        if (all.Count <= 1) return all.FirstOrDefault();
        // Sessions at the requested branch sort first, but only when branchId is positive, and
        // then the newest OpenedAt wins. With open sessions at branch 3 and branch 5 and branchId
        // 3, the branch 3 session is returned; with branchId 0, the newest session is returned.
        return all.OrderByDescending(s => branchId > 0 && s.BranchId == branchId)
                  .ThenByDescending(s => s.OpenedAt)
                  .First();
    }

    public async Task<Guid> OpenAsync(long cashierId, long branchId, decimal openingAmount)
    {
        // The lookup filters on cashier only, so an open session at any branch blocks opening
        // another.
        var existing = await CurrentForCashierAsync(cashierId, branchId);
        if (existing is not null)
            throw new InvalidOperationException("درج مفتوح بالفعل لهذا الكاشير");

        var session = new DrawerSession
        {
            CashierId = cashierId,
            BranchId = branchId,
            OpeningAmount = openingAmount,
            OpenedAt = DateTime.UtcNow,
        };
        await InsertAsync(session);
        return session.LocalId;
    }

    public async Task<DrawerSession?> CloseAsync(Guid localId, decimal actualAmount, string? notes = null)
    {
        var conn = await Db.ConnectionAsync();
        var session = await conn.FindAsync<DrawerSession>(localId);
        if (session is null) return null;
        if (session.ClosedAt.HasValue) return session; // مغلقة بالفعل

        // Example: an opening amount of 100, sales of 250 and a refund of 30 give an expected
        // amount of 320. Counting 310 then records a variance of -10.
        var expected = await ExpectedAmountAsync(localId);
        session.ExpectedAmount = expected;
        session.ActualAmount = actualAmount;
        session.Variance = actualAmount - expected;
        session.ClosedAt = DateTime.UtcNow;
        session.Notes = notes;
        session.LocalUpdatedAt = DateTime.UtcNow;
        // The status goes back to Local, so ConflictResolver no longer treats the row as synced,
        // and an incoming server change goes through the conflict strategy.
        session.SyncStatus = SyncStatus.Local;

        await conn.UpdateAsync(session);
        return session;
    }

    public async Task RecordMovementAsync(DrawerMovement movement)
    {
        await (await Db.ConnectionAsync()).InsertAsync(movement);
    }

    public async Task<decimal> ExpectedAmountAsync(Guid sessionLocalId)
    {
        var conn = await Db.ConnectionAsync();
        var session = await conn.FindAsync<DrawerSession>(sessionLocalId);
        if (session is null) return 0m;

        var movements = await conn.Table<DrawerMovement>()
            .Where(m => m.SessionLocalId == sessionLocalId).ToListAsync();

        // Kinds are compared as exact strings in memory, and a movement with any other Kind
        // affects neither total.
        var inflow = movements.Where(m => m.Kind == "sale" || m.Kind == "cash_in").Sum(m => m.Amount);
        var outflow = movements.Where(m => m.Kind == "refund" || m.Kind == "expense" || m.Kind == "cash_out")
                              .Sum(m => m.Amount);

        return session.OpeningAmount + inflow - outflow;
    }
}
