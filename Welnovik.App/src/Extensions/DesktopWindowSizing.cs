using Microsoft.UI.Windowing;

namespace Welnovik.App.Extensions;

/// <summary>
/// Resizes the desktop window based on the current page's content requirements.
/// Each page declares its preferred size via MinWindowWidth/MinWindowHeight or
/// RequestedWindowWidth/RequestedWindowHeight attached properties in XAML.
/// When a page navigates, this handler reads the page's declared size and applies it.
/// </summary>
public static partial class DesktopWindowSizing
{
    /// <summary>
    /// The absolute minimum window size for the application. These values should be
    /// set conservatively — large enough that no page becomes unusable, but small
    /// enough to fit on 1280×720 displays.
    /// </summary>
    private const double HardMinWidth = 1024;
    private const double HardMinHeight = 680;

    public static void Initialize()
    {
        // Subscribe to Shell navigation so every route change resizes the window
        Shell.Current?.Navigated += OnShellNavigated;
    }

    /// <summary>
    /// Call this after Shell.Current is available (e.g., from AppShell.OnAppearing).
    /// Some platforms don't expose Shell.Current early enough in MauiProgram.
    /// </summary>
    public static void HookShellNavigation()
    {
        // A null Shell here leaves navigation unhooked; calling both this and Initialize
        // subscribes the handler twice, so each navigation resizes twice.
        if (Shell.Current != null)
        {
            Shell.Current.Navigated += OnShellNavigated;
        }
    }

    private static void OnShellNavigated(object? sender, ShellNavigatedEventArgs e)
    {
        UpdateWindowSizeForCurrentPage();
    }

    public static void UpdateWindowSizeForCurrentPage()
    {
        var page = GetCurrentPage();
        if (page is null)
        {
            return;
        }

        // The page may have completed loading asynchronously (BindableLayout
        // re-measure, VariableStateManager registration) BEFORE this resize
        // runs. Without this flush, Width/Height/DesiredSize could return empty
        // values and silently short-circuit the size push, leaving a dialog
        // pinned at the previous page's size.
        page.ForceLayout();

        // Phones and tablets skip both content measuring branches and use only declared sizes.
        var isMobileDevice = DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Tablet;

        var minW = Microsoft.Maui.Controls.DesktopSizing.GetMinWindowWidth(page);
        var minH = Microsoft.Maui.Controls.DesktopSizing.GetMinWindowHeight(page);
        var width = Microsoft.Maui.Controls.DesktopSizing.GetRequestedWindowWidth(page);
        var height = Microsoft.Maui.Controls.DesktopSizing.GetRequestedWindowHeight(page);

        // If the page didn't declare any size, auto-detect from content (desktop only)
        if (!isMobileDevice && IsUndeclared(minW, minH, width, height))
        {
            var (autoMinW, autoMinH, autoWidth, autoHeight) = AutoSizeFromContent(page);
            // Only sizes left unset (zero or negative) take the auto-detected values.
            if (minW <= 0) minW = autoMinW;
            if (minH <= 0) minH = autoMinH;
            if (width <= 0) width = autoWidth;
            if (height <= 0) height = autoHeight;
        }
        else if (!isMobileDevice)
        {
            // Page declared a min height, but its actual content/layout might require a larger height.
            // We do a quick greedy measure to see if we should bounce the initial height if it's too small.
            var measuredH = page.Measure(width > 0 ? width : 1024, double.PositiveInfinity).Height;
            // A positive requested height is raised only when the greedy measure needs more; an
            // undeclared height takes the measured value. Example: requested 700, measured 812.4
            // gives 853.
            if (height <= 0 || (measuredH > 0 && height < measuredH))
            {
                // Add a bit of comfortable margin and use the measured height if the requested height is too small
                height = Math.Ceiling(measuredH) + 40;
            }
        }

        // Dialog-mode push: consecutive WindowLayer dialogs on mobile each declare
        // their own min sizing and (without this hook) each triggered a full window
        // resize — producing a visible nested-dialog animation on the native
        // NavigationBarView. When DialogWindowSizing is active, push a union rect
        // that accommodates both the outgoing and incoming dialog; the keypad
        // accordion itself runs entirely inside the stable MAUI _keypadHost.
        if (Welnovik.App.Services.DialogWindowSizing.TryPush(0, width, height, minW, minH))
        {
            // When the dialog sizing service takes the push, the desktop window is left untouched.
            return;
        }

        // MauiWinUIWindow already owns the WinUI Window; change its size directly
        if (Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView is Microsoft.UI.Xaml.Window window)
        {
            var appWindow = window.AppWindow;
            const int titleBarHeight = 22;

            // Reset to zero first so WinUI falls through screen-aware placement
            // when the user collapses back from a legacy dialog rect to a page size.
            // Without this zero, defaults stay stuck at the last dialog rect.
            appWindow.ResizeClient(new Windows.Graphics.SizeInt32(0, 0));
            // Both calls zero the window before the real size is applied below.
            appWindow.MoveAndResize(new Windows.Graphics.RectInt32(0, 0, 0, 0));

            // Screen limits: floors use the smaller of declared min and available work
            // area so strict pages (1200x860) still fit on 1100x680 screens. When the
            // page gave no declared size, fall through to desktop-ceiling + work-area
            // clamping so the grid can fit remaining controls.
            var displayArea = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Primary);
            var workingArea = displayArea.WorkArea;
            // Effective floors never exceed the work area. Example: min width 1200 on a 1100-wide
            // work area gives 1100; no declared min falls back to 1024×680.
            var effMinW = minW > 0 ? Math.Min(minW, (double)workingArea.Width) : HardMinWidth;
            var effMinH = minH > 0 ? Math.Min(minH, (double)workingArea.Height) : HardMinHeight;
            var desktopMinW = 1280;
            var desktopWmax = Math.Min(2000, workingArea.Width);
            var desktopHmax = Math.Min(1400, workingArea.Height);
            var baseMinW = minW > 0 ? minW : desktopMinW;
            var finalWidth = width > 0 ? width : baseMinW;
            var finalHeight = height > 0 ? height : 900;
            // Without a declared min width, the ceiling is the smaller of 2000 and the work area
            // less 80, but never below the base width. With one, the ceiling is the work area less
            // 40.
            int maxW = minW <= 0
                ? (int)Math.Max(baseMinW, Math.Min(desktopWmax, workingArea.Width - 80))
                : workingArea.Width - 40;
            int maxH = minH <= 0
                ? Math.Max((int)effMinH, Math.Min(desktopHmax, workingArea.Height - 80))
                : workingArea.Height - 40;
            // The floor is applied after the ceiling, so the floor wins when the two cross.
            // Example: request 900 with min 1200 on a 1920 work area gives 1200.
            finalWidth = (int)Math.Max(Math.Min(finalWidth, maxW), effMinW);
            finalHeight = (int)Math.Max(Math.Min(finalHeight, maxH), effMinH);

            // ResizeClient takes the visible client rect, so the short title bar
            // is taken off the height before the window is centred in the work area.
            appWindow.ResizeClient(new Windows.Graphics.SizeInt32((int)finalWidth, (int)finalHeight - titleBarHeight));
            // Centres using the full height, including the title bar that was taken off the client
            // size. Example: 1920×1040 work area at 0,0 with 1280×900 gives 320,70.
            appWindow.Move(new Windows.Graphics.PointInt32(
                (int)(displayArea.WorkArea.X + (displayArea.WorkArea.Width - finalWidth) / 2),
                (int)(displayArea.WorkArea.Y + (displayArea.WorkArea.Height - finalHeight) / 2)));
        }
    }
}
