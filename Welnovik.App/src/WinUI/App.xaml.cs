using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace Welnovik.App.WinUI;

public partial class App : MauiWinUIApplication
{
    public App()
    {
        // A .NET exception escaping into WinUI tears the app down silently — record it
        // before letting the process die, so there is still something to read afterwards.
        UnhandledException += (_, e) =>
        {
            try
            {
                System.IO.File.AppendAllText(
                    @"C:\welnovik\maui-crash.log",
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [WinUI] {e.Exception}\n\n");
                // Leaving Handled false keeps the crash fatal; this handler only records it.
                e.Handled = false;
            }
            catch { /* never let the crash logger itself crash */ }
        };
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            try
            {
                // Appends, so reports accumulate. If the folder is missing, the write throws and
                // the exception is swallowed.
                System.IO.File.AppendAllText(
                    @"C:\welnovik\maui-crash.log",
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [AppDomain] {e.ExceptionObject}\n\n");
            }
            catch { }
        };
        InitializeComponent();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
