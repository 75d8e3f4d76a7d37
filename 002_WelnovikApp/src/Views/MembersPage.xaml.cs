namespace Welnovik.App.Views;

using Welnovik.App.Services;
using Welnovik.App.ViewModels;

public partial class MembersPage : ContentView, IWindowContent
{
    private readonly MembersViewModel _vm;

    public MembersPage(MembersViewModel vm)
    {
        InitializeComponent();
        // The view model becomes the binding context too.
        BindingContext = _vm = vm;
    }

    public string Title => "المشتركين";
    public event Action? RequestClose;

    /// <summary>
    /// Runs on every activation, so the member list reloads each time the page is shown again, not
    /// only once.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
