using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Serialization;

public static class WelnovikJson
{
    /// <summary>
    /// One shared options instance for all API traffic; case-insensitive names and null-skipping
    /// apply to every model.
    /// </summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters =
        {
            new LenientDateTimeConverter(),
            new LenientNullableDateTimeConverter(),
            new LenientBoolConverter(),
            new LenientNullableBoolConverter(),
        },
        // MySQL via PDO returns every value (incl. id/invoice_id) as a JSON string, e.g.
        // "invoice_id":"2". Accept numeric strings so those props don't throw JsonException.
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
    };
}
