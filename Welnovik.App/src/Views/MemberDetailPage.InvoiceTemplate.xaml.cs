/*
 * Builds each member invoice row in code: the static template calls CreateInvoiceRow for every
 * displayed item, and each row binds five grid cells to that item's MemberInvoice properties,
 * tinting the status green when paid.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class MemberDetailPage : ContentView, IWindowContent
{
    /// <summary>
    /// Static, so all page instances share one template, while the factory still builds fresh
    /// controls for each row.
    /// </summary>
    private static readonly DataTemplate InvoiceItemTemplate = new DataTemplate(CreateInvoiceRow);

    private static View CreateInvoiceRow()
    {
        // The star column takes the leftover width; the four Auto columns size to their content.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 8
        };

        var invoiceNoLabel = new Label();
        invoiceNoLabel.SetBinding(Label.TextProperty, static (MemberInvoice invoice) => invoice.InvoiceNo);
        grid.Add(invoiceNoLabel, 0, 0);

        var issuedLabel = new Label();
        issuedLabel.SetBinding(Label.TextProperty, static (MemberInvoice invoice) => invoice.IssuedText);
        grid.Add(issuedLabel, 1, 0);

        var totalLabel = new Label();
        totalLabel.SetBinding(Label.TextProperty, static (MemberInvoice invoice) => invoice.GrandTotal);
        grid.Add(totalLabel, 2, 0);

        // Disabled so the box only mirrors IsPaid and cannot be toggled from the list.
        var paidCheckBox = new CheckBox { IsEnabled = false };
        paidCheckBox.SetBinding(CheckBox.IsCheckedProperty, static (MemberInvoice invoice) => invoice.IsPaid);
        grid.Add(paidCheckBox, 3, 0);

        var statusLabel = new Label();
        statusLabel.SetBinding(Label.TextProperty, static (MemberInvoice invoice) => invoice.Status);
        // Applies green only while IsPaid is true; otherwise the default text color returns.
        statusLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = Binding.Create(static (MemberInvoice invoice) => invoice.IsPaid),
            Value = true,
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = Colors.Green }
            }
        });
        grid.Add(statusLabel, 4, 0);

        return grid;
    }
}
