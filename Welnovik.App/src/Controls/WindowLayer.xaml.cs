/*
 * Renders the shared WindowManager's window stack as overlay layers. Each entry becomes a scrim
 * grid holding a bordered card, which has a title bar above the entry's content. A taskbar of
 * chips runs along the bottom. Rebuild reads the manager's snapshot, drops cached frames whose ids
 * have gone, clears the host grid and re-adds scrims in ascending Depth order. Frames are cached
 * by id, so each content view is built once and later rebuilds only refresh title, top state,
 * input handling and maximize styling. Buttons, scrim taps and chips do not change the layer
 * directly; they call the manager, whose Changed event queues the next Rebuild.
 */
using Welnovik.App.Services;
using Welnovik.Core.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Application = Microsoft.Maui.Controls.Application;
using Grid = Microsoft.Maui.Controls.Grid;
using Button = Microsoft.Maui.Controls.Button;
using ColumnDefinition = Microsoft.Maui.Controls.ColumnDefinition;
using Label = Microsoft.Maui.Controls.Label;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using RowDefinition = Microsoft.Maui.Controls.RowDefinition;
using View = Microsoft.Maui.Controls.View;

namespace Welnovik.App.Controls;

public partial class WindowLayer : ContentView
{
    private readonly WindowManager _windows;
    /// <summary>
    /// Cache of built frames keyed by window id. An entry stays until its id no longer appears in
    /// the snapshot.
    /// </summary>
    private readonly Dictionary<string, Frame> _frames = new();

    public WindowLayer()
    {
        InitializeComponent();
        _windows = ServiceLocator.Get<WindowManager>();
        _windows.Changed += OnChanged;
        // Runs once at construction so windows that already exist are shown before Loaded fires.
        Rebuild();
        // Unloading drops the subscription so a detached layer stops rebuilding; Loaded subscribes
        // again and rebuilds to catch changes missed in between.
        Unloaded += (_, _) => _windows.Changed -= OnChanged;
        Loaded += (_, _) =>
        {
            // Removing first keeps a single subscription when the first load follows construction.
            _windows.Changed -= OnChanged;
            _windows.Changed += OnChanged;
            Rebuild();
        };
    }

    private void OnChanged()
    {
        // The rebuild is posted to the UI dispatcher with a 1 ms delay instead of running inline,
        // so it runs after the code that raised Changed has returned. If Application.Current is
        // null, the change is not applied until the next rebuild.
        Application.Current?.Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(1), Rebuild);
    }

    private void Rebuild()
    {
        var stack = _windows.Snapshot;
        var liveIds = stack.Select(w => w.Id).ToHashSet();

        // ToList copies the orphan ids first, because removing from the dictionary while
        // enumerating its keys would throw.
        foreach (var orphan in _frames.Keys.Where(id => !liveIds.Contains(id)).ToList())
            _frames.Remove(orphan);

        // Every child is detached before re-adding, so the order in the grid always follows the
        // windows' depth and a window with a higher depth (opened or focused later) is drawn above.
        while (StackHost.Children.Count > 0)
            StackHost.Children.RemoveAt(StackHost.Children.Count - 1);

        // With no windows the layer is hidden and lets input through to the page beneath; with any
        // window it blocks input.
        IsVisible = stack.Count > 0;
        InputTransparent = stack.Count == 0;

        foreach (var entry in stack.OrderBy(w => w.Depth))
        {
            var isTop = _windows.IsTop(entry.Id);
            // Reusing the cached frame keeps the same content view instance, and its state, across
            // rebuilds.
            if (!_frames.TryGetValue(entry.Id, out var frame))
            {
                _frames[entry.Id] = frame = BuildFrame(entry, isTop);
            }
            else
            {
                UpdateFrame(frame, entry, isTop);
            }

            // A minimized window keeps its cached frame but gets no scrim, so it shows only as a
            // taskbar chip.
            if (!entry.Minimized)
                StackHost.Children.Add(frame.Scrim);
        }

        // The taskbar is added last, so it sits above every scrim. It is rebuilt on every pass and
        // lists each entry in snapshot order, minimized ones included.
        if (stack.Count > 0)
            StackHost.Children.Add(BuildTaskbar(stack));
    }

    /// <summary>
    /// Refreshes only title, top flag and maximize styling. Only the top window's scrim takes
    /// input. The variant layout chosen in BuildFrame is never revisited.
    /// </summary>
    private static void UpdateFrame(Frame frame, WindowEntry<View> entry, bool isTop)
    {
        frame.TitleLabel.Text = entry.Title ?? string.Empty;
        frame.IsTop = isTop;
        frame.Scrim.InputTransparent = !isTop;
        // Card is null for windows that are not "screen" variants, so dialog-style windows keep
        // their fixed centred size.
        if (frame.Card is not null)
            ApplyMaximizedStyle(frame.Card, entry.Maximized);
        if (frame.MaximizeIcon is not null)
            frame.MaximizeIcon.Data = IconPaths.GetGeometry(entry.Maximized ? "restore" : "maximize");
    }

    private static void ApplyMaximizedStyle(Border card, bool maximized)
    {
        if (maximized)
        {
            // The 44-unit bottom margin equals the taskbar's HeightRequest, so a maximized card
            // fills the layer without covering the taskbar.
            card.Margin = new Thickness(0, 0, 0, 44);
            card.Stroke = Colors.Transparent;
            card.StrokeShape = new RoundRectangle { CornerRadius = 0 };
        }
        else
        {
            var res = Application.Current!.Resources;
            // The bottom margin of 72 clears the 44-unit taskbar and leaves a 28-unit gap below
            // the restored card.
            card.Margin = new Thickness(48, 32, 48, 72);
            card.Stroke = (Color)res["BorderDefault"];
            card.StrokeShape = new RoundRectangle { CornerRadius = 14 };
        }
    }

    private Frame BuildFrame(WindowEntry<View> entry, bool isTop)
    {
        var res = Application.Current!.Resources;
        // A "screen" variant gets minimize, maximize and close buttons plus maximize styling. Any
        // other variant gets only close, on a centred card 480 wide and at most 640 high.
        var isScreen = entry.Variant == "screen";
        var frame = new Frame();
        // Key falls back to Id and is used only to build AutomationIds.
        var key = entry.Key ?? entry.Id;

        var titleLabel = new Label
        {
            Text = entry.Title ?? string.Empty,
            FontSize = 15,
            FontAttributes = FontAttributes.Bold,
            TextColor = (Color)res["TextPrimary"],
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
        };

        var closeBtn = new Button
        {
            Text = "✕",
            AutomationId = $"close-{key}",
            WidthRequest = 32, HeightRequest = 32, Padding = 0,
            FontSize = 14,
            BackgroundColor = Colors.Transparent,
            TextColor = (Color)res["TextSecondary"],
        };
        closeBtn.Clicked += (_, _) => _windows.Close(entry.Id);

        // Stays null for non-screen windows, which UpdateFrame checks before swapping the icon
        // geometry.
        Path? maximizeIcon = null;
        View rightChrome;
        if (isScreen)
        {
            var (minimizeContainer, _, minimizeBtn) = BuildTitleBarIconButton("minus", $"minimize-{key}", res);
            var (maximizeContainer, maximizePath, maximizeBtn) = BuildTitleBarIconButton(
                entry.Maximized ? "restore" : "maximize", $"maximize-{key}", res);
            maximizeIcon = maximizePath;

            minimizeBtn.Clicked += (_, _) => _windows.Minimize(entry.Id);
            maximizeBtn.Clicked += (_, _) => _windows.ToggleMaximized(entry.Id);

            rightChrome = new HorizontalStackLayout
            {
                Spacing = 2,
                Children = { minimizeContainer, maximizeContainer, closeBtn }
            };
        }
        else
        {
            rightChrome = closeBtn;
        }

        var titleBar = new Grid
        {
            BackgroundColor = (Color)res["Bg2"],
            Padding = new Thickness(18, 12),
            ColumnSpacing = 8,
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        Grid.SetColumn(titleLabel, 0);
        Grid.SetColumn(rightChrome, 1);
        titleBar.Children.Add(titleLabel);
        titleBar.Children.Add(rightChrome);

        var contentHost = new ContentView { Content = entry.Content };

        var content = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
        };
        Grid.SetRow(titleBar, 0);
        Grid.SetRow(contentHost, 1);
        content.Children.Add(titleBar);
        content.Children.Add(contentHost);

        var card = new Border
        {
            AutomationId = $"window-{key}",
            BackgroundColor = (Color)res["Bg1"],
            Stroke = (Color)res["BorderDefault"],
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = 14 },
            Content = content
        };
        // Sets the content row's height to the card height minus the title bar height, for example
        // 600 − 52 = 548. Nothing is set until both have been measured, meaning both heights are
        // above zero.
        card.SizeChanged += (_, _) =>
        {
            if (card.Height > 0 && titleBar.Height > 0)
                contentHost.HeightRequest = card.Height - titleBar.Height;
        };

        if (isScreen)
        {
            ApplyMaximizedStyle(card, entry.Maximized);
        }
        else
        {
            card.HorizontalOptions = LayoutOptions.Center;
            card.VerticalOptions = LayoutOptions.Center;
            card.WidthRequest = 480;
            card.MaximumHeightRequest = 640;
        }

        var scrim = new Grid
        {
            BackgroundColor = (Color)res["ScrimOverlay"],
            InputTransparent = !isTop,
        };
        scrim.Children.Add(card);

        var tap = new TapGestureRecognizer();
        // Taps inside the card's bounds are ignored here because the card has its own recognizer.
        // A tap outside focuses a background window or closes the top one. A null position counts
        // as outside.
        tap.Tapped += (_, e) =>
        {
            var p = e.GetPosition(scrim);
            if (p is not null && card.Bounds.Contains(p.Value)) return;
            // frame.IsTop is read at tap time, and UpdateFrame keeps it current, so the captured
            // frame reflects the latest stacking.
            if (!frame.IsTop) _windows.Focus(entry.Id);
            else _windows.Close(entry.Id);
        };
        scrim.GestureRecognizers.Add(tap);

        var cardTap = new TapGestureRecognizer();
        // Tapping a background window's card brings it forward; tapping the top card does nothing
        // here.
        cardTap.Tapped += (_, _) => { if (!frame.IsTop) _windows.Focus(entry.Id); };
        card.GestureRecognizers.Add(cardTap);

        frame.Scrim = scrim;
        frame.TitleLabel = titleLabel;
        frame.IsTop = isTop;
        // Only screen variants store the card, which keeps maximize margins off centred dialogs.
        frame.Card = isScreen ? card : null;
        frame.MaximizeIcon = maximizeIcon;
        return frame;
    }

    /// <summary>
    /// The icon sits under an empty transparent button in a single grid cell. The icon is
    /// input-transparent so taps reach the button. The path is returned so the caller can later
    /// swap its geometry.
    /// </summary>
    private static (View container, Path icon, Button hit) BuildTitleBarIconButton(string iconName, string automationId, ResourceDictionary res)
    {
        var icon = new Path
        {
            Data = IconPaths.GetGeometry(iconName),
            Stroke = new SolidColorBrush((Color)res["TextSecondary"]),
            StrokeThickness = 1.6,
            Aspect = Stretch.Uniform,
            WidthRequest = 13,
            HeightRequest = 13,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            InputTransparent = true
        };

        var hit = new Button
        {
            AutomationId = automationId,
            Text = string.Empty,
            WidthRequest = 32, HeightRequest = 32, Padding = 0,
            BackgroundColor = Colors.Transparent,
            BorderWidth = 0
        };

        var container = new Grid
        {
            Children = { icon, hit }
        };

        return (container, icon, hit);
    }

    /// <summary>
    /// Builds one chip per entry. Each chip is a label overlaid by a transparent hit button, plus a
    /// separate close button. Chips are recreated on every rebuild, so their handlers always
    /// capture the current ids.
    /// </summary>
    private View BuildTaskbar(IReadOnlyList<WindowEntry<View>> stack)
    {
        var res = Application.Current!.Resources;
        var chips = new HorizontalStackLayout { Spacing = 8 };
        foreach (var w in stack)
        {
            var id = w.Id;
            var key = w.Key ?? w.Id;

            var chipLabel = new Label
            {
                Text = w.Title ?? string.Empty,
                FontSize = 12,
                TextColor = (Color)res["TextSecondary"],
                VerticalOptions = LayoutOptions.Center
            };

            var chipClose = new Button
            {
                Text = "✕",
                AutomationId = $"taskbar-close-{key}",
                FontSize = 9,
                WidthRequest = 20, HeightRequest = 20, Padding = 0,
                BackgroundColor = Colors.Transparent,
                TextColor = (Color)res["TextTertiary"],
            };
            chipClose.Clicked += (_, _) => _windows.Close(id);

            var chipRow = new HorizontalStackLayout { Spacing = 6 };

            var contentStack = new HorizontalStackLayout { Spacing = 6 };
            // Minimized windows get a minus glyph before the title and a chip drawn at 0.6
            // opacity.
            if (w.Minimized)
            {
                contentStack.Children.Add(new Path
                {
                    Data = IconPaths.GetGeometry("minus"),
                    Stroke = new SolidColorBrush((Color)res["TextTertiary"]),
                    StrokeThickness = 1.6,
                    Aspect = Stretch.Uniform,
                    WidthRequest = 10,
                    HeightRequest = 10,
                    VerticalOptions = LayoutOptions.Center,
                    InputTransparent = true
                });
            }
            contentStack.Children.Add(chipLabel);

            var chipBtn = new Button
            {
                AutomationId = $"taskbar-chip-{key}",
                Text = string.Empty,
                BackgroundColor = Colors.Transparent,
                BorderWidth = 0,
            };
            // First calls CloseAbove with this id, then Focus on the same id.
            chipBtn.Clicked += (_, _) => { _windows.CloseAbove(id); _windows.Focus(id); };

            var chipContent = new Grid
            {
                Children = { contentStack, chipBtn }
            };
            chipRow.Children.Add(chipContent);
            chipRow.Children.Add(chipClose);

            var chip = new Border
            {
                Padding = new Thickness(10, 4),
                StrokeShape = new RoundRectangle { CornerRadius = 8 },
                Stroke = (Color)res["BorderSubtle"],
                BackgroundColor = (Color)res["Bg3"],
                Opacity = w.Minimized ? 0.6 : 1.0,
                Content = chipRow
            };
            chips.Children.Add(chip);
        }

        // Anchored to the bottom with a height of 44, matching the margins ApplyMaximizedStyle
        // reserves. The chips scroll horizontally when they overflow.
        return new Border
        {
            VerticalOptions = LayoutOptions.End,
            HeightRequest = 44,
            BackgroundColor = (Color)res["Bg1"],
            Padding = new Thickness(16, 0),
            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Content = chips
            }
        };
    }

    /// <summary>
    /// Holds the controls that UpdateFrame refreshes. Scrim and TitleLabel are assigned in
    /// BuildFrame before it returns. Card and MaximizeIcon stay null for non-screen windows.
    /// </summary>
    private sealed class Frame
    {
        public View Scrim = null!;
        public Label TitleLabel = null!;
        public bool IsTop;
        public Border? Card;
        public Path? MaximizeIcon;
    }
}
