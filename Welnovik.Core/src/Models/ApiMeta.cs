/*
 * Paging and summary metadata from an API response, mapped by snake_case JSON names. Every field
 * is nullable, so a response that omits one leaves it null instead of zero.
 */
namespace Welnovik.Core.Models;

using System.Text.Json.Serialization;

public sealed class ApiMeta
{
    [JsonPropertyName("page")] public int? Page { get; set; }
    [JsonPropertyName("per_page")] public int? PerPage { get; set; }
    [JsonPropertyName("total")] public int? Total { get; set; }
    [JsonPropertyName("total_posted_amount")] public decimal? TotalPostedAmount { get; set; }
    [JsonPropertyName("summary")] public MembersSummary? Summary { get; set; }
}
