#pragma warning disable CS0618

using Microsoft.Maui.Controls;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class ReportsPage : ContentView, IWindowContent
{
}
