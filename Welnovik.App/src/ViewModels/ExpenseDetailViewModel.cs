/*
 * Shows one expense, loaded by the id passed in the navigation query, and voids it after the user
 * confirms. ApplyQueryAttributes parses the id and calls LoadAsync. LoadAsync turns the envelope
 * data into an ExpenseDetail and raises change notices for the flags computed from it.
 * VoidExpenseAsync builds the confirmation text from HasCheck, calls the void endpoint, then
 * reloads so status and flags show the server's state.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>
/// تفاصيل مصروف + إلغاؤه مع عكس قيوده. الإلغاء يعكس القيد ويُلغي الشيك
/// المموِّل إن وُجد بنفس الإلغاء — يخبر المستخدم بذلك قبل التأكيد.
/// </summary>
public partial class ExpenseDetailViewModel(IExpensesApi api, IDialogService dialogs) : ObservableObject, IQueryAttributable
{
    private readonly IExpensesApi _api = api;
    private readonly IDialogService _dialogs = dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private ExpenseDetail? expense;

    public bool HasExpense => Expense is not null;
    /// <summary>
    /// Passes both the expense status and the linked check's status, or null when there is no
    /// check, to ExpensesLifecycle.
    /// </summary>
    public bool CanVoid => Expense is not null && ExpensesLifecycle.CanVoid(Expense.Status, Expense.Check?.Status);
    /// <summary>
    /// True only for a positive CheckId; null or 0 gives false.
    /// </summary>
    public bool HasCheck => Expense?.CheckId is > 0;

    /// <summary>
    /// Kept async void because the interface method returns void; a missing or non-numeric id loads
    /// nothing.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var id))
            await LoadAsync(id);
    }

    public async Task LoadAsync(long id, CancellationToken ct = default)
    {
        IsBusy = true; ErrorMessage = null;
        try
        {
            var r = await _api.ShowAsync(id, ct);
            if (!r.Ok)
            {
                ErrorMessage = r.Error?.Message ?? "تعذّر تحميل المصروف";
                return;
            }

            // envelope data → ExpenseDetail
            Expense = JsonSerializer.Deserialize<ExpenseDetail>(JsonSerializer.Serialize(r.Data), WelnovikJson.Options);
            // These flags are plain computed properties; the generated Expense setter notifies
            // only Expense, so without these calls bindings would keep stale values.
            OnPropertyChanged(nameof(HasExpense));
            OnPropertyChanged(nameof(CanVoid));
            OnPropertyChanged(nameof(HasCheck));
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task VoidExpenseAsync()
    {
        if (Expense is null || !CanVoid) return;
        // With a funding check this reads "…will be reversed fully and the funding check voided
        // with it. Continue?"; without one that clause is left out.
        var body = $"سيُعكس قيد المصروف {Expense.ExpenseNo} بالكامل" + (HasCheck ? " وسيُلغى الشيك المموِّل معه" : "") + ". متابعة؟";
        if (!await _dialogs.ConfirmAsync("إلغاء المصروف", body, "نعم", "إلغاء")) return;

        IsBusy = true;
        try
        {
            var r = await _api.VoidAsync(Expense.Id, new { reason = "إلغاء من التطبيق" });
            if (!r.Ok) { ErrorMessage = r.Error?.Message ?? "تعذّر الإلغاء"; return; }
            _dialogs.Toast("أُلغي المصروف وعُكس قيده", ToastKind.Success);
            // Reloads by id so the shown status, CanVoid and HasCheck match the server after the
            // void.
            await LoadAsync(Expense.Id);
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void OpenCheck()
    {
        // Matches only a non-null positive id and opens the check as a screen keyed, for id 42, as
        // "check-42".
        if (Expense?.CheckId is { } id and > 0)
            Nav.Open<CheckDetailPage>(new Dictionary<string, object?> { ["id"] = id }, "check-" + id, variant: "screen");
    }
}
