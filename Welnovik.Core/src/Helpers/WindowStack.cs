namespace Welnovik.Core.Helpers;

using System.Linq;

/// <summary>
/// A single window entry in the stack.
/// </summary>
public sealed class WindowEntry<TContent>
{
    /// <summary>Unique id per instance (allows multiple instances with same key).</summary>
    public required string Id { get; init; }
    /// <summary>
    /// Optional singleton key, looked up via <see cref="WindowStack{TContent}.FindByKey"/>.
    /// </summary>
    public string? Key { get; set; }
    public required TContent Content { get; set; }
    public string? Title { get; set; }
    public string? Subtitle { get; set; }
    /// <summary>
    /// Any value other than "modal" is treated as a screen for the default maximize state.
    /// </summary>
    public string Variant { get; set; } = "screen";  // "screen" | "modal"
    /// <summary>
    /// Taken from a counter that only grows, so the newest opened or focused entry is always on top
    /// and depths never repeat.
    /// </summary>
    public int Depth { get; set; }                    // z-index, higher = on top
    public bool Minimized { get; set; }
    public bool Maximized { get; set; }

    /// <summary>
    /// Called by Close in place of dropping the entry. Use this for pipeline-aware
    /// "discard?" prompts — the callback invokes Stack.ForceClose(id) to actually drop it.
    /// </summary>
    public Action? OnCloseRequested { get; set; }
}

/// <summary>
/// Generic z-index based window stack manager (no UI) — host renders content based on stack membership.
/// Content is opaque; pipelines from Welnovik.UI map (template + key) for navigation.
/// </summary>
public sealed class WindowStack<TContent>
{
    /// <summary>
    /// Kept in open order, not depth order; TopEntry scans for the highest depth instead of reading
    /// the end.
    /// </summary>
    private readonly List<WindowEntry<TContent>> _stack = new();
    private int _nextDepth;

    /// <summary>Raised when the stack changes (open, close, focus, minimize).</summary>
    public event Action? Changed;

    /// <summary>Raised after the entry has been removed — useful for triggering follow-up nav.</summary>
    public event Action<WindowEntry<TContent>>? Closed;

    /// <summary>
    /// A copy, so callers may iterate it while the stack is changed.
    /// </summary>
    public IReadOnlyList<WindowEntry<TContent>> Snapshot => _stack.ToList();
    public int Count => _stack.Count;

    /// <summary>Look up a live entry by its Id, or <c>null</c> if it's been closed.</summary>
    public WindowEntry<TContent>? FindById(string id) => _stack.FirstOrDefault(w => w.Id == id);

    /// <summary>Look up a live entry by its singleton Key, or <c>null</c> if absent.</summary>
    public WindowEntry<TContent>? FindByKey(string key) => _stack.FirstOrDefault(w => w.Key == key);

    /// <summary>
    /// The id is not checked for uniqueness; with duplicates, the lookups and ForceClose act on the
    /// earliest entry.
    /// </summary>
    public WindowEntry<TContent> Open(string id, TContent content, string? key = null, string? title = null,
                                      string? subtitle = null, string variant = "screen",
                                      Action? onCloseRequested = null)
    {
        var entry = new WindowEntry<TContent>
        {
            Id = id,
            Key = key,
            Content = content,
            Title = title,
            Subtitle = subtitle,
            Variant = variant,
            Depth = _nextDepth++,
            OnCloseRequested = onCloseRequested,
            // Screens default to maximized; modals default to windowed.
            Maximized = variant != "modal",
        };
        _stack.Add(entry);
        Changed?.Invoke();
        return entry;
    }

    /// <summary>Generic in-place patch — useful for switching content or recomputing title.</summary>
    public void Update(string id, Action<WindowEntry<TContent>> patch)
    {
        var w = FindById(id);
        if (w is null) return;
        patch(w);
        Changed?.Invoke();
    }

    /// <summary>
    /// Request a close — if the entry supplied OnCloseRequested, that delegate runs
    /// instead; otherwise the entry is dropped immediately.
    /// </summary>
    public void Close(string id)
    {
        var w = FindById(id);
        if (w is null) return;
        // The callback must call ForceClose itself, otherwise the entry stays and nothing is
        // raised.
        if (w.OnCloseRequested is { } cb) { cb(); return; }
        ForceClose(id);
    }

    /// <summary>Bypass close-pipeline (used by close-callback to actually drop).</summary>
    public void ForceClose(string id)
    {
        var idx = _stack.FindIndex(w => w.Id == id);
        if (idx < 0) return;
        var removed = _stack[idx];
        _stack.RemoveAt(idx);
        // Closed runs before Changed so follow-up navigation can act before the host redraws.
        Closed?.Invoke(removed);
        Changed?.Invoke();
    }

    public void Focus(string id)
    {
        var w = FindById(id);
        if (w is null) return;
        w.Minimized = false;
        // Focusing also restores a minimized entry, since TopEntry skips minimized ones.
        w.Depth = _nextDepth++;
        Changed?.Invoke();
    }

    public void Minimize(string id)
    {
        var w = FindById(id);
        if (w is null) return;
        w.Minimized = true;
        Changed?.Invoke();
    }

    public void ToggleMaximized(string id)
    {
        var w = FindById(id);
        if (w is null) return;
        w.Maximized = !w.Maximized;
        Changed?.Invoke();
    }

    public bool IsTop(string id) => TopEntry()?.Id == id;

    /// <summary>Highest-depth non-minimized entry or null.</summary>
    public WindowEntry<TContent>? TopEntry()
    {
        WindowEntry<TContent>? top = null;
        foreach (var w in _stack)
        {
            if (w.Minimized) continue;
            // Returns null when every entry is minimized, so CloseTop then does nothing.
            if (top is null || w.Depth > top.Depth) top = w;
        }
        return top;
    }

    /// <summary>Close the topmost entry, going through its close callback.</summary>
    public void CloseTop()
    {
        var top = TopEntry();
        if (top is not null) Close(top.Id);
    }

    /// <summary>Close every entry stacked above <paramref name="id"/> — useful for back-out flows.</summary>
    public void CloseAbove(string id)
    {
        var anchor = FindById(id);
        if (anchor is null) return;
        // Listed first because ForceClose changes the stack inside the loop; entries with a veto
        // callback stay open.
        foreach (var w in _stack.Where(w => w.Depth > anchor.Depth).ToList())
            Close(w.Id);
    }

    /// <summary>Close every entry through its close callback (logout, reset).</summary>
    public void CloseAll()
    {
        // Copied so entries removed during the loop don't break the enumeration.
        foreach (var w in _stack.ToList()) Close(w.Id);
    }
}
