/*
 * Reads the single company settings row, which is stored under primary key 1.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class CompanySettingsRepository
{
    private readonly SqliteLocalDb _db;
    public CompanySettingsRepository(SqliteLocalDb db) => _db = db;

    /// <summary>
    /// FindAsync returns null when no row with key 1 exists yet, and DrawerEnabledAsync then
    /// reports false.
    /// </summary>
    public async Task<CompanySettingsEntity?> GetAsync()
        => await (await _db.ConnectionAsync()).FindAsync<CompanySettingsEntity>(1);

    /// <summary>يفحص إن كانت اليومية مفعّلة (لتجاهل إجبار فتحها).</summary>
    public async Task<bool> DrawerEnabledAsync()
        => (await GetAsync())?.DrawerEnabled ?? false;
}
