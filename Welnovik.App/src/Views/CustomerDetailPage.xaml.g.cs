using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace Welnovik.App.Views;

public partial class CustomerDetailPage : ContentView, global::Welnovik.App.Services.IWindowContent
{
    private void InitializeComponent()
    {
        object Resource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
        }

        Border KpiCard(int column, string caption, Label valueLabel)
        {
            var captionLabel = new Label { Text = caption };
            captionLabel.SetValue(VisualElement.StyleProperty, Resource("CaptionLabel"));
            valueLabel.SetValue(VisualElement.StyleProperty, Resource("KpiValueLabel"));

            var card = new Border
            {
                Content = new VerticalStackLayout { Spacing = 6, Children = { captionLabel, valueLabel } }
            };
            Grid.SetColumn(card, column);
            card.SetValue(VisualElement.StyleProperty, Resource("ZwKpiCard"));
            return card;
        }

        AutomationId = "CustomerDetailPage";
        FlowDirection = FlowDirection.RightToLeft;

        // Customer header card
        var avatarLabel = new Label
        {
            Text = "ز",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            FontSize = 22
        };
        avatarLabel.SetValue(Label.TextColorProperty, Resource("TextOnBrand"));

        var avatar = new Border
        {
            WidthRequest = 56,
            HeightRequest = 56,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(999) },
            Stroke = Brush.Transparent,
            Content = avatarLabel
        };
        Grid.SetColumn(avatar, 0);
        avatar.SetValue(VisualElement.BackgroundColorProperty, Resource("BrandFill"));

        var nameLabel = new Label();
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        nameLabel.SetValue(VisualElement.StyleProperty, Resource("HeadingLg"));

        var codeSpan = new Span();
        codeSpan.SetBinding(Span.TextProperty, new Binding("Code"));
        var phoneSpan = new Span();
        phoneSpan.SetBinding(Span.TextProperty, new Binding("Phone") { FallbackValue = "" });

        var codeLabel = new Label
        {
            FontSize = 11,
            FontFamily = "JetBrainsMono",
            FormattedText = new FormattedString { Spans = { codeSpan, new Span { Text = "  ·  " }, phoneSpan } }
        };
        codeLabel.SetValue(Label.TextColorProperty, Resource("TextTertiary"));

        var identityStack = new VerticalStackLayout
        {
            Spacing = 3,
            VerticalOptions = LayoutOptions.Center,
            Children = { nameLabel, codeLabel }
        };
        Grid.SetColumn(identityStack, 1);

        var tierLabel = new Label { FontSize = 11 };
        tierLabel.SetBinding(Label.TextProperty, new Binding("Tier"));
        tierLabel.SetValue(Label.TextColorProperty, Resource("Info"));

        var tierPill = new Border { VerticalOptions = LayoutOptions.Start, Content = tierLabel };
        Grid.SetColumn(tierPill, 2);
        tierPill.SetValue(VisualElement.StyleProperty, Resource("ZwPillInfo"));

        var headerCard = new Border
        {
            Content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                ColumnSpacing = 16,
                Children = { avatar, identityStack, tierPill }
            }
        };
        headerCard.SetValue(VisualElement.StyleProperty, Resource("ZwCard"));
        headerCard.SetBinding(BindableObject.BindingContextProperty, new Binding("Customer"));

        // Statistics
        var invoiceCountLabel = new Label();
        invoiceCountLabel.SetBinding(Label.TextProperty, new Binding("InvoiceCount"));

        var lifetimeLabel = new Label();
        lifetimeLabel.SetBinding(Label.TextProperty, new Binding("LifetimeValue", stringFormat: "{0:N0}"));
        lifetimeLabel.SetValue(Label.TextColorProperty, Resource("Success"));

        var avgInvoiceLabel = new Label();
        avgInvoiceLabel.SetBinding(Label.TextProperty, new Binding("AvgInvoice", stringFormat: "{0:N0}"));

        var statsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10,
            Children =
            {
                KpiCard(0, "عدد الفواتير", invoiceCountLabel),
                KpiCard(1, "مبيعات إجمالية", lifetimeLabel),
                KpiCard(2, "متوسط الفاتورة", avgInvoiceLabel)
            }
        };
        statsGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("Stats"));

        // Balance and loyalty card
        var balanceCaption = new Label { Text = "الرصيد الحالي" };
        balanceCaption.SetValue(VisualElement.StyleProperty, Resource("CaptionLabel"));

        var balanceLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 20, FontAttributes = FontAttributes.Bold };
        balanceLabel.SetBinding(Label.TextProperty, new Binding("CurrentBalance", stringFormat: "{0:N2}"));

        var balanceStack = new VerticalStackLayout { Spacing = 3, Children = { balanceCaption, balanceLabel } };
        Grid.SetColumn(balanceStack, 0);

        var pointsCaption = new Label { Text = "نقاط الولاء", HorizontalOptions = LayoutOptions.End };
        pointsCaption.SetValue(VisualElement.StyleProperty, Resource("CaptionLabel"));

        var pointsLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.End
        };
        pointsLabel.SetBinding(Label.TextProperty, new Binding("LoyaltyPoints", stringFormat: "{0:N0}"));
        pointsLabel.SetValue(Label.TextColorProperty, Resource("Warning"));

        var pointsStack = new VerticalStackLayout
        {
            Spacing = 3,
            HorizontalOptions = LayoutOptions.End,
            Children = { pointsCaption, pointsLabel }
        };
        Grid.SetColumn(pointsStack, 1);

        var balanceCard = new Border
        {
            Content = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
                Children = { balanceStack, pointsStack }
            }
        };
        balanceCard.SetValue(VisualElement.StyleProperty, Resource("ZwCard"));
        balanceCard.SetBinding(BindableObject.BindingContextProperty, new Binding("Customer"));

        // Actions
        var collectPaymentButton = new Button { AutomationId = "CustomerDetailCollectPaymentButton", Text = "💵 تحصيل دفعة" };
        Grid.SetColumn(collectPaymentButton, 0);
        collectPaymentButton.SetValue(VisualElement.StyleProperty, Resource("PrimaryButton"));
        collectPaymentButton.SetBinding(Button.CommandProperty, new Binding("CollectPaymentCommand"));

        var statementButton = new Button { AutomationId = "CustomerDetailStatementButton", Text = "📄 كشف حساب" };
        Grid.SetColumn(statementButton, 1);
        statementButton.SetValue(VisualElement.StyleProperty, Resource("SecondaryButton"));
        statementButton.SetBinding(Button.CommandProperty, new Binding("OpenStatementCommand"));

        var actionsGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            ColumnSpacing = 10,
            Children = { collectPaymentButton, statementButton }
        };

        // Recent invoices
        var invoicesTitle = new Label { Text = "آخر الفواتير" };
        invoicesTitle.SetValue(VisualElement.StyleProperty, Resource("HeadingMd"));

        var invoicesList = new CollectionView
        {
            AutomationId = "CustomerDetailInvoicesList",
            EmptyView = "لا توجد فواتير لهذا العميل",
            ItemTemplate = new DataTemplate(new InvoiceRowTemplate { root = this }.LoadDataTemplate)
        };
        invoicesList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("RecentInvoices"));

        var invoicesCard = new Border
        {
            Content = new VerticalStackLayout { Spacing = 10, Children = { invoicesTitle, invoicesList } }
        };
        invoicesCard.SetValue(VisualElement.StyleProperty, Resource("ZwCard"));

        var contentStack = new VerticalStackLayout
        {
            Padding = new Thickness(20),
            Spacing = 14,
            Children = { headerCard, statsGrid, balanceCard, actionsGrid, invoicesCard }
        };

        var refreshView = new RefreshView { Content = new ScrollView { Content = contentStack } };
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("LoadCommand"));
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));

        // Statement overlay header
        var statementTitle = new Label { Text = "كشف حساب" };
        statementTitle.SetValue(VisualElement.StyleProperty, Resource("HeadingMd"));

        var statementCustomerLabel = new Label { FontSize = 12 };
        statementCustomerLabel.SetBinding(Label.TextProperty, new Binding("Customer.Name"));
        statementCustomerLabel.SetValue(Label.TextColorProperty, Resource("TextTertiary"));

        var statementTitleStack = new VerticalStackLayout { Spacing = 2, Children = { statementTitle, statementCustomerLabel } };
        Grid.SetColumn(statementTitleStack, 0);

        var closeStatementButton = new Button
        {
            AutomationId = "CustomerStatementCloseButton",
            Text = "✕",
            HeightRequest = 30,
            Padding = new Thickness(10, 0)
        };
        Grid.SetColumn(closeStatementButton, 1);
        closeStatementButton.SetValue(VisualElement.StyleProperty, Resource("GhostButton"));
        closeStatementButton.SetBinding(Button.CommandProperty, new Binding("CloseStatementCommand"));

        var statementHeader = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Children = { statementTitleStack, closeStatementButton }
        };
        Grid.SetRow(statementHeader, 0);

        // Statement date range
        var fromPicker = new DatePicker { AutomationId = "StatementFromPicker" };
        Grid.SetColumn(fromPicker, 0);
        fromPicker.SetBinding(DatePicker.DateProperty, new Binding("StatementFrom", BindingMode.TwoWay));
        fromPicker.SetValue(VisualElement.BackgroundColorProperty, Resource("Bg1"));
        fromPicker.SetValue(DatePicker.TextColorProperty, Resource("TextPrimary"));

        var toPicker = new DatePicker { AutomationId = "StatementToPicker" };
        Grid.SetColumn(toPicker, 1);
        toPicker.SetBinding(DatePicker.DateProperty, new Binding("StatementTo", BindingMode.TwoWay));
        toPicker.SetValue(VisualElement.BackgroundColorProperty, Resource("Bg1"));
        toPicker.SetValue(DatePicker.TextColorProperty, Resource("TextPrimary"));

        var loadStatementButton = new Button { AutomationId = "StatementLoadButton", Text = "تحديث", HeightRequest = 40 };
        Grid.SetColumn(loadStatementButton, 2);
        loadStatementButton.SetValue(VisualElement.StyleProperty, Resource("SecondaryButton"));
        loadStatementButton.SetBinding(Button.CommandProperty, new Binding("LoadStatementCommand"));

        var statementFilters = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10,
            Children = { fromPicker, toPicker, loadStatementButton }
        };
        Grid.SetRow(statementFilters, 1);

        // Statement entries
        var statementEntriesList = new CollectionView
        {
            AutomationId = "CustomerStatementList",
            EmptyView = "لا توجد حركات في هذه الفترة",
            ItemTemplate = new DataTemplate(new StatementEntryTemplate { root = this }.LoadDataTemplate)
        };
        Grid.SetRow(statementEntriesList, 2);
        statementEntriesList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Statement.Entries"));

        // Statement footer
        var closingCaption = new Label { Text = "الرصيد النهائي", FontSize = 12, VerticalOptions = LayoutOptions.Center };
        Grid.SetColumn(closingCaption, 0);
        closingCaption.SetValue(Label.TextColorProperty, Resource("TextTertiary"));

        var closingBalanceLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 16, FontAttributes = FontAttributes.Bold };
        Grid.SetColumn(closingBalanceLabel, 1);
        closingBalanceLabel.SetBinding(Label.TextProperty, new Binding("Statement.ClosingText"));
        closingBalanceLabel.SetValue(Label.TextColorProperty, Resource("Warning"));

        var statementFooter = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Padding = new Thickness(0, 8, 0, 0),
            Children = { closingCaption, closingBalanceLabel }
        };
        Grid.SetRow(statementFooter, 3);

        var statementPanel = new Border
        {
            WidthRequest = 640,
            MaximumHeightRequest = 560,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "CustomerStatementOverlay",
            Content = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)
                },
                RowSpacing = 10,
                Children = { statementHeader, statementFilters, statementEntriesList, statementFooter }
            }
        };
        statementPanel.SetValue(VisualElement.StyleProperty, Resource("ZwCard"));

        var statementOverlay = new Grid { Children = { statementPanel } };
        statementOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStatementOpen"));
        statementOverlay.SetValue(VisualElement.BackgroundColorProperty, Resource("ScrimOverlay"));

        Content = new Grid { Children = { refreshView, statementOverlay } };
    }
}
