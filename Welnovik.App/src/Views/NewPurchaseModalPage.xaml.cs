using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class NewPurchaseModalPage : ContentView, IWindowContent
{
    private readonly NewPurchaseModalViewModel _vm;

    public NewPurchaseModalPage(NewPurchaseModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "أمر شراء جديد";
    public event Action? RequestClose;

    /// <summary>
    /// The view model has no query handler, so the supplier list loads here on activation.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Cancel closes directly, dropping the draft order.
    /// </summary>
    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
