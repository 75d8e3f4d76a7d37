/*
 * Maps the chart of accounts, journal entries and journal lines to SQLite tables. Account and
 * JournalEntry inherit their sync fields from SyncEntity. JournalLine does not: it carries its own
 * Guid LocalId key and nullable ServerId, and it links to its entry through EntryLocalId and to an
 * account through the numeric AccountId.
 */
using SQLite;

namespace Welnovik.Data.Entities;

[Table("accounts")]
public class Account : SyncEntity
{
    [Indexed]
    public string Code { get; set; } = "";
    public string NameAr { get; set; } = "";
    public long? ParentId { get; set; }
    public string Type { get; set; } = "asset";
    public bool IsSystem { get; set; }
    public bool IsActive { get; set; } = true;
    public decimal Balance { get; set; }
}

[Table("journal_entries")]
public class JournalEntry : SyncEntity
{
    [Indexed]
    public string EntryNo { get; set; } = "";
    /// <summary>
    /// Defaults to the UTC calendar date at midnight, taken when the object is created.
    /// </summary>
    public DateTime EntryDate { get; set; } = DateTime.UtcNow.Date;
    public string Description { get; set; } = "";

    // مرجع إلى السجل المصدر (فاتورة/دفعة/إلخ).
    public string? RefTable { get; set; }
    public long? RefId { get; set; }

    public long CreatedBy { get; set; }
    public long? PostedBy { get; set; }
    public DateTime? PostedAt { get; set; }
    public string Status { get; set; } = "draft";
    public decimal TotalDebit { get; set; }
    public decimal TotalCredit { get; set; }
}

[Table("journal_lines")]
public class JournalLine
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    public long? ServerId { get; set; }
    [Indexed]
    public Guid EntryLocalId { get; set; }
    public long AccountId { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public string? Description { get; set; }
}
