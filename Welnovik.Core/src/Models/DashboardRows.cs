using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

public sealed class WeeklyProfitPoint
{
    [JsonPropertyName("profit")] public decimal Profit { get; set; }
}

public sealed class LowStockAlert
{
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("sku")] public string Sku { get; set; } = "";
    [JsonPropertyName("quantity")] public decimal Quantity { get; set; }
}

/// <summary>Top-products row of the dashboard: units sold today and their sales value.</summary>
public sealed class DashboardTopProduct
{
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("sku")] public string Sku { get; set; } = "";
    [JsonPropertyName("quantity")] public decimal Quantity { get; set; }
    [JsonPropertyName("total")] public decimal Total { get; set; }
}

/// <summary>Payment-method breakdown row of the dashboard; no screen reads its fields yet.</summary>
public sealed class PaymentMethodRow
{
}

public sealed class DrawerOpenRequest
{
}

public sealed class DrawerCloseRequest
{
}

public sealed class DrawerCashRequest
{
}

public sealed class EInvoiceResult
{
}
