/*
 * Hosts the purchases view model as a window page: the view model becomes the binding context, its
 * data loads on activation, and closing needs no work.
 */
using System.Threading.Tasks;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// قائمة أوامر الشراء + زر أمر شراء جديد.
/// </summary>
public partial class PurchasesPage : IWindowContent
{
    private readonly PurchasesViewModel _vm;

    public PurchasesPage(PurchasesViewModel vm)
    {
        InitializeComponent();
        // Bindings and activation loading share one view model instance.
        BindingContext = _vm = vm;
    }

    public string Title => "المشتريات";

    public event Action? RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;
}
