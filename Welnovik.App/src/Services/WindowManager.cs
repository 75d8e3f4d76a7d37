using System.ComponentModel;
using Welnovik.Core.Helpers;

namespace Welnovik.App.Services;

public sealed class WindowManager
{
    /// <summary>
    /// Ids are "w" plus this counter, so the first window is "w1". Ids are never reused while the
    /// manager lives, even after a window closes.
    /// </summary>
    private int _nextId;
    private readonly WindowStack<View> _stack = new();
    /// <summary>
    /// Both dictionaries are keyed by window id, and an id's entry is removed only in
    /// OnEntryClosed.
    /// </summary>
    private readonly Dictionary<string, CancellationTokenSource> _cts = [];
    private readonly Dictionary<string, Action> _requestCloseUnsubscribers = [];

    public WindowManager()
    {
        _stack.Closed += OnEntryClosed;
    }

    public event Action? Changed
    {
        add { _stack.Changed += value; }
        remove { _stack.Changed -= value; }
    }

    public IReadOnlyList<WindowEntry<View>> Snapshot => _stack.Snapshot;

    public bool EscapeBlocked { get; set; }

    /// <summary>
    /// Open a new floating window. If <paramref name="key"/> matches a live window, it's focused
    /// (key-based dedup — opening the same record twice just brings the existing one forward).
    /// </summary>
    public string Open(
        View content,
        string? key = null,
        string? title = null,
        string? subtitle = null,
        string variant = "screen",
        Action? onCloseRequested = null)
    {
        // A key hit returns the existing id without creating a token or hooks. The new content,
        // title, subtitle, variant and onCloseRequested are dropped.
        if (key is not null && _stack.FindByKey(key) is { } existing)
        {
            _stack.Focus(existing.Id);
            return existing.Id;
        }

        var id = "w" + (++_nextId);
        _cts[id] = new CancellationTokenSource();

        // Content that implements IWindowContent (or whose BindingContext does) can ask
        // for its window to close and gets its Title synced from INotifyPropertyChanged
        // after open. The hooks are torn down when the window closes.
        IWindowContent? windowContent = ResolveWindowContent(content);
        // An explicit title wins; the content's own Title is only a fallback.
        title ??= windowContent?.Title;

        // The entry must exist in the stack before the hooks below are attached, because a
        // RequestClose or Title change looks the window up by id.
        _stack.Open(id, content, key, title, subtitle, variant, onCloseRequested);

        if (windowContent is not null)
        {
            windowContent.RequestClose += WindowContentRequestClose;

            var unsubscribers = new List<Action>
            {
                () => windowContent.RequestClose -= WindowContentRequestClose,
            };

            if (windowContent is INotifyPropertyChanged inpc)
            {
                inpc.PropertyChanged += WindowContentPropertyChanged;
                unsubscribers.Add(() => inpc.PropertyChanged -= WindowContentPropertyChanged);
            }

            _requestCloseUnsubscribers[id] = () =>
            {
                foreach (var unsubscribe in unsubscribers) unsubscribe();
            };

            // Fire-and-forget: Open returns without waiting for the content to finish loading.
            _ = ActivateAsync(id, windowContent);

            void WindowContentRequestClose() => Close(id);

            void WindowContentPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IWindowContent.Title))
                    UpdateTitle(id, windowContent.Title, null);
            }
        }

        return id;
    }

    private async Task ActivateAsync(string id, IWindowContent windowContent)
    {
        try
        {
            await windowContent.OnActivatedAsync();
        }
        catch
        {
            // The window is already open and visible; a load hiccup shouldn't surface to the
            // caller as a failure to open it.
        }
    }

    /// <summary>
    /// The cancellation token for a window's lifetime — in-flight async calls tied to it stop if
    /// the window is closed. Returns <see cref="CancellationToken.None"/> for unknown ids.
    /// </summary>
    public CancellationToken TokenFor(string id) => _cts.TryGetValue(id, out var cts) ? cts.Token : CancellationToken.None;

    /// <summary>
    /// Null leaves a field untouched, so an empty string is the only way to clear one.
    /// </summary>
    public void UpdateTitle(string id, string? title = null, string? subtitle = null)
        => _stack.Update(id, w =>
        {
            if (title is not null) w.Title = title;
            if (subtitle is not null) w.Subtitle = subtitle;
        });

    public void Close(string id) => _stack.Close(id);

    public void ForceClose(string id) => _stack.ForceClose(id);

    public void CloseTop()
    {
        // Only this path honours EscapeBlocked; Close, CloseAll and the other close methods still
        // close.
        if (!EscapeBlocked) _stack.CloseTop();
    }

    public void CloseAbove(string id) => _stack.CloseAbove(id);

    public void CloseAll() => _stack.CloseAll();

    public void Focus(string id) => _stack.Focus(id);

    public bool IsTop(string id) => _stack.IsTop(id);

    public void Minimize(string id) => _stack.Minimize(id);

    public void ToggleMaximized(string id) => _stack.ToggleMaximized(id);

    private void OnEntryClosed(WindowEntry<View> entry)
    {
        if (_requestCloseUnsubscribers.TryGetValue(entry.Id, out var unsubscribe))
        {
            // Unhook first, so the departing content can no longer raise RequestClose or retitle
            // an id that is going away.
            unsubscribe();
            _requestCloseUnsubscribers.Remove(entry.Id);
        }

        if (_cts.TryGetValue(entry.Id, out var cts))
        {
            // Cancel before Dispose so callers already holding the token see the cancellation.
            // Once the entry is removed, TokenFor returns None for this id.
            cts.Cancel();
            cts.Dispose();
            _cts.Remove(entry.Id);
        }

        // The window that just closed may have been the top one — let the new top refresh.
        if (ResolveWindowContent(entry.Content) is { } closedContent)
            _ = CloseHookAsync(closedContent);

        // This runs on every close, so the new top's OnActivatedAsync can fire many times over its
        // life and must tolerate repeat calls.
        if (_stack.TopEntry() is { } top &&
            ResolveWindowContent(top.Content) is { } topContent)
        {
            _ = ActivateAsync(top.Id, topContent);
        }
    }

    private static async Task CloseHookAsync(IWindowContent windowContent)
    {
        try
        {
            await windowContent.OnClosingAsync();
        }
        catch
        {
            // The window is already gone; a failure at close time shouldn't surface.
        }
    }

    /// <summary>
    /// The <see cref="IWindowContent"/> for a window's content: the content itself if it implements
    /// the interface, otherwise its <c>BindingContext</c> if that does.
    /// </summary>
    private static IWindowContent? ResolveWindowContent(View content)
    {
        // The view itself takes priority over its BindingContext when both implement the
        // interface.
        if (content is IWindowContent root) return root;

        return content.BindingContext as IWindowContent;
    }
}
