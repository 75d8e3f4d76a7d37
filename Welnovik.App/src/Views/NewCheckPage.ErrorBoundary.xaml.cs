/*
 * Builds the view from its XAML, hands ContentHost and the view to ErrorBoundary, and raises
 * RequestClose when closing is requested.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class NewCheckPage : ContentView, IWindowContent
{
    public NewCheckPage()
    {
        InitializeComponent();
        ErrorBoundary.AttachContent(ContentHost, this);
    }

    private void OnCloseRequested()
    {
        // Does nothing when no handler is subscribed.
        RequestClose?.Invoke();
    }
}
