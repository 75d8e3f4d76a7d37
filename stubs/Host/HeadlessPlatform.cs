// Stand-in for the MAUI platform (the Windows host can't run here): a UI thread with a dispatcher,
// file-backed Essentials, no-op handlers and dialogs that wait for an answer from the text interface.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Welnovik.Host;

/// <summary>One pending alert, prompt or action sheet, answered by <see cref="Answer"/>.</summary>
public sealed class PendingDialog(string kind, string text, string[] choices, Action<string?> answer)
{
    public string Kind { get; } = kind;
    public string Text { get; } = text;
    public string[] Choices { get; } = choices;
    public void Answer(string? value) => answer(value);
}

public sealed class HeadlessPlatform : IPlatformApplication
{
    public UiThread Ui { get; } = new();
    public IServiceProvider Services { get; private set; } = null!;
    public IApplication Application { get; private set; } = null!;
    public Window Window { get; private set; } = null!;
    public ConcurrentQueue<PendingDialog> Dialogs { get; } = new();
    /// <summary>Links and files the app asked the system to open, not yet printed.</summary>
    public ConcurrentQueue<string> Opened { get; } = new();
    public string DataDir { get; }
    private IMauiContext _context = null!;

    public HeadlessPlatform(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
        // The folder must exist: otherwise .NET answers "" for Documents and the app's database
        // falls back to the user's shared ~/.local/share instead of this data folder.
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(DataDir, "Documents")).FullName);
        SetStatic(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(DataDir, "preferences.json")));
        SetStatic(typeof(SecureStorage), "SetDefault", new FileSecureStorage(Path.Combine(DataDir, "secure.json")));
        SetStatic(typeof(FileSystem), "SetCurrent", new HostFileSystem(DataDir));
        SetStatic(typeof(Connectivity), "SetCurrent", new HostConnectivity());
        SetStatic(typeof(FilePicker), "SetDefault", new HostFilePicker(this));
        SetStatic(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", new HostLauncher(Opened));
        DispatcherProvider.SetCurrent(new UiDispatcherProvider(Ui.Dispatcher));
    }

    private static void SetStatic(Type type, string method, object impl) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [impl]);

    /// <summary>Builds the app on the UI thread and creates its window, as the platform host would.</summary>
    public void Start() => Ui.Run(() =>
    {
        var mauiApp = Welnovik.App.MauiProgram.CreateMauiApp();
        Services = mauiApp.Services;
        _context = new MauiContext(new DialogServices(mauiApp.Services, this));
        IPlatformApplication.Current = this;
        Application = Services.GetRequiredService<IApplication>();
        Window = (Window)Application.CreateWindow(new ActivationState(_context));
        AttachHandlers();
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) AttachHandlers(); };
    });

    /// <summary>Gives the window, the root page, the Shell's current page and the windows' pages a handler.</summary>
    public void AttachHandlers()
    {
        if (Window.Handler is null) Window.Handler = new NoopWindowHandler(_context, Window);
        var root = Window.Page;
        if (root is null) return;
        Attach(root);
        if (root is NavigationPage nav && nav.CurrentPage is { } top) Attach(top);
        if (root is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            Attach(content.GetOrCreateContent());
    }

    private void Attach(Element element)
    {
        if (element is VisualElement ve && ve.Handler is null) ve.Handler = new NoopViewHandler(_context, ve);
    }

    internal Task<string?> Ask(string kind, string text, string[] choices)
    {
        var tcs = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dialogs.Enqueue(new PendingDialog(kind, text, choices, v => tcs.TrySetResult(v)));
        return tcs.Task;
    }
}

/// <summary>The app's services plus the keyed dialog delegates MAUI's alert manager asks for.</summary>
internal sealed class DialogServices(IServiceProvider inner, HeadlessPlatform host) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => inner.GetService(serviceType);

    /// <summary>
    /// An alert gives true only when the answer equals its Accept text. An action sheet also lists
    /// an empty choice wherever Cancel or Destruction is null, where MAUI would show no button for
    /// it.
    /// </summary>
    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(async (_, a) =>
            await host.Ask("alert", $"{a.Title}: {a.Message}", a.Accept is null ? [a.Cancel] : [a.Accept, a.Cancel]) == a.Accept && a.Accept is not null),
        "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>(async (_, a) =>
            (await host.Ask("prompt", $"{a.Title}: {a.Message}", [a.Accept, a.Cancel]))!),
        "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(async (_, a) =>
            (await host.Ask("sheet", a.Title ?? "", [.. a.Buttons, a.Cancel ?? "", a.Destruction ?? ""]))!),
        _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} '{serviceKey}'");
}

/// <summary>
/// Handlers here create a bare object as the platform view and map no properties, so nothing is
/// drawn, measured or laid out, unlike a real MAUI handler, which builds and updates a native
/// control.
/// </summary>
internal sealed class NoopViewHandler : ViewHandler<IView, object>
{
    public NoopViewHandler(IMauiContext context, IView view) : base(new PropertyMapper<IView, NoopViewHandler>())
    {
        SetMauiContext(context);
        SetVirtualView(view);
    }
    protected override object CreatePlatformView() => new();
}

internal sealed class NoopWindowHandler : ElementHandler<IWindow, object>
{
    public NoopWindowHandler(IMauiContext context, IWindow window) : base(new PropertyMapper<IWindow, NoopWindowHandler>())
    {
        SetMauiContext(context);
        SetVirtualView(window);
    }
    protected override object CreatePlatformElement() => new();
}

/// <summary>One thread running a queue, with a SynchronizationContext that posts into it.</summary>
public sealed class UiThread
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    public UiDispatcher Dispatcher { get; }

    public UiThread()
    {
        Dispatcher = new UiDispatcher(this);
        _thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
        _thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == _thread;
    public void Post(Action action) => _queue.Add(action);

    private void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new UiContext(this));
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception ex) { Console.WriteLine($"! {ex.GetType().Name}: {ex.Message}"); }
        }
    }

    /// <summary>Runs on the UI thread and waits for the result.</summary>
    public T Run<T>(Func<T> func)
    {
        if (IsCurrent) return func();
        var tcs = new TaskCompletionSource<T>();
        Post(() => { try { tcs.SetResult(func()); } catch (Exception ex) { tcs.SetException(ex); } });
        return tcs.Task.GetAwaiter().GetResult();
    }

    public void Run(Action action) => Run(() => { action(); return 0; });

    /// <summary>Lets queued work and short timers settle before the tree is read.</summary>
    public void Settle(int ms = 400)
    {
        Thread.Sleep(ms);
        Run(() => { });
    }

    private sealed class UiContext(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => ui.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object? state) => ui.Run(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }
}

public sealed class UiDispatcher(UiThread ui) : IDispatcher
{
    public bool IsDispatchRequired => !ui.IsCurrent;
    public bool Dispatch(Action action) { ui.Post(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => ui.Post(action));
        return true;
    }
    public IDispatcherTimer CreateTimer() => new UiTimer(this);

    private sealed class UiTimer(UiDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer? _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;
        public void Start() => _timer ??= new Timer(_ => dispatcher.Dispatch(() =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        public void Stop() { _timer?.Dispose(); _timer = null; }
    }
}

internal sealed class UiDispatcherProvider(IDispatcher dispatcher) : IDispatcherProvider
{
    /// <summary>
    /// The one UI dispatcher is handed to every thread. MAUI instead gives null on a thread that
    /// has no dispatcher of its own, so a background caller here gets the UI dispatcher where MAUI
    /// would give none.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => dispatcher;
}

/// <summary>Key/value store in one JSON file (values kept as JSON).</summary>
internal class JsonFileStore(string path)
{
    protected readonly object Gate = new();
    protected Dictionary<string, JsonElement> Load() => File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? []
        : [];
    protected void Save(Dictionary<string, JsonElement> map) => File.WriteAllText(path, JsonSerializer.Serialize(map));
}

internal sealed class FilePreferences(string path) : JsonFileStore(path), IPreferences
{
    /// <summary>
    /// sharedName is ignored by every member, so all named stores share one file, unlike MAUI
    /// Preferences, which keeps a separate store per shared name.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName = null) { lock (Gate) return Load().ContainsKey(key); }
    public void Remove(string key, string? sharedName = null) { lock (Gate) { var m = Load(); m.Remove(key); Save(m); } }
    public void Clear(string? sharedName = null) { lock (Gate) Save([]); }
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (Gate) { var m = Load(); m[key] = JsonSerializer.SerializeToElement(value); Save(m); }
    }
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (Gate) return Load().TryGetValue(key, out var v) && v.ValueKind != JsonValueKind.Null ? v.Deserialize<T>()! : defaultValue;
    }
}

/// <summary>Plain file, not encrypted: a stand-in for the OS credential store.</summary>
internal sealed class FileSecureStorage(string path) : JsonFileStore(path), ISecureStorage
{
    public Task<string?> GetAsync(string key)
    {
        lock (Gate) return Task.FromResult(Load().TryGetValue(key, out var v) ? v.GetString() : null);
    }
    public Task SetAsync(string key, string value)
    {
        lock (Gate) { var m = Load(); m[key] = JsonSerializer.SerializeToElement(value); Save(m); }
        return Task.CompletedTask;
    }
    public bool Remove(string key) { lock (Gate) { var m = Load(); var r = m.Remove(key); Save(m); return r; } }
    public void RemoveAll() { lock (Gate) Save([]); }
}

internal sealed class HostFileSystem(string dataDir) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "appdata")).FullName;
    /// <summary>
    /// The file name is read relative to the working directory, not from the app package as MAUI
    /// does.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(filename));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(filename));
}

internal sealed class HostConnectivity : IConnectivity
{
    /// <summary>
    /// The network always reports Internet over Ethernet. The event's empty accessors drop every
    /// handler, so ConnectivityChanged never fires, unlike MAUI, which raises it when the network
    /// changes.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}
