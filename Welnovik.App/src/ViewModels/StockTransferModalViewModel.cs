/*
 * Drives a modal for drafting a stock transfer between two branches. LoadAsync fills the branch
 * list and defaults the source to the signed-in user's branch. SearchProductsAsync and
 * AddProductAsync then build draft lines, each carrying the source branch's current quantity.
 * SubmitAsync validates the draft and hands the lines to the sync service before closing. Only
 * branches and products with a positive ServerId are offered, and a source branch must be chosen
 * before any product can be added.
 */
namespace Welnovik.App.ViewModels;

using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.App.Services;
using Welnovik.Sync;

public partial class StockTransferModalViewModel(
    BranchRepository branches, ProductRepository products, StockRepository stock, SyncService sync, IAuthService auth, IDialogService dialogs) : ObservableObject
{
    private readonly BranchRepository _branches = branches;
    private readonly ProductRepository _products = products;
    private readonly StockRepository _stock = stock;
    private readonly SyncService _sync = sync;
    private readonly IAuthService _auth = auth;
    private readonly IDialogService _dialogs = dialogs;

    /// <summary>
    /// When set, closing calls this instead of navigating back through Shell, so a host showing
    /// this as a modal can dismiss it.
    /// </summary>
    public System.Action? RequestClose { get; set; }

    private async Task GoBackAsync()
    {
        if (RequestClose is not null) { RequestClose(); return; }
        await Shell.Current.GoToAsync("..");
    }

    public ObservableCollection<Branch> Branches { get; } = [];
    public ObservableCollection<Product> SearchResults { get; } = [];
    public ObservableCollection<TransferDraftLine> Lines { get; } = [];

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private Branch? fromBranch;
    [ObservableProperty] private Branch? toBranch;
    [ObservableProperty] private string productSearch = "";
    [ObservableProperty] private string notes = "";

    [RelayCommand]
    public async Task LoadAsync()
    {
        var active = await _branches.ActiveAsync();
        Branches.Clear();
        foreach (var b in active.Where(b => b.ServerId > 0)) Branches.Add(b);

        var myBranch = _auth.CurrentUser?.BranchId;
        // The ??= keeps a source branch the user already picked if LoadAsync runs again; if the
        // user's BranchId matches no listed branch, FromBranch stays null.
        FromBranch ??= Branches.FirstOrDefault(b => b.ServerId == myBranch);
    }

    [RelayCommand]
    public async Task SearchProductsAsync()
    {
        // Blank input clears old results without querying the repository.
        if (string.IsNullOrWhiteSpace(ProductSearch)) { SearchResults.Clear(); return; }
        var rows = await _products.SearchAsync(ProductSearch, limit: 10);
        SearchResults.Clear();
        foreach (var p in rows.Where(p => p.ServerId > 0)) SearchResults.Add(p);
    }

    [RelayCommand]
    public async Task AddProductAsync(Product product)
    {
        if (FromBranch?.ServerId is not { } fromId) { _dialogs.Toast("اختر الفرع المصدر أولًا", ToastKind.Warning); return; }
        // A product already in the list is ignored, so each product appears at most once.
        if (Lines.Any(l => l.ProductId == product.ServerId)) return;

        // Available is read once, for the source branch selected at this moment.
        var available = await _stock.CurrentQtyAsync(product.ServerId.GetValueOrDefault(), fromId);
        Lines.Add(new TransferDraftLine
        {
            ProductId = product.ServerId.GetValueOrDefault(),
            Sku = product.Sku,
            Name = product.NameAr,
            Available = available,
        });
        SearchResults.Clear();
        ProductSearch = "";
    }

    [RelayCommand]
    public void RemoveLine(TransferDraftLine line) => Lines.Remove(line);

    [RelayCommand]
    public async Task SubmitAsync()
    {
        if (FromBranch?.ServerId is null || ToBranch?.ServerId is null)
        { _dialogs.Toast("اختر فرعي المصدر والوجهة", ToastKind.Warning); return; }
        // Branches are compared by ServerId, so picking the same branch for both sides is
        // rejected.
        if (FromBranch.ServerId == ToBranch.ServerId)
        { _dialogs.Toast("لا يمكن التحويل لنفس الفرع", ToastKind.Warning); return; }
        // Every line needs a quantity above zero; a single line at 0 blocks the whole submit.
        if (Lines.Count == 0 || Lines.Any(l => l.Quantity <= 0))
        { _dialogs.Toast("أضف أصنافًا بكمية موجبة", ToastKind.Warning); return; }

        IsBusy = true;
        try
        {
            // Whitespace-only notes are sent as null, and the user id may also be null when nobody
            // is signed in.
            await _sync.RecordStockTransferAsync(
                FromBranch.ServerId!.Value,
                ToBranch.ServerId!.Value,
                [.. Lines.Select(l => new TransferLine(l.ProductId, l.Quantity))],
                string.IsNullOrWhiteSpace(Notes) ? null : Notes,
                _auth.CurrentUser?.Id);

            // On an exception the modal stays open and the message lands in ErrorMessage; IsBusy
            // is reset either way.
            _dialogs.Toast("تم تسجيل التحويل (سيُزامن تلقائيًا)", ToastKind.Success);
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}

public partial class TransferDraftLine : ObservableObject
{
    public long ProductId { get; init; }
    public string Sku { get; init; } = "";
    public string Name { get; init; } = "";
    public decimal Available { get; init; }
    /// <summary>
    /// New lines start at quantity 1, so a freshly added product already passes the
    /// positive-quantity check.
    /// </summary>
    [ObservableProperty] private decimal quantity = 1;
}
