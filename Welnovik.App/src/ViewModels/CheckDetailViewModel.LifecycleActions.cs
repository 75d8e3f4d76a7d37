/*
 * A view model for one check's detail screen. Navigation passes an "id" query value, and that
 * triggers LoadAsync to fetch the check through IChecksApi and map it onto CheckDetail. The Can*
 * properties ask ChecksLifecycle whether each action fits the check's direction and status, and
 * NotifyActionsChanged refreshes them after each successful load. Deposit, clear, bounce and
 * cancel ask for confirmation first, and bounce and cancel also prompt for optional notes. They
 * then go through RunActionAsync, which toasts the outcome and reloads the check on success.
 * Endorsement runs in a popup: StartEndorse resets it, SearchSuppliersAsync fills VisibleSuppliers
 * from the supplier repository, PickSupplier fixes the choice, and ConfirmEndorseAsync sends that
 * supplier's server id.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>تفاصيل الشيك + الإجراءات: إيداع / صرف / تظهير / ارتداد / إلغاء.</summary>
public partial class CheckDetailViewModel : ObservableObject,
    Microsoft.Maui.Controls.IQueryAttributable
{
    private readonly IChecksApi _api;
    private readonly SupplierRepository _suppliers;
    private readonly IDialogService _dialogs;

    /// <summary>
    /// IsBusy is shared by loading and by every action, and LoadAsync returns at once while it is
    /// true.
    /// </summary>
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private long checkId;
    [ObservableProperty] private CheckDetail? check;

    // تظهير
    [ObservableProperty] private bool isEndorsePopupOpen;
    [ObservableProperty] private string supplierSearchText = "";
    [ObservableProperty] private Data.Entities.Supplier? selectedSupplier;
    public ObservableCollection<Data.Entities.Supplier> VisibleSuppliers { get; } = new();

    public CheckDetailViewModel(IChecksApi api, SupplierRepository suppliers, IDialogService dialogs)
    {
        _api = api;
        _suppliers = suppliers;
        _dialogs = dialogs;
    }

    // ---- صلاحيات الإجراءات الحالية ----
    public bool CanDeposit => Check is not null && ChecksLifecycle.CanDeposit(Check.Direction, Check.Status);
    public bool CanEndorse => Check is not null && ChecksLifecycle.CanEndorse(Check.Direction, Check.Status);
    public bool CanClear => Check is not null && ChecksLifecycle.CanClear(Check.Direction, Check.Status);
    public bool CanBounce => Check is not null && ChecksLifecycle.CanBounce(Check.Direction, Check.Status);
    public bool CanCancel => Check is not null && ChecksLifecycle.CanCancel(Check.Direction, Check.Status);

    /// <summary>
    /// The value is read through ToString, so both a boxed long and the string "42" give CheckId
    /// 42. A missing or non-numeric id leaves the screen unloaded.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var id))
        {
            CheckId = id;
            await LoadAsync();
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A CheckId of zero or less means no valid id has arrived yet. The busy check keeps a load
        // from overlapping another load or an action.
        if (IsBusy || CheckId <= 0) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            var env = await _api.ShowAsync(CheckId);
            // A failed envelope, or one with no data, keeps the previous Check and shows the
            // server's message or the fallback text.
            if (!env.Ok || env.Data is null)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل الشيك";
                return;
            }
            // env.Data arrives untyped, so it is serialized and read back to map it onto
            // CheckDetail through the JsonPropertyName attributes and the shared WelnovikJson
            // options.
            Check = JsonSerializer.Deserialize<CheckDetail>(JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
            NotifyActionsChanged();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// The Can* properties are computed from Check and raise no change events of their own, so
    /// bindings would keep stale values unless this runs after Check changes.
    /// </summary>
    private void NotifyActionsChanged()
    {
        OnPropertyChanged(nameof(CanDeposit));
        OnPropertyChanged(nameof(CanEndorse));
        OnPropertyChanged(nameof(CanClear));
        OnPropertyChanged(nameof(CanBounce));
        OnPropertyChanged(nameof(CanCancel));
    }

    // ==========================================================
    //   الإجراءات
    // ==========================================================

    [RelayCommand]
    public async Task DepositAsync()
    {
        // The Can* recheck makes the command do nothing when the check's current status no longer
        // allows the action, even if a stale button invoked it.
        if (Check is null || !CanDeposit) return;
        if (!await _dialogs.ConfirmAsync("إيداع الشيك", $"تأكيد إيداع الشيك رقم {Check.CheckNumber} بمبلغ {Check.Amount:N2}؟", "نعم", "إلغاء")) return;
        // Deposit and clear send an empty object as the request body.
        await RunActionAsync(() => _api.DepositAsync(CheckId, new { }), "تم إيداع الشيك");
    }

    [RelayCommand]
    public async Task ClearAsync()
    {
        if (Check is null || !CanClear) return;
        if (!await _dialogs.ConfirmAsync("صرف الشيك", $"تأكيد صرف الشيك رقم {Check.CheckNumber} بمبلغ {Check.Amount:N2}؟", "نعم", "إلغاء")) return;
        await RunActionAsync(() => _api.ClearAsync(CheckId, new { }), "تم صرف الشيك");
    }

    [RelayCommand]
    public async Task BounceAsync()
    {
        if (Check is null || !CanBounce) return;
        // The message names the customer for direction "in" and the supplier for any other value,
        // the same split PartyName uses.
        if (!await _dialogs.ConfirmAsync("ارتداد الشيك", $"تأكيد ارتداد الشيك رقم {Check.CheckNumber}؟ سيُعاد المبلغ لذمة {(Check.Direction == "in" ? "العميل" : "المورد")}.", "نعم، ارتد", "إلغاء")) return;
        // The notes are not checked, so the bounce goes ahead whatever the prompt returns, and
        // that result is sent as the notes field.
        var notes = await _dialogs.PromptAsync("سبب الارتداد (اختياري)", "", "موافق", "إلغاء", "مثال: رصيد غير كافٍ");
        await RunActionAsync(() => _api.BounceAsync(CheckId, new { notes }), "تم تسجيل ارتداد الشيك");
    }

    [RelayCommand]
    public async Task CancelCheckAsync()
    {
        if (Check is null || !CanCancel) return;
        if (!await _dialogs.ConfirmAsync("إلغاء الشيك", $"تأكيد إلغاء الشيك رقم {Check.CheckNumber}؟", "نعم، ألغِ", "إلغاء")) return;
        var notes = await _dialogs.PromptAsync("سبب الإلغاء (اختياري)", "", "موافق", "إلغاء");
        await RunActionAsync(() => _api.CancelAsync(CheckId, new { notes }), "تم إلغاء الشيك");
    }

    // ---- تظهير (داخل البوب أب) ----
    [RelayCommand]
    public void StartEndorse()
    {
        // Opening the popup clears any earlier selection, text and results, so a previous search
        // does not carry over.
        if (!CanEndorse) return;
        SelectedSupplier = null;
        SupplierSearchText = "";
        VisibleSuppliers.Clear();
        IsEndorsePopupOpen = true;
    }

    [RelayCommand]
    public void CancelEndorse() => IsEndorsePopupOpen = false;

    [RelayCommand]
    public async Task SearchSuppliersAsync()
    {
        // Blank or whitespace text clears the list without querying. Otherwise the repository
        // results replace the list's contents.
        if (string.IsNullOrWhiteSpace(SupplierSearchText)) { VisibleSuppliers.Clear(); return; }
        var results = await _suppliers.SearchAsync(SupplierSearchText, 50);
        VisibleSuppliers.Clear();
        foreach (var s in results) VisibleSuppliers.Add(s);
    }

    [RelayCommand]
    public void PickSupplier(Data.Entities.Supplier supplier)
    {
        // Clearing the results and copying the name into the search box collapses the list to the
        // chosen supplier. Setting the text here does not start a new search.
        SelectedSupplier = supplier;
        VisibleSuppliers.Clear();
        SupplierSearchText = supplier.Name;
    }

    [RelayCommand]
    public async Task ConfirmEndorseAsync()
    {
        // With no selection, or a selected supplier whose ServerId is null, the command returns
        // and leaves the popup open.
        if (Check is null || SelectedSupplier?.ServerId is not long supplierId) return;
        // The popup closes before the call, so a failure is shown only by the toast and
        // ErrorMessage.
        IsEndorsePopupOpen = false;
        await RunActionAsync(() => _api.EndorseAsync(CheckId, new { supplier_id = supplierId }),
                             $"تم تظهير الشيك لـ {SelectedSupplier.Name}");
    }

    /// <summary>
    /// Runs one server action with IsBusy set. A failed envelope or a thrown exception sets
    /// ErrorMessage and shows an error toast without reloading. Success shows successMessage and
    /// reloads the check so the status and the Can* flags match the server.
    /// </summary>
    private async Task RunActionAsync(Func<Task<Core.Models.ApiEnvelope<object>>> call, string successMessage)
    {
        IsBusy = true; ErrorMessage = null;
        try
        {
            var env = await call();
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? "فشلت العملية";
                _dialogs.Toast(ErrorMessage, ToastKind.Error);
                return;
            }
            _dialogs.Toast(successMessage, ToastKind.Success);
            // IsBusy must be false before LoadAsync, because LoadAsync returns immediately while
            // IsBusy is true and the check would not refresh.
            IsBusy = false;
            await LoadAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            _dialogs.Toast(ex.Message, ToastKind.Error);
        }
        finally { IsBusy = false; }
    }
}

// ============================================================
//   نموذج تفاصيل الشيك مع قيوده
// ============================================================

public sealed class CheckDetail
{
    [System.Text.Json.Serialization.JsonPropertyName("id")] public long Id { get; set; }
    /// <summary>
    /// Direction defaults to "in" and Status to "pending" when the JSON omits them. Direction is
    /// compared only against "in", so any other value counts as the supplier side.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("direction")] public string Direction { get; set; } = "in";
    [System.Text.Json.Serialization.JsonPropertyName("check_number")] public string CheckNumber { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("bank_name")] public string? BankName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("amount")] public decimal Amount { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("due_date")] public DateTime? DueDate { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("status")] public string Status { get; set; } = "pending";
    [System.Text.Json.Serialization.JsonPropertyName("customer_name")] public string? CustomerName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("supplier_name")] public string? SupplierName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("endorsed_to_supplier_name")] public string? EndorsedToSupplierName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("deposit_account_name")] public string? DepositAccountName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("notes")] public string? Notes { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("created_at")] public DateTime CreatedAt { get; set; }
    /// <summary>
    /// The list starts empty, so an absent journal_entries field leaves an empty list rather than
    /// null.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("journal_entries")] public List<CheckJournalEntryRow> JournalEntries { get; set; } = new();

    public string StatusLabel => ChecksLifecycle.StatusLabel(Status);
    public string DirectionLabel => ChecksLifecycle.DirectionLabel(Direction);
    /// <summary>
    /// Returns the customer's name for incoming checks and the supplier's name otherwise, with an
    /// empty string when that name is missing.
    /// </summary>
    public string PartyName => Direction == "in" ? (CustomerName ?? "") : (SupplierName ?? "");
}

/// <summary>
/// Each item of the journal_entries array, mapped by the same JsonPropertyName attributes during
/// the round trip in LoadAsync.
/// </summary>
public sealed class CheckJournalEntryRow
{
    [System.Text.Json.Serialization.JsonPropertyName("entry_no")] public string EntryNo { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("entry_date")] public DateTime EntryDate { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("total_debit")] public decimal TotalDebit { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("description")] public string Description { get; set; } = "";
}
