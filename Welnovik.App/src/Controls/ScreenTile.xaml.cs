/*
 * Shows a tappable tile whose bindable properties push each new value straight into named XAML
 * elements through property-changed callbacks. OnClicked re-raises as Tapped, and the accent
 * callback reads theme colors from application resources.
 */
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;

namespace Welnovik.App.Controls;

public partial class ScreenTile : ContentView
{
 public static readonly BindableProperty TileTitleProperty =
 BindableProperty.Create(nameof(TileTitle), typeof(string), typeof(ScreenTile), string.Empty,
 propertyChanged: (b, _, n) => ((ScreenTile)b).LabelText.Text =(string?)n ?? "");

 public static readonly BindableProperty IconNameProperty =
 BindableProperty.Create(nameof(IconName), typeof(string), typeof(ScreenTile), null,
 propertyChanged: (b, _, n) => ((ScreenTile)b).IconPathEl.Data = IconPaths.GetGeometry((string?)n));

 /// <summary>
 /// Callbacks run only on change, so the XAML colors stay until Accent is set; null maps to
 /// "neutral", which falls to the default arm.
 /// </summary>
 public static readonly BindableProperty AccentProperty =
 BindableProperty.Create(nameof(Accent), typeof(string), typeof(ScreenTile), null,
 propertyChanged: (b, _, n) => ((ScreenTile)b).ApplyAccent((string?)n ?? "neutral"));

 /// <summary>
 /// Null or empty hides the badge border; "3" shows it with text "3".
 /// </summary>
 public static readonly BindableProperty BadgeProperty =
 BindableProperty.Create(nameof(Badge), typeof(string), typeof(ScreenTile), null,
 propertyChanged: (b, _, n) => {
 var t = (ScreenTile)b; string v =(string?)n ?? "";
 t.BadgeText.Text = v; t.BadgeBorder.IsVisible =v.Length > 0;
 });

 /// <summary>
 /// Concatenation treats null as empty, so a null id gives "tile-".
 /// </summary>
 public static readonly BindableProperty ScreenIdProperty =
 BindableProperty.Create(nameof(ScreenId), typeof(string), typeof(ScreenTile), null,
 propertyChanged: (b, _, n) => ((ScreenTile)b).TapTarget.AutomationId = "tile-" + n);

 public string TileTitle { get =>(string)GetValue(TileTitleProperty); set => SetValue(TileTitleProperty, value); }
 public string? IconName { get =>(string?)GetValue(IconNameProperty); set => SetValue(IconNameProperty, value); }
 public string? Accent { get =>(string?)GetValue(AccentProperty); set => SetValue(AccentProperty, value); }
 public string? Badge { get =>(string?)GetValue(BadgeProperty); set => SetValue(BadgeProperty, value); }
 public string? ScreenId { get =>(string?)GetValue(ScreenIdProperty); set => SetValue(ScreenIdProperty, value); }

 public event EventHandler? Tapped;

 public ScreenTile()
 {
 InitializeComponent();
 }

 /// <summary>
 /// Listeners get the tile itself as sender and empty args, not the original ones.
 /// </summary>
 private void OnClicked(object? sender, EventArgs e) => Tapped?.Invoke(this, EventArgs.Empty);

 private void ApplyAccent(string accent)
 {
 // Each looked-up key must hold a Color, since the casts are direct.
 var r = Application.Current!.Resources;
 var (bg, fg) = accent switch
 {
 "success" => ((Color)r["SuccessBg"], (Color)r["Success"]),
 "info" => ((Color)r["InfoBg"], (Color)r["Info"]),
 "warning" => ((Color)r["WarningBg"], (Color)r["Warning"]),
 _ => ((Color)r["Bg3"], (Color)r["TextSecondary"]),
 };
 IconPlate.BackgroundColor = bg;
 IconPathEl.Stroke = new SolidColorBrush(fg);
 AccentRule.Color = fg;
 // The card background is Bg2 whatever the accent.
 CardBorder.BackgroundColor = (Color)r["Bg2"];
 }
}
