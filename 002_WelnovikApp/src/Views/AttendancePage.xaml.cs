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
    }

    public string Title => "الحضور";
    public event Action? RequestClose;

    public async Task OnActivatedAsync()
    {
        await _vm.LoadAsync();
        // Each activation adds another handler that is never removed, so after repeated
        // activations one busy change triggers several Focus calls.
        _vm.PropertyChanged += (_, e) =>
        {
            // In kiosk mode focus returns to the scan field only when IsBusy turns false.
            if (e.PropertyName == nameof(AttendanceViewModel.IsBusy) && !_vm.IsBusy && _vm.IsKiosk)
                ScanEntry.Focus();
        };
        ScanEntry.Focus();
    }
    public Task OnClosingAsync() => Task.CompletedTask;
}
