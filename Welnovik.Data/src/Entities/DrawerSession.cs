using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>
/// وردية أمين الصندوق: رصيد الافتتاح عند الفتح، والمبالغ المتوقعة والفعلية والفرق
/// عند الإغلاق.
/// </summary>
[Table("drawer_sessions")]
public class DrawerSession : SyncEntity
{
    public long BranchId { get; set; }
    public long CashierId { get; set; }
    public decimal OpeningAmount { get; set; }
    /// <summary>
    /// These three values are null while the shift is open and are filled only when it closes,
    /// together with ClosedAt.
    /// </summary>
    public decimal? ExpectedAmount { get; set; }
    public decimal? ActualAmount { get; set; }
    public decimal? Variance { get; set; }
    public DateTime OpenedAt { get; set; } = DateTime.UtcNow;
    public DateTime? ClosedAt { get; set; }
    public long? ClosedBy { get; set; }
    public string? Notes { get; set; }
}
