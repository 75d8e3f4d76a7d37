/*
 * Models the dashboard payload from the API: today's KPIs next to yesterday's, the cash drawer,
 * weekly sales and profit series, recent invoices, top products, low-stock alerts, the
 * payment-method breakdown and a cashier leaderboard. Every list starts empty, so a payload that
 * omits a section still gives a usable object. Invoice rows also carry display helpers that turn
 * status and payment-method codes into Arabic labels and a tone name.
 */
using System.Collections.Generic;

namespace Welnovik.Core.Models;

using System;
using System.Text.Json.Serialization;

/// <summary>Best-cashier leaderboard row.</summary>
public sealed class CashierLeaderRow
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("full_name")] public string FullName { get; set; } = "";
    [JsonPropertyName("invoice_count")] public int InvoiceCount { get; set; }
    [JsonPropertyName("total_sales")] public decimal TotalSales { get; set; }
}

public sealed class DashboardSummary
{
    /// <summary>
    /// Kept as the raw date string from the API and never parsed here.
    /// </summary>
    [JsonPropertyName("date")] public string Date { get; set; } = "";
    [JsonPropertyName("kpis")] public DashboardKpis Kpis { get; set; } = new();
    /// <summary>
    /// Null when the payload has no drawer block or sends it as null.
    /// </summary>
    [JsonPropertyName("drawer")] public DrawerState? Drawer { get; set; }
    [JsonPropertyName("weekly_chart")] public List<WeeklyChartPoint> WeeklyChart { get; set; } = new();
    [JsonPropertyName("weekly_profit")] public List<WeeklyProfitPoint> WeeklyProfit { get; set; } = new();
    [JsonPropertyName("recent_invoices")] public List<InvoiceListRow> RecentInvoices { get; set; } = new();
    [JsonPropertyName("top_products")] public List<DashboardTopProduct> TopProducts { get; set; } = new();
    [JsonPropertyName("low_stock")] public List<LowStockAlert> LowStock { get; set; } = new();
    [JsonPropertyName("payment_methods")] public List<PaymentMethodRow> PaymentMethods { get; set; } = new();
    [JsonPropertyName("cashier_leaderboard")] public List<CashierLeaderRow> CashierLeaderboard { get; set; } = new();
}

public sealed class DashboardKpis
{
    /// <summary>
    /// Each today figure is paired with the matching yesterday figure; nothing here computes the
    /// change between them.
    /// </summary>
    [JsonPropertyName("sales_today")] public decimal SalesToday { get; set; }
    [JsonPropertyName("sales_yesterday")] public decimal SalesYesterday { get; set; }
    [JsonPropertyName("invoice_count")] public int InvoiceCount { get; set; }
    [JsonPropertyName("invoice_count_yesterday")] public int InvoiceCountYesterday { get; set; }
    [JsonPropertyName("avg_invoice")] public decimal AvgInvoice { get; set; }
    [JsonPropertyName("avg_invoice_yesterday")] public decimal AvgInvoiceYesterday { get; set; }
    [JsonPropertyName("profit_today")] public decimal ProfitToday { get; set; }
    [JsonPropertyName("profit_yesterday")] public decimal ProfitYesterday { get; set; }
}

public sealed class WeeklyChartPoint
{
    [JsonPropertyName("day")] public string Day { get; set; } = "";
    [JsonPropertyName("total")] public decimal Total { get; set; }
    [JsonPropertyName("invoice_count")] public int InvoiceCount { get; set; }
    [JsonPropertyName("avg_invoice")] public decimal AvgInvoice { get; set; }
}

public sealed class InvoiceListRow
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("invoice_no")] public string InvoiceNo { get; set; } = "";
    [JsonPropertyName("issued_at")] public DateTime IssuedAt { get; set; }
    [JsonPropertyName("customer_name")] public string? CustomerName { get; set; }
    [JsonPropertyName("cashier_name")] public string? CashierName { get; set; }
    [JsonPropertyName("branch_name")] public string? BranchName { get; set; }
    [JsonPropertyName("item_count")] public int ItemCount { get; set; }
    [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
    [JsonPropertyName("paid_amount")] public decimal PaidAmount { get; set; }
    [JsonPropertyName("status")] public string Status { get; set; } = "";
    [JsonPropertyName("payment_method")] public string? PaymentMethod { get; set; }

    /// <summary>
    /// Excluded from JSON, so after deserialization it stays null until other code sets it.
    /// </summary>
    [JsonIgnore] public Guid? LocalId { get; set; }
    /// <summary>
    /// Maps the status code to an Arabic label. "cancelled" and "void" share one label, and any
    /// unrecognized code is shown unchanged.
    /// </summary>
    [JsonIgnore] public string StatusLabel => Status switch
    {
        "paid" => "مدفوعة",
        "partial" => "جزئي",
        "pending" => "آجل",
        "overdue" => "متأخرة",
        "refunded" => "مرتجعة",
        "cancelled" or "void" => "ملغاة",
        _ => Status
    };
    /// <summary>
    /// Maps status to a tone name: paid gives success, partial and pending give warn, void, overdue
    /// and cancelled give danger, and refunded gives info. Any other code falls back to success,
    /// the same as paid.
    /// </summary>
    [JsonIgnore] public string StatusTone => Status switch
    {
        "paid" => "success",
        "partial" or "pending" => "warn",
        "void" or "overdue" or "cancelled" => "danger",
        "refunded" => "info",
        _ => "success"
    };
    /// <summary>
    /// Maps the payment method code to an Arabic label, with a dash for null or empty. Null is
    /// already matched by its own arm, so the fallback arm only sees non-null text and returns it
    /// unchanged.
    /// </summary>
    [JsonIgnore] public string MethodLabel => PaymentMethod switch
    {
        "cash" => "نقدي",
        "card" => "بطاقة",
        "wallet" => "محفظة",
        "bank_transfer" => "تحويل",
        "credit" => "آجل",
        "cheque" => "شيك",
        "mixed" => "مختلط",
        "installment" => "تقسيط",
        null or "" => "—",
        _ => PaymentMethod!
    };
}

public sealed class DrawerState
{
    /// <summary>
    /// Typed as object, so System.Text.Json stores whatever shape the server sends, number or
    /// string, as a JsonElement instead of failing to convert it.
    /// </summary>
    [JsonPropertyName("id")] public object? Id { get; set; }
    [JsonPropertyName("opening_amount")] public decimal OpeningAmount { get; set; }
    [JsonPropertyName("expected_cash")] public decimal ExpectedCash { get; set; }
    [JsonPropertyName("sales_total")] public decimal SalesTotal { get; set; }
    [JsonPropertyName("refunds_total")] public decimal RefundsTotal { get; set; }
    [JsonPropertyName("expenses_total")] public decimal ExpensesTotal { get; set; }
    [JsonPropertyName("opened_at")] public DateTime? OpenedAt { get; set; }
    [JsonPropertyName("closed_at")] public DateTime? ClosedAt { get; set; }
    /// <summary>
    /// The closing figures are nullable, unlike the running totals, so they may be absent or null
    /// in the payload.
    /// </summary>
    [JsonPropertyName("actual_amount")] public decimal? ActualAmount { get; set; }
    [JsonPropertyName("variance")] public decimal? Variance { get; set; }
}
