/*
 * Backs a customer detail screen. Navigation passes an "id" query value, which sets ServerId and
 * starts LoadAsync. LoadAsync reads the customer from the local repository, then fetches stats and
 * recent invoices from the server API. A separate statement panel loads an account statement for a
 * date range through LoadStatementAsync, which has its own busy flag, while both loads report
 * failures through ErrorMessage. CollectPayment opens a payment modal carrying the customer's id,
 * name and balance.
 */
using System.Globalization;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>عرض تعريف العميل</summary>
public partial class CustomerDetailViewModel : ObservableObject, IQueryAttributable
{
    private readonly CustomerRepository _repo;
    private readonly ICustomersApi _api;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private long serverId;

    [ObservableProperty] private Customer? customer;
    [ObservableProperty] private CustomerStats? stats;
    public ObservableCollection<InvoiceListRow> RecentInvoices { get; } = new();

    // كشف الحساب
    [ObservableProperty] private bool isStatementOpen;
    /// <summary>
    /// Defaults to the first day of the current month through today, fixed when the view model is
    /// built; on the 17th, for example, the range is days 1 to 17.
    /// </summary>
    [ObservableProperty] private System.DateTime statementFrom = new(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
    [ObservableProperty] private System.DateTime statementTo = System.DateTime.Today;
    [ObservableProperty] private CustomerStatement? statement;
    [ObservableProperty] private bool statementBusy;

    public CustomerDetailViewModel(CustomerRepository repo, ICustomersApi api)
    {
        _repo = repo;
        _api = api;
    }

    /// <summary>
    /// If the id is missing or not numeric, ServerId stays unchanged and nothing loads; exceptions
    /// inside LoadAsync are caught there, so none escape this async void method.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var serverId))
        {
            ServerId = serverId;
            await LoadAsync();
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Calls made while a load is running are dropped, not queued; a ServerId of zero or less
        // means no customer has been chosen.
        if (IsBusy || ServerId <= 0) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // القاعدة المحلية أولاً
            Customer = await _repo.GetByServerIdAsync(ServerId);

            // الإحصاءات من الخادم (اختيارية)
            var env = await _api.ShowAsync(ServerId);
            // Customer is already set from the local store at this point, so a failed or throwing
            // API call still leaves local data on screen.
            if (env.Ok && env.Data is not null)
            {
                // Round-trips env.Data through JSON with the shared options so it maps onto the
                // typed CustomerDetailDto.
                var payload = JsonSerializer.Deserialize<CustomerDetailDto>(
                    JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
                Stats = payload?.Stats;
                // The list is cleared only after a successful server reply, so earlier invoices
                // stay if the server fails.
                RecentInvoices.Clear();
                if (payload?.RecentInvoices is { } inv)
                    foreach (var r in inv) RecentInvoices.Add(r);
            }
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

    [RelayCommand]
    public void CollectPayment()
    {
        if (Customer is null || ServerId <= 0) return;
        // The route key is per customer, e.g. id 42 gives "payment-customer-42"; a null name is
        // sent as an empty string.
        Nav.Open<PaymentModalPage>(new Dictionary<string, object>
        {
            ["kind"] = "customer",
            ["id"] = ServerId,
            ["name"] = Customer.Name ?? "",
            ["balance"] = Customer.CurrentBalance,
        }, "payment-customer-" + ServerId, "modal");
    }

    [RelayCommand]
    public async Task OpenStatementAsync()
    {
        IsStatementOpen = true;
        await LoadStatementAsync();
    }

    [RelayCommand]
    public void CloseStatement() => IsStatementOpen = false;

    [RelayCommand]
    public async Task LoadStatementAsync()
    {
        if (ServerId <= 0 || StatementBusy) return;
        StatementBusy = true;
        ErrorMessage = null;
        try
        {
            // Invariant culture keeps the digits and calendar in yyyy-MM-dd form whatever the
            // device locale is.
            var env = await _api.StatementAsync(ServerId,
                StatementFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                StatementTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // On failure the previous Statement stays, and the finally block still clears
            // StatementBusy.
            if (!env.Ok) { ErrorMessage = env.Error?.Message ?? "تعذّر تحميل كشف الحساب"; return; }
            var json = JsonSerializer.Serialize(env.Data);
            Statement = JsonSerializer.Deserialize<CustomerStatement>(json, WelnovikJson.Options);
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { StatementBusy = false; }
    }
}

/// <summary>
/// Target shape for the show response; LoadAsync still checks RecentInvoices for null, since the
/// JSON can overwrite the empty default.
/// </summary>
public sealed class CustomerDetailDto
{
    [JsonPropertyName("stats")] public CustomerStats? Stats { get; set; }
    [JsonPropertyName("recent_invoices")] public List<InvoiceListRow> RecentInvoices { get; set; } = new();
}

public sealed class CustomerStats
{
    [JsonPropertyName("invoice_count")] public int InvoiceCount { get; set; }
    [JsonPropertyName("lifetime_value")] public decimal LifetimeValue { get; set; }
    [JsonPropertyName("avg_invoice")] public decimal AvgInvoice { get; set; }
}
