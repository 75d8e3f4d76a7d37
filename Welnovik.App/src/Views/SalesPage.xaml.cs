/*
 * Window content for sales that binds its view to the supplied view model and reloads that model's
 * data on each activation.
 */
using Welnovik.App.ViewModels;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class SalesPage : ContentView, IWindowContent
{
    private readonly SalesViewModel _vm;

    public SalesPage(SalesViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "المبيعات";

    public event Action? RequestClose;
    public Task OnActivatedAsync() => _vm.LoadAsync();
    /// <summary>
    /// Closing does no cleanup and returns an already completed task.
    /// </summary>
    public Task OnClosingAsync() => Task.CompletedTask;
}
