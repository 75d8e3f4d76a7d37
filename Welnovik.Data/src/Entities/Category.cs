/*
 * Maps the categories table; ParentId links a category to another category, and new categories
 * start active.
 */
using SQLite;

namespace Welnovik.Data.Entities;

[Table("categories")]
public class Category : SyncEntity
{
    public long? ParentId { get; set; }
    public string NameAr { get; set; } = "";
    public string? NameEn { get; set; }
    public string? ColorHex { get; set; }
    public string? Icon { get; set; }
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
}
