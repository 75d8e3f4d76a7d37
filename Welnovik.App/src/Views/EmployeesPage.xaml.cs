/*
 * Shows the employees view as window content, bound to the injected view model, and reloads that
 * model's data each time the host activates it.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>صفحة الموظفين</summary>
public partial class EmployeesPage : ContentView, IWindowContent
{
    private readonly EmployeesViewModel _vm;

    public EmployeesPage(EmployeesViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
    }

    public string Title => "الموظفين";

    public event System.Action RequestClose;

    public Task OnActivatedAsync() => _vm.LoadAsync();
    /// <summary>
    /// Closing needs no cleanup here, so it completes at once.
    /// </summary>
    public Task OnClosingAsync() => Task.CompletedTask;
}
