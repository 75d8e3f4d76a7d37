using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class CustomerDetailPage : ContentView, IWindowContent
{
	/// <summary>
	/// View model comes from the caller; this view only binds it and never disposes it.
	/// </summary>
	public CustomerDetailPage(CustomerDetailViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

	public string Title => "بيانات العميل";
	/// <summary>
	/// Never raised within this class.
	/// </summary>
	public event Action? RequestClose;
	public Task OnActivatedAsync() => Task.CompletedTask;
	public Task OnClosingAsync() => Task.CompletedTask;
}
