/*
 * Builds the row template for an instalment schedule list as three columns: period number, due
 * date and amount, each taken from an InstallmentScheduleRow. The period label's colour comes from
 * FindResource, which checks the page's own resources before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class InstallmentSalePage : ContentView, IWindowContent
{
    /// <summary>
    /// A null binding context gives null, and a binding context of any other type throws
    /// InvalidCastException.
    /// </summary>
    InstallmentSaleViewModel Vm => (InstallmentSaleViewModel)this.BindingContext;

    /// <summary>
    /// The factory runs once per realized row, so every row gets its own grid and labels.
    /// </summary>
    DataTemplate ScheduleRowTemplate() => new(() =>
    {
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
            Padding = new Thickness(0, 4),
        };

        var period = new Label { FontSize = 11 };
        Grid.SetColumn(period, 0);
        // PeriodIndex counts from 0, so the first instalment shows as "#1"; the row is an immutable
        // record, so its number is set once per binding context.
        period.BindingContextChanged += (_, _) =>
            period.Text = period.BindingContext is InstallmentScheduleRow r ? $"#{r.PeriodIndex + 1}" : "";
        // Resolved once when the row is built; a missing key passes null.
        period.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));
        grid.Children.Add(period);

        var dueDate = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.Center };
        Grid.SetColumn(dueDate, 1);
        dueDate.SetBinding(Label.TextProperty, new Binding(nameof(InstallmentScheduleRow.DueDate), stringFormat: "{0:dd/MM/yyyy}"));
        grid.Children.Add(dueDate);

        var amount = new Label { FontFamily = "JetBrainsMono", FontSize = 12, FontAttributes = FontAttributes.Bold };
        Grid.SetColumn(amount, 2);
        // N2 adds group separators and two decimals, so 1234.5 shows as 1,234.50 under en-US.
        amount.SetBinding(Label.TextProperty, new Binding(nameof(InstallmentScheduleRow.Amount), stringFormat: "{0:N2}"));
        grid.Children.Add(amount);

        return grid;
    });

    object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Comparing with true treats a null Application.Current as not found.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value;
        return null;
    }
}
