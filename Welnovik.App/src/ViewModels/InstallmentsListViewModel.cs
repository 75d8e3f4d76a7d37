/*
 * Loads installment plans from the server into Plans and opens either one plan's detail screen or
 * the new-sale screen through Nav. LoadAsync is the only load path, and SetFilterAsync sets Filter
 * before calling it. IsBusy blocks overlapping loads, and ErrorMessage holds the server's error
 * text or an exception message. Each returned item is converted through JSON into an
 * InstallmentPlanRow, whose attributes map the server's snake_case field names.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;

namespace Welnovik.App.ViewModels;

/// <summary>
/// قائمة خطط التقسيط: بحث/فلترة بالحالة + تحميل الخطط من الخادم + فتح خطة
/// أو بدء بيع تقسيط جديد.
/// </summary>
public partial class InstallmentsListViewModel : ObservableObject
{
    private readonly IInstallmentsApi _api;

    public ObservableCollection<InstallmentPlanRow> Plans { get; } =
        new ObservableCollection<InstallmentPlanRow>();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private string searchText = "";
    /// <summary><c>all</c> = بلا فلترة بالحالة، وإلا تُرسل القيمة إلى الخادم كما هي.</summary>
    [ObservableProperty] private string filter = "all";

    public InstallmentsListViewModel(IInstallmentsApi api)
    {
        _api = api;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // If a load is already running, the call returns at once, so a SetFilterAsync made during
        // a load changes Filter but does not reload for it.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // A blank search and the "all" filter are both sent as null, and only page 1 of up to
            // 100 plans is requested.
            var res = await _api.ListAsync(Filter == "all" ? null : Filter,
                string.IsNullOrWhiteSpace(SearchText) ? null : SearchText, 1, 100);
            if (!res.Ok)
            {
                ErrorMessage = res.Error?.Message ?? "تعذّر تحميل خطط التقسيط";
                return;
            }
            // Plans is cleared only after a successful response, so a failed request leaves the
            // previous rows on screen.
            Plans.Clear();
            foreach (var item in (res.Data ?? Enumerable.Empty<object>()))
            {
                // Each item is serialized back to JSON and read again with the shared options to
                // turn the untyped API object into a typed row; a null result is skipped.
                var row = JsonSerializer.Deserialize<InstallmentPlanRow>(
                    JsonSerializer.Serialize(item), Core.Serialization.WelnovikJson.Options);
                if (row is not null) Plans.Add(row);
            }
        }
        catch (Exception ex)
        {
            // An exception partway through the loop leaves the rows added before it in Plans.
            ErrorMessage = ex.Message;
        }
        finally
        {
            // IsBusy is reset even after the early return or an exception, so later loads are not
            // blocked.
            IsBusy = false;
        }
    }

    [RelayCommand]
    public async Task SetFilterAsync(string value)
    {
        Filter = value;
        await LoadAsync();
    }

    [RelayCommand]
    public void OpenPlan(InstallmentPlanRow? row)
    {
        if (row is null) return;
        // The per-plan key, for example "installment-42" for plan 42, is passed along with the
        // plan id as the "id" argument.
        Nav.Open<InstallmentDetailPage>(
            new Dictionary<string, object?> { ["id"] = row.PlanId },
            "installment-" + row.PlanId, "screen");
    }

    [RelayCommand]
    public void NewSale() => Nav.Open<InstallmentSalePage>(null, "installment-sale", "screen");
}

/// <summary>
/// صفّ عرض خطّة تقسيط — الحقول من استجابة قائمة الخطط في الخادم
/// (plan_id, customer_name, invoice_no, grand_total, paid_amount, remaining,
/// overdue_count, paid_count, remaining_count).
/// </summary>
public class InstallmentPlanRow
{
    [JsonPropertyName("plan_id")] public long PlanId { get; set; }
    /// <summary>The plan's customer and invoice, needed to collect an instalment.</summary>
    [JsonPropertyName("customer_id")] public long? CustomerId { get; set; }
    [JsonPropertyName("invoice_id")] public long? InvoiceId { get; set; }
    [JsonPropertyName("customer_name")] public string? CustomerName { get; set; }
    [JsonPropertyName("invoice_no")] public string? InvoiceNo { get; set; } = "";
    [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
    [JsonPropertyName("paid_amount")] public decimal PaidAmount { get; set; }
    [JsonPropertyName("remaining")] public decimal Remaining { get; set; }
    [JsonPropertyName("paid_count")] public int PaidCount { get; set; }
    [JsonPropertyName("remaining_count")] public int RemainingCount { get; set; }
    [JsonPropertyName("overdue_count")] public int OverdueCount { get; set; }

    /// <summary>صفّ بارز عند وجود قسط متأخّر واحد على الأقل.</summary>
    public bool HasOverdue => OverdueCount > 0;
}
