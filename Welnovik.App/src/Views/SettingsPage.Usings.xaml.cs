using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Microsoft.Maui.Storage;
#if WINDOWS
using Windows.ApplicationModel;
using Windows.Media.Capture;
using Windows.Storage.Pickers;

using WinRT.Interop;
#endif

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
}
