// Text interface of the headless host stand-in: prints the visible tree and acts on its elements.
using System.Globalization;
using System.Reflection;
using System.Text;
using Welnovik.App.Services;

namespace Welnovik.Host;

public sealed class TextUi(HeadlessPlatform host)
{
    private readonly List<object> _refs = [];
    private sealed record Row(ItemsView List, object Item);

    public void Settle(int ms = 400)
    {
        host.Ui.Settle(ms);
        host.Ui.Run(host.AttachHandlers);
        host.Ui.Settle(100);
    }

    public string Do(string line)
    {
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0] == "tree") return Print();
        string Arg(int i) => parts.Length > i ? parts[i] : throw new ArgumentException("missing argument");
        string Rest() => line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries) is { Length: 3 } p ? p[2] : "";
        switch (parts[0])
        {
            case "open": host.Ui.Run(() => { _ = Nav.OpenScreenAsync(Arg(1)); }); break;
            case "wait": Thread.Sleep(int.Parse(Arg(1))); break;
            case "answer": Answer(line.Length > 7 ? line[7..] : ""); break;
            case "tap" or "toggle":
                var whole = Find(line[(parts[0].Length + 1)..].Trim());
                host.Ui.Run(() => Act(parts[0], whole, ""));
                break;
            default:
                var target = Find(Arg(1));
                host.Ui.Run(() => Act(parts[0], target, Rest()));
                break;
        }
        Settle();
        return Print();
    }

    private void Answer(string text)
    {
        if (!host.Dialogs.TryDequeue(out var d)) throw new InvalidOperationException("no pending dialog");
        var value = d.Kind switch
        {
            "alert" => text is "yes" or "ok" ? d.Choices[0] : null,
            "prompt" or "file" => text == "cancel" ? null : text,
            _ => d.Choices.FirstOrDefault(c => c == text),
        };
        d.Answer(value);
    }

    private object Find(string key)
    {
        if (int.TryParse(key.TrimStart('#'), out var n) && n >= 1 && n <= _refs.Count) return _refs[n - 1];
        return _refs.FirstOrDefault(r => r is Element e && (e.AutomationId == key || TextOf(e) == key || (e as InputView)?.Placeholder == key))
               ?? throw new ArgumentException($"no element '{key}'");
    }

    private static void Act(string verb, object target, string arg)
    {
        switch (verb, target)
        {
            // Text is set in one step, so TextChanged fires once with the whole value rather than
            // once per keystroke.
            case ("type", InputView v): v.Text = arg; break;
            case ("tap", Button b): ((IButtonController)b).SendClicked(); break;
            case ("tap", ImageButton b): ((IButtonController)b).SendClicked(); break;
            case ("tap", SearchBar s): ((ISearchBarController)s).OnSearchButtonPressed(); break;
            // Tapping an Entry raises Completed, as pressing Return would, rather than focusing
            // it.
            case ("tap", Entry e): ((IEntryController)e).SendCompleted(); break;
            case ("tap", RadioButton r): r.IsChecked = true; break;
            case ("tap", Row r): Select(r.List, r.Item); break;
            case ("tap", View v): Tap(v); break;
            case ("pick", Picker p):
                var items = PickerItems(p);
                p.SelectedIndex = int.TryParse(arg, out var i) ? i : items.IndexOf(arg) is >= 0 and var at ? at : items.FindIndex(t => t.StartsWith(arg));
                break;
            case ("date", DatePicker d): d.Date = DateTime.ParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
            case ("toggle", CheckBox c): c.IsChecked = !c.IsChecked; break;
            case ("toggle", Switch s): s.IsToggled = !s.IsToggled; break;
            case ("select", ItemsView list): Select(list, Items(list)[int.Parse(arg)]); break;
            case ("select", Row r): Select(r.List, r.Item); break;
            default: throw new ArgumentException($"can't {verb} a {target.GetType().Name}");
        }
    }

    private static void Select(ItemsView list, object item)
    {
        if (list is SelectableItemsView s) s.SelectedItem = item;
        else throw new ArgumentException("list has no selection");
    }

    /// <summary>
    /// Every TapGestureRecognizer on the view fires once, whatever its NumberOfTapsRequired, where
    /// a real tap fires only the recognizers whose tap count it matches.
    /// </summary>
    private static void Tap(View v)
    {
        var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        if (taps.Count == 0) throw new ArgumentException($"{v.GetType().Name} has nothing to tap");
        var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
        foreach (var t in taps) send.Invoke(t, [v, null]);
    }

    public string Print() => host.Ui.Run(() =>
    {
        _refs.Clear();
        var sb = new StringBuilder();
        var page = host.Window.Page;
        sb.AppendLine($"== {page?.GetType().Name}");
        if (page is Shell shell)
        {
            if (Shell.GetTitleView(shell) is { } tv) Walk(tv, sb, 1);
            if (shell.CurrentPage is { } current) { sb.AppendLine($"== page {current.GetType().Name}"); Walk(current, sb, 1); }
        }
        else if (page is NavigationPage nav && nav.CurrentPage is { } top) Walk(top, sb, 1);
        else if (page is not null) Walk(page, sb, 1);
        foreach (var d in host.Dialogs) sb.AppendLine($"?? {d.Kind}: {d.Text} [{string.Join(" | ", d.Choices)}]");
        while (host.Opened.TryDequeue(out var opened)) sb.AppendLine($">> open {opened}");
        return sb.ToString().TrimEnd();
    });

    private int Ref(object o) { _refs.Add(o); return _refs.Count; }

    private void Walk(Element e, StringBuilder sb, int depth)
    {
        if (e is VisualElement { IsVisible: false }) return;
        var pad = new string(' ', depth * 2);
        var line = Describe(e);
        if (line is not null) sb.AppendLine($"{pad}{line}");
        if (e is ItemsView list)
        {
            var items = Items(list);
            for (var i = 0; i < items.Count; i++)
            {
                var row = new Row(list, items[i]);
                var selected = list is SelectableItemsView s && Equals(s.SelectedItem, items[i]) ? " *" : "";
                sb.AppendLine($"{pad}  [{Ref(row)}] row {i}{selected}");
                if (RowView(list, items[i]) is { } view) Walk(view, sb, depth + 2);
                else sb.AppendLine($"{pad}    {items[i]}");
            }
            return;
        }
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, sb, depth + (line is null ? 0 : 1));
    }

    private static List<object> Items(ItemsView list) => list.ItemsSource?.Cast<object>().ToList() ?? [];

    /// <summary>
    /// A fresh view is built from the template for each item on every print, with no recycling,
    /// unlike a CollectionView on a device, which only realizes the rows in view.
    /// </summary>
    private static View? RowView(ItemsView list, object item)
    {
        var template = list.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, list) : list.ItemTemplate;
        if (template?.CreateContent() is not View view) return null;
        view.BindingContext = item;
        view.Parent = list;
        return view;
    }

    private static List<string> PickerItems(Picker p) => p.ItemsSource is { } src
        ? src.Cast<object>().Select(o => p.ItemDisplayBinding is null ? o?.ToString() ?? "" : DisplayOf(p, o)).ToList()
        : [.. p.Items];

    private static string DisplayOf(Picker p, object o)
    {
        var probe = new Label { BindingContext = o };
        // A copy: a compiled (typed) binding cannot be applied to a second target.
        var copy = (BindingBase)typeof(BindingBase).GetMethod("Clone", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(p.ItemDisplayBinding, null)!;
        probe.SetBinding(Label.TextProperty, copy);
        return probe.Text ?? "";
    }

    private static string? TextOf(Element e) => e switch
    {
        Button b => b.Text,
        Label l => l.Text ?? (l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : null),
        _ => null,
    };

    private string? Describe(Element e)
    {
        var id = string.IsNullOrEmpty(e.AutomationId) ? "" : $" @{e.AutomationId}";
        string? tap = e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && e is not Button ? "tappable " : null;
        return e switch
        {
            Button b => $"[{Ref(b)}] Button \"{b.Text}\"{id}{(b.IsEnabled ? "" : " (disabled)")}",
            ImageButton b => $"[{Ref(b)}] ImageButton{id}",
            SearchBar s => $"[{Ref(s)}] SearchBar \"{s.Placeholder}\" = \"{s.Text}\"{id}",
            Entry en => $"[{Ref(en)}] Entry \"{en.Placeholder}\" = \"{(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}\"{id}",
            Editor ed => $"[{Ref(ed)}] Editor \"{ed.Placeholder}\" = \"{ed.Text}\"{id}",
            Picker p => $"[{Ref(p)}] Picker \"{p.Title}\" = \"{(p.SelectedIndex >= 0 && p.SelectedIndex < PickerItems(p).Count ? PickerItems(p)[p.SelectedIndex] : "")}\" of [{string.Join(" | ", PickerItems(p))}]{id}",
            DatePicker d => $"[{Ref(d)}] DatePicker = {d.Date:yyyy-MM-dd}{id}",
            CheckBox c => $"[{Ref(c)}] CheckBox = {c.IsChecked}{id}",
            Switch s => $"[{Ref(s)}] Switch = {s.IsToggled}{id}",
            RadioButton r => $"[{Ref(r)}] RadioButton \"{r.Content}\" = {r.IsChecked}{id}",
            ItemsView => $"[{Ref(e)}] List{id}",
            Label l when !string.IsNullOrWhiteSpace(TextOf(l)) => tap is null ? $"\"{TextOf(l)}\"" : $"[{Ref(l)}] {tap}\"{TextOf(l)}\"{id}",
            ActivityIndicator { IsRunning: true } => "(busy)",
            View when tap is not null => $"[{Ref(e)}] {tap}{e.GetType().Name}{id}",
            Page p when !string.IsNullOrEmpty(p.Title) => $"# {p.Title}",
            _ when id != "" && e is View => $"{e.GetType().Name}{id}",
            _ => null,
        };
    }
}
