/*
 * Searches active customers by optional tier and text, and lists customers who owe money, largest
 * balance first.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class CustomerRepository : RepositoryBase<Customer>
{
    public CustomerRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Customer>> SearchAsync(string? query, string? tier = null, int limit = 50)
    {
        var q = (await Db.ConnectionAsync()).Table<Customer>().Where(c => c.IsActive);
        // An empty tier skips the tier filter, and a null, empty or whitespace-only query skips
        // the text filter. A blank search therefore returns the first limit active customers by
        // name.
        if (!string.IsNullOrEmpty(tier)) q = q.Where(c => c.Tier == tier);
        if (!string.IsNullOrWhiteSpace(query))
            q = q.Where(c => c.Name.Contains(query) || c.Code.Contains(query) || (c.Phone != null && c.Phone.Contains(query)));
        return await q.OrderBy(c => c.Name).Take(limit).ToListAsync();
    }

    /// <summary>عملاء لديهم رصيد مدين — لكشف الديون والمتابعة.</summary>
    public async Task<List<Customer>> WithDebtAsync()
        => await (await Db.ConnectionAsync())
            .Table<Customer>()
            .Where(c => c.IsActive && c.CurrentBalance > 0)
            .OrderByDescending(c => c.CurrentBalance)
            .ToListAsync();
}
