/*
 * Adjusts one product's stock level at the user's branch from a modal. Navigation passes
 * productId, which ApplyQueryAttributes parses and hands to LoadAsync to fetch the product and its
 * current quantity. The user edits NewQty, and SubmitAsync confirms the change, records it through
 * SyncService and closes. Closing uses the RequestClose callback when the host sets one, otherwise
 * Shell back navigation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.App.ViewModels;

public partial class StockAdjustModalViewModel : ObservableObject, IQueryAttributable
{
    private readonly ProductRepository _products;
    private readonly StockRepository _stock;
    private readonly SyncService _sync;
    private readonly IAuthService _auth;
    private readonly IDialogService _dialogs;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private Product? product;
    [ObservableProperty] private decimal currentQty;
    [ObservableProperty] private decimal newQty;
    [ObservableProperty] private string reason = "";
    /// <summary>
    /// Signed change shown to the user: a current quantity of 10 and a new one of 7 give -3.
    /// </summary>
    public decimal Delta => NewQty - CurrentQty;

    /// <summary>
    /// Only NewQty raises Delta's notification, so a change to CurrentQty shows up only once NewQty
    /// is set afterwards, as LoadAsync does.
    /// </summary>
    partial void OnNewQtyChanged(decimal value) => OnPropertyChanged(nameof(Delta));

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

    public StockAdjustModalViewModel(ProductRepository products, StockRepository stock, SyncService sync, IAuthService auth, IDialogService dialogs)
    { _products = products; _stock = stock; _sync = sync; _auth = auth; _dialogs = dialogs; }

    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Parsing through ToString accepts the id as a number or as a string. An absent or
        // unparsable id loads nothing.
        if (query.TryGetValue("productId", out var idObj) &&
            long.TryParse(idObj?.ToString(), out var productId))
            await LoadAsync(productId);
    }

    [RelayCommand]
    public async Task LoadAsync(long productId)
    {
        IsBusy = true;
        try
        {
            Product = await _products.GetByServerIdAsync(productId);
            if (Product is null) { ErrorMessage = "الصنف غير موجود"; return; }
            // Read for the signed-in user's branch, or branch 1 with no user, which is the same
            // branch SubmitAsync records against.
            CurrentQty = await _stock.CurrentQtyAsync(productId, _auth.CurrentUser?.BranchId ?? 1);
            // Starting NewQty at the current value keeps Delta at zero until the user edits it.
            NewQty = CurrentQty;
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task SubmitAsync()
    {
        // A product without a server id cannot be adjusted, and the submit does nothing.
        if (Product?.ServerId is null) return;
        if (Delta == 0m) { _dialogs.Toast("لا يوجد تغيير", ToastKind.Info); return; }

        // With Delta -3 the message states a deduction of 3.00 units.
        var msg = Delta > 0
            ? $"إضافة {Delta:N2} وحدة إلى المخزون"
            : $"خصم {Math.Abs(Delta):N2} وحدة من المخزون";
        if (!await _dialogs.ConfirmAsync("تأكيد التسوية", msg, "نعم", "إلغاء")) return;

        IsBusy = true;
        try
        {
            await _sync.RecordStockAdjustmentAsync(
                _auth.CurrentUser?.BranchId ?? 1,
                new[] { new StockCountLine(Product!.ServerId!.Value, NewQty) },
                string.IsNullOrWhiteSpace(Reason) ? null : Reason,
                _auth.CurrentUser?.Id);
            _dialogs.Toast("تم تسجيل التسوية (ستُزامن تلقائيًا)", ToastKind.Success);
            // The modal closes only after recording succeeds. On failure the error is shown and
            // the modal stays open.
            await GoBackAsync();
        }
        catch (Exception ex) { ErrorMessage = ex.Message; }
        finally { IsBusy = false; }
    }
}
