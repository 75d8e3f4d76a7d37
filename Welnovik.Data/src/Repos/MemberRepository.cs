/*
 * Searches active members by optional status and text, and lists active members whose ExpiresAt
 * falls on or before a cutoff.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class MemberRepository : RepositoryBase<Member>
{
    public MemberRepository(SqliteLocalDb db) : base(db) { }

    public async Task<List<Member>> SearchAsync(string? query, string? status = null, int limit = 100)
    {
        var q = (await Db.ConnectionAsync()).Table<Member>().Where(m => m.IsActive);
        if (!string.IsNullOrEmpty(status)) q = q.Where(m => m.Status == status);
        if (!string.IsNullOrWhiteSpace(query))
            q = q.Where(m => m.Name.Contains(query) || m.Code.Contains(query) || (m.Phone != null && m.Phone.Contains(query)));
        return await q.OrderBy(m => m.Name).Take(limit).ToListAsync();
    }

    /// <summary>أعضاء باشتراك ينتهي خلال N يوم.</summary>
    public async Task<List<Member>> ExpiringSoonAsync(int days = 7)
    {
        var conn = await Db.ConnectionAsync();
        // There is no lower bound. With days 7, the list holds every active member expiring within
        // a week of now in UTC and also those already expired, earliest first. Members with no
        // ExpiresAt are left out.
        var cutoff = DateTime.UtcNow.AddDays(days);
        return await conn.Table<Member>()
            .Where(m => m.IsActive && m.ExpiresAt != null && m.ExpiresAt <= cutoff)
            .OrderBy(m => m.ExpiresAt)
            .ToListAsync();
    }
}
