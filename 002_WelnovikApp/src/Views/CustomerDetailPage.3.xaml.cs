namespace Welnovik.App.Views {

    public partial class CustomerDetailPage : global::Microsoft.Maui.Controls.ContentView, global::Welnovik.App.Services.IWindowContent {

        private sealed partial class bf {

            /// <summary>
            /// Builds the visual tree for one invoice row each time the list realises an item;
            /// bindings have no source set, so every value comes from the row's BindingContext,
            /// expected to be an InvoiceListRow.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Label invoiceNoLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label issuedAtLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label totalLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Label statusLabel = new global::Microsoft.Maui.Controls.Label();
                global::Microsoft.Maui.Controls.Border statusPill = new global::Microsoft.Maui.Controls.Border();
                global::Microsoft.Maui.Controls.Grid rowGrid = new global::Microsoft.Maui.Controls.Grid();

                rowGrid.Padding = new global::Microsoft.Maui.Thickness(0d, 8d);
                // Only the date column stretches; number, total and status size to content, so a
                // long total narrows the date rather than being clipped.
                rowGrid.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition[]
                {
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto),
                    new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto)
                });
                rowGrid.ColumnSpacing = 10d;

                global::Microsoft.Maui.Controls.Grid.SetColumn(invoiceNoLabel, 0);
                invoiceNoLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.InvoiceNo)));
                invoiceNoLabel.FontFamily = "JetBrainsMono";
                invoiceNoLabel.FontSize = 11d;
                // SetDynamicResource rather than a fixed colour, so a theme switch recolours the
                // label without rebuilding the row; a missing "Success" key leaves the default
                // colour.
                invoiceNoLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Success");
                invoiceNoLabel.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                rowGrid.Children.Add(invoiceNoLabel);

                global::Microsoft.Maui.Controls.Grid.SetColumn(issuedAtLabel, 1);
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
                // The pill's look comes from the "ZwPillSuccess" style resource; every row uses
                // the success style whatever Status holds.
                statusPill.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "ZwPillSuccess");
                statusPill.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;

                statusLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty,
                    new global::Microsoft.Maui.Controls.Binding(nameof(global::Welnovik.Core.Models.InvoiceListRow.Status)));
                statusLabel.FontSize = 10.5d;
                statusLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "Success");
                // The label sits inside the Border, so it is added to the grid through the pill
                // and never directly.
                statusPill.Content = statusLabel;
                rowGrid.Children.Add(statusPill);

                return rowGrid;
            }
        }
    }
}
