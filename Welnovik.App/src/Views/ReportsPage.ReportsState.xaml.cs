using Welnovik.App.ViewModels;
using Welnovik.App.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
#if WINDOWS
using Windows.Foundation;
#endif

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
    private sealed partial class ReportsState
    {
        public ReportsState()
        {
        }
    }
}
