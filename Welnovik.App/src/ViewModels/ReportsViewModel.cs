/*
 * Backs the Reports screen by fetching report data through IReportsApi for the FromDate–ToDate
 * window and exposing it as bindable properties and collections. LoadAsync fetches the
 * profit-and-loss report and, for gym-like business types, the membership report after refreshing
 * the plan catalog in GymLabels. OpenReportAsync loads one drill-down report, chosen by a string
 * key, and then sets ActiveReport, whose Show flags decide which section is visible. Both commands
 * share IsBusy, so while one is running the other returns without doing anything.
 */
using System.Globalization;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

public partial class ReportsViewModel : ObservableObject
{
    private readonly IReportsApi _api;
    /// <summary>
    /// Used only by LoadAsync, to fetch the membership plan catalog when IsGym is true.
    /// </summary>
    private readonly IMembershipPlansApi _plansApi;

    /// <summary>
    /// Shared re-entry guard for LoadAsync and OpenReportAsync; each sets it before awaiting and
    /// clears it in finally.
    /// </summary>
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private PnlReport? pnl;

    [ObservableProperty] private MembershipReport? membership;

    /// <summary>True when the org's business type is gym-like — governs the extra Membership report block.</summary>
    public bool IsGym => _l10n.BusinessType is "gym" or "club" or "daycare" or "education";
    /// <summary>
    /// Computed from Membership, so OnMembershipChanged raises its change notice by hand.
    /// </summary>
    public bool HasMembership => Membership != null;
    private readonly LocalizationManager _l10n;

    /// <summary>
    /// Both dates are taken once at construction, giving a default window of the last 30 days;
    /// every request formats them with the invariant culture.
    /// </summary>
    [ObservableProperty] private DateTime fromDate = DateTime.Now.AddDays(-30);
    [ObservableProperty] private DateTime toDate = DateTime.Now;
    [ObservableProperty] private VatReport? vat;

    [ObservableProperty] private InventoryValueReport? stockValue;
    [ObservableProperty] private TrainerCommissionsReport? commissionsReport;

    /// <summary>
    /// Each collection is cleared and refilled in place by its drill-down case, so bindings keep
    /// the same instance.
    /// </summary>
    public ObservableCollection<DailySalesRow> DailySales { get; } = new();
    public ObservableCollection<TopProductRow> TopProducts { get; } = new();
    public ObservableCollection<CustomerDebtRow> Debts { get; } = new();
    public ObservableCollection<LoyaltyRow> Loyalty { get; } = new();
    public ObservableCollection<InventoryBranchRow> StockByBranch { get; } = new();
    public ObservableCollection<TrainerCommissionRow> Commissions { get; } = new();

    /// <summary>
    /// An empty string means no drill-down is open; a change notifies every Show flag and
    /// HasExtraReport so that only the matching section shows.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDaily), nameof(ShowTop), nameof(ShowVat), nameof(ShowStock),
        nameof(ShowDebts), nameof(ShowLoyalty), nameof(ShowCommissions), nameof(HasExtraReport))]
    private string activeReport = "";
    [ObservableProperty] private string activeReportTitle = "";

    public ReportsViewModel(IReportsApi api, LocalizationManager l10n, IMembershipPlansApi plansApi)
    {
        _api = api;
        _l10n = l10n;
        _plansApi = plansApi;
    }

    partial void OnMembershipChanged(MembershipReport? value) => OnPropertyChanged(nameof(HasMembership));

    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var r = await _api.ProfitAndLossAsync(FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // A failed P&L call returns before the membership block, so Membership keeps its
            // previous value; finally still clears IsBusy.
            if (!r.Ok) { ErrorMessage = r.Error?.Message ?? "تعذّر التحميل"; return; }
            Pnl = r.Data;

            if (IsGym)
            {
                // resolve membership plan ids to names for the report breakdown
                try
                {
                    // Any exception from the plan listing is swallowed, so the membership report
                    // still loads without a refreshed catalog.
                    var plans = await _plansApi.ListAsync(1);
                    GymLabels.SetCatalog(plans.Data);
                }
                catch { }

                var m = await _api.MembershipAsync(FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                // A failed membership call sets Membership to null, which hides the block through
                // HasMembership.
                Membership = m.Ok ? m.Data : null;
            }
            // VAT + inventory valuation are loaded on demand (VAT needs a month
            // and neither is part of the P&L round-trip).
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    // ── drill-down sections on the Reports screen ──

    public bool ShowDaily => ActiveReport == "daily";
    public bool ShowTop => ActiveReport == "top";
    public bool ShowVat => ActiveReport == "vat";
    public bool ShowStock => ActiveReport == "stock";
    public bool ShowDebts => ActiveReport == "debts";
    public bool ShowLoyalty => ActiveReport == "loyalty";
    public bool ShowCommissions => ActiveReport == "commissions";
    /// <summary>
    /// True for any non-empty key, and ActiveReport only receives a key after its case has loaded
    /// successfully.
    /// </summary>
    public bool HasExtraReport => ActiveReport.Length > 0;

    [RelayCommand]
    public async Task OpenReportAsync(string? key)
    {
        // A null or empty key closes the section before the busy check, so closing works even
        // while a load is in progress.
        if (string.IsNullOrEmpty(key)) { ActiveReport = ""; return; }
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        // Formatted once for every case that takes a range; the VAT case instead sends only
        // FromDate's month, so a range spanning two months reports only the first month.
        var from = FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        var to = ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        try
        {
            switch (key)
            {
                case "daily":
                {
                    var r = await _api.SalesDailyAsync(from, to);
                    // On failure the return skips the assignment of ActiveReport, leaving the
                    // previous section and its data in place; finally still clears IsBusy.
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    DailySales.Clear();
                    // Null Data is treated as an empty list, so the section opens with no rows.
                    foreach (var row in r.Data ?? new()) DailySales.Add(row);
                    ActiveReportTitle = "المبيعات اليومية";
                    break;
                }
                case "top":
                {
                    var r = await _api.TopProductsAsync(from, to, 20);
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    TopProducts.Clear();
                    foreach (var row in r.Data ?? new()) TopProducts.Add(row);
                    ActiveReportTitle = "الأكثر مبيعًا";
                    break;
                }
                case "vat":
                {
                    var r = await _api.VatAsync(FromDate.ToString("yyyy-MM", CultureInfo.InvariantCulture));
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    Vat = r.Data;
                    ActiveReportTitle = "ضريبة القيمة المضافة";
                    break;
                }
                case "stock":
                {
                    var r = await _api.InventoryValueAsync();
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    // The whole report object is kept for its totals, while its ByBranch rows are
                    // copied into StockByBranch for list binding.
                    StockValue = r.Data;
                    StockByBranch.Clear();
                    foreach (var row in r.Data?.ByBranch ?? new()) StockByBranch.Add(row);
                    ActiveReportTitle = "قيمة المخزون";
                    break;
                }
                case "debts":
                {
                    var r = await _api.CustomerDebtsAsync();
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    Debts.Clear();
                    foreach (var row in r.Data ?? new()) Debts.Add(row);
                    ActiveReportTitle = "مديونيات العملاء";
                    break;
                }
                case "loyalty":
                {
                    var r = await _api.LoyaltyAsync();
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    Loyalty.Clear();
                    foreach (var row in r.Data ?? new()) Loyalty.Add(row);
                    ActiveReportTitle = "نقاط الولاء";
                    break;
                }
                case "commissions":
                {
                    var r = await _api.TrainerCommissionsAsync(from, to);
                    if (!r.Ok) { ErrorMessage = r.Error?.Message; return; }
                    // The whole report is kept alongside the per-trainer rows copied into
                    // Commissions.
                    CommissionsReport = r.Data;
                    Commissions.Clear();
                    foreach (var row in r.Data?.Trainers ?? new()) Commissions.Add(row);
                    ActiveReportTitle = "عمولات المدربين";
                    break;
                }
                default:
                    // An unrecognised key changes nothing, and ActiveReport keeps its prior value.
                    return;
            }
            // Set only after the case has filled its data, so a section never shows before its
            // rows arrive.
            ActiveReport = key;
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// Hides the section without clearing its loaded data; opening it again fetches the data anew.
    /// </summary>
    [RelayCommand]
    public void CloseReport() => ActiveReport = "";
}
