using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class AccountsPage : ContentView, IWindowContent
{
}
