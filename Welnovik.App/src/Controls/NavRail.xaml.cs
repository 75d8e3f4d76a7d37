/*
 * A collapsible sidebar that fills itself with navigation rows for the current business type and
 * rebuilds them when the business type, language or signed-in user changes, and on every toggle.
 * The collapsed state is restored from preferences at construction and saved again on each toggle.
 * IsCollapsed drives both the rail width and how each row is built. Tapping a row opens the screen
 * whose catalog id it carries.
 */
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Welnovik.App.Services;

namespace Welnovik.App.Controls;

/// <summary>
/// Expanded/collapsed sidebar rail. Builds its rows from <see cref="ScreenCatalog"/>.
/// Emits <see cref="CollapsedChanged"/> on toggle.
/// </summary>
public partial class NavRail : ContentView
{
    public const string CollapsedPreferenceKey = "zw_sidebar_collapsed";
    private const double ExpandedWidth = 260;
    private const double CollapsedWidth = 56;

    private readonly LocalizationManager _l10n;
    private readonly IAuthService _auth;

    public bool IsCollapsed { get; private set; }
    public event Action<bool>? CollapsedChanged;

    public NavRail()
    {
        InitializeComponent();
        _l10n = ServiceLocator.Get<LocalizationManager>();
        _auth = ServiceLocator.Get<IAuthService>();
        // Defaults to collapsed when nothing is stored; it must be set before ApplyWidth and
        // BuildItems, which both read it.
        IsCollapsed = Preferences.Default.Get(CollapsedPreferenceKey, true);
        ApplyWidth();
        _l10n.PropertyChanged += (_, e) =>
        {
            // Only business type and language changes matter here; rebuilds are posted to the main
            // thread because they replace visual children.
            if (e.PropertyName is nameof(LocalizationManager.BusinessType) or nameof(LocalizationManager.Language))
                MainThread.BeginInvokeOnMainThread(BuildItems);
        };
        _auth.CurrentUserChanged += () => MainThread.BeginInvokeOnMainThread(BuildItems);
        BuildItems();
    }

    private void OnToggleClicked(object? sender, EventArgs e)
    {
        IsCollapsed = !IsCollapsed;
        Preferences.Default.Set(CollapsedPreferenceKey, IsCollapsed);
        ApplyWidth();
        // Rows must be rebuilt because label visibility and padding are fixed from IsCollapsed
        // when each row is created.
        BuildItems();
        // Listeners are notified last, after the width and rows already reflect the new state.
        CollapsedChanged?.Invoke(IsCollapsed);
    }

    private void ApplyWidth()
    {
        WidthRequest = IsCollapsed ? CollapsedWidth : ExpandedWidth;
        BrandLabel.IsVisible = !IsCollapsed;
        ToggleButton.Text = IsCollapsed ? "»" : "«";
    }

    private void BuildItems()
    {
        // Cleared first so repeated rebuilds replace rows instead of appending duplicates.
        ItemsHost.Children.Clear();
        // Entries without a permission always show; others need a signed-in user who can use them.
        // Group keys are ignored, so rows are flattened in catalog order.
        foreach (var (_, entries) in ScreenCatalog.ForBusinessType(
                     _l10n.BusinessType,
                     perm => string.IsNullOrEmpty(perm) || (_auth.CurrentUser?.Can(perm) ?? false)))
        {
            foreach (var entry in entries)
                ItemsHost.Children.Add(BuildRow(entry));
        }
    }

    private View BuildRow(ScreenCatalogEntry entry)
    {
        var res = Application.Current!.Resources;
        var icon = new Path { Data = IconPaths.GetGeometry(entry.Icon), Stroke = new SolidColorBrush((Color)res["TextSecondary"]), StrokeThickness = 1.6, Aspect = Stretch.Uniform, WidthRequest = 18, HeightRequest = 18, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        var label = new Label { Text = _l10n.T(entry.LabelKey), FontSize = 13, TextColor = (Color)res["TextSecondary"], VerticalOptions = LayoutOptions.Center, IsVisible = !IsCollapsed, LineBreakMode = LineBreakMode.TailTruncation };
        // Horizontal padding shrinks from 12 to 8 when collapsed, so the icon stays centred in the
        // narrower rail; vertical padding stays 10.
        var content = new HorizontalStackLayout { Spacing = 12, Padding = new Thickness(IsCollapsed ? 8 : 12, 10) };
        content.Children.Add(icon);
        content.Children.Add(label);
        // Styled visual — Border with rounded 8pt corners, Transparent fill/stroke.
        var row = new Border
        {
            BackgroundColor = Colors.Transparent,
            Stroke = Colors.Transparent,
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            Padding = 0,
            Content = content,
        };
        // Transparent full-size Button as the actual hit target, with AutomationId stamped.
        var hitTarget = new Button { BackgroundColor = Colors.Transparent, BorderWidth = 0, Text = string.Empty, AutomationId = $"nav-{entry.Id}" };
        hitTarget.Clicked += async (_, _) => await Nav.OpenScreenAsync(entry.Id);
        // Both children share the grid's single cell, and the button, added last, lies on top so
        // it takes taps across the whole row.
        var grid = new Grid();
        grid.Children.Add(row);
        grid.Children.Add(hitTarget);
        return grid;
    }
}
