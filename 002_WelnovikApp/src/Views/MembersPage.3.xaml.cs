using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Refit;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.Core.Contracts;

namespace Welnovik.App.Views;

public partial class MembersPage : ContentView, IWindowContent
{
}
