/*
 * Searches active suppliers by a substring of Name or Code, ordered by Name and capped at limit. A
 * null or blank query returns the first limit suppliers.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class SupplierRepository : RepositoryBase<Supplier>
{
    public SupplierRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Supplier>> SearchAsync(string? query, int limit = 50)
    {
        var q = (await Db.ConnectionAsync()).Table<Supplier>().Where(s => s.IsActive);
        if (!string.IsNullOrWhiteSpace(query))
            q = q.Where(s => s.Name.Contains(query) || s.Code.Contains(query));
        return await q.OrderBy(s => s.Name).Take(limit).ToListAsync();
    }
}
