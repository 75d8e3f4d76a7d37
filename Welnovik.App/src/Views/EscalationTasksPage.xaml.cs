using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class EscalationTasksPage : ContentView, IWindowContent
{
    private readonly EscalationTasksViewModel _vm;

    public EscalationTasksPage(EscalationTasksViewModel vm)
    {
        InitializeComponent();
        // The XAML compiled bindings target EscalationTasksViewModel, so the injected view model
        // doubles as the binding context.
        BindingContext = _vm = vm;
    }

    public string Title => "متابعة الموظفين";

    public event Action? RequestClose;

    /// <summary>
    /// Reloads on every activation, so the list and counts reflect changes made elsewhere.
    /// </summary>
    public Task OnActivatedAsync() => _vm.LoadAsync();
    public Task OnClosingAsync() => Task.CompletedTask;
}
