/*
 * Builds the row template for the account list: each row is a three-column grid showing an
 * account's Code, NameAr and Balance. Colors come from FindStaticResource, which checks this
 * page's resources before the application's.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class AccountsPage : ContentView, IWindowContent
{
    /// <summary>
    /// The factory runs for each row the list creates, so every row gets its own grid and labels,
    /// bound to that row's Account.
    /// </summary>
    private DataTemplate CreateAccountTemplate() => new(() =>
    {
        var grid = new Grid
        {
            Padding = new Thickness(0, 10),
            ColumnSpacing = 14,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var codeLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontSize = 12,
            WidthRequest = 60
        };
        Grid.SetColumn(codeLabel, 0);
        codeLabel.SetBinding(Label.TextProperty, static (Account account) => account.Code);
        // The color is looked up once, when the row is built. If the key is missing from both
        // dictionaries, building the row throws.
        codeLabel.SetValue(Label.TextColorProperty, FindStaticResource("TextTertiary"));
        grid.Children.Add(codeLabel);

        var nameLabel = new Label
        {
            FontSize = 13
        };
        Grid.SetColumn(nameLabel, 1);
        nameLabel.SetBinding(Label.TextProperty, static (Account account) => account.NameAr);
        grid.Children.Add(nameLabel);

        var balanceLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumn(balanceLabel, 2);
        // N2 gives two decimals with group separators, so 1234.5 shows as 1,234.50 under an en-US
        // culture.
        balanceLabel.SetBinding(Label.TextProperty, static (Account account) => account.Balance, stringFormat: "{0:N2}");
        grid.Children.Add(balanceLabel);

        return grid;
    });

    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Falls back to application-wide resources, checked only when an application instance
        // exists.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
