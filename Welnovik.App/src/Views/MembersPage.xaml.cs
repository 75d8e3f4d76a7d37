/*
 * Shows the member list as window content with a fixed title. The injected view model is both the
 * binding context and the object reloaded on each activation. Rows come from the nested template
 * loader, which builds a five-column grid per row and binds every control to paths on that row's
 * MemberRow. Colours, the pill style and the inverse-boolean converter are read from application
 * resources as each row is built, so those keys must exist there.
 */
namespace Welnovik.App.Views;

using Microsoft.Maui.Controls.Shapes;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

public partial class MembersPage : ContentView, IWindowContent
{
    private readonly MembersViewModel _vm;

    public MembersPage(MembersViewModel vm)
    {
        InitializeComponent();
        // The view model becomes the binding context too.
        BindingContext = _vm = vm;
    }

    public string Title => "المشتركين";
    public event Action? RequestClose;

    /// <summary>
    /// Runs on every activation, so the member list reloads each time the page is shown again, not
    /// only once.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Builds one member row (used by InitializeComponent): photo or initial, name and code, plan
    /// and status, the days-left or sessions counter, group and last visit.
    /// </summary>
    internal sealed class MemberItemTemplateLoader
    {
        public object[] parentValues = Array.Empty<object>();
        public MembersPage root = null!;

        /// <summary>
        /// Returns a new Grid on every call, so no controls are shared between rows.
        /// </summary>
        public object LoadDataTemplate()
        {
            // The two Auto columns take the avatar and status widths first, and the rest is split
            // 1 : 1.2 : 1.2. For example, 340 units left over gives 100 to name and code and 120
            // each to plan and counter.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(1.2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(1.2, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Auto)
                },
                ColumnSpacing = 14,
                Padding = new Thickness(12, 10)
            };

            // Avatar: the photo when the member has one, otherwise the first letter.
            var photo = new Image { Aspect = Aspect.AspectFill, WidthRequest = 38, HeightRequest = 38 };
            photo.SetBinding(Image.SourceProperty, new Binding(nameof(MemberRow.PhotoUrl)));
            photo.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MemberRow.HasPhoto)));
            var initial = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Resource("Brand600")
            };
            initial.SetBinding(Label.TextProperty, new Binding(nameof(MemberRow.Initial)));
            // The converter makes the initial show when HasPhoto is false, so the photo and the
            // initial, stacked in one cell of the avatar grid, take turns.
            initial.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MemberRow.HasPhoto),
                converter: (IValueConverter)Resource("InverseBoolConverter")));
            // A corner radius of 19 is half of the 38 by 38 size, so the avatar is clipped to a
            // circle.
            var avatar = new Border
            {
                WidthRequest = 38,
                HeightRequest = 38,
                StrokeThickness = 0,
                StrokeShape = new RoundRectangle { CornerRadius = 19 },
                BackgroundColor = (Color)Resource("Brand100"),
                VerticalOptions = LayoutOptions.Center,
                Content = new Grid { Children = { photo, initial } }
            };
            grid.Add(avatar, 0);

            var who = new VerticalStackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center };
            who.Add(Text(nameof(MemberRow.Name), 13.5, "TextPrimary", bold: true));
            who.Add(Text(nameof(MemberRow.Code), 11, "TextTertiary", mono: true));
            grid.Add(who, 1);

            var plan = new VerticalStackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center };
            plan.Add(Text(nameof(MemberRow.PlanLabel), 12, "TextSecondary"));
            plan.Add(Text(nameof(MemberRow.GroupOrDash), 11, "TextTertiary"));
            grid.Add(plan, 2);

            var counter = new VerticalStackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center };
            // The days-left text is always shown, while the sessions line below it appears only
            // when HasSessions is true.
            counter.Add(Text(nameof(MemberRow.DaysLeftText), 12, "TextSecondary"));
            var sessions = Text(nameof(MemberRow.SessionsText), 11, "TextTertiary");
            sessions.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MemberRow.HasSessions)));
            counter.Add(sessions);
            grid.Add(counter, 3);

            var state = new VerticalStackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center };
            // The pill uses the ZwPillInfo style for every status. Only its text changes, through
            // StatusLabel.
            var pill = new Border { Style = (Style)Resource("ZwPillInfo"), Padding = new Thickness(8, 2), HorizontalOptions = LayoutOptions.End };
            pill.Content = Text(nameof(MemberRow.StatusLabel), 11, "TextPrimary");
            state.Add(pill);
            state.Add(Text(nameof(MemberRow.LastVisitText), 10.5, "TextTertiary", mono: true));
            grid.Add(state, 4);

            return grid;
        }

        /// <summary>
        /// Creates a tail-truncating label whose Text is bound to path on the row. Size and the
        /// colour key are required, and bold and mono are optional.
        /// </summary>
        private static Label Text(string path, double size, string colorKey, bool bold = false, bool mono = false)
        {
            var label = new Label { FontSize = size, TextColor = (Color)Resource(colorKey), LineBreakMode = LineBreakMode.TailTruncation };
            if (bold) label.FontAttributes = FontAttributes.Bold;
            if (mono) label.FontFamily = "JetBrainsMono";
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Returns null (hidden behind null!) when there is no current application or the key is
        /// absent. Callers cast the result directly, so each key they pass needs a matching
        /// application resource.
        /// </summary>
        private static object Resource(string key) =>
            Application.Current?.Resources.TryGetValue(key, out var value) == true ? value : null!;
    }
}
