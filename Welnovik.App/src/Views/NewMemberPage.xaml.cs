using System.ComponentModel;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// Клиентский раздел «Новый клиент». Реализует IWindowContent, чтобы открываться в FloatingWindow.
/// Window показывает Title в шапке.
/// </summary>
public partial class NewMemberPage : ContentView, IWindowContent
{
    private readonly NewMemberViewModel _vm = null!;

    public NewMemberPage(NewMemberViewModel vm)
    {
        InitializeComponent();
        // The field must be set before the handlers below are attached.
        BindingContext = _vm = vm;

        // VM не знает ничего про Window — отдаём ему callback вместо прямой ссылки.
        _vm.RequestClose = () => RequestClose?.Invoke();

        // Прокидываем PageTitle в наш Title для шапки Window.
        _vm.PropertyChanged += (_, e) =>
        {
            // Title is computed from PageTitle, so the window header only refreshes if a change to
            // Title is raised here.
            if (e.PropertyName == nameof(NewMemberViewModel.PageTitle))
                OnPropertyChanged(nameof(Title));
        };
    }

    // ===== IWindowContent ==============================================================

    public string Title => _vm.PageTitle;

    /// <summary>
    /// Raised both by the cancel button and by the view model's close request; the hosting window
    /// is expected to subscribe and close itself.
    /// </summary>
    public event Action? RequestClose;

    /// <summary>
    /// Loading runs on activation, not in the constructor, so data is fetched only once the window
    /// shows this content.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCancelClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
