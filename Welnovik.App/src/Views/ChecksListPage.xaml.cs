/*
 * Window content that shows the checks list, bound to an injected view model whose data loads when
 * the content is activated.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// محفظة الشيكات: الشيكات الواردة والصادرة.
/// </summary>
public partial class ChecksListPage : ContentView, IWindowContent
{
    private readonly ChecksListViewModel _vm;
    public ChecksListPage(ChecksListViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }
    public string Title => "الشيكات";
    public event Action? RequestClose;
    /// <summary>
    /// Activation runs the load command with a null parameter and returns its task, so callers can
    /// await the load.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadCommand.ExecuteAsync(null);
    public Task OnClosingAsync() => Task.CompletedTask;
}
