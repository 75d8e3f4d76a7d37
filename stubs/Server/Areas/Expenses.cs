// Endpoints of the expenses, accounts and reports screens. Expenses (and the cheques paying them)
// are stored as sent; balances, the journal, the trial balance and every report are derived from
// the store's records at request time (Store.Ledger() in ExpensesStore.cs). A refusal answers 200
// with {ok:false, error} (Refuse): these screens read the envelope's ok and error.message.
using System.Globalization;
using System.Text.Json;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    private static readonly string[] ExpenseMethods = { "cash", "card", "bank_transfer", "wallet", "cheque" };

    static partial void MapExpenses(RouteGroupBuilder api, Store store)
    {
        lock (store.Gate) store.SeedExpenseAccounts();

        // ------------------------------------------------------------ expenses

        api.MapGet("/expenses/categories", () =>
        {
            lock (store.Gate) return Wire.Ok(ExpenseCategories(store).Select(a => new { a.Id, a.Code, a.NameAr }).ToList());
        });

        api.MapGet("/expenses", (string? from, string? to, long? category_account_id, string? method, string? status, string? q, int? page, int? per_page) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                var term = q?.Trim() ?? "";
                var rows = store.Expenses.Where(e => e.ExpenseDate >= f && e.ExpenseDate < t
                        && (category_account_id is null || e.CategoryId == category_account_id)
                        && (string.IsNullOrEmpty(method) || e.Method == method)
                        && (string.IsNullOrEmpty(status) || e.Status == status)
                        && (term == "" || e.ExpenseNo.Contains(term, StringComparison.OrdinalIgnoreCase)
                            || (e.Beneficiary?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false)))
                    .OrderByDescending(e => e.ExpenseDate).ThenByDescending(e => e.Id).ToList();
                var p = Math.Max(page ?? 1, 1);
                var pp = per_page is > 0 ? per_page.Value : 50;
                return Wire.Ok(rows.Skip((p - 1) * pp).Take(pp).Select(e => ExpenseRow(store, e)).ToList(),
                    new { page = p, per_page = pp, total = rows.Count, total_posted_amount = rows.Where(e => e.Status == "posted").Sum(e => e.Amount) });
            }
        });

        api.MapGet("/expenses/{id:long}", (long id) =>
        {
            lock (store.Gate)
                return store.Expenses.FirstOrDefault(e => e.Id == id) is { } e
                    ? Wire.Ok(ExpenseDetail(store, e))
                    : Refuse("not_found", "المصروف غير موجود");
        });

        api.MapPost("/expenses", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object)
                return Refuse("bad_request", "الطلب ليس JSON صالحًا");
            var user = User(ctx);
            var amount = JsonRead.Decimal(b, "amount");
            var method = JsonRead.String(b, "method") ?? "cash";
            var checkNo = JsonRead.String(b, "check_number")?.Trim();
            lock (store.Gate)
            {
                if (amount <= 0) return Refuse("validation_error", "المبلغ يجب أن يكون أكبر من صفر");
                var category = ExpenseCategories(store).FirstOrDefault(a => a.Id == JsonRead.Long(b, "category_id"));
                if (category is null) return Refuse("validation_error", "اختر تصنيف مصروف صحيحًا");
                if (!ExpenseMethods.Contains(method)) return Refuse("validation_error", $"طريقة الدفع '{method}' غير معروفة");
                if (method == "cheque" && string.IsNullOrEmpty(checkNo)) return Refuse("validation_error", "رقم الشيك مطلوب عند الدفع بشيك");
                var branchId = user.BranchId ?? 1;
                var e = store.AddExpense(new Expense
                {
                    ExpenseDate = (JsonRead.Date(b, "expense_date") ?? DateTime.UtcNow).Date, Amount = amount, Method = method,
                    Beneficiary = JsonRead.String(b, "beneficiary"), Notes = JsonRead.String(b, "notes"), CategoryId = category.Id, BranchId = branchId,
                    DrawerSessionId = method == "cash" ? OpenDrawerSession(store, branchId) : null,
                    CreatedBy = user.Id, CreatedByName = user.FullName, CreatedAt = DateTime.UtcNow,
                });
                if (method == "cheque")
                    e.CheckId = store.AddExpenseCheque(new Cheque
                    {
                        Direction = "out", CheckNumber = checkNo!, BankName = JsonRead.String(b, "bank_name"), Amount = amount, DueDate = JsonRead.Date(b, "due_date"),
                        Notes = e.Beneficiary, CreatedAt = DateTime.UtcNow,
                    }).Id;
                return Wire.Ok(ExpenseDetail(store, e));
            }
        });

        api.MapPost("/expenses/{id:long}/void", async (long id, HttpContext ctx) =>
        {
            var body = await Wire.Body(ctx.Request);
            var user = User(ctx);
            lock (store.Gate)
            {
                var e = store.Expenses.FirstOrDefault(x => x.Id == id);
                if (e is null) return Refuse("not_found", "المصروف غير موجود");
                if (e.Status == "void") return Refuse("already_void", "المصروف ملغى بالفعل");
                var cheque = store.Cheques.FirstOrDefault(c => c.Id == e.CheckId);
                if (cheque is not null && cheque.Status != "pending")
                    return Refuse("check_not_pending", "لا يمكن إلغاء مصروف شيكه لم يعد معلّقًا");
                e.Status = "void";
                e.VoidReason = body is JsonElement b ? JsonRead.String(b, "reason") : null;
                e.VoidedByName = user.FullName;
                e.VoidedAt = DateTime.UtcNow;
                store.Touch(e);
                if (cheque is not null)
                {
                    cheque.Status = "cancelled";
                    store.Touch(cheque);
                }
                return Wire.Ok(ExpenseDetail(store, e));
            }
        });

        // ------------------------------------------------------------ accounts

        api.MapGet("/accounts/balances", () =>
        {
            lock (store.Gate)
            {
                store.DeriveBalances();
                // id and balance as strings, the way the real backend (MySQL via PDO) sends them
                return Wire.Ok(store.Accounts.Where(a => a.IsActive).OrderBy(a => a.Code).Select(a => new
                {
                    id = a.Id.ToString(CultureInfo.InvariantCulture), a.Code, a.NameAr, a.Type, a.ParentId,
                    balance = a.Balance.ToString("F2", CultureInfo.InvariantCulture),
                }).ToList());
            }
        });

        api.MapGet("/accounts/journal", (string? from, string? to, string? status, int? page, int? per_page) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                // every derived entry is posted
                var rows = store.Ledger().Where(x => x.Date >= f && x.Date < t && (string.IsNullOrEmpty(status) || status == "posted"))
                    .OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).ToList();
                var p = Math.Max(page ?? 1, 1);
                var pp = per_page is > 0 ? per_page.Value : 50;
                return Wire.Ok(rows.Skip((p - 1) * pp).Take(pp).Select(JournalRow).ToList(), new { page = p, per_page = pp, total = rows.Count });
            }
        });

        api.MapGet("/accounts/trial-balance", (string? from, string? to) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                var lines = store.Ledger().Where(x => x.Date < t).SelectMany(x => x.Lines.Select(l => (x.Date, Line: l))).ToList();
                var rows = store.Accounts.OrderBy(a => a.Code)
                    .Select(a => (Account: a, Lines: lines.Where(z => z.Line.AccountId == a.Id).ToList()))
                    .Where(r => r.Lines.Count > 0)
                    .Select(r => new
                    {
                        r.Account.Code, r.Account.NameAr,
                        period_debit = r.Lines.Where(z => z.Date >= f).Sum(z => z.Line.Debit),
                        period_credit = r.Lines.Where(z => z.Date >= f).Sum(z => z.Line.Credit),
                        balance = r.Lines.Sum(z => z.Line.Debit - z.Line.Credit),
                    }).ToList();
                return Wire.Ok(new { from, to, accounts = rows, total_debit = rows.Sum(r => r.period_debit), total_credit = rows.Sum(r => r.period_credit) });
            }
        });

        // ------------------------------------------------------------ reports

        api.MapGet("/reports/pnl", (string? from, string? to) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                var lines = store.Ledger().Where(x => x.Date >= f && x.Date < t).SelectMany(x => x.Lines).ToList();
                decimal Sum(Func<Account, bool> which) => store.Accounts.Where(which)
                    .Sum(a => Natural(a.Type, lines.Where(l => l.AccountId == a.Id).Sum(l => l.Debit - l.Credit)));
                var revenue = Sum(a => a.Type == "revenue");
                var cogs = Sum(a => a.Code == Store.CostOfSalesAccount);
                var expenses = Sum(a => a.Type == "expense" && a.Code != Store.CostOfSalesAccount);
                return Wire.Ok(new { from, to, revenue, cogs, gross_profit = revenue - cogs, total_expenses = expenses, net_profit = revenue - cogs - expenses });
            }
        });

        api.MapGet("/reports/sales-daily", (string? from, string? to) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
                return Wire.Ok(store.Invoices.Where(i => i.IssuedAt >= f && i.IssuedAt < t).GroupBy(i => i.IssuedAt.Date)
                    .OrderByDescending(g => g.Key)
                    .Select(g => new
                    {
                        sale_date = g.Key, invoice_count = g.Count(i => i.OriginalInvoiceId is null),
                        grand_total = g.Sum(i => i.GrandTotal), tax_total = g.Sum(i => i.TaxTotal),
                    }).ToList());
        });

        api.MapGet("/reports/top-products", (string? from, string? to, int? limit) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
                return Wire.Ok(store.Invoices.Where(i => i.IssuedAt >= f && i.IssuedAt < t).SelectMany(i => i.Items)
                    .GroupBy(x => x.ProductId)
                    .Select(g => new { product_id = g.Key, name_ar = g.First().Name, sku = g.First().Sku, quantity = g.Sum(x => x.Quantity), total = g.Sum(x => x.LineTotal) })
                    .Where(r => r.quantity > 0).OrderByDescending(r => r.total).Take(limit is > 0 ? limit.Value : 20).ToList());
        });

        api.MapGet("/reports/vat", (string? month) =>
        {
            if (!DateTime.TryParseExact(month, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var m))
                return Refuse("validation_error", "الشهر مطلوب بصيغة yyyy-MM");
            lock (store.Gate)
            {
                var sales = store.Invoices.Where(i => i.IssuedAt >= m && i.IssuedAt < m.AddMonths(1)).ToList();
                var purchases = store.PurchaseOrders.Where(p => p.IssuedAt >= m && p.IssuedAt < m.AddMonths(1)).ToList();
                var output = sales.Sum(i => i.TaxTotal);
                var input = purchases.Sum(p => p.TaxTotal);
                return Wire.Ok(new
                {
                    month, sales_net = sales.Sum(i => i.Subtotal), output_vat = output,
                    purchases_net = purchases.Sum(p => p.Subtotal), input_vat = input, net_vat = output - input,
                });
            }
        });

        api.MapGet("/reports/inventory-value", () =>
        {
            lock (store.Gate)
                return Wire.Ok(new
                {
                    by_branch = store.Branches.Select(b => (Branch: b, Rows: store.Stock.Where(s => s.BranchId == b.Id).ToList()))
                        .Where(x => x.Rows.Count > 0)
                        .Select(x => new
                        {
                            branch_id = x.Branch.Id, branch_name = x.Branch.NameAr, total_units = x.Rows.Sum(s => s.Quantity),
                            cost_value = x.Rows.Sum(s => s.Quantity * (store.Products.FirstOrDefault(p => p.Id == s.ProductId)?.CostPrice ?? 0)),
                        }).ToList(),
                });
        });

        api.MapGet("/reports/customer-debts", () =>
        {
            lock (store.Gate)
                return Wire.Ok(store.Customers.Where(c => c.CurrentBalance > 0).OrderByDescending(c => c.CurrentBalance).Select(c => new
                {
                    c.Id, c.Name, c.Phone, c.CurrentBalance,
                    last_invoice_at = store.Invoices.Where(i => i.CustomerId == c.Id).Select(i => (DateTime?)i.IssuedAt).Max(),
                }).ToList());
        });

        api.MapGet("/reports/loyalty", () =>
        {
            lock (store.Gate)
                return Wire.Ok(store.Customers.Where(c => c.LoyaltyPoints > 0).OrderByDescending(c => c.LoyaltyPoints)
                    .Select(c => new { c.Id, c.Name, c.Tier, c.LoyaltyPoints }).ToList());
        });

        // Members, groups, trainers, subscription invoices and commission payouts are the gym
        // area's records; without them the report has only the attendance rows.
        api.MapGet("/reports/membership", (string? from, string? to) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                var members = store.Records("members");
                var groups = store.Records("training_groups");
                var trainers = store.Records("trainers");
                var invoices = store.Records("GymInvoices");
                var visits = store.Attendance.Where(a => a.EnteredAt >= f && a.EnteredAt < t).ToList();
                var now = DateTime.UtcNow;
                bool In(JsonElement r, string key) => JsonRead.Date(r, key) is { } d && d >= f && d < t;
                string? Status(JsonElement m) => JsonRead.String(m, "status");
                // a subscription invoice after the member's first one is a renewal
                bool Renewal(JsonElement i) => invoices.Any(x => JsonRead.Long(x, "member_id") == JsonRead.Long(i, "member_id") && JsonRead.Long(x, "id") < JsonRead.Long(i, "id"));
                var period = invoices.Where(i => In(i, "issued_at")).ToList();
                var current = members.Where(m => JsonRead.Bool(m, "is_active")).ToList();
                long? GroupOf(long memberId) => JsonRead.Long(members.FirstOrDefault(m => JsonRead.Long(m, "id") == memberId), "group_id");
                return Wire.Ok(new
                {
                    new_members = members.Count(m => In(m, "created_at")),
                    renewals = period.Count(Renewal),
                    revenue = period.Sum(i => JsonRead.Decimal(i, "grand_total")),
                    collected = period.Sum(i => JsonRead.Decimal(i, "paid_amount")),
                    outstanding = period.Sum(i => JsonRead.Decimal(i, "grand_total") - JsonRead.Decimal(i, "paid_amount")),
                    snapshot = new
                    {
                        total = current.Count, active = current.Count(m => Status(m) == "active"),
                        expired = current.Count(m => Status(m) == "expired"), frozen = current.Count(m => Status(m) == "frozen"),
                        expiring_7d = current.Count(m => Status(m) == "active" && JsonRead.Date(m, "expires_at") is { } e && e < now.AddDays(7)),
                    },
                    by_plan = period.GroupBy(i => JsonRead.String(i, "plan") ?? "").Select(g => new
                    {
                        plan = g.Key, invoices = g.Count(), renewals = g.Count(Renewal),
                        revenue = g.Sum(i => JsonRead.Decimal(i, "grand_total")), collected = g.Sum(i => JsonRead.Decimal(i, "paid_amount")),
                    }).ToList(),
                    attendance = new { visits = visits.Count, visitors = visits.Select(a => a.MemberId).Distinct().Count() },
                    by_group = groups.Select(g => new
                    {
                        name = JsonRead.String(g, "name") ?? "",
                        trainer_name = JsonRead.String(trainers.FirstOrDefault(tr => JsonRead.Long(tr, "id") == JsonRead.Long(g, "trainer_id")), "name"),
                        enrolled = current.Count(m => JsonRead.Long(m, "group_id") == JsonRead.Long(g, "id") && Status(m) != "expired"),
                        visits = visits.Count(a => GroupOf(a.MemberId) == JsonRead.Long(g, "id")),
                    }).ToList(),
                });
            }
        });

        api.MapGet("/reports/trainer-commissions", (string? from, string? to) =>
        {
            if (!TryRange(from, to, out var f, out var t)) return BadDate();
            lock (store.Gate)
            {
                var invoices = store.Records("GymInvoices").Where(i => JsonRead.Date(i, "issued_at") is { } d && d >= f && d < t).ToList();
                var payouts = store.Records("TrainerPayouts").Where(p => JsonRead.Date(p, "paid_at") is { } d && d >= f && d < t).ToList();
                return Wire.Ok(new
                {
                    trainers = store.Records("trainers").Where(tr => JsonRead.Bool(tr, "is_active")).Select(tr =>
                    {
                        var pct = JsonRead.Decimal(tr, "commission_pct");
                        var accrued = Money.Round(invoices.Where(i => JsonRead.Long(i, "trainer_id") == JsonRead.Long(tr, "id")).Sum(i => JsonRead.Decimal(i, "paid_amount")) * pct / 100m);
                        var paid = payouts.Where(p => JsonRead.Long(p, "trainer_id") == JsonRead.Long(tr, "id")).Sum(p => JsonRead.Decimal(p, "amount"));
                        return new { name = JsonRead.String(tr, "name") ?? "", commission_pct = pct, accrued, paid, outstanding = accrued - paid };
                    }).ToList(),
                });
            }
        });
    }

    private static IEnumerable<Account> ExpenseCategories(Store store) =>
        store.Accounts.Where(a => a.Type == "expense" && a.IsActive && a.Code != Store.CostOfSalesAccount).OrderBy(a => a.Code);

    /// <summary>The open drawer session of the branch, when the POS area keeps drawer sessions.</summary>
    private static long? OpenDrawerSession(Store store, long branchId) =>
        store.Records("drawer_sessions").Where(d => JsonRead.String(d, "status") == "open" && JsonRead.Long(d, "branch_id") == branchId)
            .Select(d => JsonRead.Long(d, "id")).FirstOrDefault();

    private static Dictionary<string, object?> ExpenseRow(Store store, Expense e)
    {
        var category = store.Accounts.FirstOrDefault(a => a.Id == e.CategoryId);
        return new()
        {
            ["id"] = e.Id, ["expense_no"] = e.ExpenseNo, ["expense_date"] = e.ExpenseDate, ["amount"] = e.Amount, ["method"] = e.Method,
            ["status"] = e.Status, ["beneficiary"] = e.Beneficiary, ["category_id"] = e.CategoryId, ["category_code"] = category?.Code,
            ["category_name"] = category?.NameAr, ["branch_name"] = store.Branches.FirstOrDefault(b => b.Id == e.BranchId)?.NameAr,
            ["check_id"] = e.CheckId, ["created_by_name"] = e.CreatedByName,
        };
    }

    private static Dictionary<string, object?> ExpenseDetail(Store store, Expense e)
    {
        var row = ExpenseRow(store, e);
        row["notes"] = e.Notes;
        row["drawer_session_id"] = e.DrawerSessionId;
        row["voided_by_name"] = e.VoidedByName;
        row["void_reason"] = e.VoidReason;
        row["check"] = store.Cheques.FirstOrDefault(c => c.Id == e.CheckId) is { } c
            ? new { c.Id, c.CheckNumber, c.BankName, c.Amount, c.DueDate, c.Direction, c.Status }
            : null;
        row["journal_entries"] = store.Ledger().Where(x => x.RefTable == "expenses" && x.RefId == e.Id).Select(JournalRow).ToList();
        return row;
    }

    private static object JournalRow(LedgerEntry x) => new
    {
        x.Id, x.EntryNo, entry_date = x.Date, x.Description, x.TotalDebit, x.TotalCredit, status = "posted", ref_table = x.RefTable, ref_id = x.RefId,
    };

    /// <summary>Debit-minus-credit as the account's own side: positive for a normal balance.</summary>
    internal static decimal Natural(string type, decimal debitMinusCredit) =>
        type is "asset" or "expense" ? debitMinusCredit : -debitMinusCredit;

    /// <summary>Optional yyyy-MM-dd bounds; "to" counts its whole day.</summary>
    private static bool TryRange(string? from, string? to, out DateTime f, out DateTime t)
    {
        f = DateTime.MinValue;
        t = DateTime.MaxValue;
        if (!string.IsNullOrEmpty(from))
        {
            if (!DateTime.TryParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out f)) return false;
        }
        if (!string.IsNullOrEmpty(to))
        {
            if (!DateTime.TryParseExact(to, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)) return false;
            t = day.AddDays(1);
        }
        return true;
    }

    private static IResult BadDate() => Refuse("validation_error", "التاريخ يجب أن يكون بصيغة yyyy-MM-dd");
}
