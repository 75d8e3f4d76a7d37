/*
 * Shows a stored sale invoice as a receipt and drives the receipt printer and cash drawer for it.
 * ApplyQueryAttributes parses a localId Guid from navigation and calls LoadAsync, which reads the
 * invoice, its items and its payments from the local repository into observable state and checks
 * whether the printer is available. PrintAsync then builds a ReceiptDocument from that loaded
 * state plus company settings, the current cashier and the customer, so it relies on LoadAsync
 * having run first. NewSaleAsync leaves through the host's close hook or by routing to the POS
 * page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.Core.Hardware;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Displays a completed sale receipt with print / drawer / new-sale actions.
/// Loaded by passing ?localId=&lt;invoice local id&gt; from the POS page.
/// </summary>
public partial class ReceiptViewModel : ObservableObject, IQueryAttributable
{
    private readonly InvoiceRepository _invoices;
    private readonly IReceiptPrinter _printer;
    private readonly IAuthService _auth;
    private readonly LocalizationManager _l10n;
    private readonly CompanySettingsRepository _settings;
    private readonly CustomerRepository _customers;

    /// <summary>Currency used for formatting receipt amounts.</summary>
    public string Currency => _l10n.Currency;

    /// <summary>
    /// Host-provided close hook. The receipt page (which runs in its own window) registers
    /// this to close its window; when null we fall back to Shell navigation back.
    /// </summary>
    public Action? RequestClose { get; set; }

    /// <summary>
    /// Prefers the host window's hook. Otherwise it navigates to the absolute Shell route "//pos",
    /// which resets to the POS page instead of popping one level back.
    /// </summary>
    private async Task GoBackAsync()
    {
        if (RequestClose is not null)
        {
            RequestClose();
            return;
        }
        await Shell.Current.GoToAsync("//pos");
    }

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? statusMessage;
    [ObservableProperty] private bool printerAvailable;

    [ObservableProperty] private Invoice? invoice;
    public ObservableCollection<InvoiceItem> Items { get; } = new();
    public ObservableCollection<InvoicePayment> Payments { get; } = new();

    public ReceiptViewModel(InvoiceRepository invoices, IReceiptPrinter printer, IAuthService auth, LocalizationManager l10n,
        CompanySettingsRepository settings, CustomerRepository customers)
    {
        _invoices = invoices;
        _printer = printer;
        _auth = auth;
        _l10n = l10n;
        _settings = settings;
        _customers = customers;
    }

    /// <summary>
    /// This is async void because IQueryAttributable is synchronous, so LoadAsync's exceptions are
    /// caught here and turned into a status message. A missing or unparsable localId does nothing,
    /// leaving the page empty.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("localId", out var val) && Guid.TryParse(val?.ToString(), out var localId))
        {
            try
            {
                await LoadAsync(localId);
            }
            catch (Exception ex)
            {
                StatusMessage = $"فشل تحميل الفاتورة: {ex.Message}";
            }
        }
    }

    [RelayCommand]
    public async Task LoadAsync(Guid localId)
    {
        // LoadAsync has no busy guard and no catch, so exceptions reach the caller while finally
        // still clears IsBusy.
        IsBusy = true;
        try
        {
            Invoice = await _invoices.GetAsync(localId);
            // When the invoice is missing, Items, Payments and PrinterAvailable keep whatever
            // values they held before.
            if (Invoice is null) { StatusMessage = "الفاتورة غير موجودة"; return; }

            var items = await _invoices.GetItemsAsync(localId);
            var payments = await _invoices.GetPaymentsAsync(localId);
            // The collections are cleared and refilled in place so bound views keep the same
            // instances.
            Items.Clear(); foreach (var i in items) Items.Add(i);
            Payments.Clear(); foreach (var p in payments) Payments.Add(p);

            // Printer availability is queried on every load, and a failure here also propagates
            // out of LoadAsync.
            PrinterAvailable = await _printer.IsAvailableAsync();
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task PrintAsync()
    {
        // Does nothing until an invoice has been loaded.
        if (Invoice is null) return;
        IsBusy = true;
        try
        {
            // The receipt is built from the loaded Items collection, and the e-invoice UUID is
            // used as the QR payload. The shop's name and contact lines come from the company
            // settings; the customer from the invoice's customer (server id).
            var company = await _settings.GetAsync();
            // The customer is looked up by server id only when the invoice has one; otherwise
            // CustomerName stays null.
            var customer = Invoice.CustomerId is long cid ? await _customers.GetByServerIdAsync(cid) : null;
            // Missing company settings give an empty header and null contact lines. Currency then
            // falls back to the localization currency.
            var doc = new ReceiptDocument
            {
                Header = company?.NameAr ?? "",
                CompanyAddress = company?.Address,
                CompanyPhone = company?.Phone,
                CompanyTaxNo = company?.TaxNo,
                Currency = company?.Currency ?? Currency,
                InvoiceNo = Invoice.InvoiceNo,
                IssuedAt = Invoice.IssuedAt,
                CashierName = _auth.CurrentUser?.FullName,
                CustomerName = customer?.Name,
                Subtotal = Invoice.Subtotal,
                TaxTotal = Invoice.TaxTotal,
                GrandTotal = Invoice.GrandTotal,
                Paid = Invoice.PaidAmount,
                Change = Invoice.ChangeAmount,
                PaymentMethod = Invoice.PaymentMethod,
                QrPayload = Invoice.EInvoiceUuid,
                Footer = company?.Email,
                Lines = Items.Select(i => new ReceiptLine
                {
                    Name = i.NameSnapshot,
                    Quantity = i.Quantity,
                    UnitPrice = i.UnitPrice,
                    LineTotal = i.LineTotal
                }).ToList()
            };
            // Any settings, customer or printer exception lands in the catch and becomes a status
            // message rather than being rethrown.
            await _printer.PrintAsync(doc);
            StatusMessage = "تمت الطباعة";
        }
        catch (Exception ex)
        {
            StatusMessage = $"فشلت الطباعة: {ex.Message}";
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task OpenDrawerAsync()
    {
        // Unlike PrintAsync, this leaves IsBusy untouched and needs no loaded invoice. Failures
        // are reported only through StatusMessage.
        try
        {
            await _printer.OpenDrawerAsync();
            StatusMessage = "تم فتح الدرج";
        }
        catch (Exception ex)
        {
            StatusMessage = $"فشل فتح الدرج: {ex.Message}";
        }
    }

    [RelayCommand]
    public async Task NewSaleAsync()
        => await GoBackAsync();
}
