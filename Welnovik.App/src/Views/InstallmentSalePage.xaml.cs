/*
 * Window content that binds the installment sale view model, relays its close request outward and
 * refreshes the shift on each activation.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// صفحة البيع بالتقسيط.
/// </summary>
public partial class InstallmentSalePage : ContentView, IWindowContent
{
    private readonly InstallmentSaleViewModel _vm;

    public InstallmentSalePage(InstallmentSaleViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The lambda reads RequestClose when called, so handlers subscribed after construction
        // still get the close request; with none subscribed, it does nothing.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "بيع بالتقسيط";

    public event Action? RequestClose;

    public Task OnActivatedAsync()
    {
        // Returns the command's task so the caller can await the refresh.
        return _vm.RefreshShiftCommand.ExecuteAsync(null);
    }

    public Task OnClosingAsync() => Task.CompletedTask;
}
