/*
 * Stores journal entries with their lines after checking that debits and credits balance, and
 * reads an entry's lines or the most recent entries by EntryDate.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// قيود اليومية كيان مختلف — entry/lines ليسا RootEntity
/// لأنهما immutable (لا تحديث، تصحيح فقط بقيد عكسي).
/// </summary>
public sealed class JournalRepository : RepositoryBase<JournalEntry>
{
    public JournalRepository(SqliteLocalDb db) : base(db) { }

    /// <summary>
    /// يضع قيداً جديداً مع بنود متوازنة. يرمي إذا Dr ≠ Cr (يحافظ على توازن الدفتر).
    /// </summary>
    public async Task<Guid> CreateBalancedAsync(JournalEntry entry, IEnumerable<JournalLine> lines)
    {
        var linesList = lines.ToList();
        var totalDr = linesList.Sum(l => l.Debit);
        var totalCr = linesList.Sum(l => l.Credit);
        // The tolerance is 0.01: Dr 100.00 against Cr 100.01 passes, while Cr 100.02 throws. The
        // check runs before any database access, so a rejected entry writes nothing. An empty line
        // list totals 0 and passes.
        if (Math.Abs(totalDr - totalCr) > 0.01m)
            throw new InvalidOperationException($"Unbalanced journal entry: Dr {totalDr} ≠ Cr {totalCr}");

        // The computed totals overwrite whatever the caller set on the entry.
        entry.TotalDebit = totalDr;
        entry.TotalCredit = totalCr;
        entry.LocalUpdatedAt = DateTime.UtcNow;
        entry.SyncStatus = SyncStatus.Local;

        await (await Db.ConnectionAsync()).RunInTransactionAsync(tx =>
        {
            tx.Insert(entry);
            foreach (var line in linesList)
            {
                line.EntryLocalId = entry.LocalId;
                tx.Insert(line);
            }
        });

        return entry.LocalId;
    }

    public async Task<List<JournalLine>> LinesAsync(Guid entryLocalId)
        => await (await Db.ConnectionAsync())
            .Table<JournalLine>()
            .Where(l => l.EntryLocalId == entryLocalId)
            .ToListAsync();

    /// <summary>
    /// Entries are ordered by EntryDate alone, so entries sharing a date come back in no defined
    /// order.
    /// </summary>
    public async Task<List<JournalEntry>> RecentAsync(int limit = 50)
        => await (await Db.ConnectionAsync())
            .Table<JournalEntry>()
            .OrderByDescending(e => e.EntryDate)
            .Take(limit)
            .ToListAsync();
}
