/*
 * Reads active accounts from the local database, either all of them or only those of one Type,
 * with both lists sorted by Code.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class AccountRepository : RepositoryBase<Account>
{
    public AccountRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Account>> BalancesAsync()
        => await (await Db.ConnectionAsync())
            .Table<Account>()
            .Where(a => a.IsActive)
            .OrderBy(a => a.Code)
            .ToListAsync();

    /// <summary>
    /// Type must match exactly, so an unknown type returns an empty list.
    /// </summary>
    public async Task<List<Account>> ByTypeAsync(string type)
        => await (await Db.ConnectionAsync())
            .Table<Account>()
            .Where(a => a.IsActive && a.Type == type)
            .OrderBy(a => a.Code)
            .ToListAsync();
}
