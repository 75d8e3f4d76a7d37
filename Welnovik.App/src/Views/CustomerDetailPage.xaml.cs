using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class CustomerDetailPage : ContentView, IWindowContent
{
	private readonly CustomerDetailViewModel _vm;

	/// <summary>
	/// View model comes from the caller; this view only binds it and never disposes it.
	/// </summary>
	public CustomerDetailPage(CustomerDetailViewModel vm)
	{
		InitializeComponent();
		BindingContext = _vm = vm;
	}

	public string Title => "بيانات العميل";
	/// <summary>
	/// Never raised within this class.
	/// </summary>
	public event Action? RequestClose;
	/// <summary>
	/// Reloads on every activation, so the balance is current again when the payment modal closes.
	/// </summary>
	public Task OnActivatedAsync() => _vm.LoadAsync();
	public Task OnClosingAsync() => Task.CompletedTask;
}
