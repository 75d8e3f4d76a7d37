/*
 * Holds report payloads read from the API's JSON, each property bound to its snake_case key by
 * JsonPropertyName, plus JsonIgnore properties that build display text for the templates. The
 * nested blocks, snapshot and attendance, are nullable, so a reply without them deserializes to
 * null. The list properties start as empty lists, so templates and sums still work when the key is
 * absent. Plan labels read the shared static GymLabels catalog, so the same row can show a
 * different name after GymLabels.SetCatalog replaces that catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>
/// The totals are taken as sent; no property here recomputes gross or net profit from revenue, cost
/// or expenses.
/// </summary>
public sealed class PnlReport
{
    [JsonPropertyName("revenue")] public decimal Revenue { get; set; }
    [JsonPropertyName("cogs")] public decimal Cogs { get; set; }
    [JsonPropertyName("gross_profit")] public decimal GrossProfit { get; set; }
    [JsonPropertyName("total_expenses")] public decimal TotalExpenses { get; set; }
    [JsonPropertyName("net_profit")] public decimal NetProfit { get; set; }
}

// ── تقرير الاشتراكات ────────────────────────────────────────

public sealed class MembershipReport
{
    /// <summary>
    /// NewMembers and Renewals are counts, while Revenue, Collected and Outstanding are decimal
    /// amounts; any key missing from the reply leaves its value at 0.
    /// </summary>
    [JsonPropertyName("new_members")] public int NewMembers { get; set; }
    [JsonPropertyName("renewals")] public int Renewals { get; set; }
    [JsonPropertyName("revenue")] public decimal Revenue { get; set; }
    [JsonPropertyName("collected")] public decimal Collected { get; set; }
    [JsonPropertyName("outstanding")] public decimal Outstanding { get; set; }
    /// <summary>
    /// Null when the reply omits the snapshot block, so any binding through it must cope with a
    /// missing object.
    /// </summary>
    [JsonPropertyName("snapshot")] public MembershipSnapshot? Snapshot { get; set; }
    [JsonPropertyName("by_plan")] public List<MembershipPlanRow> ByPlan { get; set; } = new();
    [JsonPropertyName("attendance")] public MembershipAttendance? Attendance { get; set; }
    [JsonPropertyName("by_group")] public List<MembershipGroupRow> ByGroup { get; set; } = new();
}

/// <summary>
/// Same counters as <see cref="MembersSummary"/>, but the report names the last one expiring_7d.
/// </summary>
public sealed class MembershipSnapshot
{
    [JsonPropertyName("total")] public int Total { get; set; }
    [JsonPropertyName("active")] public int Active { get; set; }
    [JsonPropertyName("expired")] public int Expired { get; set; }
    [JsonPropertyName("frozen")] public int Frozen { get; set; }
    /// <summary>
    /// Bound to expiring_7d, which differs from the MembersSummary name; if the JSON key changes,
    /// this silently stays 0 rather than failing.
    /// </summary>
    [JsonPropertyName("expiring_7d")] public int Expiring7d { get; set; }
}

public sealed class MembershipAttendance
{
    [JsonPropertyName("visits")] public int Visits { get; set; }
    [JsonPropertyName("visitors")] public int Visitors { get; set; }
}

public sealed class MembershipPlanRow
{
    /// <summary>
    /// Nullable code: through PlanLabel a null or blank code shows "—", and a code missing from the
    /// catalog shows as itself.
    /// </summary>
    [JsonPropertyName("plan")] public string? Plan { get; set; }
    [JsonPropertyName("invoices")] public int Invoices { get; set; }
    [JsonPropertyName("renewals")] public int Renewals { get; set; }
    [JsonPropertyName("revenue")] public decimal Revenue { get; set; }
    [JsonPropertyName("collected")] public decimal Collected { get; set; }

    /// <summary>اسم الباقة من كتالوج <see cref="GymLabels"/>، وإلا الكود نفسه.</summary>
    [JsonIgnore] public string PlanLabel => GymLabels.Plan(Plan);
}

public sealed class MembershipGroupRow
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    /// <summary>
    /// A null or empty trainer name shows "بدون مدرب" through TrainerOrDash, so the trainer column
    /// is never blank.
    /// </summary>
    [JsonPropertyName("trainer_name")] public string? TrainerName { get; set; }
    [JsonPropertyName("enrolled")] public int Enrolled { get; set; }
    [JsonPropertyName("visits")] public int Visits { get; set; }

    // ── حقول محسوبة للقوالب (كما في GroupRow) ──
    [JsonIgnore] public string TrainerOrDash => TrainerName is { Length: > 0 } t ? t : "بدون مدرب";
    /// <summary>
    /// The same word follows every count, e.g. Enrolled 12 gives "12 مشترك" and 0 gives "0 مشترك".
    /// </summary>
    [JsonIgnore] public string EnrolledText => $"{Enrolled} مشترك";
}

// ── تقارير المبيعات والمخزون والعملاء ───────────────────────

public sealed class DailySalesRow
{
    /// <summary>
    /// Nullable, so a row with a null or absent sale_date still deserializes instead of failing.
    /// </summary>
    [JsonPropertyName("sale_date")] public DateTime? SaleDate { get; set; }
    [JsonPropertyName("invoice_count")] public int InvoiceCount { get; set; }
    [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
    [JsonPropertyName("tax_total")] public decimal TaxTotal { get; set; }
}

public sealed class InventoryValueReport
{
    [JsonPropertyName("by_branch")] public List<InventoryBranchRow> ByBranch { get; set; } = new();

    /// <summary>
    /// Summed again on each read from the branch rows, e.g. 1200.50 and 799.50 give 2000.00, and an
    /// empty ByBranch gives 0; it is never read from the JSON.
    /// </summary>
    [JsonIgnore] public decimal TotalValue => ByBranch.Sum(b => b.CostValue);
}

public sealed class InventoryBranchRow
{
    [JsonPropertyName("branch_name")] public string BranchName { get; set; } = "";
    [JsonPropertyName("total_units")] public decimal TotalUnits { get; set; }
    [JsonPropertyName("cost_value")] public decimal CostValue { get; set; }
}

public sealed class CustomerDebtRow
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("phone")] public string? Phone { get; set; }
    [JsonPropertyName("last_invoice_at")] public DateTime? LastInvoiceAt { get; set; }
    [JsonPropertyName("current_balance")] public decimal CurrentBalance { get; set; }

    /// <summary>
    /// Shows the date only, dropping the time of day; a null LastInvoiceAt shows "—".
    /// </summary>
    [JsonIgnore] public string LastInvoiceText => LastInvoiceAt?.ToString("yyyy-MM-dd") ?? "—";
}

public sealed class LoyaltyRow
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("tier")] public string Tier { get; set; } = "";
    /// <summary>
    /// An int, so a fractional points value in the JSON fails to deserialize.
    /// </summary>
    [JsonPropertyName("loyalty_points")] public int LoyaltyPoints { get; set; }
}

// ── عمولات المدرّبين ─────────────────────────────────────────

public sealed class TrainerCommissionsReport
{
    [JsonPropertyName("trainers")] public List<TrainerCommissionRow> Trainers { get; set; } = new();
}

public sealed class TrainerCommissionRow
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    /// <summary>
    /// Holds the percentage itself, not a fraction: PctText prints it unchanged before the percent
    /// sign.
    /// </summary>
    [JsonPropertyName("commission_pct")] public decimal CommissionPct { get; set; }
    [JsonPropertyName("accrued")] public decimal Accrued { get; set; }
    [JsonPropertyName("paid")] public decimal Paid { get; set; }
    [JsonPropertyName("outstanding")] public decimal Outstanding { get; set; }

    /// <summary>
    /// Same number format as <see cref="TrainerRow.CommissionText"/> (12.50 shows as "12.5٪"),
    /// without the word prefix since the column already names it.
    /// </summary>
    [JsonIgnore] public string PctText => $"{CommissionPct:0.##}٪";
}

/// <summary>VAT of one month: tax on sales (output) less tax on purchases (input).</summary>
public sealed class VatReport
{
    /// <summary>
    /// Kept as the raw month string from the server and never parsed into a date.
    /// </summary>
    [JsonPropertyName("month")] public string Month { get; set; } = "";
    [JsonPropertyName("sales_net")] public decimal SalesNet { get; set; }
    [JsonPropertyName("output_vat")] public decimal OutputVat { get; set; }
    [JsonPropertyName("purchases_net")] public decimal PurchasesNet { get; set; }
    [JsonPropertyName("input_vat")] public decimal InputVat { get; set; }
    /// <summary>
    /// Taken as sent; it is not derived here from OutputVat and InputVat.
    /// </summary>
    [JsonPropertyName("net_vat")] public decimal NetVat { get; set; }
}

/// <summary>Top-products report row: units sold in the period and their sales value.</summary>
public sealed class TopProductRow
{
    /// <summary>
    /// Uses the same JSON keys as DashboardTopProduct.
    /// </summary>
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("sku")] public string Sku { get; set; } = "";
    [JsonPropertyName("quantity")] public decimal Quantity { get; set; }
    [JsonPropertyName("total")] public decimal Total { get; set; }
}
