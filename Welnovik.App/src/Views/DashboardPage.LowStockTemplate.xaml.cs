/*
 * Builds the dashboard's row template for low-stock alerts: each row shows an item's name and SKU
 * in a stretching left column and its quantity in a warning-styled pill on the right. Colors and
 * the pill style are looked up by key through FindResource, page resources before application
 * resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class DashboardPage : ContentView, IWindowContent
{
    private DataTemplate CreateLowStockAlertTemplate()
    {
        // The factory lambda runs each time a row's content is created, so every row gets its own
        // controls, and the bindings resolve against that row's LowStockAlert.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Padding = new Thickness(0, 8),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var details = new VerticalStackLayout { Spacing = 2 };
            Grid.SetColumn(details, 0);

            var nameLabel = new Label { FontSize = 13 };
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(LowStockAlert.NameAr)));
            details.Children.Add(nameLabel);

            var skuLabel = new Label
            {
                FontSize = 11,
                FontFamily = "JetBrainsMono"
            };
            skuLabel.SetBinding(Label.TextProperty, new Binding(nameof(LowStockAlert.Sku)));
            skuLabel.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));
            details.Children.Add(skuLabel);

            grid.Children.Add(details);

            var pill = new Border();
            Grid.SetColumn(pill, 1);
            pill.SetValue(VisualElement.StyleProperty, FindResource("ZwPillWarning"));

            var quantityLabel = new Label
            {
                FontFamily = "JetBrainsMono",
                FontSize = 11
            };
            // N0 adds group separators and drops decimals, so 1234 shows as 1,234 under an en-US
            // culture.
            quantityLabel.SetBinding(Label.TextProperty, new Binding(nameof(LowStockAlert.Quantity), stringFormat: "{0:N0}"));
            quantityLabel.SetValue(Label.TextColorProperty, FindResource("Warning"));
            pill.Content = quantityLabel;

            grid.Children.Add(pill);
            return grid;
        });
    }

    private object FindResource(string key)
    {
        // Page-level entries shadow application-wide ones with the same key; if neither has the
        // key, null comes back and the caller sets the property to null.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
