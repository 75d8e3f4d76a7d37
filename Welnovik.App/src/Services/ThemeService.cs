using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Welnovik.App.Services;

/// <summary>
/// Theme management — swaps the merged <see cref="ResourceDictionary"/> at runtime.
/// Preference key <c>zw_theme</c>; default <c>dark</c>.
/// </summary>
public static class ThemeService
{
    private const string PreferenceKey = "zw_theme";

    private static ResourceDictionary? _dark;
    private static ResourceDictionary? _light;

    /// <summary>Current mode — <c>dark</c> or <c>light</c>.</summary>
    public static string Current => Preferences.Default.Get<string>(PreferenceKey, "dark") == "light" ? "light" : "dark";

    /// <summary>True when light mode is active.</summary>
    public static bool IsLight => Current == "light";

    /// <summary>
    /// Call once at app start. Identifies the two palette
    /// dictionaries already merged in the application resources and applies the stored preference.
    /// </summary>
    public static void Initialize()
    {
        // Returns when there is no application or the palettes were already found, since a
        // non-null _dark marks initialization as done. If only a light palette was found, later
        // calls scan again.
        if (Application.Current is not { } app || _dark is not null)
        {
            return;
        }

        // Both palettes are merged; identify them by inspecting Bg0 luminance.
        foreach (var merged in app.Resources.MergedDictionaries)
        {
            // Only merged dictionaries holding a Color under "Bg0" count as palettes. If several
            // qualify, the last one of each kind wins.
            if (!merged.TryGetValue("Bg0", out var val) || val is not Color c)
            {
                continue;
            }

            // A luminosity below 0.5 marks the dark palette, and anything else the light one.
            if (c.GetLuminosity() < 0.5)
            {
                _dark = merged;
            }
            else
            {
                _light = merged;
            }
        }

        ApplyPalette();
    }

    /// <summary>Switch the merged palette to match the stored preference without touching the root page.</summary>
    public static void ApplyPalette()
    {
        // Does nothing until both palettes have been identified.
        if (Application.Current is not { } app || _dark is null || _light is null)
        {
            return;
        }

        var merged = app.Resources.MergedDictionaries;
        var targetTheme = IsLight ? _light : _dark;
        var otherTheme = IsLight ? _dark : _light;

        // The other palette is removed first so that only one palette's keys are in effect. The
        // Contains check stops the target being added twice on repeated calls.
        merged.Remove(otherTheme);
        if (!merged.Contains(targetTheme))
        {
            merged.Add(targetTheme);
        }

        app.UserAppTheme = IsLight ? AppTheme.Light : AppTheme.Dark;
    }

    /// <summary>Toggle between dark and light mode, persist, then reload the root via RootPageSwap.</summary>
    public static void Toggle()
    {
        // The preference is written before ApplyPalette because ApplyPalette reads IsLight from
        // Preferences.
        Preferences.Default.Set(PreferenceKey, IsLight ? "dark" : "light");
        ApplyPalette();
        ReloadRoot();
    }

    private static void ReloadRoot()
    {
        // Fire-and-forget — exception swallowed because a missing root during startup is harmless.
        if (Application.Current?.Windows.FirstOrDefault() is null)
        {
            return;
        }

        // The root swap is posted to the main thread, and only COMException is caught.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await RootPageSwap.ToAsync(() => new AppShell());
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Ignored: no active window during startup rebind.
            }
        });
    }
}
