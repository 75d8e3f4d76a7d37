/*
 * Writes an invoice together with its items and payments in one transaction. Also reads a branch's
 * paid or partial invoices issued today, and the items and payments of one invoice.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// فاتورة + بنودها + دفعاتها ككتلة ذرية لا تفكّ.
/// كل تعديل على فاتورة يجب أن يعدّل ثالوثها في معاملة واحدة.
/// </summary>
public sealed class InvoiceRepository : RepositoryBase<Invoice>
{
    public InvoiceRepository(SqliteLocalDb db) : base(db) { }

    public async Task<Guid> CreateWithChildrenAsync(
        Invoice invoice,
        IEnumerable<InvoiceItem> items,
        IEnumerable<InvoicePayment> payments)
    {
        await (await Db.ConnectionAsync()).RunInTransactionAsync(tx =>
        {
            invoice.LocalUpdatedAt = DateTime.UtcNow;
            invoice.SyncStatus = SyncStatus.Local;
            // Children get the invoice's LocalId after the invoice is inserted. Empty item or
            // payment lists are allowed, and an exception in any insert rolls back the whole
            // transaction.
            tx.Insert(invoice);

            foreach (var it in items)
            {
                it.InvoiceLocalId = invoice.LocalId;
                tx.Insert(it);
            }
            foreach (var p in payments)
            {
                p.InvoiceLocalId = invoice.LocalId;
                tx.Insert(p);
            }
        });

        return invoice.LocalId;
    }

    /// <summary>مبيعات اليوم لفرع — قاعدة تقرير الإغلاق.</summary>
    public async Task<List<Invoice>> TodaysSalesAsync(long branchId)
    {
        var conn = await Db.ConnectionAsync();
        // The day starts at midnight UTC, not local time, and there is no upper bound, so any
        // later IssuedAt also qualifies. Invoices with other statuses are left out.
        var startOfDay = DateTime.UtcNow.Date;
        return await conn.Table<Invoice>()
            .Where(i => i.BranchId == branchId
                && i.IssuedAt >= startOfDay
                && (i.Status == "paid" || i.Status == "partial"))
            .OrderByDescending(i => i.IssuedAt)
            .ToListAsync();
    }

    /// <summary>
    /// Both child lookups return an empty list for an unknown LocalId.
    /// </summary>
    public async Task<List<InvoiceItem>> GetItemsAsync(Guid invoiceLocalId)
        => await (await Db.ConnectionAsync())
            .Table<InvoiceItem>()
            .Where(it => it.InvoiceLocalId == invoiceLocalId)
            .ToListAsync();

    public async Task<List<InvoicePayment>> GetPaymentsAsync(Guid invoiceLocalId)
        => await (await Db.ConnectionAsync())
            .Table<InvoicePayment>()
            .Where(pm => pm.InvoiceLocalId == invoiceLocalId)
            .ToListAsync();
}
