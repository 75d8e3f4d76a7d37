using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>GET /invoices/{id} answer, read through WelnovikJson.Options (no naming policy, so every name is explicit).</summary>
public sealed class InvoiceDetail
{
    [JsonPropertyName("invoice_no")] public string InvoiceNo { get; set; } = "";
    [JsonPropertyName("issued_at")] public DateTime IssuedAt { get; set; }
    [JsonPropertyName("status")] public string Status { get; set; } = "";
    /// <summary>Null for a walk-in sale; the page then shows "عميل نقدي".</summary>
    [JsonPropertyName("customer_name")] public string? CustomerName { get; set; }
    [JsonPropertyName("cashier_name")] public string? CashierName { get; set; }
    [JsonPropertyName("branch_name")] public string? BranchName { get; set; }
    [JsonPropertyName("payment_method")] public string? PaymentMethod { get; set; }
    [JsonPropertyName("items")] public List<InvoiceDetailLine> Items { get; set; } = new();
    [JsonPropertyName("subtotal")] public decimal Subtotal { get; set; }
    [JsonPropertyName("tax_total")] public decimal TaxTotal { get; set; }
    [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
    [JsonPropertyName("paid_amount")] public decimal PaidAmount { get; set; }
}

public sealed class InvoiceDetailLine
{
    [JsonPropertyName("product_id")] public long ProductId { get; set; }
    [JsonPropertyName("sku")] public string Sku { get; set; } = "";
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("quantity")] public decimal Quantity { get; set; }
    [JsonPropertyName("unit_price")] public decimal UnitPrice { get; set; }
    [JsonPropertyName("line_total")] public decimal LineTotal { get; set; }
    [JsonPropertyName("tax_rate")] public decimal TaxRate { get; set; }
}

/// <summary>
/// تفاصيل فاتورة من الخادم. Opened by the Sales list with ?id=…; the query is the only load
/// trigger, since the page's activation does nothing.
/// </summary>
public partial class InvoiceDetailViewModel : ObservableObject, IQueryAttributable
{
    private readonly IInvoicesApi _api;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private InvoiceDetail? invoice;

    private long _id;

    public InvoiceDetailViewModel(IInvoicesApi api) => _api = api;

    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var idValue) && long.TryParse(idValue?.ToString(), out var id))
        {
            _id = id;
            // Through the command, so a pull that starts meanwhile does not run a second load.
            await LoadCommand.ExecuteAsync(null);
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        if (_id <= 0) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            var env = await _api.ShowAsync(_id);
            if (env.Ok && env.Data is not null)
            {
                // The payload arrives loosely typed, so it is re-read as JSON into InvoiceDetail.
                var detail = JsonSerializer.Deserialize<InvoiceDetail>(
                    JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
                if (detail is not null) { Invoice = detail; return; }
            }
            ErrorMessage = env.Error?.Message ?? "تعذّر تحميل الفاتورة";
        }
        // A 4xx/5xx answer arrives as an exception; its envelope carries the server's message.
        catch (Exception ex) { ErrorMessage = ApiErrorReader.Message(ex, ex.Message); }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public void Refund()
    {
        if (_id <= 0) return;
        Nav.Open<RefundModalPage>(new Dictionary<string, object?> { ["id"] = _id }, "refund-" + _id, "modal");
    }
}
