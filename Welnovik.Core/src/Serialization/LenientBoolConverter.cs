using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Serialization;

/// <summary>
/// Non-nullable bool that accepts MySQL tinyint(1), PHP string flags, and native JSON booleans —
/// and never throws on null (returns false).
/// </summary>
public sealed class LenientBoolConverter : JsonConverter<bool>
{
    /// <summary>
    /// Null or any unrecognised token reads as false; use the nullable converter where NULL must
    /// survive.
    /// </summary>
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => ReadValue(ref reader) ?? false;

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        => writer.WriteBooleanValue(value);

    /// <summary>Shared tolerant read for bool shapes: true/false, 0/1 ints, "0"/"1"/"true"/"false".</summary>
    internal static bool? ReadValue(ref Utf8JsonReader reader)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True: return true;
            case JsonTokenType.False: return false;
            case JsonTokenType.Null: return null;
            // A decimal such as 0.5 counts as true; only exact zero is false.
            case JsonTokenType.Number:
                // tinyint(1) arrives as an int; tolerate a decimal too.
                if (reader.TryGetInt64(out var l)) return l != 0;
                return reader.GetDouble() != 0d;
            case JsonTokenType.String:
                return FromString(reader.GetString());
            default:
                return null;
        }
    }

    /// <summary>
    /// Matching is case- and whitespace-insensitive, so " Yes " reads as true and "OFF" as false.
    /// </summary>
    private static bool? FromString(string? s)
    {
        var t = s?.Trim().ToLowerInvariant();
        switch (t)
        {
            // A null string is treated as false, unlike a JSON null token, which yields null.
            case null: return false;
            case "" or "0" or "false" or "no" or "off": return false;
            case "1" or "true" or "yes" or "on": return true;
        }
        // unknown text shapes: parse as bool first, then as a number; otherwise null (caller default/false)
        return bool.TryParse(t, out var b) ? b :
               double.TryParse(t, out var d) ? (d != 0d) :
               (bool?)null;
    }
}
