// Records of the customers area: instalment plans (made by POST /invoices with an installment
// block) and the cheque portfolio (made by cheque payments), and what the screens read back from
// them: a plan's schedule settled from the payments on its invoice, a customer's statement from
// invoices and payments, a cheque's journal from its moves.
using System.Text.Json;

namespace Welnovik.StubServer;

public sealed class InstallmentPlan : Row
{
    public long InvoiceId { get; set; } public long CustomerId { get; set; }
    public decimal GrandTotal { get; set; } public decimal Markup { get; set; } public decimal DownPayment { get; set; }
    public int Periods { get; set; } public int PeriodLengthMonths { get; set; } public decimal ExtraPct { get; set; }
    public List<PlanInstalment> Schedule { get; set; } = new();
    public DateTime CreatedAt { get; set; }
}
public sealed class PlanInstalment { public int PeriodIndex { get; set; } public DateTime DueDate { get; set; } public decimal Amount { get; set; } }

public sealed class Cheque : Row
{
    public string Direction { get; set; } = "in"; public string CheckNumber { get; set; } = ""; public string? BankName { get; set; }
    public decimal Amount { get; set; } public DateTime? DueDate { get; set; } public string Status { get; set; } = "pending";
    public long? CustomerId { get; set; } public long? SupplierId { get; set; } public long? EndorsedToSupplierId { get; set; }
    public long? DepositAccountId { get; set; } public long PaymentId { get; set; } public string? Notes { get; set; }
    public DateTime CreatedAt { get; set; }
    public List<ChequeEntry> Journal { get; set; } = new();
}
public sealed class ChequeEntry { public string EntryNo { get; set; } = ""; public DateTime EntryDate { get; set; } public decimal TotalDebit { get; set; } public string Description { get; set; } = ""; }

public sealed partial class Store
{
    public readonly List<InstallmentPlan> InstallmentPlans = new();
    public readonly List<Cheque> Cheques = new();
    private long _chequeEntryNo;

    /// <summary>The moves each cheque state allows (as Welnovik.Core.Helpers.ChecksLifecycle) and the state each leads to.</summary>
    private static readonly Dictionary<(string, string), string[]> ChequeMoves = new()
    {
        [("in", "pending")] = new[] { "deposit", "endorse", "bounce", "cancel" },
        [("in", "deposited")] = new[] { "clear", "bounce", "cancel" },
        [("out", "pending")] = new[] { "clear", "bounce", "cancel" },
    };
    private static readonly Dictionary<string, string> ChequeStatusLabels = new()
    {
        ["pending"] = "معلّق", ["deposited"] = "مودَع", ["endorsed"] = "مظهَّر", ["cleared"] = "مصروف", ["bounced"] = "مرتد", ["cancelled"] = "ملغى",
    };
    private static readonly Dictionary<string, (string Status, string Label)> ChequeTargets = new()
    {
        ["deposit"] = ("deposited", "إيداع"), ["endorse"] = ("endorsed", "تظهير"), ["clear"] = ("cleared", "صرف"),
        ["bounce"] = ("bounced", "ارتداد"), ["cancel"] = ("cancelled", "إلغاء"),
    };

    // ------------------------------------------------------------------ payments

    /// <summary>
    /// A payment from a customer (party "customer") or to a supplier: lowers the party's balance,
    /// pays toward the invoice / purchase order named, and a cheque payment enters the portfolio as
    /// a pending cheque. Returns an error text instead when the body does not hold.
    /// </summary>
    public (object? Data, string? Error) PartyPayment(string party, long partyId, JsonElement b, UserCfg user)
    {
        var amount = JsonRead.Decimal(b, "amount");
        var method = JsonRead.String(b, "method") ?? "cash";
        var checkNo = JsonRead.String(b, "check_no", "check_number")?.Trim();
        if (amount <= 0) return (null, "المبلغ غير صحيح");
        if (method == "cheque" && string.IsNullOrEmpty(checkNo)) return (null, "رقم الشيك مطلوب");
        var invoiceId = party == "customer" ? JsonRead.PositiveId(b, "invoice_id") : null;
        var inv = Invoices.FirstOrDefault(x => x.Id == invoiceId);
        if (invoiceId is not null && (inv?.CustomerId != partyId || inv.OriginalInvoiceId is not null)) return (null, $"الفاتورة {invoiceId} لا تخص هذا العميل");
        var poId = party == "supplier" ? JsonRead.PositiveId(b, "po_id") : null;
        var po = PurchaseOrders.FirstOrDefault(x => x.Id == poId);
        if (poId is not null && po?.SupplierId != partyId) return (null, $"أمر الشراء {poId} لا يخص هذا المورد");

        var pay = PostPayment(party, partyId, amount, method, checkNo ?? JsonRead.String(b, "reference", "ref"), JsonRead.String(b, "notes"), user.Id, invoiceId, poId);
        Cheque? cheque = null;
        if (method == "cheque")
        {
            cheque = Add(Cheques, new Cheque
            {
                Direction = party == "customer" ? "in" : "out", CheckNumber = checkNo!, BankName = JsonRead.String(b, "check_bank", "bank_name"),
                Amount = amount, DueDate = JsonRead.Date(b, "check_due", "due_date"), CustomerId = party == "customer" ? partyId : null,
                SupplierId = party == "supplier" ? partyId : null, PaymentId = pay.Id, Notes = JsonRead.String(b, "notes"), CreatedAt = DateTime.UtcNow,
            });
            ChequeJournal(cheque, party == "customer" ? $"استلام شيك من {CustName(partyId)}" : $"إصدار شيك لـ {SupName(partyId)}");
        }
        var balance = party == "customer" ? Customers.First(c => c.Id == partyId).CurrentBalance : Suppliers.First(s => s.Id == partyId).CurrentBalance;
        return (new { payment_id = pay.Id, check_id = cheque?.Id, balance }, null);
    }

    /// <summary>Stores a payment (a negative amount gives money back) and moves the balances it touches.</summary>
    private Payment PostPayment(string party, long partyId, decimal amount, string method, string? reference, string? notes, long userId, long? invoiceId = null, long? poId = null)
    {
        var pay = Add(Payments, new Payment { Party = party, PartyId = partyId, InvoiceId = invoiceId, PoId = poId, Method = method, Amount = amount, Reference = reference, Notes = notes, CreatedBy = userId, CreatedAt = DateTime.UtcNow });
        if (party == "customer" && Customers.FirstOrDefault(c => c.Id == partyId) is { } cust) { cust.CurrentBalance -= amount; Touch(cust); }
        if (party == "supplier" && Suppliers.FirstOrDefault(s => s.Id == partyId) is { } sup) { sup.CurrentBalance -= amount; Touch(sup); }
        if (Invoices.FirstOrDefault(x => x.Id == invoiceId) is { } inv)
        {
            inv.PaidAmount = Math.Clamp(inv.PaidAmount + amount, 0, inv.GrandTotal);
            if (inv.Status is "pending" or "partial" or "overdue" or "paid") inv.Status = InvoiceStatus(inv);
            Touch(inv);
        }
        if (PurchaseOrders.FirstOrDefault(x => x.Id == poId) is { } po)
        {
            po.PaidAmount += amount;
            po.PaymentStatus = po.PaidAmount >= po.GrandTotal ? "paid" : po.PaidAmount > 0 ? "partial" : "unpaid";
            Touch(po);
        }
        return pay;
    }

    private string? CustName(long? id) => Customers.FirstOrDefault(c => c.Id == id)?.Name;
    private string? SupName(long? id) => Suppliers.FirstOrDefault(s => s.Id == id)?.Name;

    // ------------------------------------------------------------------ customer profile and statement

    private object CustInvoiceRow(Invoice i) => new
    {
        id = i.Id, invoice_no = i.InvoiceNo, issued_at = i.IssuedAt, customer_name = CustName(i.CustomerId),
        branch_name = Branches.FirstOrDefault(x => x.Id == i.BranchId)?.NameAr, item_count = i.Items.Count,
        grand_total = i.GrandTotal, paid_amount = i.PaidAmount, status = i.Status, payment_method = i.PaymentMethod,
    };

    public object? CustomerProfile(long id)
    {
        if (!Customers.Any(c => c.Id == id)) return null;
        var mine = Invoices.Where(i => i.CustomerId == id).ToList();
        var sales = mine.Where(i => i.OriginalInvoiceId is null).ToList();
        var lifetime = sales.Sum(i => i.GrandTotal);
        return new
        {
            id,
            stats = new { invoice_count = sales.Count, lifetime_value = lifetime, avg_invoice = sales.Count == 0 ? 0 : Money.Round(lifetime / sales.Count) },
            recent_invoices = mine.OrderByDescending(i => i.IssuedAt).ThenByDescending(i => i.Id).Take(10).Select(CustInvoiceRow).ToList(),
        };
    }

    /// <summary>
    /// Every move on the customer's account, oldest first: a sale debits its total and credits what
    /// was paid at the till, a refund credits the goods back (and debits cash handed back), a
    /// payment credits its amount (a reversal debits it).
    /// </summary>
    private List<(DateTime At, string Kind, string Ref, string Description, decimal Debit, decimal Credit)> CustomerMoves(long id)
    {
        var moves = new List<(DateTime At, string Kind, string Ref, string Description, decimal Debit, decimal Credit)>();
        foreach (var i in Invoices.Where(i => i.CustomerId == id))
        {
            if (i.OriginalInvoiceId is null)
                moves.Add((i.IssuedAt, "invoice", i.InvoiceNo, (i.PaymentMethod == "installment" ? "فاتورة تقسيط " : "فاتورة مبيعات ") + i.InvoiceNo,
                    i.GrandTotal, Math.Min(i.GrandTotal, i.Payments.Where(p => p.Method != "credit").Sum(p => p.Amount))));
            else
                moves.Add((i.IssuedAt, "refund", i.InvoiceNo, "مرتجع " + i.InvoiceNo, i.PaymentMethod == "credit" ? 0 : -i.GrandTotal, -i.GrandTotal));
        }
        foreach (var p in Payments.Where(p => p.Party == "customer" && p.PartyId == id))
            moves.Add((p.CreatedAt, "payment", p.Reference ?? $"PAY-{p.Id:D6}", p.Notes ?? (p.Amount > 0 ? "دفعة " : "رد دفعة ") + p.Method,
                Math.Max(-p.Amount, 0), Math.Max(p.Amount, 0)));
        moves.Sort((a, b) => a.At.CompareTo(b.At));
        return moves;
    }

    /// <summary>The balance before the first move: what makes the moves end at the customer's current balance.</summary>
    public decimal OpeningBalance(Customer c) => c.CurrentBalance - CustomerMoves(c.Id).Sum(m => m.Debit - m.Credit);

    /// <summary>The moves of the period, each with the balance after it.</summary>
    public object? CustomerStatement(long id, DateTime? from, DateTime? to)
    {
        var cust = Customers.FirstOrDefault(c => c.Id == id);
        if (cust is null) return null;
        var moves = CustomerMoves(id);
        var start = from?.Date ?? DateTime.MinValue;
        var end = to?.Date.AddDays(1) ?? DateTime.MaxValue;
        var balance = OpeningBalance(cust);
        balance += moves.Where(m => m.At < start).Sum(m => m.Debit - m.Credit);
        var opening = balance;
        var entries = new List<object>();
        foreach (var m in moves.Where(m => m.At >= start && m.At < end))
        {
            balance += m.Debit - m.Credit;
            entries.Add(new { entry_at = m.At, kind = m.Kind, @ref = m.Ref, description = m.Description, debit = m.Debit, credit = m.Credit, balance_after = balance });
        }
        var shown = moves.Where(m => m.At >= start && m.At < end).ToList();
        return new { opening_balance = opening, closing_balance = balance, total_debit = shown.Sum(m => m.Debit), total_credit = shown.Sum(m => m.Credit), entries };
    }

    // ------------------------------------------------------------------ instalment plans

    /// <summary>
    /// An instalment sale: the invoice as a sale on account (same pricing as invoice/create), plus
    /// the markup, the down payment paid at once, and the plan with its schedule.
    /// </summary>
    public (object? Data, string? Error) InstallmentSale(JsonElement b, UserCfg user)
    {
        var customerId = JsonRead.PositiveId(b, "customer_id");
        if (!Customers.Any(c => c.Id == customerId)) return (null, "البيع بالتقسيط يتطلب اختيار عميل");
        var baseTotal = 0m;
        foreach (var it in JsonRead.Array(b, "items"))
        {
            var prod = Products.FirstOrDefault(p => p.Id == (JsonRead.Long(it, "product_id") ?? 0));
            var qty = JsonRead.Decimal(it, "quantity");
            if (prod is null || qty <= 0) return (null, "صنف غير معروف أو كمية غير صحيحة");
            baseTotal += Money.LineGross(JsonRead.DecimalOrNull(it, "unit_price") ?? prod.SalePrice, qty, JsonRead.Decimal(it, "discount_pct"));
        }
        if (baseTotal <= 0) return (null, "أضف صنفًا واحدًا على الأقل");
        var terms = b.GetProperty("installment");
        var down = JsonRead.Decimal(terms, "down_payment");
        var periods = (int)(JsonRead.Long(terms, "periods") ?? 0);
        var months = (int)(JsonRead.Long(terms, "period_length_months") ?? 1);
        var pct = JsonRead.Decimal(terms, "extra_pct");
        if (periods <= 0 || months <= 0) return (null, "عدد الأقساط ومدة القسط يجب أن تكون 1 أو أكثر");
        var markup = Math.Round(Math.Max(0, baseTotal - down) * pct / 100m, 2, MidpointRounding.AwayFromZero);
        if (down < 0 || down >= baseTotal + markup) return (null, "المقدم يجب أن يكون أقل من إجمالي الفاتورة");

        var created = InvoiceCreate(b, user, DateTime.UtcNow);
        var inv = Invoices.First(x => x.Id == created.ServerId);
        inv.Subtotal += markup;
        inv.GrandTotal += markup;
        if (down > 0) inv.Payments.Add(new InvoicePayment { Method = JsonRead.String(terms, "first_payment_method") ?? "cash", Amount = down });
        inv.PaidAmount = down;
        inv.Status = InvoiceStatus(inv);
        inv.PaymentMethod = "installment";
        Touch(inv);
        var cust = Customers.First(c => c.Id == customerId);
        cust.CurrentBalance += markup - down; // invoice/create already put the items' total on it
        Touch(cust);

        var financed = inv.GrandTotal - down;
        var first = JsonRead.Date(terms, "initial_date")?.Date ?? DateTime.UtcNow.Date.AddMonths(1);
        var each = Math.Round(financed / periods, 2, MidpointRounding.AwayFromZero);
        var plan = Add(InstallmentPlans, new InstallmentPlan
        {
            InvoiceId = inv.Id, CustomerId = cust.Id, GrandTotal = inv.GrandTotal, Markup = markup, DownPayment = down,
            Periods = periods, PeriodLengthMonths = months, ExtraPct = pct, CreatedAt = DateTime.UtcNow,
            Schedule = Enumerable.Range(0, periods).Select(i => new PlanInstalment
            {
                PeriodIndex = i, DueDate = first.AddMonths(months * i),
                Amount = i == periods - 1 ? Math.Round(financed - each * (periods - 1), 2, MidpointRounding.AwayFromZero) : each,
            }).ToList(),
        });
        return (new { id = inv.Id, invoice_no = inv.InvoiceNo, plan_id = plan.Id, grand_total = inv.GrandTotal, paid_amount = inv.PaidAmount, status = inv.Status }, null);
    }

    /// <summary>
    /// A plan's instalments with their state: the payments on its invoice (reversals count
    /// negative) settle them in due order; an unsettled instalment past its date is overdue.
    /// </summary>
    private List<(PlanInstalment Row, string Status)> PlanRows(InstallmentPlan plan, out decimal collected)
    {
        collected = Payments.Where(p => p.Party == "customer" && p.InvoiceId == plan.InvoiceId).Sum(p => p.Amount);
        var left = collected;
        var today = DateTime.UtcNow.Date;
        var rows = new List<(PlanInstalment, string)>();
        foreach (var r in plan.Schedule)
        {
            var covered = Math.Clamp(left, 0, r.Amount);
            left -= covered;
            rows.Add((r, covered >= r.Amount ? "paid" : r.DueDate < today ? "overdue" : "pending"));
        }
        return rows;
    }

    public Dictionary<string, object?> PlanView(InstallmentPlan plan, bool withSchedule)
    {
        var rows = PlanRows(plan, out var collected);
        var paid = plan.DownPayment + collected;
        var view = new Dictionary<string, object?>
        {
            ["plan_id"] = plan.Id, ["customer_id"] = plan.CustomerId, ["invoice_id"] = plan.InvoiceId,
            ["customer_name"] = CustName(plan.CustomerId), ["invoice_no"] = Invoices.First(i => i.Id == plan.InvoiceId).InvoiceNo,
            ["grand_total"] = plan.GrandTotal, ["paid_amount"] = paid, ["remaining"] = plan.GrandTotal - paid,
            ["paid_count"] = rows.Count(r => r.Status == "paid"), ["remaining_count"] = rows.Count(r => r.Status != "paid"),
            ["overdue_count"] = rows.Count(r => r.Status == "overdue"),
        };
        if (withSchedule)
            view["schedule"] = rows.Select(r => new { period_index = r.Row.PeriodIndex, due_date = r.Row.DueDate, status = r.Status, amount = r.Row.Amount }).ToList();
        return view;
    }

    /// <summary>all | overdue | this_month | next_month (an unsettled instalment due then) | paid_this_month (a payment this month); search matches invoice no or customer name.</summary>
    public bool PlanMatches(InstallmentPlan plan, string? filter, string? search)
    {
        var q = search?.Trim() ?? "";
        if (q != "" && !(Invoices.First(i => i.Id == plan.InvoiceId).InvoiceNo.Contains(q, StringComparison.OrdinalIgnoreCase)
                        || (CustName(plan.CustomerId) ?? "").Contains(q, StringComparison.OrdinalIgnoreCase)))
            return false;
        var rows = PlanRows(plan, out _);
        var month = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
        bool OpenIn(DateTime start) => rows.Any(r => r.Status != "paid" && r.Row.DueDate >= start && r.Row.DueDate < start.AddMonths(1));
        return filter switch
        {
            null or "" or "all" => true,
            "overdue" => rows.Any(r => r.Status == "overdue"),
            "this_month" => OpenIn(month),
            "next_month" => OpenIn(month.AddMonths(1)),
            "paid_this_month" => Payments.Any(p => p.Party == "customer" && p.InvoiceId == plan.InvoiceId && p.Amount > 0 && p.CreatedAt >= month),
            _ => false,
        };
    }

    // ------------------------------------------------------------------ cheques

    private void ChequeJournal(Cheque c, string description)
    {
        c.Journal.Add(new ChequeEntry { EntryNo = $"CHQ-{++_chequeEntryNo:D6}", EntryDate = DateTime.UtcNow, TotalDebit = c.Amount, Description = description });
        Touch(c);
    }

    public Dictionary<string, object?> ChequeView(Cheque c, bool detail)
    {
        var view = new Dictionary<string, object?>
        {
            ["id"] = c.Id, ["direction"] = c.Direction, ["check_number"] = c.CheckNumber, ["bank_name"] = c.BankName,
            ["amount"] = c.Amount, ["due_date"] = c.DueDate, ["status"] = c.Status,
            ["customer_name"] = CustName(c.CustomerId), ["supplier_name"] = SupName(c.SupplierId),
            ["endorsed_to_supplier_name"] = SupName(c.EndorsedToSupplierId),
        };
        if (!detail) return view;
        view["deposit_account_name"] = Accounts.FirstOrDefault(a => a.Id == c.DepositAccountId)?.NameAr;
        view["notes"] = c.Notes;
        view["created_at"] = c.CreatedAt;
        view["journal_entries"] = c.Journal.Select(e => new { entry_no = e.EntryNo, entry_date = e.EntryDate, total_debit = e.TotalDebit, description = e.Description }).ToList();
        return view;
    }

    /// <summary>
    /// Moves a cheque to its next state if its state allows the action. A bounce or cancel gives
    /// the party's payment back; an endorsement pays the supplier with the cheque.
    /// </summary>
    public string? ChequeAction(Cheque c, string action, JsonElement b, UserCfg user)
    {
        if (!ChequeTargets.TryGetValue(action, out var target)) return $"إجراء غير معروف: {action}";
        if (!ChequeMoves.TryGetValue((c.Direction, c.Status), out var allowed) || !allowed.Contains(action))
            return $"لا يمكن {target.Label} شيك {ChequeStatusLabels.GetValueOrDefault(c.Status, c.Status)}";
        var party = c.Direction == "in" ? "customer" : "supplier";
        var partyId = c.CustomerId ?? c.SupplierId ?? 0;
        var reason = JsonRead.String(b, "notes", "reason");
        string description;
        switch (action)
        {
            case "deposit":
                c.DepositAccountId = JsonRead.PositiveId(b, "account_id") ?? Accounts.FirstOrDefault(a => a.Code == BankAccount)?.Id;
                description = "إيداع الشيك في " + Accounts.FirstOrDefault(a => a.Id == c.DepositAccountId)?.NameAr;
                break;
            case "endorse":
                var supplierId = JsonRead.PositiveId(b, "supplier_id", "person_id");
                if (!Suppliers.Any(s => s.Id == supplierId)) return "اختر المورد الذي يُظهَّر له الشيك";
                c.EndorsedToSupplierId = supplierId;
                PostPayment("supplier", supplierId!.Value, c.Amount, "cheque", c.CheckNumber, $"تظهير شيك رقم {c.CheckNumber}", user.Id);
                description = $"تظهير الشيك للمورد {SupName(supplierId)}";
                break;
            case "clear":
                description = c.Direction == "in" ? "تحصيل الشيك" : "صرف الشيك";
                break;
            default: // bounce, cancel
                PostPayment(party, partyId, -c.Amount, "cheque", c.CheckNumber, $"{target.Label} شيك رقم {c.CheckNumber}" + (string.IsNullOrWhiteSpace(reason) ? "" : $" ({reason})"), user.Id);
                description = $"{target.Label} الشيك" + (string.IsNullOrWhiteSpace(reason) ? "" : $": {reason}");
                if (!string.IsNullOrWhiteSpace(reason)) c.Notes = string.IsNullOrEmpty(c.Notes) ? reason : $"{c.Notes} · {reason}";
                break;
        }
        c.Status = target.Status;
        ChequeJournal(c, description);
        return null;
    }
}
