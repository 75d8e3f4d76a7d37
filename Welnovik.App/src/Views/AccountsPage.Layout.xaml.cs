/*
 * Builds the right-to-left accounts view in code: headings, five KPI cards, three tab buttons and
 * three cards whose visibility, lists, date range and commands bind by name to the binding
 * context. Pull-to-refresh runs LoadCommand.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class AccountsPage : ContentView, IWindowContent
{
    private VerticalStackLayout contentStack = null!;

    private void InitializeComponent()
    {
        AutomationId = "AccountsPage";
        FlowDirection = FlowDirection.RightToLeft;

        contentStack = new VerticalStackLayout { Padding = new Thickness(20), Spacing = 14 };

        var headingStack = new VerticalStackLayout { Spacing = 4 };
        headingStack.Children.Add(new Label { Text = "الحسابات", Style = Resource<Style>("HeadingXl") });
        headingStack.Children.Add(new Label { Text = "دليل الحسابات وأرصدتها الحالية", Style = Resource<Style>("SecondaryLabel") });
        var errorLabel = new Label { TextColor = Resource<Color>("Danger") };
        errorLabel.SetBinding(Label.TextProperty, nameof(AccountsViewModel.ErrorMessage));
        errorLabel.SetBinding(IsVisibleProperty, new Binding(nameof(AccountsViewModel.ErrorMessage), converter: Resource<IValueConverter>("StringToBoolConverter")));
        headingStack.Children.Add(errorLabel);
        contentStack.Children.Add(headingStack);

        var kpiGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10
        };
        kpiGrid.Add(KpiCard("أصول", "TotalAssets", "Success"), 0);
        kpiGrid.Add(KpiCard("التزامات", "TotalLiabilities", "Warning"), 1);
        kpiGrid.Add(KpiCard("حقوق ملكية", "TotalEquity", null), 2);
        kpiGrid.Add(KpiCard("إيرادات", "TotalRevenue", "Success"), 3);
        kpiGrid.Add(KpiCard("مصروفات", "TotalExpenses", "Danger"), 4);
        contentStack.Children.Add(kpiGrid);

        var tabGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 8
        };
        tabGrid.Add(TabButton("AccountsTabChart", "دليل الحسابات", "chart"), 0);
        tabGrid.Add(TabButton("AccountsTabJournal", "القيود اليومية", "journal"), 1);
        tabGrid.Add(TabButton("AccountsTabTrialBalance", "ميزان المراجعة", "trial_balance"), 2);
        contentStack.Children.Add(tabGrid);

        // Chart of accounts
        var chartCard = new Border { Style = Resource<Style>("ZwCard") };
        chartCard.SetBinding(VisualElement.IsVisibleProperty, "ShowChart");
        var chartStack = new VerticalStackLayout { Spacing = 14 };
        chartStack.Children.Add(new Label { Text = "دليل الحسابات", Style = Resource<Style>("HeadingMd") });
        var balancesList = new CollectionView
        {
            AutomationId = "AccountsBalancesList",
            EmptyView = "لا توجد حسابات",
            ItemTemplate = new DataTemplate(CreateBalanceItem)
        };
        balancesList.SetBinding(ItemsView.ItemsSourceProperty, "Balances");
        chartStack.Children.Add(balancesList);
        chartCard.Content = chartStack;
        contentStack.Children.Add(chartCard);

        // Journal
        var journalCard = new Border { Style = Resource<Style>("ZwCard"), AutomationId = "AccountsJournalCard" };
        journalCard.SetBinding(VisualElement.IsVisibleProperty, "ShowJournal");
        var journalStack = new VerticalStackLayout { Spacing = 14 };
        journalStack.Children.Add(new Label { Text = "القيود اليومية", Style = Resource<Style>("HeadingMd") });
        var journalList = new CollectionView
        {
            AutomationId = "AccountsJournalList",
            EmptyView = "لا توجد قيود",
            ItemTemplate = new DataTemplate(CreateJournalItem)
        };
        journalList.SetBinding(ItemsView.ItemsSourceProperty, "Journal");
        journalStack.Children.Add(journalList);
        journalCard.Content = journalStack;
        contentStack.Children.Add(journalCard);

        // Trial balance
        var trialCard = new Border { Style = Resource<Style>("ZwCard"), AutomationId = "AccountsTrialBalanceCard" };
        trialCard.SetBinding(VisualElement.IsVisibleProperty, "ShowTrialBalance");
        var trialStack = new VerticalStackLayout { Spacing = 14 };

        var trialHeader = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        trialHeader.Add(new Label { Text = "ميزان المراجعة", Style = Resource<Style>("HeadingMd") }, 0);

        var verdictText = new Label { FontSize = 11, TextColor = Resource<Color>("Success") };
        verdictText.SetBinding(Label.TextProperty, "TrialBalance.VerdictText");
        verdictText.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("TrialBalance.VerdictTone"),
            Value = "danger",
            Setters = { new Setter { Property = Label.TextColorProperty, Value = Resource<Color>("Danger") } }
        });

        var verdictPill = new Border
        {
            Style = Resource<Style>("ZwPillSuccess"),
            VerticalOptions = LayoutOptions.Center,
            Content = verdictText
        };
        verdictPill.Triggers.Add(new DataTrigger(typeof(Border))
        {
            Binding = new Binding("TrialBalance.VerdictTone"),
            Value = "danger",
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resource<Color>("DangerBg") } }
        });
        trialHeader.Add(verdictPill, 1);
        trialStack.Children.Add(trialHeader);

        var rangeGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10
        };
        var fromPicker = new DatePicker
        {
            AutomationId = "TrialBalanceFromPicker",
            BackgroundColor = Resource<Color>("Bg1"),
            TextColor = Resource<Color>("TextPrimary")
        };
        fromPicker.SetBinding(DatePicker.DateProperty, new Binding("TbFrom", BindingMode.TwoWay));
        rangeGrid.Add(fromPicker, 0);

        var toPicker = new DatePicker
        {
            AutomationId = "TrialBalanceToPicker",
            BackgroundColor = Resource<Color>("Bg1"),
            TextColor = Resource<Color>("TextPrimary")
        };
        toPicker.SetBinding(DatePicker.DateProperty, new Binding("TbTo", BindingMode.TwoWay));
        rangeGrid.Add(toPicker, 1);

        var loadButton = new Button
        {
            AutomationId = "TrialBalanceLoadButton",
            Text = "تحديث",
            Style = Resource<Style>("SecondaryButton"),
            HeightRequest = 40
        };
        loadButton.SetBinding(Button.CommandProperty, "LoadTrialBalanceCommand");
        rangeGrid.Add(loadButton, 2);
        trialStack.Children.Add(rangeGrid);

        var trialList = new CollectionView
        {
            AutomationId = "TrialBalanceList",
            EmptyView = "لا توجد أرصدة",
            ItemTemplate = new DataTemplate(CreateTrialBalanceItem)
        };
        trialList.SetBinding(ItemsView.ItemsSourceProperty, "TrialBalance.Accounts");
        trialStack.Children.Add(trialList);

        var totalsRow = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Padding = new Thickness(0, 8, 0, 0)
        };
        totalsRow.Add(new Label { Text = "الإجمالي", FontAttributes = FontAttributes.Bold, FontSize = 12 }, 0);
        var totalDebit = new Label { FontFamily = "JetBrainsMono", FontSize = 12, FontAttributes = FontAttributes.Bold };
        totalDebit.SetBinding(Label.TextProperty, new Binding("TrialBalance.TotalDebit", stringFormat: "مدين {0:N2}"));
        totalsRow.Add(totalDebit, 1);
        trialStack.Children.Add(totalsRow);

        trialCard.Content = trialStack;
        contentStack.Children.Add(trialCard);

        var scroll = new ScrollView { Content = contentStack };
        var refreshView = new RefreshView { Content = scroll };
        refreshView.SetBinding(RefreshView.CommandProperty, "LoadCommand");
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
        Content = refreshView;

        Border KpiCard(string caption, string valuePath, string? colorKey)
        {
            var body = new VerticalStackLayout { Spacing = 6 };
            body.Children.Add(new Label { Text = caption, Style = Resource<Style>("CaptionLabel") });
            var value = new Label { Style = Resource<Style>("KpiValueLabel") };
            value.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: "{0:N0}"));
            if (colorKey is not null) value.TextColor = Resource<Color>(colorKey);
            body.Children.Add(value);
            return new Border { Style = Resource<Style>("ZwKpiCard"), Content = body };
        }

        Button TabButton(string automationId, string text, string parameter)
        {
            var button = new Button
            {
                AutomationId = automationId,
                Text = text,
                Style = Resource<Style>("SecondaryButton"),
                HeightRequest = 36,
                FontSize = 12,
                CommandParameter = parameter
            };
            button.SetBinding(Button.CommandProperty, "SelectTabCommand");
            return button;
        }
    }

    // Item factories for the three lists: each call builds one fresh row.
    private object CreateBalanceItem() => CreateAccountTemplate().CreateContent();
    private object CreateJournalItem() => new JournalEntryRowTemplate { root = this }.LoadDataTemplate();
    private object CreateTrialBalanceItem() => new TrialBalanceRowTemplate().LoadDataTemplate();

    /// <summary>
    /// Yields null when there is no current application, the key is absent or the value isn't a T,
    /// so a missing style or color leaves the default.
    /// </summary>
    private static T? Resource<T>(string key) where T : class =>
        Application.Current?.Resources.TryGetValue(key, out var value) == true ? value as T : null;
}
