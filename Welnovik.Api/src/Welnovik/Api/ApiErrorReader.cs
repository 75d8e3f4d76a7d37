using System.Net.Http;
using System.Text.Json;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>
/// Reads the API error envelope out of a call's exception, so every layer
/// (AuthService login, data services, view models) shows one consistent Arabic message.
/// </summary>
public static class ApiErrorReader
{
    /// <summary>
    /// The web defaults give camelCase, case-insensitive property matching for the ok, error, code
    /// and message fields.
    /// </summary>
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    /// <summary>Parsed {ok:false,error:{code,message}} body, or null for non-API failures.</summary>
    public static ApiError? Read(Exception ex)
    {
        // Only Refit ApiException carries a response body. Transport failures and other exceptions
        // return null so that callers can check IsUnreachable.
        if (ex is not Refit.ApiException ae) return null;
        try
        {
            // A null Content is replaced with an empty string, which makes Deserialize throw. That
            // throw is caught and leads to the status-code fallback.
            var env = JsonSerializer.Deserialize<ApiEnvelope<object?>>(ae.Content ?? "", Web);
            // A body that parses but has no error object, such as an HTML page or a plain JSON
            // value, also falls through to the status-code message.
            if (env?.Error is not null) return env.Error;
        }
        catch { /* non-JSON body */ }
        // Example: a 502 with a non-envelope body becomes Code "502" with an Arabic "server error
        // (502)" message.
        return new ApiError { Code = ((int)ae.StatusCode).ToString(), Message = $"خطأ من الخادم ({(int)ae.StatusCode})" };
    }

    /// <summary>Transport-level failure (no server at all) — distinct from a server error.</summary>
    public static bool IsUnreachable(Exception ex)
        => ex is HttpRequestException or TaskCanceledException or TimeoutException or Refit.ApiRequestException;

    /// <summary>Display string: server message → transport message → caller's fallback.</summary>
    public static string Message(Exception ex, string fallback)
        => Read(ex)?.Message ?? (IsUnreachable(ex) ? "لا يوجد اتصال بالخادم" : fallback);
}
