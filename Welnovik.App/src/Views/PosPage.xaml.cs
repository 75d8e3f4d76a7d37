/*
 * Point-of-sale view that hands product taps and cart quantity changes to its PosViewModel, which
 * holds the cart and shift state. The cart row template is built in code, so each row's controls
 * bind to one CartLine and its −/+ buttons reach this page's handlers. On each activation,
 * categories are loaded once and the shift is refreshed.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    private readonly PosViewModel _vm;

    public PosPage(PosViewModel vm)
    {
        // InitializeComponent must run first: CartList and SearchEntry come from the XAML and are
        // null before it.
        InitializeComponent();
        InitializeBindings();
        // Rows are built in code so each −/+ button's Clicked handler can be wired to this page.
        CartList.ItemTemplate = new DataTemplate(CreateCartLineView);
        // The view model is assigned last, after the template is in place; the handlers below
        // reach this same instance through BindingContext.
        BindingContext = _vm = vm;
    }

    public string Title => "نقطة البيع";
    public event Action? RequestClose;

    public async Task OnActivatedAsync()
    {
        // An empty category list is the only trigger for loading, so later activations keep the
        // list already loaded.
        if (_vm.Categories.Count == 0) await _vm.LoadCategoriesAsync();
        // The shift is re-read on every activation: closing the drawer window re-activates this one.
        await _vm.RefreshShiftCommand.ExecuteAsync(null);
    }

    public Task OnClosingAsync() => Task.CompletedTask;

    private void OnInstallmentTapped(object sender, EventArgs e)
        => Nav.Open<InstallmentSalePage>(null, "installment-sale", "screen");

    /// <summary>
    /// Dispatch defers the focus call until the Completed event has finished, which puts the cursor
    /// back in the search box for the next entry.
    /// </summary>
    private void OnSearchCompleted(object sender, EventArgs e)
        => Dispatcher.Dispatch(() => SearchEntry.Focus());

    private View CreateCartLineView()
    {
        var nameEntry = new Entry();
        nameEntry.SetBinding(Entry.TextProperty, nameof(CartLine.Name), BindingMode.TwoWay);

        var priceEntry = new Entry { Keyboard = Keyboard.Numeric };
        priceEntry.SetBinding(Entry.TextProperty, nameof(CartLine.UnitPrice), BindingMode.TwoWay);

        var quantityPanel = new HorizontalStackLayout { Spacing = 4 };
        // The panel's context is the row's CartLine; the −/+ buttons inherit it, and their
        // handlers read the line from it.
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
        // N2 shows two decimals, e.g. 1234.5 is shown as 1,234.50 under an English culture.
        totalLabel.SetBinding(Label.TextProperty, nameof(CartLine.LineTotalGross), stringFormat: "{0:N2}");

        var grid = new Grid { ColumnSpacing = 8 };
        // The name column takes the remaining width; price, quantity and total size to their
        // content.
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
        // Only a Product is added. Clearing the selection lets the same product be tapped again,
        // and the event this raises has an empty selection, so nothing is added.
        if (e.CurrentSelection.FirstOrDefault() is Product p)
            ((PosViewModel)BindingContext).AddProduct(p);
        ((CollectionView)sender!).SelectedItem = null;
    }

    private void OnReduceQuantity(object? sender, EventArgs e)
    {
        // The line comes from the button's inherited context, so a button outside a cart row does
        // nothing.
        if (sender is VisualElement element && element.BindingContext is CartLine line)
        {
            ((PosViewModel)BindingContext).AdjustQuantity(line, -1);
        }
    }

    private void OnIncreaseQuantity(object? sender, EventArgs e)
    {
        if (sender is VisualElement element && element.BindingContext is CartLine line)
        {
            ((PosViewModel)BindingContext).AdjustQuantity(line, 1);
        }
    }
}
