/*
 * Builds the installment-sale form in code, binding each control to view-model properties by name.
 */
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class InstallmentSalePage : ContentView, IWindowContent
{
    private void OnCancel() => RequestClose?.Invoke();

    /// <summary>
    /// shiftGate is added to the root Grid after the form, so it draws on top of it.
    /// </summary>
    private void InitializeComponent()
    {
        var customerSearch = new Entry { Placeholder = "Search customers" };
        customerSearch.SetBinding(Entry.TextProperty, nameof(InstallmentSaleViewModel.CustomerSearchText));
        customerSearch.SetBinding(Entry.ReturnCommandProperty, nameof(InstallmentSaleViewModel.SearchCustomersCommand));

        var customerCount = new Label();
        customerCount.SetBinding(Label.TextProperty, new Binding("VisibleCustomers.Count", stringFormat: "{0} customers"));

        var customers = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            HeightRequest = 160,
            ItemTemplate = new DataTemplate(() =>
            {
                var name = new Label();
                name.SetBinding(Label.TextProperty, "Name");
                return name;
            })
        };
        customers.SetBinding(ItemsView.ItemsSourceProperty, nameof(InstallmentSaleViewModel.VisibleCustomers));
        customers.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(InstallmentSaleViewModel.SelectedCustomer));

        var selectedCustomer = new Label { FontAttributes = FontAttributes.Bold };
        selectedCustomer.SetBinding(Label.TextProperty, "SelectedCustomer.Name");

        var productSearch = new Entry { Placeholder = "Search products" };
        productSearch.SetBinding(Entry.TextProperty, nameof(InstallmentSaleViewModel.ProductSearchText));
        productSearch.SetBinding(Entry.ReturnCommandProperty, nameof(InstallmentSaleViewModel.SearchProductsCommand));

        var productSearchButton = new Button { Text = "Search" };
        productSearchButton.SetBinding(Button.CommandProperty, nameof(InstallmentSaleViewModel.SearchProductsCommand));

        var products = new CollectionView
        {
            HeightRequest = 160,
            // One product (name, sale price); tapping it adds it to the cart.
            ItemTemplate = new DataTemplate(() =>
            {
                var row = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }, Padding = new Thickness(0d, 6d) };
                var name = new Label();
                name.SetBinding(Label.TextProperty, nameof(Product.NameAr));
                row.Add(name, 0);
                var price = new Label { FontFamily = "JetBrainsMono" };
                price.SetBinding(Label.TextProperty, new Binding(nameof(Product.SalePrice), stringFormat: "{0:N2}"));
                row.Add(price, 1);
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    nameof(InstallmentSaleViewModel.AddToCartCommand),
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(InstallmentSaleViewModel))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                row.GestureRecognizers.Add(tap);
                return row;
            })
        };
        products.SetBinding(ItemsView.ItemsSourceProperty, nameof(InstallmentSaleViewModel.VisibleProducts));

        var cart = new CollectionView { HeightRequest = 160, ItemTemplate = new DataTemplate(new CartRowTemplate().LoadDataTemplate) };
        cart.SetBinding(ItemsView.ItemsSourceProperty, nameof(InstallmentSaleViewModel.Cart));

        Entry NumberEntry(string path, string placeholder)
        {
            var entry = new Entry { Placeholder = placeholder, Keyboard = Keyboard.Numeric };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        var downPayment = NumberEntry(nameof(InstallmentSaleViewModel.DownPayment), "Down payment");
        var periods = NumberEntry(nameof(InstallmentSaleViewModel.Periods), "Periods");
        var periodLength = NumberEntry(nameof(InstallmentSaleViewModel.PeriodLengthMonths), "Months per period");
        var extraPct = NumberEntry(nameof(InstallmentSaleViewModel.ExtraPct), "Extra %");

        var initialDate = new DatePicker();
        initialDate.SetBinding(DatePicker.DateProperty, nameof(InstallmentSaleViewModel.InitialDate));

        Label TotalLabel(string path, string caption)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: caption + ": {0:N2}"));
            return label;
        }

        var baseTotal = TotalLabel(nameof(InstallmentSaleViewModel.BaseGrandTotal), "Total");
        var markup = TotalLabel(nameof(InstallmentSaleViewModel.Markup), "Markup");
        var finalTotal = TotalLabel(nameof(InstallmentSaleViewModel.FinalGrandTotal), "Grand total");
        var financedTotal = TotalLabel(nameof(InstallmentSaleViewModel.FinancedTotal), "Financed");

        var preview = new CollectionView { HeightRequest = 200, ItemTemplate = ScheduleRowTemplate() };
        preview.SetBinding(ItemsView.ItemsSourceProperty, nameof(InstallmentSaleViewModel.Preview));

        var error = new Label { TextColor = Colors.Red };
        error.SetBinding(Label.TextProperty, nameof(InstallmentSaleViewModel.ErrorMessage));
        error.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(InstallmentSaleViewModel.ErrorMessage)),
            Value = null,
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });

        var lastInvoice = new Label();
        lastInvoice.SetBinding(Label.TextProperty, nameof(InstallmentSaleViewModel.LastInvoiceNo));
        lastInvoice.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding(nameof(InstallmentSaleViewModel.LastInvoiceNo)),
            Value = null,
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });

        var submit = new Button { Text = "Submit" };
        submit.SetBinding(Button.CommandProperty, nameof(InstallmentSaleViewModel.SubmitCommand));

        var cancel = new Button { Text = "Cancel" };
        cancel.Clicked += (_, _) => OnCancel();

        var form = new VerticalStackLayout
        {
            Spacing = 8,
            Padding = 12,
            Children =
            {
                customerSearch,
                customerCount,
                customers,
                selectedCustomer,
                new HorizontalStackLayout { Spacing = 8, Children = { productSearch, productSearchButton } },
                products,
                cart,
                downPayment,
                periods,
                periodLength,
                extraPct,
                initialDate,
                baseTotal,
                markup,
                finalTotal,
                financedTotal,
                preview,
                error,
                lastInvoice,
                new HorizontalStackLayout { Spacing = 8, Children = { submit, cancel } }
            }
        };

        var shiftGate = new Grid
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5),
            Children =
            {
                new Label
                {
                    Text = "A shift must be open to sell.",
                    TextColor = Colors.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
            }
        };
        shiftGate.SetBinding(VisualElement.IsVisibleProperty, nameof(InstallmentSaleViewModel.ShiftGateBlocking));

        Content = new Grid
        {
            Children =
            {
                new ScrollView { Content = form },
                shiftGate
            }
        };
    }
}
