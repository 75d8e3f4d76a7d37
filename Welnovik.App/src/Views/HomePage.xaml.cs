using Welnovik.App.Controls;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

/// <summary>
/// Tile index over ScreenCatalog, FILTERED by the session's business type. EVERY tile
/// routes through Nav.OpenScreenAsync — the single entry point — and is PERMISSION-GATED:
/// a tile is hidden outright when the signed-in user lacks its permission, so role-limited
/// accounts get an honest shortcut set (the backend still enforces — this is the view half).
/// No session = only the tiles that need no permission.
/// </summary>
public partial class HomePage : ContentPage
{
    private readonly LocalizationManager _l10n;
    private readonly IAuthService _auth;

    public HomePage()
    {
        InitializeComponent();
        _l10n = ServiceLocator.Get<LocalizationManager>();
        _auth = ServiceLocator.Get<IAuthService>();
        // Both the NavRail hamburger and the window-controls-strip button collapse the
        // rail — the tiles must follow (otherwise the rail vanishes but the tiles stay
        // squeezed at Star width).
        Rail.CollapsedChanged += _ => BuildTiles();
        // Other property changes are ignored; the handler may run off the UI thread, so the
        // rebuild is marshalled back to it.
        _l10n.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(LocalizationManager.BusinessType) or nameof(LocalizationManager.Language))
                MainThread.BeginInvokeOnMainThread(BuildTiles);
        };
        // Login / logout → rebuild the tile grid with the signed-in user's permission
        // gating (no user = only the ungated tiles).
        _auth.CurrentUserChanged += () => MainThread.BeginInvokeOnMainThread(BuildTiles);
        BuildTiles();
    }

    /// <summary>
    /// One fixed-width tile per catalog entry, group after group, wrapped in the wide column.
    /// </summary>
    private void BuildTiles()
    {
        // Clearing first means a rebuild never stacks a second set of tiles, and an expanded rail
        // leaves the grid empty rather than stale.
        TileGrid.Children.Clear();
        // Tiles only on the COLLAPSED shell; the expanded rail carries the nav,
        // so the body stays clean.
        // CollapsedChanged rebuilds this when the hamburger flips the rail.
        if (!Rail.IsCollapsed)
            return;

        // The predicate admits an entry whose permission key is null or empty for anyone; any
        // other key needs a signed-in user whose Can returns true, so with no user only ungated
        // tiles appear.
        foreach (var (group, items) in ScreenCatalog.ForBusinessType(
            _l10n.BusinessType, p => string.IsNullOrEmpty(p) || (_auth.CurrentUser?.Can(p) ?? false)))
        {
            foreach (var item in items)
            {
                var tile = new ScreenTile
                {
                    TileTitle = _l10n.T(item.LabelKey),
                    IconName = item.Icon,
                    Accent = AccentFor(item.Id),
                    WidthRequest = 112,
                    Margin = new Thickness(0, 0, 10, 10),
                    ScreenId = item.Id,
                };
                // Copying the id into a local keeps each tap handler bound to its own screen.
                var id = item.Id;
                tile.Tapped += async (_, _) => await Nav.OpenScreenAsync(id);
                TileGrid.Children.Add(tile);
            }
        }
    }

    /// <summary>
    /// Tile accent by group (daily / comms = success, manage = info, money = warning).
    /// Derived from ScreenCatalog group key, not screen key — a new screen
    /// joins its group's colour for free.
    /// </summary>
    private static string AccentFor(string screenId)
    {
        foreach (var g in ScreenCatalog.Groups)
        {
            // The first group listing the screen decides its colour, so a screen in two groups
            // takes the earlier one's accent.
            if (g.ScreenIds.Contains(screenId))
                return g.Key switch
                {
                    "daily" or "comms" => "success",
                    "manage" => "info",
                    "money" => "warning",
                    _ => "neutral",
                };
        }
        // A screen in no group gets the same neutral accent as an unknown group key.
        return "neutral";
    }
}
