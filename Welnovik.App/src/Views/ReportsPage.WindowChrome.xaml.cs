/*
 * Code-behind for a view that builds its XAML UI, binds it to a new ReportsViewModel, and forwards
 * minimize and close clicks, passing itself, to the shared WindowContentManager instance.
 */
using System;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    public ReportsPage()
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings pick up this view model.
        BindingContext = new ReportsViewModel();
    }

    private void OnMinimizeClicked(object? sender, EventArgs e)
        => WindowContentManager.Instance.MinimizeWindow(this);

    private void OnCloseClicked(object? sender, EventArgs e)
        => WindowContentManager.Instance.CloseWindow(this);

    private void OnTitleBarPointerPressed(object? sender, PointerEventArgs? e)
    {
    }

    private void OnTitleBarManipulationDelta(object? sender, PanUpdatedEventArgs e)
    {
    }

    private void OnResizeGripManipulationDelta(object? sender, PanUpdatedEventArgs e)
    {
    }
}
