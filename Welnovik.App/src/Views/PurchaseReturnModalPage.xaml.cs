/*
 * Wraps the purchase-return view model in a view that a hosting window can show, and routes close
 * requests from the view model and the cancel button into one RequestClose event.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

// Purchase-return modal content + IWindowContent adapter. RequestClose lets
// the hosting window close it.
public partial class PurchaseReturnModalPage : ContentView, IWindowContent
{
    private readonly PurchaseReturnModalViewModel _vm;

    public PurchaseReturnModalPage(PurchaseReturnModalViewModel vm)
    {
        InitializeComponent();
        BindingContext = _vm = vm;
        // The view model gets a callback into this event, so it can close the window without a
        // reference to it; with no subscriber, nothing happens.
        _vm.RequestClose = () => RequestClose?.Invoke();
    }

    public string Title => "مرتجع مشتريات";
    public event Action? RequestClose;

    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Cancel raises the event directly and never goes through the view model.
    /// </summary>
    private void OnCancelClicked(object sender, EventArgs e) => RequestClose?.Invoke();
}
