/*
 * Wraps one stroked Path as the view's content and drives it from two bindable properties. Setting
 * IconName replaces the path's geometry with the one IconPaths returns for that name, and setting
 * Color replaces its stroke brush.
 */
using Microsoft.Maui.Controls.Shapes;
using Welnovik.App.Services;

namespace Welnovik.App.Controls;

/// <summary>
/// A line icon from IconPaths drawn as a stroked Path, the way KpiTile draws its badge icon.
/// </summary>
public class PhosphorIcon : ContentView
{
    public static readonly BindableProperty IconNameProperty =
        BindableProperty.Create(nameof(IconName), typeof(string), typeof(PhosphorIcon), null,
            propertyChanged: (b, _, n) => ((PhosphorIcon)b)._path.Data = IconPaths.GetGeometry((string?)n));

    public string? IconName
    {
        get => (string?)GetValue(IconNameProperty);
        set => SetValue(IconNameProperty, value);
    }

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(PhosphorIcon), null,
            propertyChanged: (b, _, n) =>
            {
                // A null colour is ignored, so clearing Color leaves the last stroke brush on the
                // path.
                if (n is Color c) ((PhosphorIcon)b)._path.Stroke = new SolidColorBrush(c);
            });

    public Color? Color
    {
        get => (Color?)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// Uniform aspect scales every geometry to fit the fixed 20×20 box without distorting it, so
    /// icons drawn at different sizes render alike.
    /// </summary>
    private readonly Microsoft.Maui.Controls.Shapes.Path _path = new()
    {
        StrokeThickness = 1.6,
        StrokeLineCap = PenLineCap.Round,
        StrokeLineJoin = PenLineJoin.Round,
        Aspect = Stretch.Uniform,
        WidthRequest = 20,
        HeightRequest = 20,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
    };

    public PhosphorIcon()
    {
        Content = _path;
    }
}
