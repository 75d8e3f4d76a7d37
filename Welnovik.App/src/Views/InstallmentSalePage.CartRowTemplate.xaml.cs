/*
 * Builds in code the visual for one cart row: a grid whose columns hold the line name, a decrement
 * button, the quantity, an increment button and the gross line total. The labels bind to the row's
 * own binding context, expected to be a CartLine. Both buttons reach up to the nearest
 * InstallmentSaleViewModel for their commands and pass the row item as the parameter.
 */
using System.Runtime.CompilerServices;
using Welnovik.App.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;
using Welnovik.Sync;

namespace Welnovik.App.Views;

public partial class InstallmentSalePage : ContentView, IWindowContent
{
    private sealed partial class CartRowTemplate
    {
        /// <summary>
        /// Each call returns a new grid, so every row gets its own controls and bindings.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Only the first column is star-sized, so the name takes the leftover width and the
            // four Auto columns keep their natural widths at the right.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)),
                ColumnSpacing = 8d,
                Padding = new Thickness(0d, 6d)
            };

            // A single line with tail truncation cuts a long name with an ellipsis instead of
            // pushing the buttons and total off the row.
            var nameLabel = new Label
            {
                FontSize = 12d,
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CartLine.Name)));
            grid.Children.Add(nameLabel);

            var decrementButton = new Button
            {
                Text = "−",
                WidthRequest = 28d,
                HeightRequest = 28d,
                Padding = new Thickness(0d),
                Style = (Style)Application.Current!.Resources["SecondaryButton"]
            };
            Grid.SetColumn(decrementButton, 1);
            // FindAncestorBindingContext takes the command from the first ancestor whose binding
            // context is an InstallmentSaleViewModel, not from the CartLine.
            decrementButton.SetBinding(Button.CommandProperty, new Binding(
                "DecrementLineCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(InstallmentSaleViewModel))));
            // Binding "." passes the whole CartLine so the command knows which line to change.
            decrementButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(decrementButton);

            var quantityLabel = new Label
            {
                FontFamily = "JetBrainsMono",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(quantityLabel, 2);
            // N0 shows no decimals with group separators, e.g. 1234 becomes "1,234" under en-US.
            quantityLabel.SetBinding(Label.TextProperty, new Binding(nameof(CartLine.Quantity), stringFormat: "{0:N0}"));
            grid.Children.Add(quantityLabel);

            var incrementButton = new Button
            {
                Text = "+",
                WidthRequest = 28d,
                HeightRequest = 28d,
                Padding = new Thickness(0d),
                Style = (Style)Application.Current!.Resources["SecondaryButton"]
            };
            Grid.SetColumn(incrementButton, 3);
            incrementButton.SetBinding(Button.CommandProperty, new Binding(
                "IncrementLineCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(InstallmentSaleViewModel))));
            incrementButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(incrementButton);

            var totalLabel = new Label
            {
                FontFamily = "JetBrainsMono",
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(totalLabel, 4);
            // N2 shows two decimals, e.g. 1234.5 becomes "1,234.50" under en-US.
            totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(CartLine.LineTotalGross), stringFormat: "{0:N2}"));
            grid.Children.Add(totalLabel);

            return grid;
        }
    }
}
