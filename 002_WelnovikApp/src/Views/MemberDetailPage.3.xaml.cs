using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class MemberDetailPage : ContentView, IWindowContent
{
}
