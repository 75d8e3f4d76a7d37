/*
 * Displays the accounts view as window content, with its bound view model loading data when
 * activated.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class AccountsPage : ContentView, IWindowContent
{
    private readonly AccountsViewModel _vm;
    public AccountsPage(AccountsViewModel vm) { InitializeComponent(); BindingContext=_vm=vm; }
    public string Title => "الحسابات";
    public event Action? RequestClose;
    /// <summary>
    /// Data is loaded on activation rather than in the constructor.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
