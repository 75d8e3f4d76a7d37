/*
 * Loads a filtered expense list from IExpensesApi and exposes it as ExpenseRow items for binding,
 * together with the posted total taken from the response meta. Each load clears and refills the
 * shared collection, but only after a successful response. The filter commands store a value and
 * then reload. The open commands hand an id, or nothing, to Nav.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Flat row shape for the list, carrying fewer fields than the detail model and no nested check or
/// journal data.
/// </summary>
public sealed class ExpenseRow
{
    [System.Text.Json.Serialization.JsonPropertyName("id")] public long Id { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("expense_no")] public string ExpenseNo { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("expense_date")] public DateTime ExpenseDate { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("amount")] public decimal Amount { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("method")] public string Method { get; set; } = "cash";
    [System.Text.Json.Serialization.JsonPropertyName("status")] public string Status { get; set; } = "posted";
    [System.Text.Json.Serialization.JsonPropertyName("beneficiary")] public string? Beneficiary { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("category_code")] public string? CategoryCode { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("category_name")] public string? CategoryName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("branch_name")] public string? BranchName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("check_id")] public long? CheckId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("created_by_name")] public string? CreatedByName { get; set; }

    public string StatusLabel => ExpensesLifecycle.StatusLabel(Status);
    public string MethodLabel => ExpensesLifecycle.MethodLabel(Method);
    public bool IsVoid => Status == "void";
    public string DateLabel => ExpenseDate.ToString("yyyy-MM-dd");
    /// <summary>
    /// A beneficiary that is only whitespace counts as absent.
    /// </summary>
    public bool HasBeneficiary => !string.IsNullOrWhiteSpace(Beneficiary);
}

public partial class ExpensesListViewModel : ObservableObject
{
    private readonly IExpensesApi _api;

    public ObservableCollection<ExpenseRow> Expenses { get; } = [];

    /// <summary>
    /// Set for the length of LoadAsync, so it also blocks overlapping loads.
    /// </summary>
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private decimal totalPostedAmount;
    [ObservableProperty] private string searchText = "";
    /// <summary>
    /// An empty string means no filter; LoadAsync sends null for it instead.
    /// </summary>
    [ObservableProperty] private string statusFilter = "";
    [ObservableProperty] private string methodFilter = "";

    public ExpensesListViewModel(IExpensesApi api)
    {
        _api = api;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Returns at once if a load is already running, so a filter set during that load is stored
        // but not fetched by this call.
        if (IsBusy) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // Status and method are dropped only when empty, but the search text is also dropped
            // when it is only whitespace.
            var envelope = await _api.ListAsync(
                status: string.IsNullOrEmpty(StatusFilter) ? null : StatusFilter,
                method: string.IsNullOrEmpty(MethodFilter) ? null : MethodFilter,
                q: string.IsNullOrWhiteSpace(SearchText) ? null : SearchText);

            // On failure the current rows and total stay as they were, and the message comes from
            // the envelope or a fixed fallback.
            if (!envelope.Ok)
            {
                ErrorMessage = envelope.Error?.Message ?? "تعذّر تحميل المصروفات";
                return;
            }

            Expenses.Clear();
            foreach (var item in envelope.Data ?? [])
            {
                // Each untyped item is serialized and read back with WelnovikJson.Options, which
                // maps it onto ExpenseRow's JSON names. Items that come back null are skipped.
                var row = JsonSerializer.Deserialize<ExpenseRow>(
                    JsonSerializer.Serialize(item), WelnovikJson.Options);
                if (row is not null) Expenses.Add(row);
            }

            // Falls back to 0 when the meta or its total is missing.
            TotalPostedAmount = envelope.Meta?.TotalPostedAmount ?? 0;
        }
        catch (Exception ex)
        {
            // The list is left as it was before the call.
            ErrorMessage = ex.Message;
        }
        finally
        {
            // Runs on every path, including the early return after a failed envelope.
            IsBusy = false;
        }
    }

    [RelayCommand]
    public async Task SetStatusFilterAsync(string value)
    {
        StatusFilter = value;
        await LoadAsync();
    }

    [RelayCommand]
    public async Task SetMethodFilterAsync(string value)
    {
        MethodFilter = value;
        await LoadAsync();
    }

    [RelayCommand]
    public void OpenExpense(ExpenseRow row)
    {
        // A null row from the binding is ignored.
        if (row is null) return;
        // Passes the id as the "id" parameter; id 42 gives the key "expense-42".
        Nav.Open<Views.ExpenseDetailPage>(
            new Dictionary<string, object?> { ["id"] = row.Id }, $"expense-{row.Id}");
    }

    [RelayCommand]
    public void NewExpense() =>
        Nav.Open<Views.NewExpensePage>(null, null);
}
