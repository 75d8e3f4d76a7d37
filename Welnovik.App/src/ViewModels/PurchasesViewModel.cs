/*
 * Lists the first page of purchase orders and keeps four summary tiles in step with that list.
 * From each row it opens modals to receive goods, return goods or pay the supplier. LoadAsync
 * pulls the orders from the purchases API and turns each item into a PurchaseOrderRow. Because the
 * tiles are recalculated on every change to Orders, they always reflect the rows currently shown.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.Views;
using Welnovik.Core.Models;
using Welnovik.Core.Serialization;
using Welnovik.Data.Repos;

namespace Welnovik.App.ViewModels;

public partial class PurchasesViewModel : ObservableObject
{
    private readonly IPurchasesApi _api;
    private readonly SupplierRepository _suppliers;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;

    public ObservableCollection<PurchaseOrderRow> Orders { get; } = new();

    public PurchasesViewModel(IPurchasesApi api, SupplierRepository suppliers)
    {
        _api = api;
        _suppliers = suppliers;
        // Fires on the Clear and on each Add in LoadAsync, so the tiles are recalculated once per
        // loaded row.
        Orders.CollectionChanged += (_, _) => RecomputeTiles();
    }

    [ObservableProperty] private string ordersText = "0";
    [ObservableProperty] private string pendingText = "0";
    [ObservableProperty] private string totalPurchasesText = "0.00";
    [ObservableProperty] private string debtsText = "0.00"; // مستحقات المورد = الإجمالي − المدفوع

    // مجاميع من نفس طلبات المشتريات.
    private void RecomputeTiles()
    {
        OrdersText = Orders.Count.ToString();
        // Counts both pending and partially delivered orders as still awaiting delivery.
        PendingText = Orders.Count(o => o.DeliveryStatus is "pending" or "partial").ToString();
        // This total includes cancelled orders, unlike the debts tile.
        TotalPurchasesText = Orders.Sum(o => o.GrandTotal).ToString("N2");
        // Each order's outstanding amount is floored at zero, so an overpayment cannot offset
        // other debts: grand 100 with paid 40 adds 60, while grand 100 with paid 130 adds 0.
        DebtsText = Orders.Where(o => o.DeliveryStatus != "cancelled")
            .Sum(o => Math.Max(0, o.GrandTotal - o.PaidAmount))
            .ToString("N2");
    }

    [RelayCommand]
    public void NewPurchase()
    {
        Nav.Open<NewPurchaseModalPage>(null, "new-purchase", "modal");
    }

    // شاشة الاستلام الموحّدة (دمج مخزون+تسلّم) — بدل التوست/الانتقال بلا صفحة.
    [RelayCommand]
    public void Receive(PurchaseOrderRow row)
    {
        // Orders that are fully received or cancelled cannot be received again.
        if (row.DeliveryStatus is "received" or "cancelled") return;
        Nav.Open<PurchaseReceiveModalPage>(new Dictionary<string, object> { ["id"] = row.Id },
            key: "purchase-receive-" + row.Id, variant: "modal");
    }

    // مرتجع مشتريات.
    [RelayCommand]
    public void Return(PurchaseOrderRow row)
    {
        // A return is allowed only after something has been delivered, so pending and cancelled
        // orders are skipped.
        if (row.DeliveryStatus is "pending" or "cancelled") return;
        Nav.Open<PurchaseReturnModalPage>(new Dictionary<string, object> { ["id"] = row.Id },
            key: "purchase-return-" + row.Id, variant: "modal");
    }

    /// <summary>Opens the shared payment screen for the row's supplier; the balance is the local
    /// supplier record's (RecordSupplierPaymentAsync lowers it).</summary>
    [RelayCommand]
    public async Task PaySupplierAsync(PurchaseOrderRow row)
    {
        // Rows without a server supplier id cannot be paid from here.
        if (row.SupplierId <= 0) return;
        var supplier = await _suppliers.GetByServerIdAsync(row.SupplierId);
        // When the supplier is not stored locally, the row's name is used instead and the balance
        // opens at 0.
        Nav.Open<PaymentModalPage>(new Dictionary<string, object?>
        {
            ["kind"] = "supplier",
            ["id"] = row.SupplierId,
            ["name"] = supplier?.Name ?? row.SupplierName,
            ["balance"] = supplier?.CurrentBalance ?? 0m,
        }, "payment-supplier-" + row.SupplierId, "modal");
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Prevents overlapping loads while a previous one is still running.
        if (IsBusy) return;
        IsBusy = true; ErrorMessage = null;
        try
        {
            // Only the first 25 orders are requested; later pages are never loaded.
            var env = await _api.ListAsync(page: 1, per_page: 25);
            if (!env.Ok)
            {
                ErrorMessage = env.Error?.Message ?? "تعذّر التحميل";
                return;
            }
            // The list is cleared only after a successful response, so a failed load keeps the
            // rows already shown.
            Orders.Clear();
            foreach (var item in env.Data ?? Enumerable.Empty<object>())
            {
                // Each loosely typed item goes through a serialize/deserialize round trip using
                // the app's JSON options, and items that come back null are dropped.
                var json = JsonSerializer.Serialize(item);
                var row = JsonSerializer.Deserialize<PurchaseOrderRow>(json, WelnovikJson.Options);
                if (row is not null) Orders.Add(row);
            }
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
