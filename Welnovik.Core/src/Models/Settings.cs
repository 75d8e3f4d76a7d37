using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>
/// The company row from /settings/company. The whole object is sent back on save, so optional
/// fields stay null when absent and are then left out of the PATCH body.
/// </summary>
public sealed class CompanySettings
{
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("name_en")] public string? NameEn { get; set; }
    [JsonPropertyName("commercial_no")] public string? CommercialNo { get; set; }
    [JsonPropertyName("tax_no")] public string? TaxNo { get; set; }
    [JsonPropertyName("phone")] public string? Phone { get; set; }
    [JsonPropertyName("email")] public string? Email { get; set; }
    [JsonPropertyName("address")] public string? Address { get; set; }
    [JsonPropertyName("logo_path")] public string? LogoPath { get; set; }
    [JsonPropertyName("currency")] public string? Currency { get; set; }
    [JsonPropertyName("vat_rate")] public decimal? VatRate { get; set; }
    [JsonPropertyName("default_locale")] public string? DefaultLocale { get; set; }
    [JsonPropertyName("drawer_enabled")] public bool? DrawerEnabled { get; set; }
    [JsonPropertyName("e_invoice_enabled")] public bool? EInvoiceEnabled { get; set; }
    [JsonPropertyName("e_invoice_client_id")] public string? EInvoiceClientId { get; set; }
}

public sealed class BranchDto
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("code")] public string Code { get; set; } = "";
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("is_warehouse")] public bool IsWarehouse { get; set; }
}

public sealed class UnitDto
{
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("code")] public string? Code { get; set; }
}

/// <summary>Category row of /categories; no screen reads its fields yet.</summary>
public sealed class CategoryDto
{
}
