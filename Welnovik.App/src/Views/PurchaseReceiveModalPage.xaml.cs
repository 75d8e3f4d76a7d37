using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class PurchaseReceiveModalPage : ContentView, IWindowContent
{
    private readonly PurchaseReceiveModalViewModel _vm;

    public PurchaseReceiveModalPage(PurchaseReceiveModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;

        // The lambda reads RequestClose only when the view model calls it, so handlers attached to
        // this view after construction still receive the close request.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "استلام بضاعة";
    public event Action? RequestClose;

    /// <summary>
    /// Activation and closing need no work here, so both return completed tasks.
    /// </summary>
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Cancel raises RequestClose directly, skipping the view model.
    /// </summary>
    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
