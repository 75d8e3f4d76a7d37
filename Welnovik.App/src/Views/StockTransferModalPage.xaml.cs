using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class StockTransferModalPage : ContentView, IWindowContent
{
    private readonly StockTransferModalViewModel _vm;

    public StockTransferModalPage(StockTransferModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "تحويل مخزون";
    public event Action? RequestClose;

    /// <summary>
    /// The view model has no query handler, so branches load here on activation; a reload keeps
    /// the source branch already picked.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Cancel closes directly, dropping the draft lines.
    /// </summary>
    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
