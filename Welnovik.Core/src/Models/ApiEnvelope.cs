using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>
/// The common API body <c>{ok, data, error, meta}</c> wrapped around every response.
/// </summary>
public sealed class ApiEnvelope<T>
{
    [JsonPropertyName("ok")] public bool Ok { get; set; }
    /// <summary>
    /// Null when the call failed or the endpoint returns no payload.
    /// </summary>
    [JsonPropertyName("data")] public T? Data { get; set; }
    [JsonPropertyName("error")] public ApiError? Error { get; set; }
    [JsonPropertyName("meta")] public ApiMeta? Meta { get; set; }
}

/// <summary>The <c>error</c> block of a failed envelope: a machine code and a display message.</summary>
public sealed class ApiError
{
    [JsonPropertyName("code")] public string? Code { get; set; }
    [JsonPropertyName("message")] public string? Message { get; set; }
}
