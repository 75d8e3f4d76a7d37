/*
 * Hosts the attendance view model as a window page: each activation reloads its data and then puts
 * focus in the scan field, so scanning can start without a click.
 */
using Welnovik.App.ViewModels;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class AttendancePage : ContentView, IWindowContent
{
    private readonly AttendanceViewModel _vm;

    public AttendancePage(AttendanceViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // Subscribed once: in kiosk mode focus returns to the scan field when IsBusy turns false.
        _vm.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AttendanceViewModel.IsBusy) && !_vm.IsBusy && _vm.IsKiosk)
                ScanEntry.Focus();
        };
    }

    public string Title => "الحضور";
    public event Action? RequestClose;

    public async Task OnActivatedAsync()
    {
        // Focus is set only after the awaited load finishes.
        await _vm.LoadAsync();
        ScanEntry.Focus();
    }
    public Task OnClosingAsync() => Task.CompletedTask;
}
