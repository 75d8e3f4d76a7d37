// Endpoints of the dashboard and sales screens. Everything is read from the invoices that
// /sync/push applied (Store.InvoiceCreate / InvoiceRefundOp), the products, stock and users:
//   GET /api/dashboard?branch_id         today's figures against yesterday, 7-day chart, recent
//                                        invoices, top products, low stock, cashier leaderboard
//   GET /api/invoices?branch_id&customer_id&status&from&to&q&page&per_page   invoice list rows
//   GET /api/invoices/{id}               one invoice with its lines
// "Today" is the UTC day, as the app's local fallback (InvoiceRepository.TodaysSalesAsync) counts it.
using System.Globalization;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    static partial void MapPos(RouteGroupBuilder api, Store store)
    {
        api.MapGet("/dashboard", (long? branch_id) =>
        {
            lock (store.Gate) return Wire.Ok(store.Dashboard(branch_id, DateTime.UtcNow.Date));
        });

        api.MapGet("/invoices", (long? branch_id, long? customer_id, string? status, string? from, string? to, string? q, int? page, int? per_page) =>
        {
            var p = page is > 0 ? page.Value : 1;
            var size = per_page is > 0 ? per_page.Value : 50;
            lock (store.Gate)
            {
                var rows = store.Invoices.AsEnumerable();
                if (branch_id is > 0) rows = rows.Where(i => i.BranchId == branch_id);
                if (customer_id is > 0) rows = rows.Where(i => i.CustomerId == customer_id);
                if (!string.IsNullOrWhiteSpace(status)) rows = rows.Where(i => i.Status == status);
                if (ParseDay(from) is DateTime f) rows = rows.Where(i => i.IssuedAt >= f);
                if (ParseDay(to) is DateTime t) rows = rows.Where(i => i.IssuedAt < t.AddDays(1));
                if (!string.IsNullOrWhiteSpace(q))
                {
                    var text = q.Trim();
                    rows = rows.Where(i => i.InvoiceNo.Contains(text, StringComparison.OrdinalIgnoreCase)
                                           || (store.CustomerName(i.CustomerId)?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false));
                }
                var list = rows.OrderByDescending(i => i.IssuedAt).ThenByDescending(i => i.Id).ToList();
                var data = list.Skip((p - 1) * size).Take(size).Select(store.ListRow).ToList();
                return Wire.Ok(data, new { total = list.Count, page = p, per_page = size });
            }
        });

        api.MapGet("/invoices/{id:long}", (long id) =>
        {
            lock (store.Gate)
            {
                var inv = store.Invoices.FirstOrDefault(i => i.Id == id);
                return inv is null
                    ? Wire.Fail(404, "not_found", "الفاتورة غير موجودة")
                    : Wire.Ok(store.InvoiceDetail(inv));
            }
        });
    }

    static DateTime? ParseDay(string? s) =>
        DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d.Date : null;
}

public sealed partial class Store
{
    public string? CustomerName(long? id) => id is null ? null : Customers.FirstOrDefault(c => c.Id == id)?.Name;
    string? CashierName(long id) => Users.FirstOrDefault(u => u.Id == id)?.FullName;
    string? BranchName(long id) => Branches.FirstOrDefault(b => b.Id == id)?.NameAr;

    /// <summary>The list row the app reads as InvoiceListRow.</summary>
    public object ListRow(Invoice i) => new
    {
        id = i.Id, invoice_no = i.InvoiceNo, issued_at = i.IssuedAt,
        customer_name = CustomerName(i.CustomerId), cashier_name = CashierName(i.CashierId), branch_name = BranchName(i.BranchId),
        item_count = i.Items.Count, grand_total = i.GrandTotal, paid_amount = i.PaidAmount,
        status = i.Status, payment_method = i.PaymentMethod,
    };

    /// <summary>The answer the app reads as InvoiceDetail (lines included).</summary>
    public object InvoiceDetail(Invoice i) => new
    {
        id = i.Id, invoice_no = i.InvoiceNo, issued_at = i.IssuedAt, status = i.Status,
        customer_id = i.CustomerId, customer_name = CustomerName(i.CustomerId),
        cashier_name = CashierName(i.CashierId), branch_id = i.BranchId, branch_name = BranchName(i.BranchId),
        payment_method = i.PaymentMethod, original_invoice_id = i.OriginalInvoiceId,
        items = i.Items.Select(it => new { product_id = it.ProductId, sku = it.Sku, name = it.Name, quantity = it.Quantity, unit_price = it.UnitPrice, discount_pct = it.DiscountPct, tax_rate = it.TaxRate, line_total = it.LineTotal }),
        payments = i.Payments.Select(pm => new { method = pm.Method, amount = pm.Amount, reference = pm.Reference }),
        subtotal = i.Subtotal, discount_total = i.DiscountTotal, tax_total = i.TaxTotal, grand_total = i.GrandTotal,
        paid_amount = i.PaidAmount, change_amount = i.ChangeAmount, notes = i.Notes,
    };

    /// <summary>Net profit of invoices: each line's amount before tax less its cost (refund lines count negative).</summary>
    decimal Profit(IEnumerable<Invoice> invoices) => Money.Round(invoices.SelectMany(i => i.Items).Sum(it =>
        Money.ExtractFromGross(it.LineTotal, it.TaxRate).Net - it.Quantity * (Products.FirstOrDefault(p => p.Id == it.ProductId)?.CostPrice ?? 0)));

    public object Dashboard(long? branchId, DateTime today)
    {
        var all = Invoices.Where(i => branchId is not > 0 || i.BranchId == branchId).ToList();
        List<Invoice> On(DateTime day) => all.Where(i => i.IssuedAt >= day && i.IssuedAt < day.AddDays(1)).ToList();
        // Sales are net of the day's refunds (negative invoices); the count is of sales only.
        (decimal Total, int Count, decimal Avg) Figures(List<Invoice> day)
        {
            var total = day.Sum(i => i.GrandTotal);
            var count = day.Count(i => i.OriginalInvoiceId is null);
            return (total, count, count == 0 ? 0 : Money.Round(total / count));
        }
        var now = On(today);
        var before = On(today.AddDays(-1));
        var (salesToday, countToday, avgToday) = Figures(now);
        var (salesYesterday, countYesterday, avgYesterday) = Figures(before);
        var week = Enumerable.Range(0, 7).Select(n => today.AddDays(n - 6)).ToList();

        return new
        {
            date = today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            kpis = new
            {
                sales_today = salesToday, sales_yesterday = salesYesterday,
                invoice_count = countToday, invoice_count_yesterday = countYesterday,
                avg_invoice = avgToday, avg_invoice_yesterday = avgYesterday,
                profit_today = Profit(now), profit_yesterday = Profit(before),
            },
            drawer = (object?)null,
            weekly_chart = week.Select(d => { var (t, c, a) = Figures(On(d)); return new { day = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), total = t, invoice_count = c, avg_invoice = a }; }),
            weekly_profit = week.Select(d => new { day = d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), profit = Profit(On(d)) }),
            recent_invoices = now.OrderByDescending(i => i.IssuedAt).ThenByDescending(i => i.Id).Take(6).Select(ListRow),
            top_products = now.SelectMany(i => i.Items).GroupBy(it => it.ProductId)
                .Select(g => new { product_id = g.Key, name_ar = g.First().Name, sku = g.First().Sku, quantity = g.Sum(x => x.Quantity), total = g.Sum(x => x.LineTotal) })
                .Where(x => x.quantity > 0).OrderByDescending(x => x.quantity).ThenByDescending(x => x.total).Take(5),
            // Stock is kept per branch, so each branch row at or under the product's minimum is one alert.
            low_stock = Stock.Where(s => branchId is not > 0 || s.BranchId == branchId)
                .Select(s => new { s, p = Products.FirstOrDefault(p => p.Id == s.ProductId) })
                .Where(x => x.p is { IsActive: true, IsService: false } && x.s.Quantity <= x.p.MinStock).OrderBy(x => x.s.Quantity)
                .Select(x => new { product_id = x.p!.Id, name_ar = x.p.NameAr, sku = x.p.Sku, quantity = x.s.Quantity, min_stock = x.p.MinStock, branch_id = x.s.BranchId, branch_name = BranchName(x.s.BranchId) }),
            payment_methods = now.Where(i => i.OriginalInvoiceId is null).GroupBy(i => i.PaymentMethod)
                .Select(g => new { method = g.Key, count = g.Count(), total = g.Sum(i => i.GrandTotal) }),
            cashier_leaderboard = now.Where(i => i.OriginalInvoiceId is null).GroupBy(i => i.CashierId)
                .Select(g => new { id = g.Key, full_name = CashierName(g.Key) ?? "", invoice_count = g.Count(), total_sales = g.Sum(i => i.GrandTotal) })
                .OrderByDescending(x => x.total_sales),
        };
    }
}
