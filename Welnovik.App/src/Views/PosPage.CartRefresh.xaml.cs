using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    public void OnBackPressed() => Window?.Hide();

    public void OnAppeared() => FocusBox();

    public PosPage()
    {
        InitializeComponent();
        CartList.ItemTemplate = new DataTemplate(CreateCartLineView);
        ((PosViewModel)BindingContext).CartChanged = RefreshCart;
    }

    private void RefreshCart()
    {
        // Clearing the source first makes the list rebuild its rows even when Cart is the same
        // collection instance, since assigning an unchanged reference would not refresh it.
        CartList.ItemsSource = null;
        CartList.ItemsSource = ((PosViewModel)BindingContext).Cart;

        // N2 gives two decimals with group separators in the current culture, e.g. 1234.5 shows as
        // 1,234.50.
        TotalGrossLabel.Text = ((PosViewModel)BindingContext).TotalGross.ToString("N2");

        FocusBox();
    }

    /// <summary>
    /// Focus is queued 50 ms later on the current thread's dispatcher; with no dispatcher, nothing
    /// is queued.
    /// </summary>
    private void FocusBox() =>
        Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread()?.DispatchDelayed(TimeSpan.FromMilliseconds(50), () => BoxTentative.TryFocus());
}
