/*
 * Value converters for XAML bindings that turn view-model values (strings, collections, bools,
 * numbers, route keys, status codes) into display text, booleans, colors and icon geometry. Apart
 * from MoneyConverter's settable Currency they hold no per-instance state, and the two route
 * converters read only fixed static tables. Every ConvertBack throws NotSupportedException except
 * InverseBoolConverter's, which runs its own Convert again. RouteIconConverter turns a route into
 * a key through its own table and then hands the key to IconPaths.GetGeometry.
 */
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;

namespace Welnovik.App.Converters;

/// <summary>Object/string → bool (truthy when non-null/non-empty).</summary>
public sealed class StringToBoolConverter : IValueConverter
{
    /// <summary>
    /// A whitespace-only string counts as false, but any other non-null object counts as true, so a
    /// boxed false or 0 still yields true.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is string s ? !string.IsNullOrWhiteSpace(s) : value is not null;
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Collection → bool (true when empty/null).</summary>
public sealed class IsEmptyConverter : IValueConverter
{
    /// <summary>
    /// Only ICollection is checked. Any other non-null value, such as a lazy IEnumerable, falls to
    /// the null test and yields false, meaning not empty.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value as System.Collections.ICollection is { } c ? c.Count == 0 : value is null;
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>True → false, false → true.</summary>
public sealed class InverseBoolConverter : IValueConverter
{
    /// <summary>
    /// A non-bool input, null included, yields true, so a missing flag behaves as if it were false
    /// before inversion.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is bool b ? !b : true;
    /// <summary>
    /// Negation undoes itself, so the back conversion reuses Convert.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => Convert(value, targetType, parameter, culture);
}

/// <summary>Format decimal/double as money: "1,234.50 ج.م" (or a custom currency via <see cref="Currency"/>).</summary>
public sealed class MoneyConverter : IValueConverter
{
    /// <summary>
    /// This is the default suffix, settable per instance in XAML. A string ConverterParameter
    /// overrides it for a single binding.
    /// </summary>
    public string Currency { get; set; } = "ج.م";

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Unsupported inputs, including null, float and numeric strings, become 0m and show as
        // "0.00" plus the currency.
        var amount = value switch
        {
            decimal d => d,
            double d => (decimal)d,
            int i => i,
            long l => l,
            _ => 0m,
        };
        var currency = parameter as string ?? Currency;
        // N2 is formatted with the thread's current culture, not the culture argument. For
        // example, double 1234.5 becomes 1234.5m and then "1,234.50 ج.م".
        return $"{amount:N2} {currency}";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Payment status → a theme color (green paid / gold partial / blue pending / red overdue / purple refunded / gray cancelled / muted other).</summary>
public sealed class StatusToColorConverter : IValueConverter
{
    /// <summary>
    /// Matching is exact and case-sensitive. "Paid", null or any unknown code gets the muted
    /// fallback color.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => (value as string) switch
        {
            "paid" => Color.FromArgb("#14b466"),
            "partial" => Color.FromArgb("#f4b740"),
            "pending" => Color.FromArgb("#4aa8ff"),
            "overdue" => Color.FromArgb("#ef4d52"),
            "refunded" => Color.FromArgb("#a78bfa"),
            "cancelled" => Color.FromArgb("#6f7a73"),
            _ => Color.FromArgb("#a8b3ac"),
        };
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Route key → the <see cref="IconPaths"/> geometry for its sidebar icon;
/// unknown routes fall back to the dashboard icon.</summary>
public sealed class RouteIconConverter : IValueConverter
{
    // Routes map to IconPaths keys; a route this table doesn't know falls back
    // to the dashboard icon.
    static readonly Dictionary<string, string> RouteToIcon = new()
    {
        ["dashboard"] = "dashboard",
        ["pos"] = "pos",
        ["sales"] = "invoice",
        ["inventory"] = "box",
        ["customers"] = "users",
        ["purchases"] = "truck",
        ["accounts"] = "ledger",
        ["reports"] = "chart",
        ["settings"] = "settings",
        ["members"] = "users",
        ["attendance"] = "login",
        ["trainers"] = "star",
        ["groups"] = "layers",
        ["escalation-tasks"] = "bell",
        ["installments-list"] = "calendar",
        ["checks-list"] = "receipt",
        ["expenses-list"] = "wallet",
    };

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A null or non-string route becomes "", which the table never holds, so it takes the
        // dashboard fallback.
        var route = value as string ?? "";
        // For example, "sales" maps to the "invoice" icon. "customers" and "members" both map to
        // "users".
        var key = RouteToIcon.TryGetValue(route, out var k) ? k : "dashboard";
        return IconPaths.GetGeometry(key);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Route key → bool: true for routes whose sidebar item shows a live indicator
/// (POS and attendance).</summary>
public sealed class RouteLiveBadgeConverter : IValueConverter
{
    /// <summary>
    /// Lookup is exact and case-sensitive, so "POS" gets no indicator.
    /// </summary>
    static readonly HashSet<string> LiveRoutes = ["pos", "attendance"];

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is string route && LiveRoutes.Contains(route);

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Hex string ("#2fc578") → Color.</summary>
public sealed class HexToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        var hex = value as string;
        // A blank or unparsable string falls back to the default green, so a binding never
        // produces a null color.
        return !string.IsNullOrWhiteSpace(hex) && Color.TryParse(hex, out var c) ? c : Color.FromArgb("#2fc578");
    }
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>First character of a string (avatar initial).</summary>
public sealed class InitialsConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Trimming first keeps leading spaces from producing a blank initial, so "  abc" gives
        // "a". The result is the first UTF-16 char, not a full grapheme.
        var s = (value as string)?.Trim();
        return string.IsNullOrEmpty(s) ? "?" : s[..1];
    }
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Customer tier → a short Arabic label (vip / wholesale / regular).</summary>
public sealed class TierLabelConverter : IValueConverter
{
    /// <summary>
    /// null, "" and "regular" share one label. Any other tier passes through unchanged, so "gold"
    /// shows as "gold".
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => (value as string) switch
        {
            "vip" => "VIP",
            "wholesale" => "جملة",
            "regular" or "" or null => "عادي",
            var t => t,
        };
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Joins the non-empty bound values into one line: "2026-03-01 · نقدي".</summary>
public sealed class CompactConcatConverter : IMultiValueConverter
{
    /// <summary>
    /// Null values and whitespace-only text are dropped so that no empty segments or doubled
    /// separators appear. For example, "a", null, "" and "b" give "a · b", and an all-empty set
    /// gives "".
    /// </summary>
    public object? Convert(object?[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => string.Join(" · ", values.Select(v => v?.ToString()).Where(s => !string.IsNullOrWhiteSpace(s)));
    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>Expense status label → a light pill background (green posted / red void / gray other).</summary>
public sealed class CategoryTintConverter : IValueConverter
{
    /// <summary>
    /// The keys are the Arabic status labels themselves, compared exactly. Any other text, null
    /// included, gets the gray tint.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => (value as string) switch
        {
            "مرحّل" => Color.FromArgb("#D1FAE5"),
            "ملغى" => Color.FromArgb("#FEE2E2"),
            _ => Color.FromArgb("#E5E7EB"),
        };
    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}
