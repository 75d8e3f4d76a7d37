using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Serialization;

/// <summary>
/// Nullable-bool counterpart to <see cref="LenientBoolConverter"/>, for API columns that may be
/// genuinely NULL. Non-null values use the same tolerant int/string/bool parsing; null stays null.
/// </summary>
public sealed class LenientNullableBoolConverter : JsonConverter<bool?>
{
    /// <summary>
    /// Shares the parsing of LenientBoolConverter, so a JSON null or an unknown shape stays null
    /// instead of becoming false.
    /// </summary>
    public override bool? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => LenientBoolConverter.ReadValue(ref reader);

    /// <summary>
    /// Always writes a native JSON boolean or null, never the numeric or string forms it accepts.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, bool? value, JsonSerializerOptions options)
    {
        if (value.HasValue) writer.WriteBooleanValue(value.Value);
        else writer.WriteNullValue();
    }
}
