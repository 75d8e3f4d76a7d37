/*
 * Binds the receipt view model to this view, with activation and closing hooks that do nothing.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class ReceiptPage : ContentView, IWindowContent
{
    private readonly ReceiptViewModel _vm;

    public ReceiptPage(ReceiptViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The lambda reads RequestClose only when invoked, so handlers subscribed after
        // construction still receive the view model's close request.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "إيصال البيع";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;
}
