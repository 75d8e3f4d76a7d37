/*
 * Looks up active products by barcode, SKU or text search and lists low-stock items. Every query
 * filters on IsActive, so inactive products are never returned.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class ProductRepository : RepositoryBase<Product>
{
    public ProductRepository(SqliteLocalDb db) : base(db) { }

    public async Task<Product?> FindByBarcodeAsync(string barcode)
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<Product>().Where(p => p.Barcode == barcode && p.IsActive).FirstOrDefaultAsync();
    }

    public async Task<Product?> FindBySkuAsync(string sku)
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<Product>().Where(p => p.Sku == sku && p.IsActive).FirstOrDefaultAsync();
    }

    // البحث على ثلاث مراحل: مطابقة تامة للباركود/SKU، ثم بادئة الاسم العربي، ثم احتواء
    // (LIKE) في الاسم أو SKU أو الباركود مرتباً بالاسم (StringComparer.Ordinal).
    // تُسقط التكرارات ويُقصّ الناتج إلى limit.
    public async Task<List<Product>> SearchAsync(string query, long? categoryId = null, int limit = 50)
    {
        var c = await Db.ConnectionAsync();
        // A zero or negative limit returns an empty list before any query runs.
        if (limit <= 0) return [];
        var cat = categoryId.HasValue ? " AND CategoryId = ?" : "";
        // Appends the category id to the argument array only when a filter is given, matching the
        // extra placeholder in cat.
        static object[] Args(object[] a, long? cat) => cat.HasValue ? [.. a, cat.Value] : a;
        if (string.IsNullOrWhiteSpace(query))
        {
            return await c.QueryAsync<Product>(
                $"SELECT * FROM products WHERE IsActive = 1{cat} ORDER BY NameAr LIMIT {limit}",
                Args([], categoryId));
        }
        // Trimming means " 123 " matches barcode "123".
        var q = query.Trim();

        var results = new List<Product>();
        var seen = new HashSet<Guid>();
        void Add(IEnumerable<Product> rows)
        {
            foreach (var row in rows)
            {
                if (results.Count >= limit) break;
                // seen holds LocalIds, so a product matched by barcode and again by name keeps
                // only its first, higher-priority position.
                if (seen.Add(row.LocalId)) results.Add(row);
            }
        }

        Add(await c.QueryAsync<Product>(
            $"SELECT * FROM products WHERE IsActive = 1 AND (Barcode = ? OR Sku = ?){cat} ORDER BY NameAr LIMIT {limit}",
            Args([q, q], categoryId)));
        if (results.Count < limit)
        {
            Add(await c.QueryAsync<Product>(
                $"SELECT * FROM products WHERE IsActive = 1 AND NameAr >= ? AND NameAr < ?{cat} ORDER BY NameAr LIMIT {limit}",
                Args([q, q + "\uDBFF\uDFFF"], categoryId)));
        }
        if (results.Count < limit)
        {
            // The backslash is escaped first so the backslashes added for % and _ are not doubled;
            // e.g. "10%_x" becomes "%10\%\_x%".
            var like = "%" + q.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
            Add((await c.QueryAsync<Product>(
                "SELECT * FROM products WHERE IsActive = 1 AND (NameAr LIKE ? ESCAPE '\\' OR Sku LIKE ? ESCAPE '\\' OR Barcode LIKE ? ESCAPE '\\')"
                + $"{cat} LIMIT {limit + results.Count}",
                Args([like, like, like], categoryId)))
                .OrderBy(p => p.NameAr, StringComparer.Ordinal));
        }
        return results;
    }

    public async Task<List<Product>> LowStockAsync(int limit = 20)
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<Product>()
            .Where(p => p.IsActive && !p.IsService && p.StockQuantity <= p.MinStock)
            .OrderBy(p => p.StockQuantity)
            .Take(limit)
            .ToListAsync();
    }
}
