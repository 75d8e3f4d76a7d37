using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Serialization;

/// <summary>
/// Parses date/time strings with the invariant culture, for API fields that must always carry a
/// value (e.g. invoices.issued_at). Null or blank values throw, unlike
/// <see cref="LenientNullableDateTimeConverter"/>.
/// </summary>
public sealed class LenientDateTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
            throw new JsonException("Expected a date/time but found null.");
        var raw = reader.GetString();
        if (string.IsNullOrWhiteSpace(raw))
            throw new JsonException("Expected a date/time but found a blank string.");
        // DateTimeStyles.None leaves Kind unspecified, so no time-zone conversion is applied.
        if (DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
            return parsed;
        throw new JsonException($"Cannot parse '{raw}' as a date/time.");
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        // Same space-separated, second-precision form as the nullable converter.
        writer.WriteStringValue(value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
    }
}
