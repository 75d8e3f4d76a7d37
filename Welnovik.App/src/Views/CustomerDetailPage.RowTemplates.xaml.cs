/*
 * Builds, in code, the visual trees for two row templates of the customer detail page: one for
 * invoice list rows and one for statement lines. Each LoadDataTemplate call creates a new Grid of
 * labels. The label texts are bound by property name to whatever BindingContext the row receives,
 * so one template serves every item. Colors and the pill style are looked up as dynamic resources,
 * so if those resource entries are replaced, rows already on screen pick up the new values.
 */
namespace Welnovik.App.Views {

    public partial class CustomerDetailPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent {

        private sealed partial class InvoiceRowTemplate {

            internal CustomerDetailPage root;

            /// <summary>
            /// Returns a new, independent control tree on every call, so no control is shared
            /// between two rows. All controls are created first and configured afterwards.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Label invoiceNoLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label issuedAtLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label totalLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label statusLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Border statusPill = new global::Microsoft.Maui.Controls.Border();
                // Declared last, but this Grid is the root that is returned; every other control
                // ends up inside it.
                global::Microsoft.Maui.Controls.Grid rowGrid = new global::Microsoft.Maui.Controls.Grid();

                // Thickness(0, 8) means no horizontal padding and 8 units above and below, which
                // spaces the rows vertically.
                rowGrid.Padding = new global::Microsoft.Maui.Thickness(0d, 8d);
                // The Star column (issued date) takes whatever width is left after the three Auto
                // columns have sized to their content. This pushes the total and the status pill
                // to the right edge.
                rowGrid.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition[]
                {
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto)
                });
                // With four columns this adds three gaps, 30 units in all, between the cells.
                rowGrid.ColumnSpacing = 10d;

                global::Microsoft.Maui.Controls.Grid.SetColumn(invoiceNoLabel, 0);
                // The path is resolved at runtime against the row's BindingContext. nameof only
                // keeps the string in step with the property name. If the context lacks that
                // property, the binding fails quietly and the label keeps its default empty text.
                invoiceNoLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.InvoiceNo)));
                invoiceNoLabel.FontFamily = "JetBrainsMono";
                invoiceNoLabel.FontSize = 11d;
                // The resource key "Success" is resolved through the element's resource lookup. If
                // no entry with that key exists, TextColor keeps its default.
                invoiceNoLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Success");
                invoiceNoLabel.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                rowGrid.Children.Add(invoiceNoLabel);

                global::Microsoft.Maui.Controls.Grid.SetColumn(issuedAtLabel, 1);
                // The custom format shows day/month and 24-hour time without a year. In .NET the
                // "/" is replaced by the current culture's date separator, so output can vary by
                // culture.
                issuedAtLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.IssuedAt), stringFormat: "{0:dd/MM HH:mm}"));
                issuedAtLabel.FontSize = 11d;
                issuedAtLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "TextTertiary");
                issuedAtLabel.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                rowGrid.Children.Add(issuedAtLabel);

                global::Microsoft.Maui.Controls.Grid.SetColumn(totalLabel, 2);
                totalLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.GrandTotal), stringFormat: "{0:N2}"));
                totalLabel.FontFamily = "JetBrainsMono";
                totalLabel.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
                totalLabel.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                rowGrid.Children.Add(totalLabel);

                global::Microsoft.Maui.Controls.Grid.SetColumn(statusPill, 3);
                // The pill's Style and the label colour below are fixed resource keys rather than
                // values derived from Status, so every row's pill has the same look whatever its
                // status text.
                statusPill.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "ZwPillSuccess");
                statusPill.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;

                statusLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.Status)));
                statusLabel.FontSize = 10.5d;
                statusLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Success");
                // The Border holds the label as its only content; only the Border itself is placed
                // in the grid's column 3.
                statusPill.Content = statusLabel;
                rowGrid.Children.Add(statusPill);

                return rowGrid;
            }
        }

        private sealed partial class StatementEntryTemplate {

            internal CustomerDetailPage root;

            /// <summary>
            /// Builds one statement line: date, description, debit, credit and the running
            /// balance; every value comes from the row's BindingContext, a StatementEntry.
            /// </summary>
            internal object LoadDataTemplate() {
                // Five columns: date, description (Star, so it absorbs the spare width), then
                // debit, credit and balance as Auto columns.
                global::Microsoft.Maui.Controls.Grid rowGrid = new global::Microsoft.Maui.Controls.Grid();
                rowGrid.Padding = new global::Microsoft.Maui.Thickness(0d, 8d);
                rowGrid.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition[]
                {
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto)
                });
                rowGrid.ColumnSpacing = 10d;

                global::Microsoft.Maui.Controls.Label dateLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(dateLabel, 0);
                dateLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.StatementEntry.DateText)));
                dateLabel.FontFamily = "JetBrainsMono";
                dateLabel.FontSize = 10.5d;
                dateLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "TextTertiary");
                // Each row is its own Grid, so Auto columns would otherwise size to each row's own
                // content. The fixed width requests keep the date and amount columns aligned from
                // row to row, as long as the text fits.
                dateLabel.WidthRequest = 72d;
                rowGrid.Children.Add(dateLabel);

                global::Microsoft.Maui.Controls.Label descriptionLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.StatementEntry.Description)));
                descriptionLabel.FontSize = 12d;
                // A long description is cut with a trailing ellipsis instead of wrapping, so every
                // statement row stays one line tall.
                descriptionLabel.LineBreakMode = global::Microsoft.Maui.LineBreakMode.TailTruncation;
                rowGrid.Children.Add(descriptionLabel);

                global::Microsoft.Maui.Controls.Label debitLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(debitLabel, 2);
                debitLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.StatementEntry.Debit), stringFormat: "{0:N2}"));
                debitLabel.FontFamily = "JetBrainsMono";
                debitLabel.FontSize = 11d;
                // Debit is coloured from the "Danger" resource and credit from "Success", so the
                // two amount columns can be told apart by colour as well as position.
                debitLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Danger");
                debitLabel.WidthRequest = 70d;
                rowGrid.Children.Add(debitLabel);

                global::Microsoft.Maui.Controls.Label creditLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(creditLabel, 3);
                creditLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.StatementEntry.Credit), stringFormat: "{0:N2}"));
                creditLabel.FontFamily = "JetBrainsMono";
                creditLabel.FontSize = 11d;
                creditLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Success");
                creditLabel.WidthRequest = 70d;
                rowGrid.Children.Add(creditLabel);

                global::Microsoft.Maui.Controls.Label balanceLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Grid.SetColumn(balanceLabel, 4);
                balanceLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.StatementEntry.BalanceAfter), stringFormat: "{0:N2}"));
                balanceLabel.FontFamily = "JetBrainsMono";
                balanceLabel.FontSize = 12d;
                balanceLabel.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
                // The balance column is the widest (80 versus 70) and uses bold text at 12 instead
                // of 11, which sets the running balance apart from the two movement columns.
                balanceLabel.WidthRequest = 80d;
                rowGrid.Children.Add(balanceLabel);

                // Returned as object, like the invoice template, carrying no reference to the page
                // or to the row's data beyond the bindings.
                return rowGrid;
            }
        }
    }
}
