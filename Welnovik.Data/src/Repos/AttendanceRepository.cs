/*
 * Saves attendance entries locally, updates the matching member's visit fields, and lists one
 * day's entries newest first.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class AttendanceRepository
{
    private readonly SqliteLocalDb _db;
    public AttendanceRepository(SqliteLocalDb db) => _db = db;

    /// <summary>
    /// يسجّل حضوراً محلياً + يحدّث العداد على العضو.
    /// </summary>
    public async Task<Guid> CheckInAsync(AttendanceEntry entry)
    {
        var conn = await _db.ConnectionAsync();
        // The entry is saved first. If no member has a ServerId equal to entry.MemberId, nothing
        // else changes and the LocalId is still returned.
        await conn.InsertAsync(entry);

        var member = await conn.Table<Member>()
            .Where(m => m.ServerId == entry.MemberId).FirstOrDefaultAsync();
        if (member is not null)
        {
            member.LastVisitAt = DateTime.UtcNow;
            member.AttendanceCount += 1;
            member.LocalUpdatedAt = DateTime.UtcNow;
            await conn.UpdateAsync(member);
        }
        return entry.LocalId;
    }

    public async Task<List<AttendanceEntry>> ForDateAsync(DateTime date)
    {
        var conn = await _db.ConnectionAsync();
        // The time part is dropped, so any time on a day selects entries from that midnight up to,
        // but not including, the next one.
        var start = date.Date;
        var end = start.AddDays(1);
        return await conn.Table<AttendanceEntry>()
            .Where(a => a.EnteredAt >= start && a.EnteredAt < end)
            .OrderByDescending(a => a.EnteredAt)
            .ToListAsync();
    }
}
