/*
 * Hosted through IWindowContent, binds the view to a reports view model and reloads that model's
 * data on each activation; closing needs no work.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    private readonly ReportsViewModel _vm;

    public ReportsPage(ReportsViewModel vm)
    {
        InitializeComponent();
        // One instance serves both the bindings and the activation loads.
        BindingContext = _vm = vm;
    }

    public string Title => "التقارير";

    public Task OnActivatedAsync() => _vm.LoadAsync();

    public Task OnClosingAsync() => Task.CompletedTask;

    public event Action? RequestClose;
}
