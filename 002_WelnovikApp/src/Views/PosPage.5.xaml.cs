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
        // Rows are built in code so each button's Clicked handler can be wired to this page.
        CartList.ItemTemplate = new DataTemplate(CreateCartLineView);
        ((PosViewModel)BindingContext).CartChanged = RefreshCart;
    }

    private View CreateCartLineView()
    {
        var nameEntry = new Entry();
        nameEntry.SetBinding(Entry.TextProperty, nameof(CartLine.Name), BindingMode.TwoWay);

        var priceEntry = new Entry { Keyboard = Keyboard.Numeric };
        priceEntry.SetBinding(Entry.TextProperty, nameof(CartLine.UnitPrice), BindingMode.TwoWay);

        var quantityPanel = new HorizontalStackLayout { Spacing = 4 };
        // Binding to "." passes the row's CartLine down to the buttons so the click handlers can
        // read it from BindingContext.
        quantityPanel.SetBinding(BindingContextProperty, ".");

        var reduceButton = new Button { Text = "-" };
        reduceButton.SetBinding(Button.CommandParameterProperty, ".");
        reduceButton.Clicked += OnReduceQuantity;

        var quantityEntry = new Entry { Keyboard = Keyboard.Numeric };
        quantityEntry.SetBinding(Entry.TextProperty, nameof(CartLine.Quantity), BindingMode.TwoWay);

        var increaseButton = new Button { Text = "+" };
        increaseButton.SetBinding(Button.CommandParameterProperty, ".");
        increaseButton.Clicked += OnIncreaseQuantity;

        quantityPanel.Add(reduceButton);
        quantityPanel.Add(quantityEntry);
        quantityPanel.Add(increaseButton);

        var totalLabel = new Label { VerticalOptions = LayoutOptions.Center };
        totalLabel.SetBinding(Label.TextProperty, nameof(CartLine.LineTotalGross), stringFormat: "{0:N2}");

        var grid = new Grid { ColumnSpacing = 8 };
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

        grid.Add(nameEntry, 0, 0);
        grid.Add(priceEntry, 1, 0);
        grid.Add(quantityPanel, 2, 0);
        grid.Add(totalLabel, 3, 0);

        return grid;
    }

    private void OnProductSelected(object? sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.FirstOrDefault() is Product p)
            ((PosViewModel)BindingContext).AddProduct(p);
        ((CollectionView)sender!).SelectedItem = null;
    }

    private void RefreshCart()
    {
        // Setting ItemsSource to null first forces the list to rebuild all rows even when Cart is
        // the same collection instance, so quantity and total changes made in place are shown.
        CartList.ItemsSource = null;
        CartList.ItemsSource = ((PosViewModel)BindingContext).Cart;

        TotalGrossLabel.Text = ((PosViewModel)BindingContext).TotalGross.ToString("N2");

        FocusBox();
    }

    /// <summary>
    /// The 50 ms delay lets the tap or list refresh finish first; focusing at once could be undone
    /// when the pressed button or rebuilt row takes focus.
    /// </summary>
    private void FocusBox() =>
        Dispatcher.GetForCurrentThread()?.DispatchDelayed(TimeSpan.FromMilliseconds(50), () => BoxTentative.TryFocus());

    private void OnReduceQuantity(object? sender, EventArgs e)
    {
        // The buttons inherit the CartLine from quantityPanel, whose BindingContext is bound to
        // the row item; without that binding this check fails and the click does nothing.
        if (sender is VisualElement element && element.BindingContext is CartLine line)
        {
            ((PosViewModel)BindingContext).AdjustQuantity(line, -1);
        }
        FocusBox();
    }

    private void OnIncreaseQuantity(object? sender, EventArgs e)
    {
        if (sender is VisualElement element && element.BindingContext is CartLine line)
        {
            ((PosViewModel)BindingContext).AdjustQuantity(line, 1);
        }
        FocusBox();
    }
}
