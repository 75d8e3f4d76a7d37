using System.Globalization;
using Microsoft.Extensions.DependencyInjection;

namespace Welnovik.App.Services;

/// <summary>
/// Markup extension used in XAML: <c>{loc:Translate login.welcome}</c>.
/// The binding re-evaluates whenever <see cref="LocalizationManager.Language"/> changes.
/// </summary>
[ContentProperty(nameof(Key))]
public sealed class TranslateExtension : IMarkupExtension<BindingBase>
{
    /// <summary>Translation key — e.g. <c>login.welcome</c>.</summary>
    public string Key { get; set; } = "";

    /// <summary>Pull <see cref="LocalizationManager"/> from DI and produce a <see cref="Binding"/>.</summary>
    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        // Throws while the XAML loads if no platform application exists or LocalizationManager is
        // not registered.
        var l10n = Microsoft.Maui.IPlatformApplication.Current?.Services.GetService<LocalizationManager>()
                    ?? throw new InvalidOperationException("LocalizationManager not registered");

        // Binding to Language makes the converter run again on each Language change notification,
        // which refreshes the text.
        return new Binding
        {
            Source = l10n,
            Path = nameof(LocalizationManager.Language),
            Mode = BindingMode.OneWay,
            Converter = new TranslateConverter(l10n, Key),
        };
    }

    object IMarkupExtension.ProvideValue(IServiceProvider sp) => ProvideValue(sp);
}

/// <summary>Internal converter — pulls the translated string from <see cref="LocalizationManager"/>.</summary>
internal sealed class TranslateConverter : IValueConverter
{
    private readonly LocalizationManager _l10n;
    private readonly string _key;

    public TranslateConverter(LocalizationManager l10n, string key)
    {
        _l10n = l10n;
        _key = key;
    }

    /// <summary>
    /// The bound value is ignored, and the key is looked up in the current language.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => _l10n.T(_key);

    /// <summary>
    /// The binding is OneWay, so this is never expected to be called.
    /// </summary>
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
