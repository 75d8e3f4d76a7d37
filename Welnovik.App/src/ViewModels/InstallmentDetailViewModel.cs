using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// جدول أقساط خطة واحدة + تحصيل قسط مستحق.
/// route: installment?id={plan_id} (InstallmentsListViewModel.OpenPlan).
/// </summary>
public partial class InstallmentDetailViewModel : ObservableObject, IQueryAttributable
{
    private readonly IInstallmentsApi _api;
    private readonly ICustomersApi _customersApi;
    private readonly DrawerRepository _drawer;
    private readonly CompanySettingsRepository _settings;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string errorMessage = "";
    [ObservableProperty] private long planId;
    [ObservableProperty] private InstallmentPlanRow? plan;
    public ObservableCollection<InstallmentScheduleRowVm> Schedule { get; } = new();

    // نافذة التحصيل
    [ObservableProperty] private bool isCollectPopupOpen;
    [ObservableProperty] private InstallmentScheduleRowVm? collectingRow;
    [ObservableProperty] private decimal collectAmount;
    [ObservableProperty] private string collectMethod = "cash";

    public InstallmentDetailViewModel(IInstallmentsApi api, ICustomersApi customersApi, DrawerRepository drawer,
        CompanySettingsRepository settings, IAuthService auth, IDialogService dialogs)
    {
        _api = api;
        _customersApi = customersApi;
        _drawer = drawer;
        _settings = settings;
        _auth = auth;
        _dialogs = dialogs;
    }

    /// <summary>
    /// The interface method returns void, so the load runs unawaited; LoadAsync catches its own
    /// exceptions. A missing or unparsable id leaves the screen unloaded.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var id))
        {
            PlanId = id;
            await LoadAsync();
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Ignores overlapping loads and the default id of 0 before navigation supplies one.
        if (IsBusy || PlanId <= 0) return;
        IsBusy = true; ErrorMessage = "";
        try
        {
            var env = await _api.ShowAsync(PlanId);
            if (!env.Ok || env.Data is null)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل جدول الأقساط";
                return;
            }
            // The plan header (plan_id, invoice_no, customer_name, totals, customer_id, invoice_id)
            // and its schedule[] arrive in one untyped object, read back through the snake_case
            // names.
            var detail = JsonSerializer.Deserialize<InstallmentPlanDetailDto>(
                JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
            Plan = detail;
            // Cleared before refilling so repeated loads don't duplicate rows.
            Schedule.Clear();
            foreach (var row in detail?.Schedule ?? new()) Schedule.Add(row);
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void Collect(InstallmentScheduleRowVm? row)
    {
        if (row is null || !row.CanCollect) return;
        CollectingRow = row;
        CollectAmount = row.Amount;
        CollectMethod = "cash";
        IsCollectPopupOpen = true;
    }

    [RelayCommand]
    public void CancelCollect() => IsCollectPopupOpen = false;

    /// <summary>
    /// The instalment is collected as a customer payment against the plan's invoice
    /// (POST /customers/{customer_id}/payments with invoice_id), so the reloaded schedule shows it at
    /// once; the server settles a plan's instalments in due order from the payments on its invoice.
    /// A cash collection passes the same shift gate as any other customer collection and puts the
    /// cash into the open drawer.
    /// </summary>
    [RelayCommand]
    public async Task ConfirmCollectAsync()
    {
        if (CollectingRow is not { } row || Plan is null) return;
        if (CollectAmount <= 0m) { _dialogs.Toast("المبلغ غير صحيح", ToastKind.Warning); return; }
        if (Plan.CustomerId is not > 0)
        { _dialogs.Toast("لا يمكن تحديد عميل الخطة — أعد فتح الشاشة", ToastKind.Error); return; }
        var user = _auth.CurrentUser;
        if (user is null) { _dialogs.Toast("لا توجد جلسة مستخدم", ToastKind.Error); return; }

        var method = string.IsNullOrWhiteSpace(CollectMethod) ? "cash" : CollectMethod.Trim();
        var amount = CollectAmount;
        var session = ShiftLockHelper.IsCash(method)
            ? await _drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0L)
            : null;
        var drawerEnabled = await _settings.DrawerEnabledAsync();
        if (!ShiftLockHelper.CollectionCanProceed(drawerEnabled, method, session is not null) && ShiftLockHelper.HoldsDrawer(user))
        {
            ErrorMessage = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";
            _dialogs.Toast(ErrorMessage, ToastKind.Warning);
            return;
        }

        IsCollectPopupOpen = false;
        var paid = await RunActionAsync(() => _customersApi.PayAsync(Plan.CustomerId.Value, new
        {
            amount,
            method,
            invoice_id = Plan.InvoiceId,
            notes = $"تحصيل قسط رقم {row.PeriodIndex + 1} — فاتورة {Plan.InvoiceNo}",
        }), "تم تحصيل القسط");
        if (!paid || session is null) return;
        // The payment is already on the server; a failed drawer movement is ignored, as in
        // PaymentModalViewModel.
        try
        {
            await _drawer.RecordMovementAsync(new Data.Entities.DrawerMovement
            {
                SessionLocalId = session.LocalId,
                Kind = "cash_in",
                Amount = amount,
                RefTable = "invoice_payments",
                Notes = "تحصيل قسط — " + Plan?.CustomerName,
            });
        }
        catch (Exception) { }
    }

    /// <summary>
    /// A failure shows a toast and leaves the schedule as it was; a success reloads it so paid rows
    /// and the plan totals come from the server.
    /// </summary>
    private async Task<bool> RunActionAsync(Func<Task<Core.Models.ApiEnvelope<object>>> call, string successMessage)
    {
        IsBusy = true; ErrorMessage = "";
        try
        {
            var env = await call();
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? "فشلت العملية";
                _dialogs.Toast(ErrorMessage, ToastKind.Error);
                return false;
            }
            _dialogs.Toast(successMessage, ToastKind.Success);
            // LoadAsync returns at once while IsBusy is set, so the flag drops first.
            IsBusy = false;
            await LoadAsync();
            return true;
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            _dialogs.Toast(ex.Message, ToastKind.Error);
            return false;
        }
        finally { IsBusy = false; }
    }
}

/// <summary>GET /installments/{id}: the plan row plus its schedule.</summary>
public sealed class InstallmentPlanDetailDto : InstallmentPlanRow
{
    [JsonPropertyName("schedule")] public List<InstallmentScheduleRowVm> Schedule { get; set; } = new();
}

/// <summary>
/// One instalment of a plan (period_index from 0, due_date, status, amount). Status is
/// pending, overdue or paid; every row not yet paid can be collected.
/// </summary>
public sealed class InstallmentScheduleRowVm
{
    [JsonPropertyName("period_index")] public int PeriodIndex { get; set; }
    [JsonPropertyName("due_date")] public DateTime DueDate { get; set; }
    [JsonPropertyName("status")] public string Status { get; set; } = "pending";
    [JsonPropertyName("amount")] public decimal Amount { get; set; }

    public bool CanCollect => !string.Equals(Status, "paid", StringComparison.OrdinalIgnoreCase);
}
