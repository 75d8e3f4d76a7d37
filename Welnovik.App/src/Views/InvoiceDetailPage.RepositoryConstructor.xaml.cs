/*
 * Shows an invoice detail view that keeps the invoice, item, product and report dependencies
 * passed to its constructor, and puts the current currency symbol in its status text.
 */
using Welnovik.App.Services;
using Welnovik.Core.Abstractions;
using Welnovik.Core.Enums;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class InvoiceDetailPage : ContentView, IWindowContent
{
    private readonly IInvoiceRepository _invoices;
    private readonly IInvoiceItemRepository _items;
    private readonly IProductRepository _products;
    private readonly IReportService _reports;

    public string WindowTitle => "تفاصيل الفاتورة";

    public InvoiceDetailPage(IInvoiceRepository invoices, IInvoiceItemRepository items, IProductRepository products, IReportService reports)
    {
        _invoices = invoices; _items = items; _products = products; _reports = reports;
        // Must run before StatusText is touched, because that named element only exists once the
        // markup has been loaded.
        InitializeComponent();
        StatusText.Text = $"العملة: {CurrencySettings.Current.Symbol}";
    }

    public void PrepareWindow()
    {
    }
}
