/*
 * Gives the reports view a parameterless constructor that builds its XAML-declared content.
 */
using Microsoft.Maui.Controls;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, Services.IWindowContent
{
    public ReportsPage()
    {
        // Named XAML elements stay null until this call.
        InitializeComponent();
    }
}
