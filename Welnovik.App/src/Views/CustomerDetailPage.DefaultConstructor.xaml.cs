/*
 * Gives the page a parameterless constructor that only loads its XAML-declared controls.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class CustomerDetailPage : ContentView, IWindowContent
{
    public CustomerDetailPage()
    {
        InitializeComponent();
    }
}
