using Microsoft.Maui.Graphics;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;
using Welnovik.Sync;
using Microsoft.Maui.Controls;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, Welnovik.App.Services.IWindowContent
{
}
