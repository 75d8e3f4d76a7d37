/*
 * Shows the expenses list as window content, binds it to its view model and loads the data on
 * activation.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class ExpensesListPage : ContentView, IWindowContent
{
    private readonly ExpensesListViewModel _vm;

    public ExpensesListPage(ExpensesListViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "المصروفات";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();
    /// <summary>
    /// Closing needs no cleanup, so it completes at once.
    /// </summary>
    public Task OnClosingAsync() => Task.CompletedTask;
}
