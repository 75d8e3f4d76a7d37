using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// شاشة الدرج — فتح الشيفت، إدخال/سحب نقدية، وإقفال الشيفت. Opened from the POS drawer chip.
/// </summary>
public partial class DrawerPage : ContentView, IWindowContent
{
    private readonly DrawerViewModel _vm;

    public DrawerPage(DrawerViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "الدرج";

    public event Action? RequestClose;

    /// <summary>Reloads the session and expected cash each time the window comes to the top.</summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnCloseClicked(object? sender, EventArgs e) => RequestClose?.Invoke();
}
