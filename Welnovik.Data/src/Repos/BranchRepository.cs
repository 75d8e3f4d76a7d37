/*
 * Lists active branches from the local database sorted by NameAr, on top of what RepositoryBase
 * provides.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class BranchRepository : RepositoryBase<Branch>
{
    public BranchRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Branch>> ActiveAsync()
        => await (await Db.ConnectionAsync())
            .Table<Branch>()
            .Where(b => b.IsActive)
            .OrderBy(b => b.NameAr)
            .ToListAsync();
}
