/*
 * Shows the refund view model as window content, and sends both the view model's close request and
 * the cancel button through one RequestClose event to the window host.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class RefundModalPage : ContentView, IWindowContent
{
    private readonly RefundModalViewModel _vm;

    public RefundModalPage(RefundModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The lambda reads RequestClose only when invoked, so handlers the host subscribes after
        // construction still receive the view model's close.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "مرتجع فاتورة";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
