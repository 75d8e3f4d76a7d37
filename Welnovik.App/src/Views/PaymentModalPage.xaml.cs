/*
 * A payment dialog view that uses its view model as binding context, routes the view model's close
 * request and the cancel button to its own RequestClose event, and relays title changes to the
 * window host.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class PaymentModalPage : ContentView, IWindowContent
{
    private readonly PaymentModalViewModel _vm;

    public PaymentModalPage(PaymentModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The view model's close request goes through this view's event, so the host subscribes in
        // one place.
        _vm.RequestClose   = () => RequestClose?.Invoke();
        _vm.PropertyChanged += (_, e) =>
        {
            // Title is computed from the view model, so its bindings would go stale unless this
            // change is re-raised.
            if (e.PropertyName == nameof(PaymentModalViewModel.Title))
                OnPropertyChanged(nameof(Title));
        };
    }

    public new string Title => _vm.Title;

    public event Action? RequestClose;

    /// <summary>
    /// Activation and closing need no work here; both complete immediately.
    /// </summary>
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync()   => Task.CompletedTask;

    private void OnCancelClicked(object sender, EventArgs e)
        => RequestClose?.Invoke();
}
