/*
 * Shows stock in a window, binding the view to an injected view model and reloading its data each
 * time the host activates it.
 */
using Microsoft.Extensions.DependencyInjection;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>Inventory / stock page.</summary>
public partial class InventoryPage : ContentView, IWindowContent
{
    private readonly InventoryViewModel _vm;

    public InventoryPage(InventoryViewModel vm)
    {
        InitializeComponent();
        // One instance serves as both binding context and load target, so each reload updates what
        // the XAML shows.
        BindingContext = _vm = vm;
    }

    public string Title => "المخزون";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;
}
