using System;
using System.Globalization;

namespace Welnovik.Core.Helpers;

/// <summary>
/// عرض عدد مختصر (مثلاً <c>1234 → 1.2K</c>, <c>2000000 → 2M</c>).
/// </summary>
public static class NumberFormatter
{
    /// <summary>عدد مختصر (مئات/آلاف/ملايين).</summary>
    public static string Compact(long n)
    {
        // Math.Abs throws an OverflowException for long.MinValue.
        long abs = Math.Abs(n);
        string sign = n < 0 ? "-" : "";
        string body = abs switch
        {
            >= 1_000_000 => $"{abs / 1_000_000.0:0.#}M",
            >= 1_000 => $"{abs / 1_000.0:0.#}K",
            _ => abs.ToString(CultureInfo.InvariantCulture),
        };
        return sign + body;
    }

    /// <summary>نسبة مئوية بإشارة (+/-).</summary>
    public static string SignedPercent(decimal pct)
    {
        string sign = pct > 0 ? "+" : "";
        // Zero gets no sign. The one-decimal format uses the current culture.
        return $"{sign}{pct:0.0}%";
    }
}
