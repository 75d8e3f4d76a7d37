/*
 * Hosts the customers screen as window content: the injected view model becomes the binding
 * context, and activation asks that same view model to load its data.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class CustomersPage : ContentView, IWindowContent
{
    private readonly CustomersViewModel _vm;
    public CustomersPage(CustomersViewModel vm)
    {
        InitializeComponent();
        // The field keeps the instance that the bindings use.
        BindingContext = _vm = vm;
    }
    public string Title => "العملاء";
    public event Action RequestClose;
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
