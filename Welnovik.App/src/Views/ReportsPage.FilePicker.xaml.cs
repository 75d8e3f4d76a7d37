/*
 * Hosts the reports view with a fresh view model and offers a helper that shows a single-file open
 * dialog filtered by extension; the show and hide hooks do nothing.
 */
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    private List<string>? _pickedFilePaths;
    public ReportsPage()
    {
        InitializeComponent();
        BindingContext = new ReportsViewModel();
    }
    private async Task<string?> PickFileAsync(string[] extensions)
    {
        var picker = new FileOpenPicker();
        picker.SuggestedStartLocation = PickerLocationId.Desktop;
        // Each filter entry must be "*" or start with a dot, such as ".pdf".
        foreach (var ext in extensions)
            picker.FileTypeFilter.Add(ext);
        // Desktop apps must bind the picker to a window handle before showing it, or the call
        // fails.
        InitializeWithWindow.Initialize(picker, StartupImportWindowService.CurrentWindowHwnd);
        var file = await picker.PickSingleFileAsync();
        // Null when the user cancels.
        return file?.Path;
    }
    public Task OnHiddenAsync()
    {
        return Task.CompletedTask;
    }
    public Task OnShowingAsync()
    {
        return Task.CompletedTask;
    }

}
