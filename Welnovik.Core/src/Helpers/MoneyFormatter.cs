using System;
using System.Globalization;

namespace Welnovik.Core.Helpers;

/// <summary>
/// تنسيق العملة: رقمان بعد الفاصلة (InvariantCulture — لا تختلف الأرقام بين
/// الأجهزة) ثم رمز العملة.
/// </summary>
public static class MoneyFormatter
{
    public static string Format(decimal value, string currency = "EGP", int decimals = 2)
    {
        // "N" inserts comma thousands separators; the invariant culture keeps "," and "." the same
        // on every device.
        string num = value.ToString($"N{decimals}", CultureInfo.InvariantCulture);
        string sym = SymbolFor(currency);
        return $"{num} {sym}";
    }

    /// <summary>مبلغ مختصر للشريحة (مثل مجموع اليوم): أقل من ألف يُعرض كما هو، أو مع K/M.</summary>
    public static string FormatShort(decimal value, string currency = "EGP")
    {
        // The value is formatted as a positive number and the sign is added back, so -1500 becomes
        // "-1.5K EGP symbol".
        decimal abs = Math.Abs(value);
        string body;
        // The K and M bodies use the current culture, unlike the plain branch, so the decimal mark
        // can vary between devices.
        if (abs >= 1_000_000m)
            body = $"{abs / 1_000_000m:0.#}M";
        else if (abs >= 1_000m)
            body = $"{abs / 1_000m:0.#}K";
        else
            body = abs.ToString("0", CultureInfo.InvariantCulture);
        return (value < 0 ? "-" : "") + body + " " + SymbolFor(currency);
    }

    /// <summary>
    /// رمز العملة المختصر للعرض: جدول ثابت للعملات الشائعة، وأي رمز آخر يُعاد كما هو.
    /// </summary>
    public static string SymbolFor(string currencyCode) => currencyCode switch
    {
        "EGP" => "ج.م",
        "SAR" => "ر.س",
        "AED" => "د.إ",
        "USD" => "$",
        "EUR" => "€",
        "GBP" => "£",
        _ => currencyCode,
    };
}
