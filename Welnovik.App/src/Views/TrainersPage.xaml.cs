/*
 * Shows trainers by binding to the injected view model, which also supplies the data load whenever
 * the hosting window activates this view.
 */
using CommunityToolkit.Mvvm.Messaging;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class TrainersPage : ContentView, IWindowContent
{
    private readonly TrainersViewModel _vm;

    public TrainersPage(TrainersViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;

    }

    public string Title => "المدربين";
    public event Action? RequestClose;

    /// <summary>
    /// Loading happens on activation rather than in the constructor, so each activation triggers a
    /// fresh load.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
