/*
 * Hosts the member detail view as window content, taking its title from the view model's name and
 * asking the view model to load when the window is activated.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class MemberDetailPage : ContentView, IWindowContent
{
    private readonly MemberDetailViewModel _vm;

    public MemberDetailPage(MemberDetailViewModel vm)
    {
        InitializeComponent();
        ApplyBindings();
        BindingContext = _vm = vm;
        // Re-emit Title whenever the member changes so the window's title bar updates.
        _vm.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(MemberDetailViewModel.Member)) OnPropertyChanged(nameof(Title));
        };
    }

    public string Title => _vm.Name;

    public event Action? RequestClose;

    /// <summary>
    /// Loads only when ServerId is positive and Member is already set; otherwise activation
    /// completes at once without loading.
    /// </summary>
    public Task OnActivatedAsync()
        => _vm is { ServerId: > 0, Member: not null } ? _vm.LoadAsync() : Task.CompletedTask;

    public Task OnClosingAsync() => Task.CompletedTask;
}
