/*
 * Wraps a NewTrainerViewModel as window content, relaying its title changes and close requests to
 * the host window and loading its data when the window activates.
 */
using System;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using System.Threading.Tasks;

namespace Welnovik.App.Views;

public partial class NewTrainerPage : ContentView, IWindowContent
{
    private readonly NewTrainerViewModel _vm;

    public NewTrainerPage(NewTrainerViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The view model's close request and the Cancel button both raise the same RequestClose
        // event.
        _vm.RequestClose = () => RequestClose?.Invoke();
        _vm.PropertyChanged += (_, e) =>
        {
            // Title is computed from PageTitle, so its change must be raised here for the host to
            // refresh.
            if (e.PropertyName == nameof(NewTrainerViewModel.PageTitle)) OnPropertyChanged(nameof(Title));
        };
    }

    public string Title => _vm.PageTitle;

    public event Action RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCancelClicked(object sender, EventArgs e) => RequestClose?.Invoke();
}
