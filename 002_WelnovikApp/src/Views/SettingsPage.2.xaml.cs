using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{ }
