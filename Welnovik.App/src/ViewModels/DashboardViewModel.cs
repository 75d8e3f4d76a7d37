/*
 * Fetches a dashboard summary through the injected API, copies its KPI figures into observable
 * properties and refills six bound collections in place. The display properties (formatted text,
 * deltas, growth, sparklines) are computed on each read from those fields and collections. They
 * refresh only because LoadAsync raises their change notifications itself once all data is set.
 * Envelope errors and thrown exceptions both end up in ErrorMessage, and IsBusy keeps loads from
 * overlapping.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.Core.Models;

namespace Welnovik.App.ViewModels;

public partial class DashboardViewModel : ObservableObject
{
    /// <summary>
    /// Set once in the constructor; SummaryAsync is its only call.
    /// </summary>
    private readonly IDashboardApi _api;

    /// <summary>
    /// Set true for the whole of LoadAsync and checked at its start, so a second call during a load
    /// returns immediately.
    /// </summary>
    [ObservableProperty]
    private bool isBusy;
    [ObservableProperty]
    private string? errorMessage;

    // KPIs
    [ObservableProperty] private decimal salesToday;
    [ObservableProperty] private decimal salesYesterday;
    [ObservableProperty] private int invoiceCount;
    [ObservableProperty] private int invoiceCountYesterday;
    [ObservableProperty] private decimal avgInvoice;
    [ObservableProperty] private decimal avgInvoiceYesterday;
    [ObservableProperty] private decimal profitToday;
    [ObservableProperty] private decimal profitYesterday;

    // Lists — exposed so XAML can bind ItemsSource directly.
    public ObservableCollection<WeeklyChartPoint> WeeklyChart { get; } = new();
    public ObservableCollection<WeeklyProfitPoint> WeeklyProfit { get; } = new();
    public ObservableCollection<InvoiceListRow> RecentInvoices { get; } = new();
    public ObservableCollection<DashboardTopProduct> TopProducts { get; } = new();
    public ObservableCollection<LowStockAlert> LowStock { get; } = new();
    public ObservableCollection<CashierLeaderRow> CashierLeaders { get; } = new();

    public DashboardViewModel(IDashboardApi api)
    {
        _api = api;
    }

    /// <summary>
    /// The toolkit generates a command wrapping this method for XAML to bind.
    /// </summary>
    [RelayCommand]
    public async Task LoadAsync()
    {
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var env = await _api.SummaryAsync(null);
            if (!env.Ok || env.Data is null)
            {
                // Also reached when Ok is true but Data is null. Nothing else is touched, so the
                // previous KPIs and lists stay on screen, and finally still clears IsBusy.
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل لوحة التحكم";
                return;
            }

            var d = env.Data;
            SalesToday = d.Kpis.SalesToday;
            SalesYesterday = d.Kpis.SalesYesterday;
            InvoiceCount = d.Kpis.InvoiceCount;
            InvoiceCountYesterday = d.Kpis.InvoiceCountYesterday;
            AvgInvoice = d.Kpis.AvgInvoice;
            AvgInvoiceYesterday = d.Kpis.AvgInvoiceYesterday;
            ProfitToday = d.Kpis.ProfitToday;
            ProfitYesterday = d.Kpis.ProfitYesterday;

            // If a list in the response is null, the foreach in Replace throws and the catch shows
            // its message, while collections replaced before it keep their new contents.
            Replace(WeeklyChart, d.WeeklyChart);
            Replace(WeeklyProfit, d.WeeklyProfit);
            Replace(RecentInvoices, d.RecentInvoices);
            Replace(TopProducts, d.TopProducts);
            Replace(LowStock, d.LowStock);
            Replace(CashierLeaders, d.CashierLeaderboard);

            // Computed display properties — notify so their bindings update.
            OnPropertyChanged(nameof(SalesTodayFormatted));
            // These notifications must follow both the KPI assignments and the Replace calls,
            // because the sparkline properties read the collections.
            OnPropertyChanged(nameof(AvgInvoiceFormatted));
            OnPropertyChanged(nameof(ProfitTodayFormatted));
            OnPropertyChanged(nameof(InvoiceCountFormatted));
            OnPropertyChanged(nameof(GrowthPct));
            OnPropertyChanged(nameof(SalesHasDelta));
            OnPropertyChanged(nameof(InvoiceHasDelta));
            OnPropertyChanged(nameof(AvgHasDelta));
            OnPropertyChanged(nameof(ProfitHasDelta));
            OnPropertyChanged(nameof(SalesDeltaText));
            OnPropertyChanged(nameof(InvoiceDeltaText));
            OnPropertyChanged(nameof(AvgDeltaText));
            OnPropertyChanged(nameof(ProfitDeltaText));
            OnPropertyChanged(nameof(SalesDeltaPositive));
            OnPropertyChanged(nameof(InvoiceDeltaPositive));
            OnPropertyChanged(nameof(AvgDeltaPositive));
            OnPropertyChanged(nameof(ProfitDeltaPositive));
            OnPropertyChanged(nameof(SalesSparkData));
            OnPropertyChanged(nameof(InvoiceSparkData));
            OnPropertyChanged(nameof(AvgSparkData));
            OnPropertyChanged(nameof(ProfitSparkData));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Clearing and re-adding keeps the same collection instance that XAML bound to. Clear raises a
    /// Reset notification and each Add raises its own Add notification.
    /// </summary>
    private static void Replace<T>(ObservableCollection<T> target, IEnumerable<T> source)
    {
        target.Clear();
        foreach (var x in source) target.Add(x);
    }

    // Pre-formatted strings for Text bindings.
    public string SalesTodayFormatted    => SalesToday.ToString("N2") + " ج.م";
    /// <summary>
    /// N2 follows the current culture, so 1234.5 renders as "1,234.50" under an English culture,
    /// before the fixed suffix.
    /// </summary>
    public string AvgInvoiceFormatted    => AvgInvoice.ToString("N2") + " ج.م";
    public string ProfitTodayFormatted   => ProfitToday.ToString("N2") + " ج.م";
    public string InvoiceCountFormatted  => InvoiceCount.ToString("N0");

    /// <summary>Whether yesterday had any data to compare against.</summary>
    public bool SalesHasDelta   => SalesYesterday   > 0;
    public bool InvoiceHasDelta => InvoiceCountYesterday > 0;
    public bool AvgHasDelta     => AvgInvoiceYesterday   > 0;
    public bool ProfitHasDelta  => ProfitYesterday  > 0;

    /// <summary>"+12.5%" / "-3.0%" or "" when no yesterday data.</summary>
    public string SalesDeltaText   => FormatDelta(SalesToday,   SalesYesterday);
    public string InvoiceDeltaText => FormatDelta(InvoiceCount, InvoiceCountYesterday);
    public string AvgDeltaText     => FormatDelta(AvgInvoice,   AvgInvoiceYesterday);
    public string ProfitDeltaText  => FormatDelta(ProfitToday,  ProfitYesterday);

    /// <summary>
    /// Equality counts as positive, and this ignores HasDelta. With today and yesterday both 0 it
    /// is true.
    /// </summary>
    public bool SalesDeltaPositive   => SalesToday   >= SalesYesterday;
    public bool InvoiceDeltaPositive => InvoiceCount >= InvoiceCountYesterday;
    public bool AvgDeltaPositive     => AvgInvoice   >= AvgInvoiceYesterday;
    public bool ProfitDeltaPositive  => ProfitToday  >= ProfitYesterday;

    /// <summary>Sales growth percentage against yesterday.</summary>
    public decimal GrowthPct =>
        SalesYesterday > 0
            ? Math.Round((SalesToday - SalesYesterday) / SalesYesterday * 100m, 1)
            : 0m;

    // Sparkline data — derived from WeeklyChart and WeeklyProfit.
    public IReadOnlyList<double> SalesSparkData
        => WeeklyChart.Select(w => (double)w.Total).ToList();
    /// <summary>
    /// Each read builds a new list converted from decimal to double. The invoice and average lines
    /// use WeeklyChart, while profit uses WeeklyProfit.
    /// </summary>
    public IReadOnlyList<double> InvoiceSparkData
        => WeeklyChart.Select(w => (double)w.InvoiceCount).ToList();
    public IReadOnlyList<double> AvgSparkData
        => WeeklyChart.Select(w => (double)w.AvgInvoice).ToList();
    public IReadOnlyList<double> ProfitSparkData
        => WeeklyProfit.Select(w => (double)w.Profit).ToList();

    /// <summary>
    /// Worked example: today 112.5 and yesterday 100 give 12.5, shown as "+12.5%". Today 97 gives
    /// -3.0, whose minus sign comes from ToString, shown as "-3.0%". Equal values give "0.0%".
    /// </summary>
    private static string FormatDelta(decimal today, decimal yesterday)
    {
        // This also prevents the decimal division below from throwing DivideByZeroException when
        // yesterday is 0.
        if (yesterday <= 0) return "";
        // decimal Math.Round defaults to banker's rounding, so 12.25 becomes 12.2.
        // InvariantCulture then always prints a dot as the decimal separator, unlike the
        // culture-dependent N2 strings.
        var pct = Math.Round((today - yesterday) / yesterday * 100m, 1);
        return (pct > 0 ? "+" : "") + pct.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%";
    }
}
