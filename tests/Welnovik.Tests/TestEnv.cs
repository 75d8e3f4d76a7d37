/*
 * Installs in-memory secure storage, preferences, connectivity and file-system implementations
 * into MAUI Essentials when the test assembly loads. It also points HOME at a temporary folder and
 * routes the SQLite store's tenant key through a mutable static, so each test can pick its own
 * database. LocalApi runs an HttpListener on a free loopback port, records every request and
 * answers it through a replaceable Respond delegate. It also builds Refit clients with the same
 * JSON settings and bearer handler. Because all of this state is process-wide, test
 * parallelization is turned off.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Refit;
using Welnovik.Api;
using Welnovik.Core.Serialization;
using Welnovik.Data;

// Essentials, the tenant key and the HOME folder are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnovik.Tests;

/// <summary>In-memory Essentials installed through MAUI's non-public static setters.</summary>
public static class TestEnv
{
    /// <summary>
    /// Shared instances, so tests can read or change stored secrets, preferences and network state
    /// directly.
    /// </summary>
    public static readonly MemSecureStorage Secure = new();
    public static readonly MemPreferences Prefs = new();
    public static readonly MemConnectivity Net = new();
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "welnovik-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly string Home = Path.Combine(Root, "home");
    /// <summary>
    /// Read on demand through the provider installed in Init, so changing it switches which store
    /// the next SqliteLocalDb opens.
    /// </summary>
    public static string Tenant = "";

    /// <summary>
    /// Runs once, before any other code in the test assembly touches these types, so Essentials is
    /// replaced before first use.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Set(typeof(SecureStorage), "SetDefault", Secure);
        Set(typeof(Preferences), "SetDefault", Prefs);
        Set(typeof(Connectivity), "SetCurrent", Net);
        // Cache and app-data directories both resolve to Root/appdata.
        Set(typeof(FileSystem), "SetCurrent", new MemFileSystem(Path.Combine(Root, "appdata")));
        // The offline store goes under HOME/Documents; keep it in a throw-away folder.
        UseHome(Home, withDocuments: true);
        SqliteLocalDb.TenantKeyProvider = () => Tenant;
        // Clears the variable named by ApiBaseResolver.EnvVar so a value from the surrounding
        // shell does not reach the tests.
        Environment.SetEnvironmentVariable(ApiBaseResolver.EnvVar, null);
        // Root is removed when the process exits, and any failure during removal is ignored.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(Root, true); } catch { } };
    }

    /// <summary>
    /// Finds the static setter by name whether it is public or not; if the method is absent, the
    /// null-forgiving access throws during module initialization.
    /// </summary>
    static void Set(Type t, string name, object impl) =>
        t.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [impl]);

    /// <summary>
    /// Returns the previous HOME, or "" if it was unset, so a caller can restore it. The XDG
    /// variables are cleared so folder lookups that consult them fall back to HOME.
    /// </summary>
    public static string UseHome(string home, bool withDocuments)
    {
        var old = Environment.GetEnvironmentVariable("HOME") ?? "";
        Directory.CreateDirectory(home);
        if (withDocuments) Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        foreach (var v in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_DOCUMENTS_DIR" })
            Environment.SetEnvironmentVariable(v, null);
        return old;
    }

    public static async Task WaitFor(Func<bool> condition)
    {
        // Polls at most 200 times with a 50 ms pause, about 10 s in total. The final check after
        // the loop lets a success on the last poll still pass.
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition(), "condition not reached in 10 s");
    }

    /// <summary>A store for a fresh tenant, so every test starts from an empty file.</summary>
    public static SqliteLocalDb NewDb(string? tenant = null)
    {
        // The default key is "t-", then 12 hex characters of a new GUID, then the suffix, for
        // example t-3f9a0c1b2d4e.welnovik.com. It is set before construction so the new store sees
        // it.
        Tenant = tenant ?? "t-" + Guid.NewGuid().ToString("N")[..12] + ".welnovik.com";
        return new SqliteLocalDb();
    }
}

public sealed class MemSecureStorage : ISecureStorage
{
    /// <summary>
    /// Public so tests can seed or inspect secrets; GetAsync yields null for a missing key.
    /// </summary>
    public readonly ConcurrentDictionary<string, string> Values = new();
    public Task<string?> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
    public Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => Values.TryRemove(key, out _);
    public void RemoveAll() => Values.Clear();
}

public sealed class MemPreferences : IPreferences
{
    readonly ConcurrentDictionary<string, object?> _v = new();
    /// <summary>
    /// sharedName is ignored everywhere, so all named sets share one dictionary.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) => _v.ContainsKey(key);
    public void Remove(string key, string? sharedName = null) => _v.TryRemove(key, out _);
    public void Clear(string? sharedName = null) => _v.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => _v[key] = value;
    /// <summary>
    /// Falls back to defaultValue when the key is missing or the stored type differs; for example,
    /// Set&lt;int&gt; followed by Get&lt;long&gt; returns the default.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _v.TryGetValue(key, out var o) && o is T t ? t : defaultValue;
}

public sealed class MemConnectivity : IConnectivity
{
    NetworkAccess _access = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => _access;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
    /// <summary>
    /// Raises ConnectivityChanged synchronously on every call, even when the access value has not
    /// changed.
    /// </summary>
    public void Set(NetworkAccess access)
    {
        _access = access;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
    }
}

public sealed class MemFileSystem(string dir) : IFileSystem
{
    public string CacheDirectory => dir;
    public string AppDataDirectory => dir;
    /// <summary>
    /// No package files exist: the exists check is always false and opening one throws.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
}

/// <summary>A JSON API on 127.0.0.1 answering every request through <see cref="Respond"/>.</summary>
public sealed class LocalApi : IDisposable
{
    readonly HttpListener _listener = new();
    public readonly string Base;
    /// <summary>
    /// Holds path with query, the Authorization header (null if absent) and the raw body, in
    /// arrival order.
    /// </summary>
    public readonly ConcurrentQueue<(string Path, string? Auth, string Body)> Requests = new();
    /// <summary>
    /// Read once per request, so a test can swap responses mid-run.
    /// </summary>
    public Func<string, string, (int Status, string Json)> Respond;

    public static readonly RefitSettings Settings = new() { ContentSerializer = new SystemTextJsonContentSerializer(WelnovikJson.Options) };

    public LocalApi(Func<string, string, (int, string)> respond)
    {
        var port = FreePort();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        // The listener prefix is the root while clients get /api, so every request path reaches
        // LoopAsync.
        Base = $"http://127.0.0.1:{port}/api";
        Respond = respond;
        // The loop runs unobserved; Dispose ends it.
        _ = Task.Run(LoopAsync);
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        // Binding to port 0 lets the OS choose a port; the listener is stopped so HttpListener can
        // claim that port.
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once the listener is stopped, which ends the loop.
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
            var path = ctx.Request.Url!.PathAndQuery;
            Requests.Enqueue((path, ctx.Request.Headers["Authorization"], body));
            // Requests are handled one at a time, and Respond receives the path with its query
            // string plus the body.
            var (status, json) = Respond(path, body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(json);
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
        }
    }

    /// <summary>
    /// An explicit baseAddress overrides Base, for example to reach a different path or port.
    /// </summary>
    public T Client<T>(string? baseAddress = null) => For<T>(baseAddress ?? Base);

    /// <summary>A Refit client wired as MauiProgram does: WelnovikJson settings, BearerHandler.</summary>
    public static T For<T>(string baseAddress) =>
        RestService.For<T>(new HttpClient(new BearerHandler { InnerHandler = new HttpClientHandler { UseProxy = false } })
        { BaseAddress = new Uri(baseAddress) }, Settings);

    /// <summary>Answers a push by applying every op with the given server id.</summary>
    public static (int, string) Applied(string body, long serverId) => (200, System.Text.Json.JsonSerializer.Serialize(new
    {
        ok = true,
        data = new
        {
            results = System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("ops").EnumerateArray()
                .Select(o => new { client_op_id = o.GetProperty("client_op_id").GetString(), status = "applied", server_id = serverId }).ToList(),
            server_ts = "2026-01-01 00:00:00",
        },
    }));


    /// <summary>
    /// Errors are swallowed, so disposing a listener that is already closed is harmless.
    /// </summary>
    public void Dispose() { try { _listener.Stop(); _listener.Close(); } catch { } }
}
