/*
 * Fills an empty local database with a fixed set of branches, categories, units, products with
 * their stock balances, customers, suppliers and one company settings row. SeedIfEmptyAsync gets
 * its connection from SqliteLocalDb, which opens the active tenant's file and creates its tables.
 * Each tenant file is therefore seeded on its own, the first time it holds no products. The
 * product count is the only check made before inserting. Seeded rows carry server ids and the
 * Synced status, and products and stock rows refer to categories and the main branch by those
 * server ids, not by local keys.
 */
using Welnovik.Data.Entities;

namespace Welnovik.Data;

/// <summary>
/// Seeds the offline cache with representative data so the POS is usable before the
/// first sync from the server (and on first launch). Runs only when there are no products.
/// </summary>
public sealed class OfflineSeeder
{
    /// <summary>
    /// The seeder keeps no connection of its own; every call asks this database for the connection
    /// of whichever tenant is active at that moment.
    /// </summary>
    private readonly SqliteLocalDb _db;

    public OfflineSeeder(SqliteLocalDb db) => _db = db;

    /// <summary>
    /// Inserts run one at a time in a fixed order: branches, categories, units, products each
    /// followed by its stock row, customers, suppliers, then settings. Nothing is returned to say
    /// whether seeding happened.
    /// </summary>
    public async Task SeedIfEmptyAsync()
    {
        // ConnectionAsync creates every table before handing out the connection, so the product
        // count below works even on a brand-new file.
        var conn = await _db.ConnectionAsync();
        // Any product row skips the whole seed, whatever its sync status. The other tables are not
        // looked at, so this guard decides everything.
        if (await conn.Table<Product>().CountAsync() > 0)
            return;

        // This branch's ServerId of 1 becomes the BranchId of every seeded stock row, so it must
        // be set before the product loop runs.
        var branch = new Branch { ServerId = 1, Code = "BR-001", NameAr = "الفرع الرئيسي", NameEn = "Main Branch", Address = "مدينة نصر، القاهرة", Phone = "+20 100 000 0001", IsWarehouse = false, IsActive = true, SyncStatus = SyncStatus.Synced };
        // The second branch gets no product_stock rows, so it starts with no balance for any
        // product.
        var branch2 = new Branch { ServerId = 2, Code = "BR-002", NameAr = "فرع مصر الجديدة", NameEn = "Heliopolis", IsActive = true, SyncStatus = SyncStatus.Synced };
        await conn.InsertAsync(branch); await conn.InsertAsync(branch2);

        // Category ServerIds are 1, 2, 3 and 5, with no 4. Products point at them through
        // CategoryId, so a product with CategoryId 5 belongs to the last category here. SortOrder
        // happens to equal the ServerId.
        var cats = new[]
        {
            new Category { ServerId = 1, NameAr = "مشروبات", ColorHex = "#4aa8ff", SortOrder = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Category { ServerId = 2, NameAr = "سناكس", ColorHex = "#f4b740", SortOrder = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Category { ServerId = 3, NameAr = "ألبان", ColorHex = "#a78bfa", SortOrder = 3, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Category { ServerId = 5, NameAr = "منزلية", ColorHex = "#34d399", SortOrder = 5, IsActive = true, SyncStatus = SyncStatus.Synced }
        };
        foreach (var c in cats) await conn.InsertAsync(c);

        // Units get ServerIds 1 and 4. No seeded product sets a unit, so these rows are not
        // referenced by anything inserted here.
        var units = new[]
        {
            new Unit { ServerId = 1, Code = "pcs", NameAr = "قطعة", Symbol = "قطعة", SyncStatus = SyncStatus.Synced },
            new Unit { ServerId = 4, Code = "liter", NameAr = "لتر", Symbol = "لتر", SyncStatus = SyncStatus.Synced }
        };
        foreach (var u in units) await conn.InsertAsync(u);

        // Prices are decimals, so margins are exact. For example, product 1 costs 8.50 and sells
        // for 12.00, a margin of 3.50. Several products start below their MinStock: product 18
        // holds 3 against a minimum of 30, and product 8 holds 18 against 20.
        var products = new[]
        {
            new Product { ServerId = 1, Sku = "P-7621", Barcode = "6224000132408", NameAr = "كولا ٣٣٠ مل", CostPrice = 8.50m, SalePrice = 12.00m, MinStock = 30, StockQuantity = 124, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 2, Sku = "P-7622", Barcode = "6224000132415", NameAr = "فانتا برتقال ٣٣٠ مل", CostPrice = 8.50m, SalePrice = 12.00m, MinStock = 30, StockQuantity = 96, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 3, Sku = "P-7623", Barcode = "6224000132422", NameAr = "سفن أب ٣٣٠ مل", CostPrice = 8.50m, SalePrice = 12.00m, MinStock = 30, StockQuantity = 88, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 4, Sku = "P-7624", Barcode = "6224000165002", NameAr = "مياه معدنية ١لتر", CostPrice = 3.20m, SalePrice = 5.50m, MinStock = 50, StockQuantity = 210, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 5, Sku = "P-7625", Barcode = "6224000165019", NameAr = "مياه معدنية ٥٠٠ مل", CostPrice = 1.80m, SalePrice = 3.00m, MinStock = 100, StockQuantity = 340, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 6, Sku = "P-7626", Barcode = "6224000178001", NameAr = "عصير منجو ٢٥٠ مل", CostPrice = 5.50m, SalePrice = 8.50m, MinStock = 20, StockQuantity = 62, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 7, Sku = "P-7627", Barcode = "6224000189022", NameAr = "شاي أحمد ١٠٠ كيس", CostPrice = 24.00m, SalePrice = 32.00m, MinStock = 15, StockQuantity = 45, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 8, Sku = "P-7628", Barcode = "6224000190015", NameAr = "نسكافيه جولد", CostPrice = 128.00m, SalePrice = 165.00m, MinStock = 20, StockQuantity = 18, CategoryId = 1, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 9, Sku = "P-8101", Barcode = "6224000220011", NameAr = "شيبسي كبير", CostPrice = 6.50m, SalePrice = 10.00m, MinStock = 40, StockQuantity = 156, CategoryId = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 10, Sku = "P-8102", Barcode = "6224000220028", NameAr = "دوريتوس حار", CostPrice = 10.50m, SalePrice = 15.00m, MinStock = 25, StockQuantity = 84, CategoryId = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 11, Sku = "P-8103", Barcode = "6224000220035", NameAr = "لبان أوربت", CostPrice = 3.50m, SalePrice = 6.00m, MinStock = 60, StockQuantity = 240, CategoryId = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 12, Sku = "P-8104", Barcode = "6224000220042", NameAr = "شوكولاتة كادبوري", CostPrice = 12.50m, SalePrice = 18.00m, MinStock = 30, StockQuantity = 72, CategoryId = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 13, Sku = "P-8105", Barcode = "6224000220059", NameAr = "بسكويت أوريو", CostPrice = 9.50m, SalePrice = 14.00m, MinStock = 35, StockQuantity = 108, CategoryId = 2, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 14, Sku = "P-9201", Barcode = "6224000330014", NameAr = "لبن المراعي ١لتر", CostPrice = 32.00m, SalePrice = 42.00m, MinStock = 25, StockQuantity = 32, CategoryId = 3, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 15, Sku = "P-9202", Barcode = "6224000330021", NameAr = "زبادي جهينة", CostPrice = 6.00m, SalePrice = 8.50m, MinStock = 50, StockQuantity = 48, CategoryId = 3, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 16, Sku = "P-9203", Barcode = "6224000330038", NameAr = "جبنة فيتا ٢٥٠جم", CostPrice = 28.00m, SalePrice = 38.00m, MinStock = 20, StockQuantity = 22, CategoryId = 3, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 17, Sku = "P-9204", Barcode = "6224000330045", NameAr = "جبنة رومي ٢٠٠جم", CostPrice = 48.00m, SalePrice = 65.00m, MinStock = 15, StockQuantity = 14, CategoryId = 3, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 18, Sku = "P-1101", Barcode = "6224000440018", NameAr = "دقيق فاخر ١كجم", CostPrice = 14.00m, SalePrice = 18.00m, MinStock = 30, StockQuantity = 3, CategoryId = 5, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 19, Sku = "P-1102", Barcode = "6224000440025", NameAr = "سكر ١كجم", CostPrice = 18.00m, SalePrice = 22.00m, MinStock = 25, StockQuantity = 9, CategoryId = 5, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Product { ServerId = 20, Sku = "P-1103", Barcode = "6224000440032", NameAr = "زيت عباد ١لتر", CostPrice = 62.00m, SalePrice = 78.00m, MinStock = 20, StockQuantity = 7, CategoryId = 5, IsActive = true, SyncStatus = SyncStatus.Synced }
        };
        // Barcodes are plain strings, so any leading digits are kept exactly as written. Each
        // product's stock is also the main branch's product_stock balance, as CurrentQtyAsync reads.
        foreach (var p in products)
        {
            // The product row goes in before its stock row. Both use the product's ServerId, not
            // its local key, as the link.
            await conn.InsertAsync(p);
            // The null-forgiving Value cannot throw here, because every product above sets
            // ServerId. Product 18, for example, yields a stock row with ProductId 18, BranchId 1
            // and Quantity 3. That gives exactly one row per product and branch, which matches the
            // unique product and branch index on product_stock.
            await conn.InsertAsync(new ProductStock { ProductId = p.ServerId!.Value, BranchId = branch.ServerId!.Value, Quantity = p.StockQuantity });
        }

        // Tier is a plain string, here "vip", "wholesale" or "regular", so any code that compares
        // tiers must use these exact spellings. Only the wholesale customer starts with a nonzero
        // balance, 2360.
        var customers = new[]
        {
            new Customer { ServerId = 1, Code = "C-1024", Name = "محمد عبدالله", Phone = "+20 100 234 5678", Tier = "vip", LoyaltyPoints = 4210, CurrentBalance = 0, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 2, Code = "C-1023", Name = "شركة النور", Phone = "+20 102 444 1212", Tier = "wholesale", LoyaltyPoints = 0, CurrentBalance = 2360m, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 3, Code = "C-1022", Name = "فاطمة محمود", Phone = "+20 111 098 7654", Tier = "regular", LoyaltyPoints = 240, CurrentBalance = 0, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 4, Code = "C-1021", Name = "علي حسن", Phone = "+20 122 567 8901", Tier = "vip", LoyaltyPoints = 3110, CurrentBalance = 0, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 5, Code = "C-1020", Name = "سعاد إبراهيم", Phone = "+20 100 876 5432", Tier = "regular", LoyaltyPoints = 98, CurrentBalance = 0, IsActive = true, SyncStatus = SyncStatus.Synced }
        };
        foreach (var c in customers) await conn.InsertAsync(c);

        // Supplier balances start at 8200, 3200 and 0.
        var suppliers = new[]
        {
            new Supplier { ServerId = 1, Code = "SUP-001", Name = "شركة المصرية للمشروبات", ContactName = "م. هاني فؤاد", Phone = "+20 102 111 0001", CurrentBalance = 8200m, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Supplier { ServerId = 2, Code = "SUP-002", Name = "مخابز الأهرام", ContactName = "أ. محمد رضا", Phone = "+20 102 111 0002", CurrentBalance = 3200m, IsActive = true, SyncStatus = SyncStatus.Synced },
            new Supplier { ServerId = 3, Code = "SUP-003", Name = "الشركة المتحدة للألبان", ContactName = "م. علي السيد", Phone = "+20 102 111 0003", CurrentBalance = 0m, IsActive = true, SyncStatus = SyncStatus.Synced }
        };
        foreach (var s in suppliers) await conn.InsertAsync(s);

        // Settings use an explicit Id of 1 rather than a server id and sync status, and set the
        // currency, VAT rate and default locale that the rest of the app reads from this single
        // row.
        await conn.InsertAsync(new CompanySettingsEntity { Id = 1, NameAr = "مؤسسة النموذج للتجارة", NameEn = "Welnovik Trading Co.", Currency = "EGP", VatRate = 14, Phone = "+20 100 000 0000", Email = "info@welnovik.example", Address = "١ شارع النموذج، القاهرة", DefaultLocale = "ar" });
    }
}
