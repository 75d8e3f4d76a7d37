using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Full-screen modal for recording a purchase return (المشتريات &rarr; مرتجع المشتريات).
/// The host page sets <see cref="RequestClose"/> so the modal can be closed with an
/// inline X instead of OS window chrome. Loads a purchase order and posts a return for
/// the selected received quantities.
/// </summary>
public partial class PurchaseReturnModalViewModel : ObservableObject, IQueryAttributable
{
    private readonly IPurchasesApi _api;
    private readonly IDialogService _dialogs;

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

    [ObservableProperty] private long poId;
    [ObservableProperty] private string poNo = "";
    [ObservableProperty] private string supplierName = "";
    [ObservableProperty] private string notes = "";

    /// <summary>Lines of the purchase order that have received quantities to return.</summary>
    public ObservableCollection<ReturnLine> Lines { get; } = new();

    public PurchaseReturnModalViewModel(IPurchasesApi api, IDialogService dialogs)
    {
        _api = api;
        _dialogs = dialogs;
    }

    /// <summary>Receives the purchase-order id when the modal is opened (?id=N).</summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An id that is missing or not numeric is ignored, and no load happens.
        if (query.TryGetValue("id", out var idVal) && long.TryParse(idVal?.ToString(), out var id))
        {
            PoId = id;
            await LoadAsync();
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // This skips the call while a load is running or before a positive id is set, so
        // overlapping loads cannot interleave writes to Lines.
        if (IsBusy || PoId <= 0) return;
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            var res = await _api.ShowAsync(PoId);
            if (!res.Ok || res.Data is null)
            {
                ErrorMessage = res.Error?.Message ?? "تعذّر تحميل أمر الشراء";
                return;
            }
            // The response data is serialized and read back as PoDetail so the app's shared JSON
            // options control how its fields are mapped.
            var json = JsonSerializer.Serialize(res.Data);
            var po = JsonSerializer.Deserialize<PoDetail>(json, WelnovikJson.Options);
            if (po is null)
            {
                ErrorMessage = "تعذّر قراءة بيانات أمر الشراء";
                return;
            }

            PoNo = po.PoNo;
            SupplierName = po.SupplierName ?? "";
            Lines.Clear();
            // Only lines with a received quantity above zero can be returned. Each starts at 0, so
            // nothing is returned unless the user enters a quantity.
            foreach (var item in po.Items.Where(i => i.ReceivedQty > 0))
            {
                Lines.Add(new ReturnLine
                {
                    PoItemServerId = item.Id,
                    Sku = item.Sku ?? "",
                    Name = item.ProductName ?? "",
                    Receivable = item.ReceivedQty,
                    QtyToReturn = 0
                });
            }

            // A loaded order with nothing received is not a failure; the user just sees the
            // message and the list stays empty.
            if (Lines.Count == 0)
            {
                ErrorMessage = "لا توجد كميات مستلمة قابلة للإرجاع في هذا الأمر";
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Lines with zero or negative quantities are dropped, and each quantity is capped at what
        // was received; entering 7 on a line with 5 received sends 5.
        var lines = Lines
            .Where(l => l.QtyToReturn > 0)
            .Select(l => new { purchase_order_item_id = l.PoItemServerId, quantity = Math.Min(l.QtyToReturn, l.Receivable) })
            .ToList();
        if (lines.Count == 0)
        {
            _dialogs.Toast("لا توجد كميات صالحة للإرجاع", ToastKind.Warning);
            return;
        }

        IsBusy = true;
        ErrorMessage = null;
        try
        {
            // The anonymous object's property names become the JSON field names, and blank notes
            // are sent as null.
            var res = await _api.ReturnAsync(PoId, new
            {
                lines,
                notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes
            });
            if (!res.Ok)
            {
                ErrorMessage = res.Error?.Message ?? "فشل تسجيل المرتجع";
                return;
            }
            _dialogs.Toast("تم تسجيل مرتجع المشتريات", ToastKind.Success);
            // The modal closes only after a successful post. On failure it stays open with the
            // error and the entered quantities kept.
            await GoBackAsync();
        }
        catch (Exception ex)
        {
            // A refusal (4xx) arrives as an exception; its envelope carries the server's message.
            ErrorMessage = ApiErrorReader.Message(ex, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
}

/// <summary>A purchase-order line that may have its received quantity returned.</summary>
public partial class ReturnLine : ObservableObject
{
    public long PoItemServerId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";
    public decimal Receivable { get; init; }

    [ObservableProperty] private decimal qtyToReturn;
}
