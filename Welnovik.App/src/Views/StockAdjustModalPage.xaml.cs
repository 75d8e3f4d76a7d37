/*
 * Shows the stock adjustment view model as window content, routing both the view model's close
 * request and the cancel button through one RequestClose event.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class StockAdjustModalPage : ContentView, IWindowContent
{
    private readonly StockAdjustModalViewModel _vm;

    public StockAdjustModalPage(StockAdjustModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The lambda reads RequestClose when it runs, not now, so handlers subscribed after
        // construction still get the close.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "تسوية مخزون";
    public event Action? RequestClose;
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
