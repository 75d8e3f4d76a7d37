using System.Globalization;

namespace Welnovik.App.Controls;

/// <summary>
/// Maps InvoiceListRow.StatusTone ("success|warn|danger|info") to the app's status colours.
/// Brush converters give the soft …Bg tint (for Border.Background), the colour converters the
/// full tone (text, icon, accent strip). An unknown tone reads as "success", as StatusTone does.
/// </summary>
public static class PosConverters
{
    public static readonly IValueConverter StatusToneBrush = new ToneConverter(bg: true, brush: true);
    public static readonly IValueConverter StatusToneBg = new ToneConverter(bg: true, brush: true);
    public static readonly IValueConverter StatusToneText = new ToneConverter(bg: false, brush: false);
    public static readonly IValueConverter StatusToneAccent = new ToneConverter(bg: false, brush: false);

    private static string ResourceKey(object? tone, bool bg)
    {
        var key = (tone as string) switch
        {
            "warn" => "Warning",
            "danger" => "Danger",
            "info" => "Info",
            _ => "Success",
        };
        return bg ? key + "Bg" : key;
    }

    private static Color LookupColor(string key) =>
        Application.Current?.Resources.TryGetValue(key, out var v) == true && v is Color c ? c : Colors.Gray;

    private sealed class ToneConverter : IValueConverter
    {
        private readonly bool _bg;
        private readonly bool _brush;

        public ToneConverter(bool bg, bool brush) { _bg = bg; _brush = brush; }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var color = LookupColor(ResourceKey(value, _bg));
            return _brush ? new SolidColorBrush(color) : color;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
