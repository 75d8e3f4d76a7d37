// In-memory records of the stand-in server: the seeded catalogue, what /sync/push applies, and
// what /sync/pull serves back. Every change stamps the row with the next version number (the pull
// cursor) and a UTC updated_at. One lock guards everything.
using System.Collections;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Welnovik.StubServer;

public abstract class Row
{
    [JsonPropertyOrder(-1)] public long Id { get; set; }
    public DateTime UpdatedAt { get; set; }
    [JsonIgnore] public long Version { get; set; }
}

public sealed class Branch : Row { public string Code { get; set; } = ""; public string NameAr { get; set; } = ""; public string? NameEn { get; set; } public string? Address { get; set; } public string? Phone { get; set; } public bool IsWarehouse { get; set; } public bool IsActive { get; set; } = true; }
public sealed class Category : Row { public long? ParentId { get; set; } public string NameAr { get; set; } = ""; public string? NameEn { get; set; } public string? ColorHex { get; set; } public string? Icon { get; set; } public int SortOrder { get; set; } public bool IsActive { get; set; } = true; }
public sealed class Unit : Row { public string Code { get; set; } = ""; public string NameAr { get; set; } = ""; public string? Symbol { get; set; } }
public sealed class Role : Row { public string Code { get; set; } = ""; public string NameAr { get; set; } = ""; public List<string> Permissions { get; set; } = new(); public bool IsSystem { get; set; } public int UserCount { get; set; } }
public sealed class Account : Row { public string Code { get; set; } = ""; public string NameAr { get; set; } = ""; public string Type { get; set; } = "asset"; public long? ParentId { get; set; } public bool IsActive { get; set; } = true; public bool IsSystem { get; set; } = true; public decimal Balance { get; set; } }

public sealed class Product : Row
{
    public string Sku { get; set; } = ""; public string? Barcode { get; set; }
    public string NameAr { get; set; } = ""; public string? NameEn { get; set; }
    public long? CategoryId { get; set; } public long? UnitId { get; set; } public long? SupplierId { get; set; }
    public decimal CostPrice { get; set; } public decimal SalePrice { get; set; } public decimal WholesalePrice { get; set; } public decimal MinPrice { get; set; }
    public decimal TaxRate { get; set; } public decimal MinStock { get; set; }
    public string? ImagePath { get; set; } public string? Description { get; set; }
    public bool IsActive { get; set; } = true; public bool IsService { get; set; }
    /// <summary>Sum of this product's per-branch stock rows.</summary>
    public decimal StockQuantity { get; set; }
}

public sealed class Customer : Row
{
    public string Code { get; set; } = ""; public string Name { get; set; } = "";
    public string? Phone { get; set; } public string? PhoneAlt { get; set; } public string? Email { get; set; } public string? Address { get; set; }
    public string Tier { get; set; } = "regular"; public string? TaxNo { get; set; }
    public decimal CreditLimit { get; set; } public decimal CurrentBalance { get; set; } public int LoyaltyPoints { get; set; }
    public string? Notes { get; set; } public bool IsActive { get; set; } = true; public DateTime CreatedAt { get; set; }
}

public sealed class Supplier : Row
{
    public string Code { get; set; } = ""; public string Name { get; set; } = ""; public string? ContactName { get; set; }
    public string? Phone { get; set; } public string? Email { get; set; } public string? Address { get; set; } public string? TaxNo { get; set; }
    public decimal CurrentBalance { get; set; } public int PaymentTermsDays { get; set; } public bool IsActive { get; set; } = true;
}

public sealed class CompanySettings : Row
{
    public string NameAr { get; set; } = ""; public string? NameEn { get; set; } public string? CommercialNo { get; set; } public string? TaxNo { get; set; }
    public string? Phone { get; set; } public string? Email { get; set; } public string? Address { get; set; } public string? LogoPath { get; set; }
    public string Currency { get; set; } = "EGP"; public decimal VatRate { get; set; } public string DefaultLocale { get; set; } = "ar";
    public bool DrawerEnabled { get; set; } public bool EInvoiceEnabled { get; set; } public string? EInvoiceClientId { get; set; }
}

public sealed class Invoice : Row
{
    public string InvoiceNo { get; set; } = ""; public long BranchId { get; set; } public long? CustomerId { get; set; } public long CashierId { get; set; }
    public DateTime IssuedAt { get; set; }
    public decimal Subtotal { get; set; } public decimal DiscountTotal { get; set; } public decimal TaxTotal { get; set; } public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; } public decimal ChangeAmount { get; set; }
    public string Status { get; set; } = "paid"; public string PaymentMethod { get; set; } = "cash"; public string? Notes { get; set; }
    public string? EInvoiceUuid { get; set; } public string EInvoiceStatus { get; set; } = "not_sent";
    public long? OriginalInvoiceId { get; set; }
    // Kept for later endpoints (detail, refunds); the pull sends headers only.
    [JsonIgnore] public List<InvoiceItem> Items { get; set; } = new();
    [JsonIgnore] public List<InvoicePayment> Payments { get; set; } = new();
}
public sealed class InvoiceItem { public long Id { get; set; } public long ProductId { get; set; } public string Sku { get; set; } = ""; public string Name { get; set; } = ""; public decimal Quantity { get; set; } public decimal UnitPrice { get; set; } public decimal DiscountPct { get; set; } public decimal TaxRate { get; set; } public decimal LineTotal { get; set; } }
public sealed class InvoicePayment { public string Method { get; set; } = "cash"; public decimal Amount { get; set; } public string? Reference { get; set; } }
public sealed class InvoiceRefund : Row { public long OriginalInvoiceId { get; set; } public long RefundInvoiceId { get; set; } public string? Reason { get; set; } public long RefundedBy { get; set; } public DateTime RefundedAt { get; set; } }

public sealed class PurchaseOrder : Row
{
    public string PoNo { get; set; } = ""; public long SupplierId { get; set; } public long BranchId { get; set; }
    public DateTime IssuedAt { get; set; } public DateTime? ExpectedAt { get; set; }
    public decimal Subtotal { get; set; } public decimal TaxTotal { get; set; } public decimal GrandTotal { get; set; } public decimal PaidAmount { get; set; }
    public string PaymentStatus { get; set; } = "unpaid"; public string DeliveryStatus { get; set; } = "pending";
    public string? Notes { get; set; } public long CreatedBy { get; set; }
    public List<PoItem> Items { get; set; } = new();
}
public sealed class PoItem { public long Id { get; set; } public long ProductId { get; set; } public string Sku { get; set; } = ""; public string ProductName { get; set; } = ""; public decimal Quantity { get; set; } public decimal ReceivedQty { get; set; } public decimal UnitCost { get; set; } public decimal TaxRate { get; set; } public decimal LineTotal { get; set; } }

public sealed class StockRow : Row { public long ProductId { get; set; } public long BranchId { get; set; } public decimal Quantity { get; set; } }
public sealed class AttendanceRow : Row { public long MemberId { get; set; } public DateTime EnteredAt { get; set; } public long? RecordedBy { get; set; } public string? Notes { get; set; } public bool Forced { get; set; } }

/// <summary>Customer or supplier payment (no pull bucket; changes balances).</summary>
public sealed class Payment : Row { public string Party { get; set; } = ""; public long PartyId { get; set; } public long? InvoiceId { get; set; } public long? PoId { get; set; } public string Method { get; set; } = "cash"; public decimal Amount { get; set; } public string? Reference { get; set; } public string? Notes { get; set; } public long CreatedBy { get; set; } public DateTime CreatedAt { get; set; } }
public sealed class StockMove { public long ProductId { get; set; } public long BranchId { get; set; } public decimal Change { get; set; } public string Type { get; set; } = ""; public string RefTable { get; set; } = ""; public long RefId { get; set; } public DateTime At { get; set; } }

public sealed record OpResult(string Status, long? ServerId, string? Error);

public sealed partial class Store
{
    public readonly object Gate = new();
    /// <summary>Start-up stamp; a cursor from another run of the server means "pull everything".</summary>
    private readonly string _epoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
    private long _version;

    public CompanySettings Settings = new();
    public readonly List<Branch> Branches = new();
    public readonly List<Category> Categories = new();
    public readonly List<Unit> Units = new();
    public readonly List<Product> Products = new();
    public readonly List<Customer> Customers = new();
    public readonly List<Supplier> Suppliers = new();
    public readonly List<Account> Accounts = new();
    public readonly List<Role> Roles = new();
    public readonly List<Invoice> Invoices = new();
    public readonly List<InvoiceRefund> InvoiceRefunds = new();
    public readonly List<PurchaseOrder> PurchaseOrders = new();
    public readonly List<StockRow> Stock = new();
    public readonly List<AttendanceRow> Attendance = new();
    public readonly List<Payment> Payments = new();
    public readonly List<StockMove> Moves = new();
    /// <summary>The signed-in users of users.json (the same list the login reads).</summary>
    public readonly IReadOnlyCollection<UserCfg> Users;
    /// <summary>client_op_id -> server_id of every applied op (rejections are not kept, a resend is tried again).</summary>
    private readonly Dictionary<string, long?> _appliedOps = new();

    /// <summary>Pull buckets in the order the client upserts them.</summary>
    public readonly Dictionary<string, IList> Buckets;

    public Store(IReadOnlyCollection<UserCfg> users)
    {
        Buckets = new()
        {
            ["branches"] = Branches, ["categories"] = Categories, ["units"] = Units, ["products"] = Products,
            ["customers"] = Customers, ["suppliers"] = Suppliers, ["accounts"] = Accounts, ["roles"] = Roles,
            ["invoices"] = Invoices, ["purchase_orders"] = PurchaseOrders, ["attendance"] = Attendance,
            ["invoice_refunds"] = InvoiceRefunds, ["stock"] = Stock,
        };
        Users = users;
        Seed(users);
    }

    public void Touch(Row r)
    {
        r.Version = ++_version;
        var now = DateTime.UtcNow;
        r.UpdatedAt = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
    }

    private T Add<T>(List<T> list, T row) where T : Row
    {
        if (row.Id == 0) row.Id = list.Count == 0 ? 1 : list.Max(r => r.Id) + 1;
        list.Add(row);
        Touch(row);
        return row;
    }

    public string Cursor => $"{_epoch}.{_version}";

    // ------------------------------------------------------------------ seed (own small catalogue)

    private void Seed(IReadOnlyCollection<UserCfg> users)
    {
        Settings = new CompanySettings { Id = 1, NameAr = "أسواق الواحة", NameEn = "Al Waha Markets", CommercialNo = "CR-48213", TaxNo = "512-884-301", Phone = "+20 2 2555 0100", Email = "info@alwaha.test", Address = "٢٤ شارع التحرير، الدقي، الجيزة", Currency = "EGP", VatRate = 14, DefaultLocale = "ar" };
        Touch(Settings);

        Add(Branches, new Branch { Code = "BR-01", NameAr = "فرع الدقي", NameEn = "Dokki", Address = "٢٤ شارع التحرير، الدقي", Phone = "+20 2 2555 0101" });
        Add(Branches, new Branch { Code = "BR-02", NameAr = "فرع المعادي", NameEn = "Maadi", Address = "شارع ٩، المعادي", Phone = "+20 2 2555 0102" });
        Add(Branches, new Branch { Code = "WH-01", NameAr = "المخزن المركزي", NameEn = "Central store", IsWarehouse = true });

        Add(Categories, new Category { NameAr = "بقالة", NameEn = "Grocery", ColorHex = "#f59e0b", SortOrder = 1 });
        Add(Categories, new Category { NameAr = "مشروبات ساخنة", NameEn = "Hot drinks", ColorHex = "#b45309", SortOrder = 2 });
        Add(Categories, new Category { NameAr = "منظفات", NameEn = "Cleaning", ColorHex = "#0ea5e9", SortOrder = 3 });
        Add(Categories, new Category { NameAr = "أدوات مكتبية", NameEn = "Stationery", ColorHex = "#8b5cf6", SortOrder = 4 });

        Add(Units, new Unit { Code = "pcs", NameAr = "قطعة", Symbol = "قطعة" });
        Add(Units, new Unit { Code = "kg", NameAr = "كيلوجرام", Symbol = "كجم" });
        Add(Units, new Unit { Code = "box", NameAr = "علبة", Symbol = "علبة" });

        Add(Suppliers, new Supplier { Code = "S-01", Name = "شركة الدلتا للأغذية", ContactName = "أ. رامي حلمي", Phone = "+20 101 700 0001", PaymentTermsDays = 30, CurrentBalance = 4500 });
        Add(Suppliers, new Supplier { Code = "S-02", Name = "المصنع الحديث للمنظفات", ContactName = "م. شريف عادل", Phone = "+20 101 700 0002", PaymentTermsDays = 15 });
        Add(Suppliers, new Supplier { Code = "S-03", Name = "مكتبة النهضة للتوريدات", ContactName = "أ. منى زكي", Phone = "+20 101 700 0003" });

        // (name, sku, barcode, category, unit, supplier, cost, sale, tax, min stock, stock at branch 1, stock at branch 2)
        var catalogue = new (string, string, string, long, long, long, decimal, decimal, decimal, decimal, decimal, decimal)[]
        {
            ("أرز مصري ٥ كجم", "WA-101", "6221100000011", 1, 1, 1, 120m, 150m, 0m, 10, 40, 15),
            ("مكرونة إسباجيتي ٤٠٠ جم", "WA-102", "6221100000028", 1, 1, 1, 14m, 19m, 0m, 30, 120, 60),
            ("عدس أصفر ١ كجم", "WA-103", "6221100000035", 1, 2, 1, 55m, 68m, 0m, 20, 8, 25),
            ("قهوة تركي محوج ٢٥٠ جم", "WA-201", "6221100000042", 2, 1, 1, 85m, 110m, 14m, 15, 30, 12),
            ("شاي أخضر ٢٠ كيس", "WA-202", "6221100000059", 2, 3, 1, 30m, 42m, 14m, 20, 45, 20),
            ("مسحوق غسيل ٣ كجم", "WA-301", "6221100000066", 3, 1, 2, 160m, 210m, 14m, 10, 18, 6),
            ("سائل أطباق ١ لتر", "WA-302", "6221100000073", 3, 1, 2, 35m, 48m, 14m, 25, 60, 30),
            ("كشكول ١٠٠ ورقة", "WA-401", "6221100000080", 4, 1, 3, 12m, 20m, 14m, 40, 150, 80),
            ("قلم جاف أزرق", "WA-402", "6221100000097", 4, 1, 3, 3m, 5m, 14m, 100, 400, 200),
        };
        foreach (var (name, sku, barcode, cat, unit, sup, cost, sale, tax, min, s1, s2) in catalogue)
        {
            var p = Add(Products, new Product { NameAr = name, Sku = sku, Barcode = barcode, CategoryId = cat, UnitId = unit, SupplierId = sup, CostPrice = cost, SalePrice = sale, WholesalePrice = Math.Round(sale * 0.92m, 2), MinPrice = cost, TaxRate = tax, MinStock = min });
            SetStock(p.Id, 1, s1);
            SetStock(p.Id, 2, s2);
        }
        Add(Products, new Product { NameAr = "خدمة توصيل للمنزل", Sku = "WA-900", SalePrice = 25m, TaxRate = 14m, IsService = true });

        Add(Customers, new Customer { Code = "C-0001", Name = "أحمد سمير", Phone = "+20 112 300 4001", Tier = "regular", LoyaltyPoints = 120, CreatedAt = DateTime.UtcNow.Date });
        Add(Customers, new Customer { Code = "C-0002", Name = "مؤسسة الفجر للتجارة", Phone = "+20 112 300 4002", Tier = "wholesale", CreditLimit = 10000, CurrentBalance = 1500, TaxNo = "300-221-778", CreatedAt = DateTime.UtcNow.Date });
        Add(Customers, new Customer { Code = "C-0003", Name = "هبة عادل", Phone = "+20 112 300 4003", Tier = "vip", LoyaltyPoints = 860, CreatedAt = DateTime.UtcNow.Date });

        Add(Accounts, new Account { Code = CashAccount, NameAr = "الصندوق", Type = "asset" });
        Add(Accounts, new Account { Code = BankAccount, NameAr = "البنك", Type = "asset" });
        Add(Accounts, new Account { Code = ReceivablesAccount, NameAr = "العملاء", Type = "asset" });
        Add(Accounts, new Account { Code = InventoryAccount, NameAr = "المخزون", Type = "asset" });
        Add(Accounts, new Account { Code = PayablesAccount, NameAr = "الموردون", Type = "liability" });
        Add(Accounts, new Account { Code = VatAccount, NameAr = "ضريبة القيمة المضافة", Type = "liability" });
        Add(Accounts, new Account { Code = SalesAccount, NameAr = "المبيعات", Type = "revenue" });
        Add(Accounts, new Account { Code = CostOfSalesAccount, NameAr = "تكلفة المبيعات", Type = "expense" });

        Add(Roles, new Role { Code = "admin", NameAr = "مدير النظام", Permissions = new() { "*" }, IsSystem = true });
        Add(Roles, new Role { Code = "manager", NameAr = "مدير فرع", Permissions = new() { "pos.*", "sales.*", "inventory.*", "purchases.*", "customers.*", "reports.read", "employees.read" }, IsSystem = true });
        Add(Roles, new Role { Code = "cashier", NameAr = "كاشير", Permissions = new() { "pos.sell", "pos.refund", "sales.read", "customers.read", "customers.create" }, IsSystem = true });
        foreach (var r in Roles) r.UserCount = users.Count(u => u.RoleId == r.Id);
    }

    // ------------------------------------------------------------------ stock

    private void SetStock(long productId, long branchId, decimal qty, string type = "opening", string refTable = "", long refId = 0)
    {
        var current = Stock.FirstOrDefault(s => s.ProductId == productId && s.BranchId == branchId)?.Quantity ?? 0;
        MoveStock(productId, branchId, qty - current, type, refTable, refId, force: true);
    }

    /// <summary>Changes one branch's stock row and the product's total; services and unknown products keep no stock.</summary>
    private void MoveStock(long productId, long branchId, decimal change, string type, string refTable, long refId, bool force = false)
    {
        var p = Products.FirstOrDefault(x => x.Id == productId);
        if (p is null || p.IsService || (change == 0 && !force)) return;
        var row = Stock.FirstOrDefault(s => s.ProductId == productId && s.BranchId == branchId)
                  ?? Add(Stock, new StockRow { ProductId = productId, BranchId = branchId });
        row.Quantity += change;
        Touch(row);
        p.StockQuantity = Stock.Where(s => s.ProductId == productId).Sum(s => s.Quantity);
        Touch(p);
        Moves.Add(new StockMove { ProductId = productId, BranchId = branchId, Change = change, Type = type, RefTable = refTable, RefId = refId, At = DateTime.UtcNow });
    }

    // ------------------------------------------------------------------ push

    /// <summary>Applies one op, or answers "duplicate" for a client_op_id already applied.</summary>
    public object Push(JsonElement op, UserCfg user)
    {
        var opId = JsonRead.String(op, "client_op_id") ?? "";
        if (!Guid.TryParse(opId, out _))
            return new { client_op_id = opId, status = "rejected", server_id = (long?)null, original_status = (string?)null, error = "client_op_id is missing or not a GUID" };
        var key = opId.ToLowerInvariant();
        if (_appliedOps.TryGetValue(key, out var prior))
            return new { client_op_id = opId, status = "duplicate", server_id = prior, original_status = (string?)"applied", error = (string?)null };

        var entity = JsonRead.String(op, "entity") ?? "";
        var kind = JsonRead.String(op, "op") ?? "";
        var payload = op.TryGetProperty("payload", out var pl) && pl.ValueKind == JsonValueKind.Object ? pl : default;
        var at = JsonRead.Date(op, "client_ts") ?? DateTime.UtcNow;
        OpResult result;
        if (payload.ValueKind != JsonValueKind.Object)
            result = new OpResult("rejected", null, "payload must be an object");
        else
            result = $"{entity}/{kind}" switch
            {
                "invoice/create" => InvoiceCreate(payload, user, at),
                "invoice/refund" => InvoiceRefundOp(payload, user, at),
                "customer_payment/create" => CustomerPayment(payload, user),
                "supplier_payment/create" => SupplierPayment(payload, user),
                "purchase_order/create" => PurchaseOrderCreate(payload, user, at),
                "purchase_order/receive" => PurchaseOrderReceive(payload),
                "stock_adjustment/create" => StockAdjustment(payload),
                "stock_transfer/create" => StockTransfer(payload),
                "attendance/check_in" => AttendanceCheckIn(payload, user, at),
                "customer/create" => CustomerCreate(payload),
                _ => new OpResult("rejected", null, $"unsupported op {entity}/{kind}"),
            };
        if (result.Status == "applied") _appliedOps[key] = result.ServerId;
        return new { client_op_id = opId, status = result.Status, server_id = result.ServerId, original_status = (string?)null, error = result.Error };
    }

    private static OpResult Reject(string error) => new("rejected", null, error);

    /// <summary>An id of 0 plus a _local_refs hint means the client never resolved the reference.</summary>
    private static string MissingRef(JsonElement p, string field) =>
        p.TryGetProperty("_local_refs", out _)
            ? $"{field} is 0 and _local_refs was not resolved by the client"
            : $"{field} is missing or 0";

    private OpResult InvoiceCreate(JsonElement p, UserCfg user, DateTime at)
    {
        var branchId = JsonRead.PositiveId(p, "branch_id") ?? user.BranchId ?? 1;
        var customerId = JsonRead.PositiveId(p, "customer_id");
        var inv = new Invoice { BranchId = branchId, CustomerId = customerId, CashierId = user.Id, IssuedAt = at, Notes = JsonRead.String(p, "notes") };
        foreach (var it in JsonRead.Array(p, "items"))
        {
            var pid = JsonRead.Long(it, "product_id") ?? 0;
            var prod = Products.FirstOrDefault(x => x.Id == pid);
            var qty = JsonRead.Decimal(it, "quantity");
            var unit = JsonRead.DecimalOrNull(it, "unit_price") ?? prod?.SalePrice ?? 0;
            var disc = JsonRead.Decimal(it, "discount_pct");
            var rate = prod?.TaxRate ?? Settings.VatRate;
            var gross = Money.LineGross(unit, qty, disc);
            var (net, tax) = Money.ExtractFromGross(gross, rate);
            inv.Items.Add(new InvoiceItem { Id = inv.Items.Count + 1, ProductId = pid, Sku = prod?.Sku ?? "", Name = prod?.NameAr ?? "", Quantity = qty, UnitPrice = unit, DiscountPct = disc, TaxRate = rate, LineTotal = gross });
            inv.Subtotal += net; inv.TaxTotal += tax; inv.GrandTotal += gross;
            inv.DiscountTotal += Money.Round(unit * qty) - gross;
        }
        foreach (var pm in JsonRead.Array(p, "payments"))
            inv.Payments.Add(new InvoicePayment { Method = JsonRead.String(pm, "method") ?? "cash", Amount = JsonRead.Decimal(pm, "amount"), Reference = JsonRead.String(pm, "reference", "ref") });

        // "credit" (on account) is not money received; the rest goes on the customer's balance.
        var paid = inv.Payments.Where(x => x.Method != "credit").Sum(x => x.Amount);
        inv.PaidAmount = Math.Min(paid, inv.GrandTotal);
        inv.ChangeAmount = Math.Max(0, paid - inv.GrandTotal);
        inv.Status = InvoiceStatus(inv);
        var methods = inv.Payments.Select(x => x.Method).Distinct().ToList();
        inv.PaymentMethod = methods.Count switch { 0 => customerId is null ? "cash" : "credit", 1 => methods[0], _ => "mixed" };
        Add(Invoices, inv);
        inv.InvoiceNo = $"INV-{inv.Id:D6}";

        foreach (var it in inv.Items) MoveStock(it.ProductId, branchId, -it.Quantity, "sale", "invoices", inv.Id);
        var cust = Customers.FirstOrDefault(x => x.Id == customerId);
        if (cust is not null && inv.GrandTotal > inv.PaidAmount)
        {
            cust.CurrentBalance += inv.GrandTotal - inv.PaidAmount;
            Touch(cust);
        }
        return new OpResult("applied", inv.Id, null);
    }

    private static string InvoiceStatus(Invoice inv) =>
        inv.PaidAmount >= inv.GrandTotal ? "paid" : inv.PaidAmount > 0 ? "partial" : "pending";

    private OpResult InvoiceRefundOp(JsonElement p, UserCfg user, DateTime at)
    {
        var origId = JsonRead.Long(p, "original_invoice_id") ?? 0;
        if (origId <= 0) return Reject(MissingRef(p, "original_invoice_id"));
        var orig = Invoices.FirstOrDefault(x => x.Id == origId);
        if (orig is null) return Reject($"invoice {origId} not found");

        var method = JsonRead.String(p, "refund_method") ?? "cash";
        var reason = JsonRead.String(p, "reason");
        var refund = new Invoice { BranchId = orig.BranchId, CustomerId = orig.CustomerId, CashierId = user.Id, IssuedAt = at, Status = "refunded", PaymentMethod = method, Notes = reason, OriginalInvoiceId = orig.Id };
        foreach (var it in JsonRead.Array(p, "items"))
        {
            var pid = JsonRead.Long(it, "product_id") ?? 0;
            var qty = Math.Abs(JsonRead.Decimal(it, "quantity"));
            var sold = orig.Items.FirstOrDefault(x => x.ProductId == pid);
            var prod = Products.FirstOrDefault(x => x.Id == pid);
            var unit = sold?.UnitPrice ?? prod?.SalePrice ?? 0;
            var disc = sold?.DiscountPct ?? 0;
            var rate = sold?.TaxRate ?? prod?.TaxRate ?? Settings.VatRate;
            var gross = Money.LineGross(unit, qty, disc);
            var (net, tax) = Money.ExtractFromGross(gross, rate);
            refund.Items.Add(new InvoiceItem { Id = refund.Items.Count + 1, ProductId = pid, Sku = sold?.Sku ?? prod?.Sku ?? "", Name = sold?.Name ?? prod?.NameAr ?? "", Quantity = -qty, UnitPrice = unit, DiscountPct = disc, TaxRate = rate, LineTotal = -gross });
            refund.Subtotal -= net; refund.TaxTotal -= tax; refund.GrandTotal -= gross;
        }
        refund.PaidAmount = refund.GrandTotal;
        refund.Payments.Add(new InvoicePayment { Method = method, Amount = refund.GrandTotal });
        Add(Invoices, refund);
        refund.InvoiceNo = $"RET-{refund.Id:D6}";

        foreach (var it in refund.Items) MoveStock(it.ProductId, orig.BranchId, -it.Quantity, "return_in", "invoices", refund.Id);
        Add(InvoiceRefunds, new InvoiceRefund { OriginalInvoiceId = orig.Id, RefundInvoiceId = refund.Id, Reason = reason, RefundedBy = user.Id, RefundedAt = at });

        // The original turns "refunded" once every sold unit has come back.
        var returned = Invoices.Where(x => x.OriginalInvoiceId == orig.Id).SelectMany(x => x.Items).Sum(x => -x.Quantity);
        if (returned >= orig.Items.Sum(x => x.Quantity) && orig.Status != "refunded")
        {
            orig.Status = "refunded";
            Touch(orig);
        }
        var cust = Customers.FirstOrDefault(x => x.Id == orig.CustomerId);
        if (cust is not null && method == "credit")
        {
            cust.CurrentBalance += refund.GrandTotal; // negative: lowers what the customer owes
            Touch(cust);
        }
        return new OpResult("applied", refund.Id, null);
    }

    private OpResult CustomerPayment(JsonElement p, UserCfg user)
    {
        var customerId = JsonRead.Long(p, "customer_id") ?? 0;
        if (customerId <= 0) return Reject(MissingRef(p, "customer_id"));
        var cust = Customers.FirstOrDefault(x => x.Id == customerId);
        if (cust is null) return Reject($"customer {customerId} not found");
        var amount = JsonRead.Decimal(p, "amount");
        var invoiceId = JsonRead.PositiveId(p, "invoice_id");
        var pay = Add(Payments, new Payment { Party = "customer", PartyId = customerId, InvoiceId = invoiceId, Method = JsonRead.String(p, "method") ?? "cash", Amount = amount, Reference = JsonRead.String(p, "ref", "reference"), Notes = JsonRead.String(p, "notes"), CreatedBy = user.Id, CreatedAt = DateTime.UtcNow });
        cust.CurrentBalance -= amount;
        Touch(cust);
        var inv = Invoices.FirstOrDefault(x => x.Id == invoiceId);
        if (inv is not null)
        {
            inv.PaidAmount = Math.Min(inv.GrandTotal, inv.PaidAmount + amount);
            if (inv.Status is "pending" or "partial" or "overdue") inv.Status = InvoiceStatus(inv);
            Touch(inv);
        }
        return new OpResult("applied", pay.Id, null);
    }

    private OpResult SupplierPayment(JsonElement p, UserCfg user)
    {
        var supplierId = JsonRead.Long(p, "supplier_id") ?? 0;
        if (supplierId <= 0) return Reject(MissingRef(p, "supplier_id"));
        var sup = Suppliers.FirstOrDefault(x => x.Id == supplierId);
        if (sup is null) return Reject($"supplier {supplierId} not found");
        var amount = JsonRead.Decimal(p, "amount");
        var poId = JsonRead.PositiveId(p, "po_id");
        var pay = Add(Payments, new Payment { Party = "supplier", PartyId = supplierId, PoId = poId, Method = JsonRead.String(p, "method") ?? "cash", Amount = amount, Reference = JsonRead.String(p, "reference", "ref"), Notes = JsonRead.String(p, "notes"), CreatedBy = user.Id, CreatedAt = DateTime.UtcNow });
        sup.CurrentBalance -= amount;
        Touch(sup);
        var po = PurchaseOrders.FirstOrDefault(x => x.Id == poId);
        if (po is not null)
        {
            po.PaidAmount += amount;
            po.PaymentStatus = po.PaidAmount >= po.GrandTotal ? "paid" : po.PaidAmount > 0 ? "partial" : "unpaid";
            Touch(po);
        }
        return new OpResult("applied", pay.Id, null);
    }

    private OpResult PurchaseOrderCreate(JsonElement p, UserCfg user, DateTime at)
    {
        var supplierId = JsonRead.Long(p, "supplier_id") ?? 0;
        if (supplierId <= 0) return Reject(MissingRef(p, "supplier_id"));
        var sup = Suppliers.FirstOrDefault(x => x.Id == supplierId);
        if (sup is null) return Reject($"supplier {supplierId} not found");
        var po = new PurchaseOrder { SupplierId = supplierId, BranchId = JsonRead.PositiveId(p, "branch_id") ?? user.BranchId ?? 1, IssuedAt = at, ExpectedAt = JsonRead.Date(p, "expected_at"), Notes = JsonRead.String(p, "notes"), CreatedBy = user.Id };
        var nextItemId = PurchaseOrders.SelectMany(x => x.Items).Select(x => x.Id).DefaultIfEmpty(0).Max();
        foreach (var it in JsonRead.Array(p, "items"))
        {
            var pid = JsonRead.Long(it, "product_id") ?? 0;
            var prod = Products.FirstOrDefault(x => x.Id == pid);
            var qty = JsonRead.Decimal(it, "quantity");
            var cost = JsonRead.DecimalOrNull(it, "unit_cost") ?? prod?.CostPrice ?? 0;
            var rate = JsonRead.DecimalOrNull(it, "tax_rate") ?? prod?.TaxRate ?? 0;
            var line = Money.Round(qty * cost);
            var (tax, _) = Money.AddToNet(line, rate);
            po.Items.Add(new PoItem { Id = ++nextItemId, ProductId = pid, Sku = prod?.Sku ?? "", ProductName = prod?.NameAr ?? "", Quantity = qty, UnitCost = cost, TaxRate = rate, LineTotal = line });
            po.Subtotal += line; po.TaxTotal += tax;
        }
        po.GrandTotal = po.Subtotal + po.TaxTotal;
        Add(PurchaseOrders, po);
        po.PoNo = $"PO-{po.Id:D6}";
        sup.CurrentBalance += po.GrandTotal;
        Touch(sup);
        return new OpResult("applied", po.Id, null);
    }

    /// <summary>Answers with the PO's own id (the client writes server_id back onto the order).</summary>
    private OpResult PurchaseOrderReceive(JsonElement p)
    {
        var poId = JsonRead.Long(p, "po_id", "purchase_order_id") ?? 0;
        if (poId <= 0) return Reject(MissingRef(p, "po_id"));
        var po = PurchaseOrders.FirstOrDefault(x => x.Id == poId);
        if (po is null) return Reject($"purchase order {poId} not found");
        foreach (var line in JsonRead.Array(p, "lines"))
        {
            var itemId = JsonRead.Long(line, "po_item_id", "purchase_order_item_id") ?? 0;
            var qty = JsonRead.DecimalOrNull(line, "qty_received") ?? JsonRead.Decimal(line, "quantity");
            var item = po.Items.FirstOrDefault(x => x.Id == itemId);
            if (item is null || qty <= 0) continue;
            item.ReceivedQty += qty;
            MoveStock(item.ProductId, po.BranchId, qty, "purchase_in", "purchase_orders", po.Id);
        }
        var received = po.Items.Sum(x => x.ReceivedQty);
        po.DeliveryStatus = received >= po.Items.Sum(x => x.Quantity) ? "received" : received > 0 ? "partial" : "pending";
        Touch(po);
        return new OpResult("applied", po.Id, null);
    }

    private OpResult StockAdjustment(JsonElement p)
    {
        var branchId = JsonRead.Long(p, "branch_id") ?? 0;
        if (!Branches.Any(x => x.Id == branchId)) return Reject($"branch {branchId} not found");
        foreach (var it in JsonRead.Array(p, "items"))
            SetStock(JsonRead.Long(it, "product_id") ?? 0, branchId, JsonRead.Decimal(it, "quantity"), "adjustment", "manual");
        return new OpResult("applied", null, null);
    }

    private OpResult StockTransfer(JsonElement p)
    {
        var from = JsonRead.Long(p, "from_branch_id") ?? 0;
        var to = JsonRead.Long(p, "to_branch_id") ?? 0;
        if (!Branches.Any(x => x.Id == from) || !Branches.Any(x => x.Id == to) || from == to)
            return Reject($"branches {from} -> {to} are not two known branches");
        foreach (var it in JsonRead.Array(p, "items"))
        {
            var pid = JsonRead.Long(it, "product_id") ?? 0;
            var qty = JsonRead.Decimal(it, "quantity");
            MoveStock(pid, from, -qty, "transfer_out", "stock_transfers", 0);
            MoveStock(pid, to, qty, "transfer_in", "stock_transfers", 0);
        }
        return new OpResult("applied", null, null);
    }

    private OpResult AttendanceCheckIn(JsonElement p, UserCfg user, DateTime at)
    {
        var memberId = JsonRead.Long(p, "member_id") ?? 0;
        if (memberId <= 0) return Reject(MissingRef(p, "member_id"));
        if (!Members.Any(m => m.Id == memberId)) return Reject($"member {memberId} not found");
        var row = Add(Attendance, new AttendanceRow { MemberId = memberId, EnteredAt = at, RecordedBy = user.Id, Notes = JsonRead.String(p, "notes"), Forced = JsonRead.Bool(p, "force") });
        CountVisit(row);
        return new OpResult("applied", row.Id, null);
    }

    private OpResult CustomerCreate(JsonElement p)
    {
        var c = Add(Customers, new Customer
        {
            Name = JsonRead.String(p, "name") ?? "", Phone = JsonRead.String(p, "phone"), PhoneAlt = JsonRead.String(p, "phone_alt"), Email = JsonRead.String(p, "email"), Address = JsonRead.String(p, "address"),
            Tier = JsonRead.String(p, "tier") ?? "regular", TaxNo = JsonRead.String(p, "tax_no"), CreditLimit = JsonRead.Decimal(p, "credit_limit"), Notes = JsonRead.String(p, "notes"), CreatedAt = DateTime.UtcNow,
        });
        c.Code = $"C-{c.Id:D4}";
        return new OpResult("applied", c.Id, null);
    }

    // ------------------------------------------------------------------ pull

    /// <summary>
    /// Rows changed after the cursor, oldest change first, at most <paramref name="limit"/> rows.
    /// The returned server_ts is the version of the last row sent (or the current one when all
    /// was sent), so the next page starts right after it.
    /// </summary>
    public Dictionary<string, object?> Pull(string? since, string? entities, int limit)
    {
        long from = 0;
        var parts = (since ?? "").Split('.');
        if (parts.Length == 2 && parts[0] == _epoch && long.TryParse(parts[1], out var v) && v <= _version) from = v;
        var wanted = string.IsNullOrWhiteSpace(entities) ? null : entities.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        DeriveBalances(); // accounts carry their balance, which follows the ledger

        var changed = new List<(string Bucket, Row Row)>();
        if (Settings.Version > from && (wanted is null || wanted.Contains("company_settings"))) changed.Add(("company_settings", Settings));
        foreach (var (name, list) in Buckets)
            if (wanted is null || wanted.Contains(name))
                foreach (Row r in list)
                    if (r.Version > from) changed.Add((name, r));
        changed.Sort((a, b) => a.Row.Version.CompareTo(b.Row.Version));

        var hasMore = changed.Count > limit;
        var page = changed.Take(limit).ToList();
        var data = new Dictionary<string, object?>();
        foreach (var group in page.GroupBy(x => x.Bucket))
            data[group.Key] = group.Key == "company_settings" ? group.First().Row : group.Select(x => (object)x.Row).ToList();
        data["server_ts"] = hasMore ? $"{_epoch}.{page[^1].Row.Version}" : Cursor;
        data["has_more"] = hasMore;
        return data;
    }

    // ------------------------------------------------------------------ test hook

    private static readonly HashSet<string> Editable = new() { "branches", "categories", "units", "products", "customers", "suppliers", "accounts", "roles" };

    /// <summary>
    /// Merges the body's fields into row {id} of a master-data bucket (creating it if absent), or
    /// into company_settings, or sets stock ("stock/{product_id}" with {branch_id, quantity}).
    /// </summary>
    public (object? Row, string? Error) AdminPatch(string bucket, long id, JsonElement body)
    {
        if (bucket == "company_settings")
        {
            Settings = (CompanySettings)Merge(Settings, body);
            Settings.Id = 1;
            Touch(Settings);
            return (Settings, null);
        }
        if (bucket == "stock")
        {
            if (!Products.Any(x => x.Id == id)) return (null, $"product {id} not found");
            var branchId = JsonRead.Long(body, "branch_id") ?? 1;
            SetStock(id, branchId, JsonRead.Decimal(body, "quantity"), "adjustment", "stub");
            return (Stock.First(s => s.ProductId == id && s.BranchId == branchId), null);
        }
        if (!Editable.Contains(bucket) || !Buckets.TryGetValue(bucket, out var list))
            return (null, $"bucket '{bucket}' cannot be edited here (use one of: company_settings, stock, {string.Join(", ", Editable)})");
        var index = -1;
        for (var i = 0; i < list.Count; i++) if (((Row)list[i]!).Id == id) index = i;
        var type = list.GetType().GetGenericArguments()[0];
        var row = index >= 0 ? (Row)list[index]! : (Row)Activator.CreateInstance(type)!;
        var merged = Merge(row, body);
        merged.Id = id;
        if (merged is Product mp && index >= 0) mp.StockQuantity = ((Product)row).StockQuantity; // stock moves only through stock rows
        if (index >= 0) list[index] = merged; else list.Add(merged);
        Touch(merged);
        return (merged, null);
    }

    private static Row Merge(Row row, JsonElement body)
    {
        var node = JsonSerializer.SerializeToNode(row, row.GetType(), Wire.Json)!.AsObject();
        foreach (var prop in body.EnumerateObject())
            node[prop.Name] = JsonNode.Parse(prop.Value.GetRawText());
        return (Row)node.Deserialize(row.GetType(), Wire.Json)!;
    }
}

/// <summary>Same rounding and tax rules as Welnovik.Core.Helpers.TaxCalculator (prices include VAT).</summary>
public static class Money
{
    public static decimal Round(decimal v) => Math.Round(v, 2, MidpointRounding.ToEven);
    public static decimal LineGross(decimal unitPrice, decimal quantity, decimal discountPct)
    {
        var raw = unitPrice * quantity;
        if (discountPct > 0) raw *= 1m - discountPct / 100m;
        return Round(raw);
    }
    public static (decimal Net, decimal Tax) ExtractFromGross(decimal gross, decimal vatPct)
    {
        if (vatPct <= 0) return (Round(gross), 0m);
        var net = Round(gross / (1m + vatPct / 100m));
        return (net, gross - net);
    }
    public static (decimal Tax, decimal Gross) AddToNet(decimal net, decimal vatPct)
    {
        if (vatPct <= 0) return (0m, Round(net));
        var gross = Round(net + net * vatPct / 100m);
        return (gross - net, gross);
    }
}

/// <summary>Lenient readers for request JSON: numbers may also come as strings, several key spellings are accepted.</summary>
public static class JsonRead
{
    private static bool Get(JsonElement e, string[] keys, out JsonElement v)
    {
        v = default;
        if (e.ValueKind != JsonValueKind.Object) return false;
        foreach (var k in keys)
            if (e.TryGetProperty(k, out v) && v.ValueKind != JsonValueKind.Null) return true;
        return false;
    }

    public static string? String(JsonElement e, params string[] keys) =>
        Get(e, keys, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

    public static decimal? DecimalOrNull(JsonElement e, params string[] keys)
    {
        if (!Get(e, keys, out var v)) return null;
        if (v.ValueKind == JsonValueKind.Number) return v.GetDecimal();
        return v.ValueKind == JsonValueKind.String && decimal.TryParse(v.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
    }

    public static decimal Decimal(JsonElement e, params string[] keys) => DecimalOrNull(e, keys) ?? 0m;
    public static long? Long(JsonElement e, params string[] keys) => DecimalOrNull(e, keys) is decimal d ? (long)d : null;
    /// <summary>A positive id, else null (0 means "none" in the app's payloads).</summary>
    public static long? PositiveId(JsonElement e, params string[] keys) => Long(e, keys) is long v && v > 0 ? v : null;

    public static bool Bool(JsonElement e, params string[] keys) =>
        Get(e, keys, out var v) && v.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.Number => v.GetDecimal() != 0,
            JsonValueKind.String => v.GetString() is "1" or "true",
            _ => false,
        };

    public static DateTime? Date(JsonElement e, params string[] keys) =>
        String(e, keys) is { } s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : null;

    public static IEnumerable<JsonElement> Array(JsonElement e, string key) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Array
            ? v.EnumerateArray() : Enumerable.Empty<JsonElement>();
}
