/*
 * View model for a new-expense form. It loads expense categories once from the expenses API,
 * mapping each returned item onto ExpenseCategory. It accepts a payment method only when
 * ExpensesLifecycle validates it. On submit it builds an anonymous request object for CreateAsync.
 * Submission is gated by CanSubmit, and a successful create shows a toast and then leaves the
 * screen. Both loading and submitting report failures through ErrorMessage.
 */
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>تصنيف مصروف مختصر.</summary>
public sealed class ExpenseCategory
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("code")] public string Code { get; set; } = "";
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    /// <summary>
    /// Combines the two fields for display, so NameAr "X" with Code "C1" gives "X (C1)".
    /// </summary>
    public string Display => $"{NameAr} ({Code})";
}

/// <summary>شاشة مصروف جديد.
/// يُدخل المستخدم المبلغ والطريقة والمستفيد والتصنيف.</summary>
public partial class NewExpenseViewModel : ObservableObject
{
    private readonly IExpensesApi _api;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private decimal amount;
    [ObservableProperty] private ExpenseCategory? selectedCategory;
    /// <summary>
    /// IsCheque and MethodLabel are computed from Method, so changing Method also raises change
    /// notifications for both.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCheque), nameof(MethodLabel))]
    private string method = "cash";
    [ObservableProperty] private DateTime expenseDate = DateTime.Today;
    [ObservableProperty] private string beneficiary = "";
    [ObservableProperty] private string notes = "";

    [ObservableProperty] private string checkNumber = "";
    [ObservableProperty] private string bankName = "";
    /// <summary>
    /// Defaults to thirty days after today and is only sent when the method is cheque.
    /// </summary>
    [ObservableProperty] private DateTime dueDate = DateTime.Today.AddDays(30);

    public ObservableCollection<ExpenseCategory> Categories { get; } = new();
    public bool IsCheque => Method == "cheque";
    public string MethodLabel => ExpensesLifecycle.MethodLabel(Method);

    /// <summary>إن ضُبط يُستدعى لإغلاق الشاشة، وإلا نعود عبر Shell.</summary>
    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        // A RequestClose handler takes precedence; otherwise Shell navigates up one level with
        // "..".
        if (RequestClose is not null) { RequestClose(); return; }
        await Shell.Current.GoToAsync("..");
    }

    public NewExpenseViewModel(IExpensesApi api, IDialogService dialogs)
    {
        _api = api;
        _dialogs = dialogs;
    }

    [RelayCommand]
    public async Task LoadAsync(CancellationToken ct = default)
    {
        // Returning early when categories are present stops repeated calls from refetching. A
        // failed or empty load leaves the collection empty, so the next call tries again.
        if (Categories.Count > 0) { return; }
        try
        {
            var res = await _api.CategoriesAsync(ct);
            if (!res.Ok) { ErrorMessage = res.Error?.Message ?? "تعذّر تحميل التصنيفات"; return; }

            Categories.Clear();
            foreach (var obj in res.Data ?? Enumerable.Empty<object>())
            {
                // Each item is re-serialized and then read back with WelnovikJson.Options to map it
                // onto ExpenseCategory. Items that read back as null are skipped.
                var cat = JsonSerializer.Deserialize<ExpenseCategory>(JsonSerializer.Serialize(obj), WelnovikJson.Options);
                if (cat is not null) { Categories.Add(cat); }
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
    }

    [RelayCommand]
    public void SetMethod(string value)
    {
        // Values the lifecycle rejects are ignored silently, and Method keeps its previous value.
        if (ExpensesLifecycle.IsValidMethod(value)) { Method = value; }
    }

    /// <summary>
    /// A check number is required only when the method demands one, and a whitespace-only number
    /// counts as missing.
    /// </summary>
    private bool CanSubmit()
        => ExpensesLifecycle.IsValidAmount(Amount)
           && SelectedCategory is not null
           && (!ExpensesLifecycle.RequiresCheckNumber(Method) || !string.IsNullOrWhiteSpace(CheckNumber));

    [RelayCommand]
    public async Task SubmitAsync()
    {
        if (!CanSubmit())
        {
            // The hint lists the check number only when the cheque method is selected.
            _dialogs.Toast("أكمل بيانات المصروف أولًا (المبلغ + التصنيف" + (IsCheque ? " + رقم الشيك" : "") + ")", ToastKind.Warning);
            return;
        }

        IsBusy = true;
        // Clears any earlier error so that only this attempt's outcome is shown.
        ErrorMessage = null;
        try
        {
            // Blank beneficiary and notes become null. Check number and due date are null unless
            // the method is cheque, and bank name is null when blank. Dates are formatted with the
            // invariant culture as four-digit year, month and day.
            var req = new
            {
                amount = Amount,
                category_id = SelectedCategory!.Id,
                method = Method,
                expense_date = ExpenseDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                beneficiary = string.IsNullOrWhiteSpace(Beneficiary) ? null : Beneficiary,
                notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes,
                check_number = IsCheque ? CheckNumber : null,
                bank_name = IsCheque && !string.IsNullOrWhiteSpace(BankName) ? BankName : null,
                due_date = IsCheque ? DueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null,
            };

            var res = await _api.CreateAsync(req);
            if (!res.Ok)
            {
                ErrorMessage = res.Error?.Message ?? "فشل تسجيل المصروف";
                return;
            }

            _dialogs.Toast("تم تسجيل المصروف", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
