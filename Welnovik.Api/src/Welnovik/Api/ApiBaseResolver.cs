using Microsoft.Maui.Storage;

namespace Welnovik.Api;

/// <summary>Effective API base URL: env override → Preferences setting → default.</summary>
public static class ApiBaseResolver
{
    /// <summary>
    /// When this environment variable holds a valid absolute URI, it takes priority over the saved
    /// preference and the default.
    /// </summary>
    public const string EnvVar = "WELNOVIK_API_BASE";

    /// <summary>Startup base URL (from appsettings/configuration). Repoints only default-host requests.</summary>
    public static Uri? Startup { get; set; }

    /// <summary>True when an env override is in effect (re-base is disabled then).</summary>
    public static bool HasEnvOverride =>
        !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(EnvVar));

    /// <summary>
    /// This method is re-read on every call, so a changed preference applies to the next request
    /// without a restart.
    /// </summary>
    public static Uri Current()
    {
        var env = Environment.GetEnvironmentVariable(EnvVar);
        // An environment value that is blank or not an absolute URI is ignored, and lookup falls
        // through to Preferences.
        if (!string.IsNullOrWhiteSpace(env) && Uri.TryCreate(env, UriKind.Absolute, out var fromEnv)) return fromEnv;
        string raw;
        // Preferences can throw when no MAUI platform is running, for example in tests. In that
        // case the default URL is used.
        try { raw = Preferences.Default.Get("zw_api_base", "https://welnovik.com/api"); }
        catch { raw = "https://welnovik.com/api"; }
        // A stored value that cannot be parsed also falls back to the default, so this method
        // never returns null.
        return Uri.TryCreate(raw, UriKind.Absolute, out var u) ? u : new Uri("https://welnovik.com/api");
    }
}
