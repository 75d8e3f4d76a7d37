/*
 * Builds in code the visual for one trial balance row: a four-column grid whose labels bind to a
 * TrialBalanceRow's code, name, period debit and balance text. Each call to LoadDataTemplate
 * creates a new grid. The values come from the binding context that the hosting list sets on the
 * returned grid, not from this class.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Welnovik.Core.Models;
using Welnovik.App.Services;

namespace Welnovik.App.Views
{
    public partial class AccountsPage : ContentView, IWindowContent
    {
        private sealed partial class TrialBalanceRowTemplate
        {
            internal object LoadDataTemplate()
            {
                // The Auto columns size to their labels and the star column takes the remaining
                // width, so the name absorbs extra space while the amounts stay at their natural
                // width.
                var rowGrid = new Grid
                {
                    Padding = new Thickness(0, 8),
                    ColumnSpacing = 12,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };

                // WidthRequest 50 gives codes of different lengths the same width, so the name
                // column starts at the same place in every row.
                var codeLabel = new Label
                {
                    FontFamily = "JetBrainsMono",
                    FontSize = 11,
                    WidthRequest = 50
                };
                Grid.SetColumn(codeLabel, 0);
                codeLabel.SetBinding(Label.TextProperty, new Binding(nameof(TrialBalanceRow.Code)));
                // A dynamic resource is looked up again when the theme's resources change, so the
                // color follows theme switches at runtime.
                codeLabel.SetDynamicResource(Label.TextColorProperty, "TextTertiary");
                rowGrid.Children.Add(codeLabel);

                var nameLabel = new Label
                {
                    FontSize = 12
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(TrialBalanceRow.NameAr)));
                rowGrid.Children.Add(nameLabel);

                var periodDebitLabel = new Label
                {
                    FontFamily = "JetBrainsMono",
                    FontSize = 11
                };
                Grid.SetColumn(periodDebitLabel, 2);
                // The N2 format gives two decimals with group separators, so 1234.5 shows after
                // the fixed prefix as 1,234.50, with separators following the current culture.
                periodDebitLabel.SetBinding(Label.TextProperty, new Binding(nameof(TrialBalanceRow.PeriodDebit), stringFormat: "مدين {0:N2}"));
                periodDebitLabel.SetDynamicResource(Label.TextColorProperty, "TextTertiary");
                rowGrid.Children.Add(periodDebitLabel);

                var balanceLabel = new Label
                {
                    FontFamily = "JetBrainsMono",
                    FontSize = 12,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(balanceLabel, 3);
                // BalanceText is bound as is, with no format applied here.
                balanceLabel.SetBinding(Label.TextProperty, new Binding(nameof(TrialBalanceRow.BalanceText)));
                rowGrid.Children.Add(balanceLabel);

                // Returned as object, matching the Func<object> shape that a DataTemplate
                // constructor accepts.
                return rowGrid;
            }
        }
    }
}
