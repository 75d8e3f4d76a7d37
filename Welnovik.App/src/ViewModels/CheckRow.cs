/*
 * Holds one check as returned by the checks API, with JSON names matching its snake_case fields.
 * It adds read-only display values derived from Direction and Status for list binding.
 */
using System.Text.Json.Serialization;
using Welnovik.Core.Helpers;

namespace Welnovik.App.ViewModels;

public sealed class CheckRow
{
    [JsonPropertyName("id")]              public long Id { get; set; }
    [JsonPropertyName("direction")]       public string Direction { get; set; } = "in";
    [JsonPropertyName("check_number")]    public string CheckNumber { get; set; } = "";
    [JsonPropertyName("bank_name")]       public string? BankName { get; set; }
    [JsonPropertyName("amount")]          public decimal Amount { get; set; }
    [JsonPropertyName("due_date")]        public DateTime? DueDate { get; set; }
    [JsonPropertyName("status")]          public string Status { get; set; } = "pending";
    [JsonPropertyName("customer_name")]   public string? CustomerName { get; set; }
    [JsonPropertyName("supplier_name")]   public string? SupplierName { get; set; }
    [JsonPropertyName("endorsed_to_supplier_name")] public string? EndorsedToSupplierName { get; set; }

    public string StatusLabel => ChecksLifecycle.StatusLabel(Status);
    /// <summary>
    /// Any Direction other than "in" counts as outgoing, so it gets the up arrow and PartyName uses
    /// SupplierName. A null name gives "".
    /// </summary>
    public string DirectionIcon => Direction == "in" ? "⬇" : "⬆";
    public string PartyName => Direction == "in" ? CustomerName ?? "" : SupplierName ?? "";
}
