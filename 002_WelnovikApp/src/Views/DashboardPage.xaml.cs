using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class DashboardPage : ContentView, IWindowContent
{
    private readonly DashboardViewModel _vm;

    public DashboardPage(DashboardViewModel vm)
    {
        InitializeComponent();
        // Same instance is kept so activation reloads the bound model.
        BindingContext = _vm = vm;
    }

    public string Title => "لوحة التحكم";

    public event Action? RequestClose;

    /// <summary>
    /// Runs on every activation, so dashboard data reloads each time the window is shown, not just
    /// once.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
