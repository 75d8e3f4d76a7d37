using Microsoft.Extensions.DependencyInjection;
using Welnovik.App.Services;
using Welnovik.App.Views;

namespace Welnovik.App;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        ThemeService.Initialize();
    }

    protected override Window CreateWindow(IActivationState? activationState) =>
        new Window(ResolveRootPage()) { Title = "Welnovik", MinimumHeight = 650, MinimumWidth = 900 };

    public static Page ResolveRootPage()
    {
        // SecureStorage persists across app restarts, so a logged-in user
        // sees the shell directly, everyone else sees the login screen.
        bool hasToken;
        // Blocks synchronously on the secure-storage read, because window creation cannot await.
        // Any failure reading the store, including a missing or unreadable entry, counts as signed
        // out.
        try
        { hasToken = !string.IsNullOrEmpty(Microsoft.Maui.Storage.SecureStorage.Default.GetAsync("zw_token").ConfigureAwait(false).GetAwaiter().GetResult()); }
        catch { hasToken = false; }

        // The login screen is wrapped in a NavigationPage so it can push further pages; the shell
        // brings its own navigation.
        return hasToken
            ? new AppShell()
            : new NavigationPage(ServiceLocator.Get<LoginPage>());
    }
}

/// <summary>
/// Throws when no platform application exists yet, so only call after MAUI startup has built the
/// container.
/// </summary>
internal static class ServiceLocator
{
    /// <summary>Retrieves a registered service from the MAUI DI container.</summary>
    public static T Get<T>() where T : notnull
        => (Microsoft.Maui.IPlatformApplication.Current
            ?? throw new InvalidOperationException("Service container not initialized"))
           .Services.GetRequiredService<T>();
}
