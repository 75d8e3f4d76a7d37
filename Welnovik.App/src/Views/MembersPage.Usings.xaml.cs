using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Refit;
using Welnovik.Api;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class MembersPage : ContentView, IWindowContent
{
}
