using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Serialization;

/// <summary>
/// Parses date/time strings with the invariant culture, for API fields that may be NULL
/// (e.g. tenants.trial_ends_at). Null or blank values become null.
/// </summary>
public sealed class LenientNullableDateTimeConverter : JsonConverter<DateTime?>
{
    /// <summary>
    /// Unlike the bool converters, unparseable text throws rather than defaulting; only null and
    /// blank are tolerated.
    /// </summary>
    public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null) return null;
        var raw = reader.GetString();
        if (string.IsNullOrWhiteSpace(raw)) return null;
        // DateTimeStyles.None leaves Kind unspecified, so no time-zone conversion is applied.
        if (DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
            return parsed;
        throw new JsonException($"Cannot parse '{raw}' as a date/time.");
    }

    public override void Write(Utf8JsonWriter writer, DateTime? value, JsonSerializerOptions options)
    {
        // Writes a space-separated, second-precision form, so sub-second precision is lost on a
        // round trip.
        if (value.HasValue) writer.WriteStringValue(value.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        else writer.WriteNullValue();
    }
}
