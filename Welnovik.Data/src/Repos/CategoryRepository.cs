/*
 * Adds to RepositoryBase a query for active categories in ascending SortOrder. Categories with
 * equal SortOrder come back in no defined order.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class CategoryRepository : RepositoryBase<Category>
{
    public CategoryRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Category>> ActiveAsync()
        => await (await Db.ConnectionAsync())
            .Table<Category>()
            .Where(c => c.IsActive)
            .OrderBy(c => c.SortOrder)
            .ToListAsync();
}
