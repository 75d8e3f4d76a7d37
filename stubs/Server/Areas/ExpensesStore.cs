// Records of the expenses area (expenses and the cheques that fund them), the extra accounts they
// post to, and the ledger: journal entries derived on demand from the store's records (stock,
// customers, invoices, payments, purchase orders and returns, cheques, expenses, gym subscriptions
// and trainer payouts), which balances, the trial balance, the journal and the P&L read.
using System.Collections;
using System.Text.Json;

namespace Welnovik.StubServer;

public sealed class Expense : Row
{
    public string ExpenseNo { get; set; } = ""; public DateTime ExpenseDate { get; set; } public decimal Amount { get; set; }
    public string Method { get; set; } = "cash"; public string Status { get; set; } = "posted";
    public string? Beneficiary { get; set; } public string? Notes { get; set; }
    public long CategoryId { get; set; } public long BranchId { get; set; } public long? CheckId { get; set; } public long? DrawerSessionId { get; set; }
    public long CreatedBy { get; set; } public string? CreatedByName { get; set; } public DateTime CreatedAt { get; set; }
    public string? VoidedByName { get; set; } public string? VoidReason { get; set; } public DateTime? VoidedAt { get; set; }
}

public sealed record LedgerLine(long AccountId, decimal Debit, decimal Credit);

public sealed record LedgerEntry(long Id, string EntryNo, DateTime Date, string Description, string RefTable, long RefId, List<LedgerLine> Lines)
{
    public decimal TotalDebit => Lines.Sum(l => l.Debit);
    public decimal TotalCredit => Lines.Sum(l => l.Credit);
}

public sealed partial class Store
{
    public readonly List<Expense> Expenses = new();

    public const string CashAccount = "1100", BankAccount = "1110", ReceivablesAccount = "1200", InventoryAccount = "1300",
        InTransitAccount = "1310", PayablesAccount = "2100", VatAccount = "2200", ChequesPayableAccount = "2300", CapitalAccount = "3100",
        SalesAccount = "4100", CostOfSalesAccount = "5100";

    /// <summary>Expense categories (expense accounts) and the accounts expenses, opening balances and orders not yet received post to.</summary>
    public void SeedExpenseAccounts()
    {
        foreach (var (code, name, type) in new[]
        {
            (ChequesPayableAccount, "شيكات مستحقة الدفع", "liability"), (CapitalAccount, "رأس المال", "equity"),
            ("5200", "الإيجار", "expense"), ("5300", "الكهرباء والمياه", "expense"), ("5400", "الرواتب والأجور", "expense"),
            ("5500", "الصيانة", "expense"), ("5900", "مصروفات متنوعة", "expense"), (InTransitAccount, "بضاعة لم تُستلم", "asset"),
        })
            if (!Accounts.Any(a => a.Code == code)) Add(Accounts, new Account { Code = code, NameAr = name, Type = type });
    }

    public Expense AddExpense(Expense e)
    {
        Add(Expenses, e);
        e.ExpenseNo = $"EXP-{e.Id:D6}";
        return e;
    }

    /// <summary>An outgoing cheque written to pay an expense, kept with the other cheques.</summary>
    public Cheque AddExpenseCheque(Cheque c) => Add(Cheques, c);

    /// <summary>
    /// Records another area keeps (a pull bucket such as "members", or a public list field of the
    /// store such as "GymInvoices"), as JSON rows; none when that area's part is absent.
    /// </summary>
    public List<JsonElement> Records(string name) =>
        (Buckets.TryGetValue(name, out var list) ? list : typeof(Store).GetField(name)?.GetValue(this) as IEnumerable ?? Array.Empty<object>())
            .Cast<object>().Select(r => JsonSerializer.SerializeToElement(r, r.GetType(), Wire.Json)).ToList();

    /// <summary>Sets each account's balance from the ledger (as its own side); a changed one gets a new version, so the next pull sends it.</summary>
    public void DeriveBalances()
    {
        var lines = Ledger().SelectMany(x => x.Lines).ToList();
        foreach (var a in Accounts)
            if (AreaEndpoints.Natural(a.Type, lines.Where(l => l.AccountId == a.Id).Sum(l => l.Debit - l.Credit)) is var balance && balance != a.Balance)
            {
                a.Balance = balance;
                Touch(a);
            }
    }

    private long AccountId(string code) => Accounts.FirstOrDefault(a => a.Code == code)?.Id ?? 0;

    /// <summary>Where money of a payment method lands: the drawer for cash, the customer's account for credit, else the bank.</summary>
    private static string MoneyAccount(string method) => method switch
    {
        "cash" => CashAccount, "credit" => ReceivablesAccount, "cheque" => ChequesPayableAccount, _ => BankAccount,
    };

    /// <summary>
    /// Every journal entry, oldest first, derived from the records: opening stock and customer
    /// balances, stock counts, sales and refunds (with their cost), customer and supplier payments,
    /// purchase orders (stock comes in as received) and returns, cleared cheques, expenses and their
    /// voids, gym subscriptions and trainer payouts.
    /// </summary>
    public List<LedgerEntry> Ledger()
    {
        var entries = new List<(DateTime At, string No, string Desc, string Table, long Ref, List<LedgerLine> Lines)>();
        // amount > 0 debits the account, amount < 0 credits it
        LedgerLine L(string code, decimal amount) => new(AccountId(code), Math.Max(amount, 0), Math.Max(-amount, 0));
        void Post(DateTime at, string no, string desc, string table, long refId, params LedgerLine[] lines)
        {
            var kept = lines.Where(l => l.AccountId > 0 && (l.Debit != 0 || l.Credit != 0)).ToList();
            if (kept.Count > 0) entries.Add((at, no, desc, table, refId, kept));
        }
        decimal Cost(long productId) => Products.FirstOrDefault(p => p.Id == productId)?.CostPrice ?? 0;

        var opening = Moves.Where(m => m.Type == "opening").ToList();
        if (opening.Count > 0)
        {
            var value = opening.Sum(m => m.Change * Cost(m.ProductId));
            Post(opening.Min(m => m.At), "JV-OPEN", "رصيد افتتاحي للمخزون", "stock", 0, L(InventoryAccount, value), L(CapitalAccount, -value));
            var owed = Customers.Sum(OpeningBalance);
            Post(opening.Min(m => m.At), "JV-OPEN-AR", "رصيد افتتاحي للعملاء", "customers", 0, L(ReceivablesAccount, owed), L(CapitalAccount, -owed));
        }
        foreach (var (m, i) in Moves.Select((m, i) => (m, i)).Where(x => x.m.Type == "adjustment"))
        {
            var value = m.Change * Cost(m.ProductId);
            Post(m.At, $"JV-ADJ-{i + 1:D6}", "تسوية جرد مخزون", "stock", m.ProductId, L(InventoryAccount, value), L(CostOfSalesAccount, -value));
        }
        foreach (var inv in Invoices)
        {
            var refund = inv.OriginalInvoiceId is not null;
            var cost = inv.Items.Sum(x => x.Quantity * Cost(x.ProductId));
            Post(inv.IssuedAt, "JV-" + inv.InvoiceNo, (refund ? "مرتجع مبيعات " : "فاتورة مبيعات ") + inv.InvoiceNo, "invoices", inv.Id,
                L(MoneyAccount(inv.PaymentMethod), inv.PaidAmount), L(ReceivablesAccount, inv.GrandTotal - inv.PaidAmount),
                L(SalesAccount, -inv.Subtotal), L(VatAccount, -inv.TaxTotal),
                L(CostOfSalesAccount, cost), L(InventoryAccount, -cost));
        }
        foreach (var po in PurchaseOrders)
        {
            Post(po.IssuedAt, "JV-" + po.PoNo, "أمر شراء " + po.PoNo, "purchase_orders", po.Id,
                L(InTransitAccount, po.Subtotal), L(VatAccount, po.TaxTotal), L(PayablesAccount, -po.GrandTotal));
            var received = po.Items.Sum(x => Money.Round(x.ReceivedQty * x.UnitCost));
            Post(Moves.LastOrDefault(m => m.Type == "purchase_in" && m.RefId == po.Id)?.At ?? po.IssuedAt, $"JV-{po.PoNo}-IN", "استلام أمر الشراء " + po.PoNo,
                "purchase_orders", po.Id, L(InventoryAccount, received), L(InTransitAccount, -received));
        }
        foreach (var r in PurchaseReturns)
            Post(r.CreatedAt, $"JV-PRT-{r.Id:D6}", "مرتجع مشتريات", "purchase_returns", r.Id,
                L(PayablesAccount, r.GrandTotal), L(InventoryAccount, -r.Subtotal), L(VatAccount, -r.TaxTotal));
        foreach (var p in Payments)
            if (p.Party == "customer")
                Post(p.CreatedAt, $"JV-RCV-{p.Id:D6}", "تحصيل من عميل", "payments", p.Id, L(MoneyAccount(p.Method), p.Amount), L(ReceivablesAccount, -p.Amount));
            else
                Post(p.CreatedAt, $"JV-PAY-{p.Id:D6}", "سداد لمورد", "payments", p.Id, L(PayablesAccount, p.Amount), L(MoneyAccount(p.Method), -p.Amount));
        // a cleared cheque reaches (in) or leaves (out) the bank under the clearing entry its screen shows
        foreach (var c in Cheques.Where(c => c.Status == "cleared"))
        {
            var (entry, amount) = (c.Journal[^1], c.Direction == "in" ? c.Amount : -c.Amount);
            Post(entry.EntryDate, entry.EntryNo, entry.Description, "checks", c.Id,
                L(Accounts.FirstOrDefault(a => a.Id == c.DepositAccountId)?.Code ?? BankAccount, amount), L(ChequesPayableAccount, -amount));
        }
        foreach (var e in Expenses)
        {
            var category = Accounts.FirstOrDefault(a => a.Id == e.CategoryId)?.Code ?? "";
            var desc = $"مصروف {e.ExpenseNo}" + (e.Beneficiary is { Length: > 0 } b ? " — " + b : "");
            Post(e.ExpenseDate, "JV-" + e.ExpenseNo, desc, "expenses", e.Id, L(category, e.Amount), L(MoneyAccount(e.Method), -e.Amount));
            if (e.Status == "void")
                Post(e.VoidedAt ?? e.UpdatedAt, "JV-" + e.ExpenseNo + "-R", "عكس قيد المصروف " + e.ExpenseNo, "expenses", e.Id,
                    L(MoneyAccount(e.Method), e.Amount), L(category, -e.Amount));
        }
        foreach (var g in Records("GymInvoices"))
            Post(JsonRead.Date(g, "issued_at") ?? default, "JV-" + JsonRead.String(g, "invoice_no"), "اشتراك " + JsonRead.String(g, "invoice_no"), "gym_invoices", JsonRead.Long(g, "id") ?? 0,
                L(MoneyAccount(JsonRead.String(g, "method") ?? "cash"), JsonRead.Decimal(g, "paid_amount")), L(ReceivablesAccount, JsonRead.Decimal(g, "grand_total") - JsonRead.Decimal(g, "paid_amount")), L(SalesAccount, -JsonRead.Decimal(g, "grand_total")));
        foreach (var p in Records("TrainerPayouts"))
            Post(JsonRead.Date(p, "paid_at") ?? default, $"JV-TPO-{JsonRead.Long(p, "id"):D6}", "صرف عمولة مدرب", "trainer_payouts", JsonRead.Long(p, "id") ?? 0,
                L("5400", JsonRead.Decimal(p, "amount")), L(MoneyAccount(JsonRead.String(p, "method") ?? "cash"), -JsonRead.Decimal(p, "amount")));
        return entries.OrderBy(x => x.At).Select((x, i) => new LedgerEntry(i + 1, x.No, x.At, x.Desc, x.Table, x.Ref, x.Lines)).ToList();
    }
}
