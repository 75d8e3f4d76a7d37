/*
 * Shows the view model's data in a window, reloading it through the model's load command each time
 * the window is activated.
 */
using Welnovik.App.ViewModels;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class InstallmentsListPage : ContentView, IWindowContent
{
    private readonly InstallmentsListViewModel _vm;

    public InstallmentsListPage(InstallmentsListViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "التقسيط";

    public event Action? RequestClose;

    /// <summary>
    /// Runs the load command with no parameter and returns its task for the caller to await.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadCommand.ExecuteAsync(null);

    public Task OnClosingAsync() => Task.CompletedTask;
}
