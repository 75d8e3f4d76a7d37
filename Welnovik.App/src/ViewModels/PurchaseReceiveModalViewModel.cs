/*
 * Loads a purchase order by id, builds one editable receive line per order item, and submits the
 * chosen quantities as a receipt. The id arrives through Shell query attributes, and those trigger
 * LoadAsync. LoadAsync tries the remote API first and falls back to the local PurchaseRepository
 * copy when that call throws. ApplyDetail or LoadFromLocalAsync then fill PoNo, the private branch
 * id and Lines, with each line pre-filled to its remaining quantity. SubmitAsync reads Lines, caps
 * each quantity at what remains, and hands the receipts with branch and user ids to SyncService
 * before closing the page. Load and submit share the IsBusy flag.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

/// <summary>
/// Shape of the order detail returned by the API, mapped from snake_case JSON names.
/// </summary>
public sealed class PoDetail
{
    [System.Text.Json.Serialization.JsonPropertyName("id")] public long Id { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("po_no")] public string PoNo { get; set; } = "";
    [System.Text.Json.Serialization.JsonPropertyName("supplier_name")] public string? SupplierName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("branch_id")] public long BranchId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("items")] public List<PoDetailItem> Items { get; set; } = new();
}

public sealed class PoDetailItem
{
    [System.Text.Json.Serialization.JsonPropertyName("id")] public long Id { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("product_id")] public long ProductId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("sku")] public string? Sku { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("product_name")] public string? ProductName { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("quantity")] public decimal Quantity { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("received_qty")] public decimal ReceivedQty { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("unit_cost")] public decimal UnitCost { get; set; }
}

public partial class ReceiveLine : ObservableObject
{
    [ObservableProperty] private decimal qtyToReceive;

    public long PoItemServerId { get; init; }
    public long ProductId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";
    public decimal Ordered { get; init; }
    public decimal AlreadyReceived { get; init; }
    /// <summary>
    /// Zero or negative when the item is fully received or over-received; SubmitAsync then drops
    /// the line because the capped quantity is not positive.
    /// </summary>
    public decimal Remaining => Ordered - AlreadyReceived;
}

[QueryProperty(nameof(PoId), "id")]
public partial class PurchaseReceiveModalViewModel : ObservableObject, IQueryAttributable
{
    private readonly IPurchasesApi _api;
    private readonly PurchaseRepository _purchases;
    private readonly SyncService _sync;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private long poId;

    /// <summary>
    /// Optional close hook. When set it is invoked instead of navigating back one step
    /// through Shell with "..".
    /// </summary>
    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        if (RequestClose is { } close) { close(); return; }
        await Microsoft.Maui.Controls.Shell.Current.GoToAsync("..");
    }
    [ObservableProperty] private string poNo = "";
    [ObservableProperty] private string supplierName = "";

    /// <summary>
    /// Branch reported by the loaded order; SubmitAsync uses it only when it is positive.
    /// </summary>
    private long _branchId;
    public ObservableCollection<ReceiveLine> Lines { get; } = new();

    public PurchaseReceiveModalViewModel(IPurchasesApi api, PurchaseRepository purchases,
        SyncService sync, IAuthService auth, IDialogService dialogs)
    {
        _api = api;
        _purchases = purchases;
        _sync = sync;
        _auth = auth;
        _dialogs = dialogs;
    }

    /// <summary>
    /// The id may be any value whose ToString parses as a long, so both "42" and 42 work; a missing
    /// or unparsable id leaves PoId unchanged and loads nothing.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var v) && long.TryParse(v?.ToString(), out var id))
        {
            PoId = id;
            await LoadAsync();
        }
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Skips a load already in progress and an unset id, so repeated query application cannot
        // start overlapping loads.
        if (IsBusy || PoId <= 0) return;
        IsBusy = true;
        ErrorMessage = null;

        try
        {
            try
            {
                var env = await _api.ShowAsync(PoId);
                if (env.Ok && env.Data is not null)
                {
                    // env.Data has no fixed type here, so it is serialized back to JSON and read
                    // as PoDetail with the shared options to map the snake_case names.
                    var detail = JsonSerializer.Deserialize<PoDetail>(
                        JsonSerializer.Serialize(env.Data), WelnovikJson.Options);
                    // This return still passes through finally, so IsBusy is cleared.
                    if (detail is not null) { ApplyDetail(detail); return; }
                }
                ErrorMessage = env.Error?.Message ?? "تعذّر تحميل أمر الشراء";
            }
            catch
            {
                // Any exception from the API call or the mapping is treated as being offline;
                // errors from the local load itself reach the outer catch and become ErrorMessage.
                await LoadFromLocalAsync();
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    private void ApplyDetail(PoDetail detail)
    {
        PoNo = detail.PoNo;
        SupplierName = detail.SupplierName ?? "";
        _branchId = detail.BranchId;
        Lines.Clear();
        foreach (var it in detail.Items)
        {
            var line = new ReceiveLine
            {
                PoItemServerId = it.Id,
                ProductId = it.ProductId,
                Sku = it.Sku ?? "",
                Name = it.ProductName ?? "",
                Ordered = it.Quantity,
                AlreadyReceived = it.ReceivedQty,
            };
            // Defaults the entry to what is left; for example, 10 ordered and 4 already received
            // gives 6.
            line.QtyToReceive = line.Remaining;
            Lines.Add(line);
        }
    }

    private async Task LoadFromLocalAsync()
    {
        var po = await _purchases.GetByServerIdAsync(PoId);
        if (po is null) { ErrorMessage = "لا يوجد اتصال وأمر الشراء غير موجود محليًا"; return; }
        PoNo = po.PoNo;
        _branchId = po.BranchId;
        Lines.Clear();
        var items = await _purchases.ItemsAsync(po.LocalId);
        // Keeps only items with a nonzero server id, because receipts are keyed by PoItemServerId;
        // items that were never synced are dropped.
        foreach (var it in items.Where(i => i.ServerId.HasValue && i.ServerId.Value != 0))
        {
            var line = new ReceiveLine
            {
                PoItemServerId = it.ServerId!.Value,
                ProductId = it.ProductId,
                Ordered = it.Quantity,
                AlreadyReceived = it.ReceivedQty,
            };
            line.QtyToReceive = line.Remaining;
            Lines.Add(line);
        }
        if (Lines.Count == 0) ErrorMessage = "بنود أمر الشراء غير متاحة محليًا — أعد المزامنة أولًا";
    }

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Each quantity is capped at Remaining, so entering 8 with 6 remaining records 6; a line
        // whose Remaining is zero or negative yields a non-positive amount that the second filter
        // removes.
        var receipts = Lines
            .Where(l => l.QtyToReceive > 0)
            .Select(l => new PoReceiveLine(l.PoItemServerId, l.ProductId,
                Math.Min(l.QtyToReceive, l.Remaining)))
            .Where(l => l.QtyReceived > 0)
            .ToList();
        if (receipts.Count == 0)
        {
            _dialogs.Toast("لا توجد كميات صالحة للاستلام", ToastKind.Warning);
            return;
        }

        IsBusy = true;
        try
        {
            var user = _auth.CurrentUser ?? throw new InvalidOperationException("لا توجد جلسة مستخدم");
            // Branch falls back from the order's branch to the user's branch, then to 1 when
            // neither is set.
            await _sync.RecordPurchaseReceiveAsync(PoId, receipts,
                _branchId > 0 ? _branchId : (user.BranchId ?? 1),
                user.Id);

            _dialogs.Toast("تم تسجيل الاستلام (سيُزامن تلقائيًا)", ToastKind.Success);
            // Closes only after recording succeeds; on failure the page stays open and shows
            // ErrorMessage.
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
