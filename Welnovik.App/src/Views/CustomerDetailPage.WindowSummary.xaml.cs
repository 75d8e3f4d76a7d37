/*
 * Builds a customer detail view in code and binds its header, stats, balance, action buttons,
 * recent invoices and statement panel to a CustomerDetailViewModel supplied as the binding
 * context. When the binding context changes, the view detaches from the previous view model,
 * subscribes to the new one, awaits its load command and then raises SummaryChange with a title
 * and subtitle for the hosting window. CreateMetadata separately describes the view for window
 * hosting, using the current customer's id and name.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Welnovik.App.Resources.Strings;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class CustomerDetailPage : ContentView, IWindowContent
{
    /// <summary>
    /// Holds the view model this view is subscribed to, so the handler can be removed when the
    /// binding context is replaced.
    /// </summary>
    private CustomerDetailViewModel? _vm;

    public CustomerDetailPage()
    {
        BuildLayout();
    }

    private void BuildLayout()
    {
        var nameLabel = new Label { FontSize = 24, FontAttributes = FontAttributes.Bold };
        nameLabel.SetBinding(Label.TextProperty, nameof(Customer.Name));
        var codeLabel = new Label();
        codeLabel.SetBinding(Label.TextProperty, nameof(Customer.Code));
        var phoneLabel = new Label();
        phoneLabel.SetBinding(Label.TextProperty, nameof(Customer.Phone));
        var tierLabel = new Label();
        tierLabel.SetBinding(Label.TextProperty, nameof(Customer.Tier));
        var headerPanel = new VerticalStackLayout
        {
            Spacing = 4,
            Children = { nameLabel, codeLabel, phoneLabel, tierLabel }
        };
        // Rebinding the panel's own BindingContext to Customer makes the child labels' short paths
        // such as Name and Code resolve against the customer rather than the view model.
        headerPanel.SetBinding(BindingContextProperty, nameof(CustomerDetailViewModel.Customer));

        var invoiceCountLabel = new Label();
        invoiceCountLabel.SetBinding(Label.TextProperty, nameof(CustomerStats.InvoiceCount));
        var lifetimeValueLabel = new Label();
        lifetimeValueLabel.SetBinding(Label.TextProperty, nameof(CustomerStats.LifetimeValue));
        var avgInvoiceLabel = new Label();
        avgInvoiceLabel.SetBinding(Label.TextProperty, nameof(CustomerStats.AvgInvoice));
        var statsPanel = new HorizontalStackLayout
        {
            Spacing = 16,
            Children = { invoiceCountLabel, lifetimeValueLabel, avgInvoiceLabel }
        };
        // Same technique as the header: the stat labels' paths resolve against Stats.
        statsPanel.SetBinding(BindingContextProperty, nameof(CustomerDetailViewModel.Stats));

        var balanceLabel = new Label();
        balanceLabel.SetBinding(Label.TextProperty, nameof(Customer.CurrentBalance));
        var loyaltyPointsLabel = new Label();
        loyaltyPointsLabel.SetBinding(Label.TextProperty, nameof(Customer.LoyaltyPoints));
        var balancePanel = new HorizontalStackLayout
        {
            Spacing = 16,
            Children = { balanceLabel, loyaltyPointsLabel }
        };
        balancePanel.SetBinding(BindingContextProperty, nameof(CustomerDetailViewModel.Customer));

        var collectPaymentButton = new Button { Text = "Collect payment" };
        collectPaymentButton.SetBinding(Button.CommandProperty, nameof(CustomerDetailViewModel.CollectPaymentCommand));
        var openStatementButton = new Button { Text = "Statement" };
        openStatementButton.SetBinding(Button.CommandProperty, nameof(CustomerDetailViewModel.OpenStatementCommand));
        var actionsPanel = new HorizontalStackLayout
        {
            Spacing = 8,
            Children = { collectPaymentButton, openStatementButton }
        };

        var recentInvoicesView = new CollectionView();
        recentInvoicesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(CustomerDetailViewModel.RecentInvoices));

        var statementTitleLabel = new Label { FontAttributes = FontAttributes.Bold };
        // This panel keeps the view model as its context, so the customer name needs a dotted path
        // here.
        statementTitleLabel.SetBinding(Label.TextProperty, "Customer.Name");
        var closeStatementButton = new Button { Text = "Close" };
        closeStatementButton.SetBinding(Button.CommandProperty, nameof(CustomerDetailViewModel.CloseStatementCommand));
        var statementFromPicker = new DatePicker();
        // TwoWay lets date picks flow back into StatementFrom and StatementTo, where
        // LoadStatementCommand can read them.
        statementFromPicker.SetBinding(DatePicker.DateProperty, nameof(CustomerDetailViewModel.StatementFrom), BindingMode.TwoWay);
        var statementToPicker = new DatePicker();
        statementToPicker.SetBinding(DatePicker.DateProperty, nameof(CustomerDetailViewModel.StatementTo), BindingMode.TwoWay);
        var loadStatementButton = new Button { Text = "Load" };
        loadStatementButton.SetBinding(Button.CommandProperty, nameof(CustomerDetailViewModel.LoadStatementCommand));
        var statementEntriesView = new CollectionView();
        statementEntriesView.SetBinding(ItemsView.ItemsSourceProperty, "Statement.Entries");
        var closingTextLabel = new Label();
        closingTextLabel.SetBinding(Label.TextProperty, "Statement.ClosingText");
        var statementPanel = new VerticalStackLayout
        {
            Spacing = 8,
            Children =
            {
                new HorizontalStackLayout { Spacing = 8, Children = { statementTitleLabel, closeStatementButton } },
                new HorizontalStackLayout { Spacing = 8, Children = { statementFromPicker, statementToPicker, loadStatementButton } },
                statementEntriesView,
                closingTextLabel
            }
        };
        // The whole statement section is shown only while IsStatementOpen is true.
        statementPanel.SetBinding(IsVisibleProperty, nameof(CustomerDetailViewModel.IsStatementOpen));

        var refreshView = new RefreshView
        {
            Content = new ScrollView
            {
                Content = new VerticalStackLayout
                {
                    Padding = 16,
                    Spacing = 12,
                    Children = { headerPanel, statsPanel, balancePanel, actionsPanel, recentInvoicesView, statementPanel }
                }
            }
        };
        refreshView.SetBinding(RefreshView.CommandProperty, nameof(CustomerDetailViewModel.LoadCommand));
        // TwoWay means a pull gesture that sets IsRefreshing is written into IsBusy, and clearing
        // IsBusy in the view model stops the spinner.
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(CustomerDetailViewModel.IsBusy), BindingMode.TwoWay);

        Content = refreshView;
    }

    /// <summary>
    /// The load is awaited before the final UpdateSummary call, so that call sees the loaded
    /// customer and stats. Property changes raised during the load already trigger summary updates
    /// through the subscription.
    /// </summary>
    protected override async void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Detaching first stops a replaced view model from still driving this view's summary.
        if (_vm is not null) _vm.PropertyChanged -= OnVmPropertyChanged;

        _vm = BindingContext as CustomerDetailViewModel;
        // Subscribing and loading happen only when the context is a CustomerDetailViewModel with a
        // LoadCommand. Otherwise, UpdateSummary still runs and falls back to whatever data, or
        // defaults, it finds.
        if (_vm?.LoadCommand is { })
        {
            _vm.PropertyChanged += OnVmPropertyChanged;
            await _vm.LoadCommand.ExecuteAsync(null);
        }

        UpdateSummary();
    }

    public WindowContentMetadata CreateMetadata()
    {
        var customer = _vm?.Customer;
        // With no customer loaded, the key is 0, so StableKey becomes "customer-0" and the
        // EntityId parameter is 0.
        var key = customer?.Id ?? 0;
        var title = string.IsNullOrWhiteSpace(customer?.Name)
            ? "Customer"
            : customer.Name!;
        return new WindowContentMetadata
        {
            Kind = WindowContentKind.CustomerDetail,
            StableKey = $"customer-{key}",
            Title = title,
            Subtitle = "Customer details",
            IconGlyph = "\uE77B",
            UsesSingleWindow = false,
            Parameters = { [WindowContentParameterKeys.EntityId] = customer?.Id ?? 0L }
        };
    }

    /// <summary>
    /// Every property change, whatever its name, recomputes and re-raises the summary.
    /// </summary>
    private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdateSummary();
    }

    /// <summary>
    /// Builds the subtitle from up to two parts. For example, InvoiceCount 3 and CurrentBalance -25
    /// produce the invoices text for 3 and the credit text for 25, joined by ", ". With no invoices
    /// and a zero balance, the default subtitle is used.
    /// </summary>
    private void UpdateSummary()
    {
        var name = _vm?.Customer?.Name;
        var stats = _vm?.Stats;
        var balance = _vm?.Customer?.CurrentBalance ?? 0m;
        var invoices = stats?.InvoiceCount ?? 0;
        var parts = new System.Collections.Generic.List<string>();
        if (invoices > 0)
            parts.Add(string.Format(Labels.Customer_Summary_Invoices, invoices));
        if (balance != 0)
            parts.Add(balance < 0
                ? string.Format(Labels.Customer_Summary_Credit, -balance)
                : string.Format(Labels.Customer_Summary_Balance, balance));

        // The event is raised on every call, even when the title and subtitle are unchanged.
        SummaryChange?.Invoke(this, new WindowContentSummaryChangedEventArgs
        {
            Title = string.IsNullOrWhiteSpace(name) ? Labels.Customer_DefaultTitle : name,
            Subtitle = parts.Count > 0 ? string.Join(", ", parts) : Labels.Customer_DefaultSubtitle
        });
    }

    public event System.EventHandler<WindowContentSummaryChangedEventArgs>? SummaryChange;
}
