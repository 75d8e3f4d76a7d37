/*
 * Builds in code the visual tree for one flyout row: a three-column grid with an accent bar and
 * route icon in the first column, the bound title in the second and a conditional badge in the
 * third. Each row gets its own name scope, so the visual state setters can reach the accent bar
 * and the title label by name when the row moves between Normal and Selected. Colors and
 * converters come from application resources through FindResource, which yields null for a missing
 * key instead of throwing. All bindings read Route and Title from the row's binding context.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Welnovik.App;

public partial class AppShell : Shell
{
    private sealed partial class FlyoutItemTemplate
    {
        /// <summary>
        /// Each call builds and returns a new grid with nothing cached, so every row owns separate
        /// elements and its own name scope.
        /// </summary>
        internal object? LoadDataTemplate()
        {
            var rowGrid = new Grid
            {
                ColumnDefinitions={ new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto), },
                ColumnSpacing=10,
                HeightRequest=42,
                Margin=new Thickness(10,1),
                Padding=new Thickness(10,0),
                BackgroundColor=Colors.Transparent,
            };
            // Setters with a TargetName look names up in this scope. Without the scope attached to
            // the grid, the ActiveRule and RowLabel targets could not be found.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(rowGrid, nameScope);
            // The AutomationId follows the item's Route, so rows with different routes get
            // different ids.
            rowGrid.SetBinding(Element.AutomationIdProperty, new Binding("Route"));
            VisualStateManager.SetVisualStateGroups(rowGrid, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    // Visual states are matched by their names, so renaming Normal or Selected
                    // would leave these setters unused.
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
            // The accent bar is 3 units wide. Its -10 left margin cancels the grid's 10-unit left
            // padding, which puts the bar at the row's edge. It starts hidden at opacity 0, and
            // only the Selected state raises it to 1.
            var activeRule = new BoxView
            {
                Margin=new Thickness(-10,0,0,0),
                HorizontalOptions=LayoutOptions.Start,
                WidthRequest=3,
                Opacity=0,
            };
            activeRule.SetValue(BoxView.ColorProperty, FindResource("Brand500"));
            // The bar is registered under the name the state setters target. StyleId gets the same
            // name only when it is still null.
            nameScope.RegisterName("ActiveRule", activeRule);
            if (activeRule.StyleId == null)
            {
                activeRule.StyleId = "ActiveRule";
            }
            // The bar shares column 0 with the icon frame. Because it is added first, it is drawn
            // beneath the icon.
            Grid.SetColumn(activeRule, 0);
            rowGrid.Children.Add(activeRule);
            var iconFrame = new Border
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
            // No visual state changes the stroke, so the icon keeps the secondary color even when
            // the row is selected.
            routePath.SetValue(Shape.StrokeProperty, FindResource("TextSecondary"));
            // The icon geometry comes from converting Route with RouteIconConverter. If that
            // resource is missing or is not an IValueConverter, the cast yields null and the
            // binding has no converter.
            routePath.SetBinding(Path.DataProperty, new Binding("Route", converter: FindResource("RouteIconConverter") as IValueConverter));
            iconFrame.Content = routePath;
            Grid.SetColumn(iconFrame, 0);
            rowGrid.Children.Add(iconFrame);
            var titleLabel = new Label
            {
                VerticalOptions=LayoutOptions.Center,
                HorizontalOptions=LayoutOptions.Start,
                FontSize=13,
                LineBreakMode=LineBreakMode.TailTruncation,
            };
            nameScope.RegisterName("RowLabel", titleLabel);
            if (titleLabel.StyleId == null)
            {
                titleLabel.StyleId = "RowLabel";
            }
            // Tail truncation keeps a long title on one line inside the Star column.
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            // This starting color matches the Normal state. Selected switches it to TextPrimary
            // through the RowLabel name.
            titleLabel.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));
            Grid.SetColumn(titleLabel, 1);
            rowGrid.Children.Add(titleLabel);
            // A corner radius of 999 on every corner is larger than half the badge's height, which
            // gives the badge fully rounded pill ends.
            var liveBadge = new Border
            {
                VerticalOptions=LayoutOptions.Center,
                Padding=new Thickness(7,2),
                StrokeShape=new RoundRectangle { CornerRadius=new CornerRadius(999,999,999,999) },
                Stroke=Brush.Transparent,
            };
            // Whether the badge shows depends on RouteLiveBadgeConverter turning Route into a
            // visibility value.
            liveBadge.SetBinding(Border.IsVisibleProperty, new Binding("Route", converter: FindResource("RouteLiveBadgeConverter") as IValueConverter));
            liveBadge.SetValue(VisualElement.BackgroundColorProperty, FindResource("SuccessBg"));

            var liveBadgeContent = new HorizontalStackLayout
            {
                Spacing=4,
            };
            var liveDot = new Ellipse
            {
                VerticalOptions=LayoutOptions.Center,
                WidthRequest=5,
                HeightRequest=5,
            };
            liveDot.SetValue(Shape.FillProperty, FindResource("Brand400"));
            liveBadgeContent.Children.Add(liveDot);
            var liveLabel = new Label
            {
                Text="حي",
                FontSize=10,
                FontAttributes=FontAttributes.Bold,
                VerticalOptions=LayoutOptions.Center,
            };
            liveLabel.SetValue(Label.TextColorProperty, FindResource("Success"));
            liveBadgeContent.Children.Add(liveLabel);
            liveBadge.Content = liveBadgeContent;
            // Column 2 is Auto-sized, so the badge's width decides how wide that column is.
            Grid.SetColumn(liveBadge, 2);
            rowGrid.Children.Add(liveBadge);
            return rowGrid;
        }

        /// <summary>
        /// Looks only in application-level resources. It returns null when there is no current
        /// Application or the key is absent.
        /// </summary>
        private static object? FindResource(string key) =>
            Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
    }
}
