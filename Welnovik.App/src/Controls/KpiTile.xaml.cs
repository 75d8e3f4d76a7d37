/*
 * Shows a KPI card whose bindable properties each push their new value straight into a named
 * element from the XAML inside their change callbacks, so the control keeps no state beyond the
 * bindable values. Callbacks run only when a value actually changes, so properties left at their
 * defaults never touch their elements. Text fields and the delta row interact: a non-empty SubText
 * hides the delta row. DeltaPositive picks the Success or Danger colour from application resources
 * for the trend icon, percent text and sparkline.
 */
using Welnovik.App.Services;

namespace Welnovik.App.Controls;

public partial class KpiTile : ContentView
{
    // ── بيانات ──────────────────────────────────────────────
    public static readonly BindableProperty TileLabelProperty =
        BindableProperty.Create(nameof(TileLabel), typeof(string), typeof(KpiTile), string.Empty,
            propertyChanged: (b, _, n) => ((KpiTile)b).LabelText.Text = (string?)n ?? "");

    /// <summary>
    /// Clearing the value to null shows an empty label rather than failing the cast.
    /// </summary>
    public string TileLabel
    {
        get => (string)GetValue(TileLabelProperty);
        set => SetValue(TileLabelProperty, value);
    }

    public static readonly BindableProperty TileValueProperty =
        BindableProperty.Create(nameof(TileValue), typeof(string), typeof(KpiTile), string.Empty,
            propertyChanged: (b, _, n) => ((KpiTile)b).ValueText.Text = (string?)n ?? "");

    public string TileValue
    {
        get => (string)GetValue(TileValueProperty);
        set => SetValue(TileValueProperty, value);
    }

    public static readonly BindableProperty IconNameProperty =
        BindableProperty.Create(nameof(IconName), typeof(string), typeof(KpiTile), null,
            propertyChanged: (b, _, n) => ((KpiTile)b).IconPathEl.Data =
                IconPaths.GetGeometry((string?)n));

    public string IconName
    {
        get => (string)GetValue(IconNameProperty);
        set => SetValue(IconNameProperty, value);
    }

    /// <summary>خلفية شارة الأيقونة.</summary>
    public static readonly BindableProperty AccentBgProperty =
        BindableProperty.Create(nameof(AccentBg), typeof(Color), typeof(KpiTile), null,
            propertyChanged: (b, _, n) =>
            {
                // A null or non-Color value is ignored, so clearing AccentBg leaves the badge with
                // its previous background.
                if (n is Color c) ((KpiTile)b).IconBadge.BackgroundColor = c;
            });

    public Color AccentBg
    {
        get => (Color)GetValue(AccentBgProperty);
        set => SetValue(AccentBgProperty, value);
    }

    /// <summary>لون الأيقونة ذاتها.</summary>
    public static readonly BindableProperty AccentColorProperty =
        BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(KpiTile), null,
            propertyChanged: (b, _, n) =>
            {
                // A new brush is built on each change; null is ignored just as for the badge
                // background.
                if (n is Color c)
                    ((KpiTile)b).IconPathEl.Stroke = new SolidColorBrush(c);
            });

    public Color AccentColor
    {
        get => (Color)GetValue(AccentColorProperty);
        set => SetValue(AccentColorProperty, value);
    }

    // ── صف DELTA ────────────────────────────────────────────

    public static readonly BindableProperty HasDeltaProperty =
        BindableProperty.Create(nameof(HasDelta), typeof(bool), typeof(KpiTile), false,
            propertyChanged: (b, _, n) =>
                ((KpiTile)b).DeltaRow.IsVisible = (bool)n);

    /// <summary>
    /// Only the transition drives DeltaRow.IsVisible; because the default is false, the row keeps
    /// its XAML visibility until HasDelta is first changed.
    /// </summary>
    public bool HasDelta
    {
        get => (bool)GetValue(HasDeltaProperty);
        set => SetValue(HasDeltaProperty, value);
    }

    public static readonly BindableProperty DeltaTextProperty =
        BindableProperty.Create(nameof(DeltaText), typeof(string), typeof(KpiTile), string.Empty,
            propertyChanged: (b, _, n) => ((KpiTile)b).DeltaPctText.Text = (string?)n ?? "");

    public string DeltaText
    {
        get => (string)GetValue(DeltaTextProperty);
        set => SetValue(DeltaTextProperty, value);
    }

    public static readonly BindableProperty SubTextProperty =
        BindableProperty.Create(nameof(SubText), typeof(string), typeof(KpiTile), string.Empty,
            propertyChanged: (b, _, n) =>
            {
                var tile = (KpiTile)b;
                var t = (string?)n ?? "";
                tile.SubTextEl.Text = t;
                tile.SubTextEl.IsVisible = t.Length > 0;
                // SubText takes over the row's slot, but an empty SubText does not bring the row
                // back. For example, HasDelta=true then SubText="x" hides the row; setting SubText
                // back to "" leaves it hidden until HasDelta changes again.
                if (t.Length > 0) tile.DeltaRow.IsVisible = false;
            });

    public string SubText
    {
        get => (string)GetValue(SubTextProperty);
        set => SetValue(SubTextProperty, value);
    }

    /// <summary>
    /// The default is true, so setting true on a fresh tile never calls ApplyDeltaDirection; the
    /// trend icon and colours stay as the XAML defines them until the value first becomes false.
    /// </summary>
    public static readonly BindableProperty DeltaPositiveProperty =
        BindableProperty.Create(nameof(DeltaPositive), typeof(bool), typeof(KpiTile), true,
            propertyChanged: (b, _, n) => ((KpiTile)b).ApplyDeltaDirection((bool)n));

    public bool DeltaPositive
    {
        get => (bool)GetValue(DeltaPositiveProperty);
        set => SetValue(DeltaPositiveProperty, value);
    }

    /// <summary>
    /// Only assigning a different list raises the callback; editing the same list in place does not
    /// refresh Spark.
    /// </summary>
    public static readonly BindableProperty SparkDataProperty =
        BindableProperty.Create(nameof(SparkData), typeof(IReadOnlyList<double>), typeof(KpiTile), null,
            propertyChanged: (b, _, n) => ((KpiTile)b).Spark.Data = (IReadOnlyList<double>?)n);

    public IReadOnlyList<double>? SparkData
    {
        get => (IReadOnlyList<double>?)GetValue(SparkDataProperty);
        set => SetValue(SparkDataProperty, value);
    }

    // ── منشئ ─────────────────────────────────────────────────

    public KpiTile()
    {
        // Must run first so CardBorder and the other named elements exist before they are used.
        InitializeComponent();

        // الخلفية من موارد التطبيق إن وُجد المورد.
        if (Application.Current?.Resources.TryGetValue("Bg2", out var bg) == true
            && bg is Color c)
            CardBorder.BackgroundColor = c;
    }

    /// <summary>
    /// Looks the colour up on every call; if there is no current application, the key is missing or
    /// the resource is not a Color, Gray is used. The one colour is applied to the trend stroke,
    /// percent text and sparkline so they always match.
    /// </summary>
    private void ApplyDeltaDirection(bool positive)
    {
        var colorKey = positive ? "Success" : "Danger";
        var color = Application.Current?.Resources.TryGetValue(colorKey, out var c) == true
                    && c is Color k
            ? k
            : Colors.Gray;

        TrendPathEl.Data = IconPaths.GetGeometry(positive ? "trending_up" : "trending_down");
        TrendPathEl.Stroke = new SolidColorBrush(color);
        DeltaPctText.TextColor = color;
        Spark.LineColor = color;
    }
}
