using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>عملية واحدة داخل جسم POST /api/sync/push.</summary>
public sealed class SyncOp
{
    [JsonPropertyName("client_op_id")]
    public Guid ClientOpId { get; set; }

    [JsonPropertyName("entity")]
    public string Entity { get; set; } = "";

    [JsonPropertyName("op")]
    public string Op { get; set; } = "";

    /// <summary>
    /// The queued snake_case payload, sent as-is.
    /// </summary>
    [JsonPropertyName("payload")]
    public JsonElement Payload { get; set; }

    /// <summary>
    /// Written as <c>yyyy-MM-dd HH:mm:ss</c> by the shared date/time converter.
    /// </summary>
    [JsonPropertyName("client_ts")]
    public DateTime ClientTs { get; set; }
}

/// <summary>نتيجة عملية واحدة في رد POST /api/sync/push.</summary>
public sealed class SyncOpResult
{
    [JsonPropertyName("client_op_id")]
    public Guid ClientOpId { get; set; }

    /// <summary>
    /// "applied", "duplicate" or a rejection status.
    /// </summary>
    [JsonPropertyName("status")]
    public string Status { get; set; } = "";

    [JsonPropertyName("server_id")]
    public long? ServerId { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }

    /// <summary>
    /// For a "duplicate", the status the server gave the op the first time.
    /// </summary>
    [JsonPropertyName("original_status")]
    public string? OriginalStatus { get; set; }
}
