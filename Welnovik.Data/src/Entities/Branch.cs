/*
 * Maps the branches table of sync-tracked branch rows; IsWarehouse flags warehouses, and new
 * branches start active.
 */
using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>فرع المؤسسة أو مستودعها.</summary>
[Table("branches")]
public class Branch : SyncEntity
{
    public string Code { get; set; } = "";
    public string NameAr { get; set; } = "";
    public string? NameEn { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public bool IsWarehouse { get; set; }
    public bool IsActive { get; set; } = true;
}
