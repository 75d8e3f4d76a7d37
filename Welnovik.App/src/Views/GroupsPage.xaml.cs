/*
 * Shows groups in a window by binding the view to the injected view model and loading its data
 * when the host calls OnActivatedAsync.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class GroupsPage : ContentView, IWindowContent
{
    private readonly GroupsViewModel _vm;

    public GroupsPage(GroupsViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "المجموعات";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();

    /// <summary>
    /// Closing needs no cleanup here, so this returns an already finished task.
    /// </summary>
    public Task OnClosingAsync() => Task.CompletedTask;
}
