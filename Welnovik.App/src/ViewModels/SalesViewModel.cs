/*
 * Lists invoices for the sales screen and keeps the summary tiles in step with the rows shown.
 * LoadAsync asks the invoices API for the first 50 rows matching the status filter and search
 * text, converts each one to an InvoiceListRow and fills Invoices. If the call throws, it falls
 * back to today's locally stored sales for the user's branch and sets IsOffline. Every change to
 * Invoices runs RecomputeTiles, so the tiles reflect whatever the collection holds. OpenInvoice
 * picks a detail page or a refund modal from the row's ids and the offline flag.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class SalesViewModel : ObservableObject
{
    private readonly IInvoicesApi       _api;
    private readonly InvoiceRepository  _invoices;
    private readonly IAuthService       _auth;

    public ObservableCollection<InvoiceListRow> Invoices { get; } = new();

    [ObservableProperty] private bool   isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private string searchText = "";
    [ObservableProperty] private string? filterStatus;
    [ObservableProperty] private bool   isOffline;

    // أرقام الشريط العلوي — محسوبة من الصفوف التي تُعرض فعلاً (لا أرقام ثابتة)
    [ObservableProperty] private string totalText    = "0.00";
    [ObservableProperty] private string totalSubText = "0 فاتورة";
    [ObservableProperty] private string pendingText  = "0";
    [ObservableProperty] private string overdueText  = "0";
    [ObservableProperty] private string refundsText  = "0";

    public SalesViewModel(IInvoicesApi api, InvoiceRepository invoices, IAuthService auth)
    {
        _api = api; _invoices = invoices; _auth = auth;
        // Subscribing here means each Clear and each Add recomputes every tile, so loading n rows
        // recomputes n+1 times.
        Invoices.CollectionChanged += (_, _) => RecomputeTiles();
    }

    private void RecomputeTiles()
    {
        // Formatted with the current culture's N2 pattern, so rows of 100 and 25.5 show a total of
        // 125.50.
        TotalText    = Invoices.Sum(i => i.GrandTotal).ToString("N2");
        TotalSubText = $"{Invoices.Count} فاتورة";
        // Both "partial" and "pending" count as pending, so statuses partial, pending and overdue
        // give PendingText "2" and OverdueText "1".
        PendingText  = Invoices.Count(i => i.Status is "partial" or "pending").ToString();
        OverdueText  = Invoices.Count(i => i.Status == "overdue").ToString();
        RefundsText  = Invoices.Count(i => i.Status == "refunded").ToString();
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // A call made while a load is already running returns at once without touching the list.
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null; IsOffline = false;
        try
        {
            var res = await _api.ListAsync(null, null, string.IsNullOrEmpty(FilterStatus) ? null : FilterStatus,
                null, null,
                string.IsNullOrWhiteSpace(SearchText) ? null : SearchText,
                1, 50);
            // An unsuccessful response keeps the previous rows and shows the server's message, or
            // a generic one when none is given.
            if (!res.Ok) { ErrorMessage = res.Error?.Message ?? "تعذّر تحميل المبيعات"; return; }

            Invoices.Clear();
            foreach (var raw in res.Data ?? Enumerable.Empty<object>())
            {
                // كائن إلى نص ثم نص إلى DTO (لا تحويل مباشر من الكائن).
                var row = System.Text.Json.JsonSerializer.Deserialize<InvoiceListRow>(System.Text.Json.JsonSerializer.Serialize(raw), WelnovikJson.Options);
                if (row is not null) Invoices.Add(row);
            }
        }
        catch
        {
            // Fallback to local SQLite today sales
            await LoadFromLocalAsync();
        }
        finally { IsBusy = false; }
    }

    private async Task LoadFromLocalAsync()
    {
        IsOffline = true;
        // Uses branch 1 when no user is signed in.
        var branch = _auth.CurrentUser?.BranchId ?? 1;
        var local = await _invoices.TodaysSalesAsync(branch);
        Invoices.Clear();
        foreach (var inv in local)
            Invoices.Add(new InvoiceListRow
            {
                Id = inv.ServerId ?? 0,
                LocalId = inv.LocalId,
                InvoiceNo = inv.InvoiceNo,
                IssuedAt = inv.IssuedAt,
                GrandTotal = inv.GrandTotal,
                PaidAmount = inv.PaidAmount,
                Status = inv.Status,
                PaymentMethod = inv.PaymentMethod
            });
    }

    [RelayCommand]
    public void OpenInvoice(InvoiceListRow row)
    {
        if (row is null) return;
        // The detail page opens only for server rows while online. Offline, a row with a LocalId
        // opens the refund modal keyed by it, otherwise by its server id. A row with Id 0 and no
        // LocalId opens nothing.
        if (row.Id > 0 && !IsOffline)
            Nav.Open<InvoiceDetailPage>(new Dictionary<string, object?> { ["id"] = row.Id }, "invoice-" + row.Id, "screen");
        else if (row.LocalId is not null)
            Nav.Open<RefundModalPage>(new Dictionary<string, object?> { ["localId"] = row.LocalId }, "refund-local-" + row.LocalId, "modal");
        else if (row.Id > 0)
            Nav.Open<RefundModalPage>(new Dictionary<string, object?> { ["id"] = row.Id }, "refund-" + row.Id, "modal");
    }
}
