using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data;

namespace Welnovik.App.Views;

public partial class NewCheckPage : ContentView, IWindowContent
{
    private readonly NewCheckViewModel _vm;

    public NewCheckPage(NewCheckViewModel vm)
    {
        InitializeComponent();
        // Data entry bindings resolve against the view model.
        BindingContext = _vm = vm;
        // The view model's close request is forwarded through this page's own RequestClose event,
        // so the window host sees the same event whether Cancel or the view model closes.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "شيك جديد";
    public event Action? RequestClose;
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync()   => Task.CompletedTask;

    private void OnCancelClicked(object? sender, EventArgs e)
        => RequestClose?.Invoke();
}
