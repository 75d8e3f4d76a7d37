using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Microsoft.Maui.Storage;
using Windows.ApplicationModel;
using Windows.Media.Capture;
using Windows.Storage.Pickers;

using WinRT.Interop;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
}
