using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    private readonly PosViewModel _vm;

    public PosPage(PosViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "نقطة البيع";
    public event Action? RequestClose;

    public async Task OnActivatedAsync()
    {
        // Categories are fetched only while the list is empty, so reactivating the window keeps
        // the loaded set and never reloads it.
        if (_vm.Categories.Count == 0) await _vm.LoadCategoriesAsync();
    }

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnInstallmentTapped(object sender, EventArgs e)
        => Nav.Open<InstallmentSalePage>(null, "installment-sale", "screen");

    /// <summary>
    /// Focus is dispatched to run after the completed search finishes, returning the cursor to the
    /// search box.
    /// </summary>
    private void OnSearchCompleted(object sender, EventArgs e)
        => Dispatcher.Dispatch(() => PosSearchBox.Focus());
}
