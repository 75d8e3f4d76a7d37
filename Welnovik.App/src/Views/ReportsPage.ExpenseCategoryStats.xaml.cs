/*
 * Holds the part of ReportsPage that defines a record for formatting one expense category's total
 * and choosing its chart colour from a fixed category table, plus small records for trend and bar
 * data and the page's load entry points. The constructor starts a report load without awaiting it.
 * LoadData reloads only once _loaded is set, first resetting the date range.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Welnovik.App.Helpers;
using Welnovik.App.Services;
using Welnovik.Core.Interfaces;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    static System.Text.Json.JsonSerializerOptions SJson => Welnovik.App.Services.JsonDefaults.Options;

    public record ExpenseCategoryStat(string Category, decimal Amount, decimal Count, decimal Percent)
    {
        public string AmountText => Amount.ToString("N0");
        public string PercentLabelText => $"{Category} {Percent:N1}%";
        /// <summary>
        /// Categories missing from the table fall back to the first blue, and so does index 9,
        /// which no switch arm matches.
        /// </summary>
        public Color BrushColor => Color.FromArgb(
            !OperationColorIndex.ContainsKey(Category)
                ? "#1E6BD4"
                : OperationColorIndex[Category] switch { 0 => "#1E6BD4", 1 => "#22C55E", 2 => "#EF4444", 3 => "#C8A24E", 4 => "#8B5CF6", 5 => "#F97316", 6 => "#06B6D4", 7 => "#6B7280", 8 => "#A855F7", _ => "#1E6BD4" }
        );
        static readonly Dictionary<string, int> OperationColorIndex = new()
        {
            {"مطعم", 0}, {"محل بقالة", 1}, {"مصنع/ورشة", 2}, {"ملابس/أحذية", 3}, {"إلكترونيات", 4},
            {"صيدلية", 5}, {"مكتبة/قرطاسية", 6}, {"صالون حلاقة/تجميل", 7}, {"محل مستلزمات منزلية", 8}, {"أخرى", 9}
        };
    }

    public sealed record TrendFlow(decimal Ratio, string TrendText, Color Bg);
    public sealed record TopBarLength(double Length110);
    /// <summary>
    /// Does nothing until _loaded is true; the returned load task is discarded, so callers never
    /// await it.
    /// </summary>
    public void LoadData()
    {
        if (_loaded)
        {
            ResetDateRange();
            _ = LoadReportsAsync();
        }
    }

    public ReportsPage()
    {
        InitializeComponent();
        _ = LoadReportsAsync();
    }

    void ResetDateRange()
    {
        // Going back six days from today gives a seven-day range that includes today.
        FromDate = DateTime.Today.AddDays(-6).ToString("yyyy-MM-dd");
        ToDate = DateTime.Today.ToString("yyyy-MM-dd");
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
    }
}
