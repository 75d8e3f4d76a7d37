using System.Globalization;
using SQLite;

namespace Welnovik.Data.Entities;

[Table("units")]
public class Unit : SyncEntity
{
    public string Code { get; set; } = "";
    public string NameAr { get; set; } = "";
    public string? Symbol { get; set; }
}

/// <summary>
/// A catalogue item. CategoryId, UnitId and SupplierId hold server ids, not LocalIds.
/// StockQuantity is a snapshot of the stock; per-branch balances live in product_stock.
/// </summary>
[Table("products")]
public class Product : SyncEntity
{
    public string Sku { get; set; } = "";
    [Indexed]
    public string? Barcode { get; set; }
    public string NameAr { get; set; } = "";
    public string? NameEn { get; set; }
    public long? CategoryId { get; set; }
    public long? UnitId { get; set; }
    public long? SupplierId { get; set; }
    public decimal CostPrice { get; set; }
    public decimal SalePrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public decimal MinPrice { get; set; }
    public decimal TaxRate { get; set; }
    public decimal MinStock { get; set; }
    public decimal StockQuantity { get; set; }
    public string? ImagePath { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsService { get; set; }

    // Display-only values for the inventory table; they are not stored.

    /// <summary>
    /// "out" when the quantity is 0 or below, "low" when it is at or under MinStock, else "ok".
    /// Services hold no stock and are always "ok".
    /// </summary>
    [Ignore]
    public string StockStatus =>
        IsService ? "ok"
        : StockQuantity <= 0 ? "out"
        : StockQuantity <= MinStock ? "low"
        : "ok";

    [Ignore]
    public string StockStatusLabel => StockStatus switch
    {
        "out" => "نفد",
        "low" => "منخفض",
        _ => "متوفر",
    };

    /// <summary>The minimum stock next to the level bar; empty for services.</summary>
    [Ignore]
    public string LevelText =>
        IsService ? "" : "الحد الأدنى " + MinStock.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>Profit as a percentage of the sale price, e.g. cost 8.50 and price 12 give "29.2%".</summary>
    [Ignore]
    public string MarginText =>
        SalePrice <= 0 ? "—"
        : ((SalePrice - CostPrice) / SalePrice * 100m).ToString("0.#", CultureInfo.InvariantCulture) + "%";

    /// <summary>
    /// Fill of the level bar, 0..1: a full bar is twice MinStock, so a product at its minimum shows
    /// half. With no MinStock any quantity above 0 is full.
    /// </summary>
    [Ignore]
    public double LevelRatio
    {
        get
        {
            if (StockQuantity <= 0) return 0;
            if (MinStock <= 0) return 1;
            return (double)Math.Min(1m, StockQuantity / (MinStock * 2m));
        }
    }
}

/// <summary>
/// The balance of one product in one branch. ProductId and BranchId are server ids, and the pair
/// is unique.
/// </summary>
[Table("product_stock")]
public class ProductStock
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed(Name = "ux_product_stock_product_branch", Order = 1, Unique = true)]
    public long ProductId { get; set; }
    [Indexed(Name = "ux_product_stock_product_branch", Order = 2, Unique = true)]
    public long BranchId { get; set; }
    public decimal Quantity { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// One change to a product's stock in a branch, with the balance it left behind.
/// </summary>
[Table("stock_movements")]
public class StockMovement
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public long ProductId { get; set; }
    public long BranchId { get; set; }
    public string MovementType { get; set; } = "";
    public decimal QuantityChange { get; set; }
    public decimal BalanceAfter { get; set; }
    public long? UserId { get; set; }

    // مرجع إلى السجل المصدر (فاتورة/أمر شراء/إلخ).
    public string? RefTable { get; set; }
    public long? RefId { get; set; }
    public string? Notes { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

[Table("suppliers")]
public class Supplier : SyncEntity
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public string? ContactName { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public string? TaxNo { get; set; }
    public decimal CurrentBalance { get; set; }
    public int PaymentTermsDays { get; set; }
    public bool IsActive { get; set; } = true;
}
