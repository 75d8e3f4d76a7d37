/*
 * Drives a modal that builds a purchase-order draft and submits it. LoadAsync fills the supplier
 * list, and SearchProductsAsync fills product results, keeping only records that have a positive
 * server id. AddProduct turns a chosen product into a PoDraftLine, and the collection and per-line
 * change events keep Subtotal, TaxTotal and GrandTotal notified. SubmitAsync validates the draft,
 * hands it to SyncService, then closes through RequestClose or Shell back-navigation.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

public partial class PoDraftLine : ObservableObject
{
    /// <summary>
    /// Holds the product's server id, or 0 when it has none, and AddProduct matches on this value
    /// to merge duplicates.
    /// </summary>
    public long ProductId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";

    [ObservableProperty] private decimal quantity = 1;
    [ObservableProperty] private decimal unitCost;
    /// <summary>
    /// A percentage. AddProduct overwrites this default with the product's own rate.
    /// </summary>
    [ObservableProperty] private decimal taxRate = 14;

    /// <summary>
    /// Math.Round on a decimal rounds half to even, so 3 × 2.555 = 7.665 becomes 7.66.
    /// </summary>
    public decimal LineTotal => Math.Round(Quantity * UnitCost, 2);

    partial void OnQuantityChanged(decimal value) => OnPropertyChanged(nameof(LineTotal));
    partial void OnUnitCostChanged(decimal value) => OnPropertyChanged(nameof(LineTotal));
}

public partial class NewPurchaseModalViewModel : ObservableObject
{
    private readonly SupplierRepository _suppliers;
    private readonly ProductRepository _products;
    private readonly SyncService _sync;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;

    public ObservableCollection<Supplier> Suppliers { get; } = new();
    public ObservableCollection<Welnovik.Data.Entities.Product> SearchResults { get; } = new();
    public ObservableCollection<PoDraftLine> Lines { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private Supplier? selectedSupplier;
    [ObservableProperty] private string productSearch = "";
    [ObservableProperty] private string notes = "";

    public decimal Subtotal => Lines.Sum(l => l.LineTotal);
    /// <summary>
    /// Tax is taken on each already-rounded line total, and the sum is rounded once. For example,
    /// 10.00 at 14 plus 5.00 at 14 gives 1.40 + 0.70 = 2.10.
    /// </summary>
    public decimal TaxTotal => Math.Round(Lines.Sum(l => l.LineTotal * l.TaxRate / 100m), 2);
    public decimal GrandTotal => Subtotal + TaxTotal;

    public Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        // A host-supplied close action wins, and Shell navigation is only the fallback.
        if (RequestClose is not null) { RequestClose(); return; }
        await Microsoft.Maui.Controls.Shell.Current.GoToAsync("..");
    }

    public NewPurchaseModalViewModel(
        SupplierRepository suppliers, ProductRepository products, SyncService sync,
        IAuthService auth, IDialogService dialogs)
    {
        _suppliers = suppliers; _products = products; _sync = sync;
        _auth = auth; _dialogs = dialogs;
        // Fires only when lines are added or removed. Edits to fields inside a line reach the
        // totals through the handler attached in AddProduct.
        Lines.CollectionChanged += (_, _) => NotifyTotals();
    }

    private void NotifyTotals()
    {
        OnPropertyChanged(nameof(Subtotal));
        OnPropertyChanged(nameof(TaxTotal));
        OnPropertyChanged(nameof(GrandTotal));
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        var all = await _suppliers.AllAsync();
        Suppliers.Clear();
        // Keeps only active suppliers with a positive server id, sorted by name.
        foreach (var s in all.Where(s => s.IsActive && s.ServerId is > 0).OrderBy(s => s.Name))
            Suppliers.Add(s);
    }

    [RelayCommand]
    public async Task SearchProductsAsync()
    {
        // Blank or whitespace text clears the results without querying the repository.
        if (string.IsNullOrWhiteSpace(ProductSearch)) { SearchResults.Clear(); return; }
        var list = await _products.SearchAsync(ProductSearch);
        SearchResults.Clear();
        foreach (var p in list.Where(p => p.ServerId is > 0)) SearchResults.Add(p);
    }

    [RelayCommand]
    public void AddProduct(Welnovik.Data.Entities.Product product)
    {
        // Picking a product already in the draft raises that line's quantity by 1. This branch
        // leaves the search text and results as they were.
        var existing = Lines.FirstOrDefault(l => l.ProductId == product.ServerId);
        if (existing is not null) { existing.Quantity += 1; NotifyTotals(); return; }

        var line = new PoDraftLine
        {
            ProductId = product.ServerId.GetValueOrDefault(),
            Sku = product.Sku,
            Name = product.NameAr,
            UnitCost = product.CostPrice,
            TaxRate = product.TaxRate
        };
        // Any property change on the line, including TaxRate, refreshes all three totals.
        line.PropertyChanged += (_, _) => NotifyTotals();
        Lines.Add(line);
        SearchResults.Clear();
        ProductSearch = "";
    }

    [RelayCommand]
    public void RemoveLine(PoDraftLine line) => Lines.Remove(line);

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // Rejects a missing supplier, a null ServerId and a ServerId of 0.
        if (SelectedSupplier?.ServerId is null or 0)
        {
            _dialogs.Toast("اختر المورد أولًا", ToastKind.Warning);
            return;
        }
        // Needs at least one line, every quantity above zero and no negative unit cost.
        if (Lines.Count == 0 || Lines.Any(l => l.Quantity <= 0 || l.UnitCost < 0))
        {
            _dialogs.Toast("أضف أصنافًا بكمية موجبة وتكلفة غير سالبة", ToastKind.Warning);
            return;
        }

        IsBusy = true;
        try
        {
            var user = _auth.CurrentUser ?? throw new InvalidOperationException("لا توجد جلسة مستخدم");
            // A user with no branch is recorded against branch 1.
            var order = new PurchaseOrder
            {
                SupplierId = SelectedSupplier.ServerId!.Value,
                BranchId = user.BranchId ?? 1,
                CreatedBy = user.Id,
                Notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes
            };
            var items = Lines.Select(l => new PurchaseOrderItem
            {
                ProductId = l.ProductId,
                Quantity = l.Quantity,
                UnitCost = l.UnitCost,
                TaxRate = l.TaxRate
            }).ToList();

            await _sync.RecordPurchaseOrderAsync(order, items);
            _dialogs.Toast("تم تسجيل أمر الشراء (سيُزامن تلقائيًا)", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
