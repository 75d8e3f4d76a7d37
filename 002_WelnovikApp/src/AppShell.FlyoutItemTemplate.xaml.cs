using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Welnovik.App;

public partial class AppShell : Shell
{
    private sealed partial class au
    {
        internal object? LoadDataTemplate()
        {
            // Columns are icon (Auto), title (Star, so it takes the leftover width and truncates)
            // and badge (Auto). The 10 padding on each side is what the highlight bar's negative
            // margin cancels.
            var grid1 = new Grid
            {
                ColumnDefinitions={ new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto), },
                ColumnSpacing=10,
                HeightRequest=42,
                Margin=new Thickness(10,1),
                Padding=new Thickness(10,0),
                BackgroundColor=Colors.Transparent,
            };
            // The visual-state setters below find their targets by name, so "ActiveRule" and
            // "RowLabel" must be registered in this scope on this grid.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid1, nameScope);
            // Each row's AutomationId is its Route, so rows can be told apart by route.
            grid1.SetBinding(Element.AutomationIdProperty, new Binding("Route"));
            // The state names must be "Normal" and "Selected", the names the list applies to a row
            // as its selection changes. Any other name would never be applied.
            VisualStateManager.SetVisualStateGroups(grid1, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    Name="CommonStates",
                    States=
                    {
                        new VisualState
                        {
                            Name="Normal",
                            Setters=
                            {
                                new Setter{Property=Grid.BackgroundColorProperty, Value=Colors.Transparent},
                                new Setter{TargetName="ActiveRule", Property=Grid.OpacityProperty, Value=0d},
                                new Setter{TargetName="RowLabel", Property=Label.TextColorProperty, Value=FindResource("TextSecondary")},
                            },
                        },
                        new VisualState
                        {
                            Name="Selected",
                            Setters=
                            {
                                new Setter{Property=Grid.BackgroundColorProperty, Value=FindResource("Bg3")},
                                new Setter{TargetName="ActiveRule", Property=Grid.OpacityProperty, Value=1d},
                                new Setter{TargetName="RowLabel", Property=Label.TextColorProperty, Value=FindResource("TextPrimary")},
                            },
                        },
                    },
                },
            });
            // The -10 left margin pulls the bar past the grid's 10 padding, so it sits flush with
            // the row's left edge. It shares column 0 with the icon, and its 3 width lets it
            // overlap the icon's cell.
            var boxView1 = new BoxView
            {
                Margin=new Thickness(-10,0,0,0),
                HorizontalOptions=LayoutOptions.Start,
                WidthRequest=3,
                Opacity=0,
            };
            // Opacity starts at 0 to match the "Normal" state until a state is applied.
            boxView1.SetValue(BoxView.ColorProperty, FindResource("Brand500"));
            nameScope.RegisterName("ActiveRule", boxView1);
            if (boxView1.StyleId == null)
            {
                boxView1.StyleId = "ActiveRule";
            }
            Grid.SetColumn(boxView1, 0);
            grid1.Children.Add(boxView1);
            var border1 = new Border
            {
                BackgroundColor=Colors.Transparent,
                Stroke=Brush.Transparent,
                WidthRequest=20,
                HeightRequest=20,
            };

            var routePath = new Path
            {
                Aspect=Stretch.Uniform,
                HorizontalOptions=LayoutOptions.Center,
                StrokeLineCap=PenLineCap.Round,
                StrokeLineJoin=PenLineJoin.Round,
                StrokeThickness=1.6,
                VerticalOptions=LayoutOptions.Center,
                WidthRequest=18,
                HeightRequest=18,
            };
            // The icon stroke is set only here, so it does not change with selection.
            routePath.SetValue(Shape.StrokeProperty, FindResource("TextSecondary"));
            // If "RouteIconConverter" is not in the application resources, the cast yields null
            // and the binding runs with no converter.
            routePath.SetBinding(Path.DataProperty, new Binding("Route", converter: FindResource("RouteIconConverter") as IValueConverter));
            border1.Content = routePath;
            Grid.SetColumn(border1, 0);
            grid1.Children.Add(border1);
            var label1 = new Label
            {
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Start,
                FontSize=13,
                LineBreakMode=LineBreakMode.TailTruncation,
            };
            nameScope.RegisterName("RowLabel", label1);
            if (label1.StyleId == null)
            {
                label1.StyleId = "RowLabel";
            }
            label1.SetBinding(Label.TextProperty, new Binding("Title"));
            // This starting colour matches the "Normal" setter, so the label looks the same before
            // any state is applied.
            label1.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));
            Grid.SetColumn(label1, 1);
            grid1.Children.Add(label1);
            // A corner radius of 999 is larger than any half-height this badge reaches, so it
            // always draws as a pill.
            var border2 = new Border
            {
                VerticalOptions=LayoutOptions.Center,
                Padding=new Thickness(7,2),
                StrokeShape=new RoundRectangle { CornerRadius=new CornerRadius(999,999,999,999) },
                Stroke=Brush.Transparent,
            };
            // Shows the badge when "RouteLiveBadgeConverter" returns true for the row's route.
            border2.SetBinding(Border.IsVisibleProperty, new Binding("Route", converter: FindResource("RouteLiveBadgeConverter") as IValueConverter));
            border2.SetValue(VisualElement.BackgroundColorProperty, FindResource("SuccessBg"));

            var horizontalStackLayout1 = new HorizontalStackLayout
            {
                Spacing=4,
            };
            var ellipse1 = new Ellipse
            {
                VerticalOptions=LayoutOptions.Center,
                WidthRequest=5,
                HeightRequest=5,
            };
            ellipse1.SetValue(Shape.FillProperty, FindResource("Brand400"));
            horizontalStackLayout1.Children.Add(ellipse1);
            var label2 = new Label
            {
                Text="حي",
                FontSize=10,
                FontAttributes=FontAttributes.Bold,
                VerticalOptions=LayoutOptions.Center,
            };
            label2.SetValue(Label.TextColorProperty, FindResource("Success"));
            horizontalStackLayout1.Children.Add(label2);
            border2.Content = horizontalStackLayout1;
            Grid.SetColumn(border2, 2);
            grid1.Children.Add(border2);
            return grid1;
        }

        /// <summary>
        /// Returns null when there is no current application or the key is absent. Callers then set
        /// null on the property.
        /// </summary>
        private static object? FindResource(string key) =>
            Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
    }
}
