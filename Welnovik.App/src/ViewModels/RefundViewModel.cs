using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;
using Welnovik.Data.Entities;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Full-screen modal for a sales return (مرتجع مبيعات). The host page sets
/// <see cref="RequestClose"/> so the modal can be closed with an inline X
/// (the page runs in its own window). The refund is posted to the server.
/// </summary>
public partial class RefundViewModel : ObservableObject
{
    private readonly IInvoicesApi _invoicesApi;
    private readonly IDialogService _dialogs;
    private readonly Welnovik.Data.ITransactionRunner _tx;
    private readonly IAuthService _auth;

    /// <summary>
    /// Host-provided close hook. The modal page (which runs in its own window) registers
    /// this to close its window; when null we fall back to Shell navigation back.
    /// </summary>
    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        if (RequestClose is not null)
        {
            RequestClose();
            return;
        }
        await Shell.Current.GoToAsync("..");
    }

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    [ObservableProperty] private string invoiceNo = "";
    [ObservableProperty] private bool hasInvoice;
    [ObservableProperty] private string reason = "";
    [ObservableProperty] private string? customerName;

    [ObservableProperty] private string refundMethod = "cash";

    /// <summary>Line-level quantity calculator scoped to this invoice.</summary>
    public ObservableCollection<RefundLine> Lines { get; } = new();

    /// <summary>Refund methods offered. If the invoice was paid in several methods (or none
    /// is known), 'mixed' is also available so the refund can be split across methods.</summary>
    public ObservableCollection<string> RefundMethods { get; } = new();

    /// <summary>
    /// Each line is already rounded to 2 places, and the sum is rounded again; one selected line at
    /// 0.333 × 3 = 0.999 gives 1.00.
    /// </summary>
    public decimal TotalRefund => Math.Round(Lines.Where(l => l.IsSelected).Sum(l => l.Refund), 2);

    public RefundViewModel(IInvoicesApi invoicesApi, IDialogService dialogs, Welnovik.Data.ITransactionRunner tx, IAuthService auth)
    {
        _invoicesApi = invoicesApi;
        _dialogs = dialogs;
        _tx = tx;
        _auth = auth;
    }

    [RelayCommand]
    public async Task LookupAsync(string invoiceNo)
    {
        if (string.IsNullOrWhiteSpace(invoiceNo)) { ErrorMessage = "ادخل رقم الفاتورة"; return; }
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var res = await _invoicesApi.ShowAsync(invoiceNo);
            if (res.Ok && res.Data is not null)
            {
                var inv = JsonSerializer.Deserialize<InvoiceApiDetail>(
                    JsonSerializer.Serialize(res.Data), WelnovikJson.Options);
                if (inv is not null)
                {
                    InvoiceNo = inv.InvoiceNo;
                    HasInvoice = true;
                    CustomerName = inv.Customer?.Name;

                    // Populate refund methods: invoice methods + 'mixed' for split.
                    RefundMethods.Clear();
                    // A payment with no method counts as cash, duplicates collapse, and "change"
                    // entries are not refund methods. For example, payments of cash, card and
                    // change give cash and card.
                    var methods = (inv.Payments ?? new())
                        .Select(p => p.Method ?? "cash")
                        .Distinct()
                        .Where(m => m != "change")
                        .ToList();
                    // "mixed" goes first when there are zero or several methods, so cash and card
                    // become mixed, cash, card. The list is therefore never empty.
                    if (methods.Count > 1 || methods.Count == 0)
                        RefundMethods.Add("mixed");
                    foreach (var m in methods)
                        RefundMethods.Add(m);

                    // Default to cash if available, else first method
                    RefundMethod = RefundMethods.Contains("cash") ? "cash" : (RefundMethods.FirstOrDefault() ?? "");

                    Lines.Clear();
                    foreach (var li in inv.Items)
                    {
                        // New lines start unselected with quantity 0, so the total is 0 until the
                        // cashier picks items.
                        var line = new RefundLine
                        {
                            ProductId = li.ProductId,
                            Sku = li.Sku ?? "",
                            Name = li.NameSnapshot ?? "",
                            UnitPrice = li.UnitPrice,
                            OriginalQty = li.Quantity,
                            TaxRate = li.TaxRate
                        };
                        line.PropertyChanged += (_, e) =>
                        {
                            if (e.PropertyName == nameof(RefundLine.Refund))
                                OnPropertyChanged(nameof(TotalRefund));
                        };
                        Lines.Add(line);
                    }
                    // The total is recomputed from Lines but has no change notification of its
                    // own, so it is raised here after the lines are rebuilt.
                    OnPropertyChanged(nameof(TotalRefund));
                    return;
                }
            }

            // A response that is not OK, or that has no data, ends here as a toast. Thrown
            // exceptions go to ErrorMessage instead.
            _dialogs.Toast($"تعذّر العثور على فاتورة {invoiceNo} على السيرفر", Welnovik.App.Services.ToastKind.Warning);
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task SaveAsync()
    {
        if (!HasInvoice) { _dialogs.Toast("ابحث عن الفاتورة أولاً", Welnovik.App.Services.ToastKind.Warning); return; }
        // A line must be both selected and have a quantity above zero to be sent.
        var selected = Lines.Where(l => l.IsSelected && l.Quantity > 0).ToList();
        if (selected.Count == 0) { _dialogs.Toast("حدد صنفاً واحداً على الأقل", Welnovik.App.Services.ToastKind.Warning); return; }

        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var refundPayload = new
            {
                refund_method = RefundMethod,
                reason = string.IsNullOrWhiteSpace(Reason) ? null : Reason,
                lines = selected.Select(l => new { product_id = l.ProductId, quantity = l.Quantity }).ToList()
            };

            // The refund is posted against the invoice number returned by the server lookup, not
            // the text the user typed.
            var res = await _invoicesApi.RefundAsync(InvoiceNo, refundPayload);
            if (res.Ok)
            {
                _dialogs.Toast($"تم تسجيل مرتجع بقيمة {TotalRefund}", Welnovik.App.Services.ToastKind.Success);
                await GoBackAsync();
                return;
            }
            ErrorMessage = res.Error?.Message ?? "فشل تسجيل المرتجع";
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
