/*
 * Lists sales invoices dated from the first day of the previous month through the end of today.
 * The list is loaded when the host calls PrepareWindow, not in the constructor. The page is its
 * own binding context, so the markup binds to the Invoices collection, and the status text reports
 * how many invoices were loaded.
 */
using System;
using System.Collections.ObjectModel;
using WinRT.Welnovik_AppVtableClasses;
using Welnovik.App.Services;
using Welnovik.Core.Abstractions;
using Welnovik.Core.Enums;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class InvoicesPage : ContentView, IWindowContent
{
    private readonly IInvoiceRepository _invoices;

    public ObservableCollection<Invoice> Invoices { get; } = new();
    public string WindowTitle => "قائمة الفواتير";

    public InvoicesPage(IInvoiceRepository invoices)
    {
        _invoices = invoices;
        InitializeComponent();
        // Binding to the page itself lets the markup reach Invoices directly.
        BindingContext = this;
        StatusText.Text = "اختر فاتورة لعرض تفاصيلها.";
    }

    public void PrepareWindow()
    {
        LoadInvoices();
    }

    private void LoadInvoices()
    {
        // For example, if today is 15 March, the range starts at 1 February 00:00:00. In January,
        // AddMonths gives December of the previous year.
        var from = FirstDayOfMonth(DateTime.Today.AddMonths(-1));
        // Last second of today, so invoices from any time today are included.
        var to = DateTime.Today.AddDays(1).AddSeconds(-1);
        // Clearing first keeps repeated PrepareWindow calls from duplicating rows.
        Invoices.Clear();
        foreach (var item in _invoices.GetInvoices(DocumentType.Sales, from, to)) Invoices.Add(item);
        StatusText.Text = $"تم تحميل {Invoices.Count} فاتورة.";
    }

    private static DateTime FirstDayOfMonth(DateTime value)
    {
        return new DateTime(value.Year, value.Month, 1, 0, 0, 0, DateTimeKind.Local);
    }
}
