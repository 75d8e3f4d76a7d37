/*
 * Dashboard window page that binds a dashboard view model, reloads it on each activation and
 * builds three kinds of list row in code: recent invoices, low-stock alerts and top products. The
 * invoice and product rows get their colours and pill style through dynamic resource references.
 * The low-stock row reuses the shared template, whose lookup copies resource values once, when
 * each row is built.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class DashboardPage : ContentView, IWindowContent
{
    private readonly DashboardViewModel _vm;

    public DashboardPage(DashboardViewModel vm)
    {
        InitializeComponent();
        // Same instance is kept so activation reloads the bound model.
        BindingContext = _vm = vm;
    }

    public string Title => "لوحة التحكم";

    public event Action? RequestClose;

    /// <summary>
    /// Runs on every activation, so dashboard data reloads each time the window is shown, not just
    /// once.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>Recent-invoice row (InvoiceListRow): number, time, total and status pill.</summary>
    private object CreateRecentInvoiceItem()
    {
        // Only the time column is Star, so the number, total and pill keep their content width and
        // the time label takes the leftover space.
        var grid = new Grid
        {
            Padding = new Thickness(0, 8),
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var noLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 11, VerticalOptions = LayoutOptions.Center };
        noLabel.SetBinding(Label.TextProperty, new Binding(nameof(InvoiceListRow.InvoiceNo)));
        // A dynamic resource reference follows later changes to the Success resource, and leaves
        // the colour unset instead of failing when the key is missing.
        noLabel.SetDynamicResource(Label.TextColorProperty, "Success");
        // Grid.Add takes the column and then the row, so every element here sits in row 0 of a
        // one-row grid.
        grid.Add(noLabel, 0, 0);

        var timeLabel = new Label { FontSize = 11, VerticalOptions = LayoutOptions.Center };
        // Shows day/month and 24-hour time with no year; the format applies only if IssuedAt holds
        // a date value, and a string would show unchanged.
        timeLabel.SetBinding(Label.TextProperty, new Binding(nameof(InvoiceListRow.IssuedAt), stringFormat: "{0:dd/MM HH:mm}"));
        timeLabel.SetDynamicResource(Label.TextColorProperty, "TextTertiary");
        grid.Add(timeLabel, 1, 0);

        var totalLabel = new Label { FontFamily = "JetBrainsMono", FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(InvoiceListRow.GrandTotal), stringFormat: "{0:N2}"));
        grid.Add(totalLabel, 2, 0);

        var pill = new Border { VerticalOptions = LayoutOptions.Center };
        // No trigger changes this style, so every status shows with the success pill colours
        // whatever StatusLabel says.
        pill.SetDynamicResource(VisualElement.StyleProperty, "ZwPillSuccess");
        var statusLabel = new Label { FontSize = 10.5 };
        statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(InvoiceListRow.StatusLabel)));
        statusLabel.SetDynamicResource(Label.TextColorProperty, "Success");
        pill.Content = statusLabel;
        grid.Add(pill, 3, 0);

        return grid;
    }

    /// <summary>
    /// CreateContent runs the template factory once, so each call returns a new low-stock row
    /// rather than a shared one.
    /// </summary>
    private object CreateLowStockItem() => CreateLowStockAlertTemplate().CreateContent();

    /// <summary>Top-product row (DashboardTopProduct): name and SKU, units sold, sales value.</summary>
    private object CreateTopProductItem()
    {
        // The Star first column holds name and SKU, so long names take the free width while
        // quantity and total stay at their content size.
        var grid = new Grid
        {
            Padding = new Thickness(0, 8),
            ColumnSpacing = 10,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var details = new VerticalStackLayout { Spacing = 2 };
        var nameLabel = new Label { FontSize = 13 };
        nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(DashboardTopProduct.NameAr)));
        details.Children.Add(nameLabel);
        var skuLabel = new Label { FontSize = 11, FontFamily = "JetBrainsMono" };
        skuLabel.SetBinding(Label.TextProperty, new Binding(nameof(DashboardTopProduct.Sku)));
        skuLabel.SetDynamicResource(Label.TextColorProperty, "TextTertiary");
        details.Children.Add(skuLabel);
        grid.Add(details, 0, 0);

        var qtyLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 12, VerticalOptions = LayoutOptions.Center };
        // N0 rounds to a whole number with group separators after a multiplication sign, so 1234
        // shows as "× 1,234" in a culture that uses commas.
        qtyLabel.SetBinding(Label.TextProperty, new Binding(nameof(DashboardTopProduct.Quantity), stringFormat: "× {0:N0}"));
        qtyLabel.SetDynamicResource(Label.TextColorProperty, "TextTertiary");
        grid.Add(qtyLabel, 1, 0);

        var totalLabel = new Label { FontFamily = "JetBrainsMono", FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(DashboardTopProduct.Total), stringFormat: "{0:N2}"));
        grid.Add(totalLabel, 2, 0);

        return grid;
    }
}
