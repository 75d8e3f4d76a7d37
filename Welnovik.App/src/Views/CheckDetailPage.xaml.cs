/*
 * Shows one cheque and lets the user move it through its lifecycle, with the whole view built in
 * code and bound by path name to the CheckDetailViewModel given to the constructor. Each lifecycle
 * button takes its visibility and its command from a matching pair of view-model members through
 * CreateActionButton. Journal lines and supplier results are drawn by per-item templates from the
 * two static loaders. Picking a supplier in the endorse overlay sends the tapped row back to the
 * view model through a command found on the page's binding context.
 */
namespace Welnovik.App.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Entities;

/// <summary>
/// Check detail. Shows the check, its lifecycle actions
/// (Deposit / Endorse / Clear / Bounce / Cancel), its journal entries, and the endorse panel.
/// </summary>
public partial class CheckDetailPage : ContentView, IWindowContent
{
    /// <summary>
    /// Nav applies the query ({id}) to BindingContext after resolving the page, so it must be set
    /// here; the view model then loads the cheque itself.
    /// </summary>
    public CheckDetailPage(CheckDetailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// The title is a fixed string with no binding, so it does not change with the loaded cheque.
    /// </summary>
    public string Title => "تفاصيل الشيك";
    public event Action? RequestClose;
    /// <summary>
    /// Neither hook does any work, so nothing is reloaded when the window is activated again.
    /// </summary>
    public Task OnActivatedAsync() => Task.CompletedTask;
    public Task OnClosingAsync() => Task.CompletedTask;

    /// <summary>
    /// Looks a key up in the application-wide resources only; returns null when there is no current
    /// application or no such key, so styles and colours set from it are simply left unset.
    /// </summary>
    private static object FindResource(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
            return value;
        return null;
    }

    /// <summary>
    /// Builds the page in code. The endorse overlay is added after the scroll view, so it draws on
    /// top and covers the page while IsEndorsePopupOpen is true.
    /// </summary>
    private void InitializeComponent()
    {
        AutomationId = "CheckDetailPage";
        FlowDirection = FlowDirection.RightToLeft;

        var stringToBool = (IValueConverter)FindResource("StringToBoolConverter");

        // Header card
        var checkNumberLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontAttributes = FontAttributes.Bold,
            FontSize = 16,
        };
        checkNumberLabel.SetBinding(Label.TextProperty, new Binding("Check.CheckNumber"));

        var directionLabel = new Label { FontSize = 12 };
        directionLabel.SetBinding(Label.TextProperty, new Binding("Check.DirectionLabel"));
        directionLabel.SetValue(Label.TextColorProperty, FindResource("TextSecondary"));

        var titleStack = new VerticalStackLayout { Spacing = 2 };
        titleStack.Children.Add(checkNumberLabel);
        titleStack.Children.Add(directionLabel);

        var statusLabel = new Label { AutomationId = "CheckStatusLabel", FontSize = 12 };
        statusLabel.SetBinding(Label.TextProperty, new Binding("Check.StatusLabel"));

        var statusPill = new Border { VerticalOptions = LayoutOptions.Center, Content = statusLabel };
        statusPill.SetValue(VisualElement.StyleProperty, FindResource("ZwPillSuccess"));

        var headerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };
        headerGrid.Add(titleStack, 0);
        headerGrid.Add(statusPill, 1);

        var partyLabel = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold };
        partyLabel.SetBinding(Label.TextProperty, new Binding("Check.PartyName"));

        var bankLabel = new Label { FontSize = 11 };
        bankLabel.SetBinding(Label.TextProperty, new Binding("Check.BankName") { FallbackValue = "بدون بنك" });
        bankLabel.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));

        var partyStack = new VerticalStackLayout { Spacing = 2 };
        partyStack.Children.Add(partyLabel);
        partyStack.Children.Add(bankLabel);

        var amountLabel = new Label
        {
            FontFamily = "JetBrainsMono",
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            HorizontalOptions = LayoutOptions.End,
        };
        amountLabel.SetBinding(Label.TextProperty, new Binding("Check.Amount", stringFormat: "{0:N2}"));
        amountLabel.SetValue(Label.TextColorProperty, FindResource("Success"));

        var dueDateSpan = new Span();
        dueDateSpan.SetBinding(Span.TextProperty, new Binding("Check.DueDate", stringFormat: "{0:dd/MM/yyyy}") { FallbackValue = "—" });

        var dueDateLabel = new Label
        {
            Margin = new Thickness(0, 8, 0, 0),
            FontSize = 11,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "الاستحقاق: " },
                    dueDateSpan,
                },
            },
        };
        dueDateLabel.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));

        var endorsedToSpan = new Span();
        endorsedToSpan.SetBinding(Span.TextProperty, new Binding("Check.EndorsedToSupplierName"));

        var endorsedToLabel = new Label
        {
            Margin = new Thickness(0, 8, 0, 0),
            FontSize = 11,
            HorizontalOptions = LayoutOptions.End,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "مُظهَّر لـ: " },
                    endorsedToSpan,
                },
            },
        };
        endorsedToLabel.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));
        endorsedToLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Check.EndorsedToSupplierName", converter: stringToBool));

        var detailsGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
            },
        };
        detailsGrid.Add(partyStack, 0, 0);
        detailsGrid.Add(amountLabel, 1, 0);
        detailsGrid.Add(dueDateLabel, 0, 1);
        detailsGrid.Add(endorsedToLabel, 1, 1);

        var cardStack = new VerticalStackLayout { Spacing = 10 };
        cardStack.Children.Add(headerGrid);
        cardStack.Children.Add(detailsGrid);

        var card = new Border
        {
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12) },
            Padding = new Thickness(16),
            Content = cardStack,
        };
        card.SetValue(VisualElement.BackgroundColorProperty, FindResource("Bg2"));
        card.SetValue(Border.StrokeProperty, FindResource("BorderSubtle"));

        // Error message
        var errorLabel = new Label { FontSize = 12 };
        errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorMessage"));
        errorLabel.SetValue(Label.TextColorProperty, FindResource("Danger"));
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorMessage", converter: stringToBool));

        // Lifecycle actions
        var depositButton = CreateActionButton("CheckDepositButton", "🏦 إيداع", "PrimaryButton", "CanDeposit", "DepositCommand");
        var endorseButton = CreateActionButton("CheckEndorseButton", "↪\uFE0F تظهير لمورد", "PrimaryButton", "CanEndorse", "StartEndorseCommand");
        var clearButton = CreateActionButton("CheckClearButton", "✅ صرف", "PrimaryButton", "CanClear", "ClearCommand");
        var bounceButton = CreateActionButton("CheckBounceButton", "↩\uFE0F ارتداد", "SecondaryButton", "CanBounce", "BounceCommand");
        var cancelButton = CreateActionButton("CheckCancelButton", "✖\uFE0F إلغاء", "SecondaryButton", "CanCancel", "CancelCheckCommand");

        var actionsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            },
            ColumnSpacing = 10,
            RowSpacing = 10,
        };
        actionsGrid.Add(depositButton, 0, 0);
        actionsGrid.Add(endorseButton, 1, 0);
        actionsGrid.Add(clearButton, 0, 0);
        actionsGrid.Add(bounceButton, 0, 1);
        actionsGrid.Add(cancelButton, 1, 1);

        // Journal entries
        var journalHeading = new Label { Text = "القيود المحاسبية" };
        journalHeading.SetValue(VisualElement.StyleProperty, FindResource("HeadingMd"));

        var journalList = new CollectionView
        {
            AutomationId = "CheckJournalEntriesList",
            EmptyView = "لا توجد قيود بعد",
            ItemTemplate = new DataTemplate(LoadJournalEntryTemplate),
        };
        journalList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Check.JournalEntries"));

        var contentStack = new VerticalStackLayout { Padding = new Thickness(20), Spacing = 14 };
        contentStack.Children.Add(card);
        contentStack.Children.Add(errorLabel);
        contentStack.Children.Add(actionsGrid);
        contentStack.Children.Add(journalHeading);
        contentStack.Children.Add(journalList);

        var scroll = new ScrollView { Content = contentStack };

        // Endorse panel
        var endorseTitle = new Label { Text = "تظهير الشيك لمورد" };
        endorseTitle.SetValue(VisualElement.StyleProperty, FindResource("HeadingMd"));

        var supplierSearchEntry = new Entry
        {
            AutomationId = "CheckEndorseSupplierSearchEntry",
            Placeholder = "ابحث عن مورد...",
        };
        supplierSearchEntry.SetValue(VisualElement.StyleProperty, FindResource("SearchEntry"));
        supplierSearchEntry.SetBinding(Entry.TextProperty, new Binding("SupplierSearchText", BindingMode.TwoWay));
        supplierSearchEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("SearchSuppliersCommand"));

        var supplierResults = new CollectionView
        {
            AutomationId = "CheckEndorseSupplierResults",
            HeightRequest = 150,
            ItemTemplate = new DataTemplate(LoadSupplierTemplate),
        };
        supplierResults.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VisibleSuppliers"));

        var selectedSupplierLabel = new Label { FontSize = 12 };
        selectedSupplierLabel.SetBinding(Label.TextProperty, new Binding("SelectedSupplier.Name", stringFormat: "المحدد: {0}"));
        selectedSupplierLabel.SetValue(Label.TextColorProperty, FindResource("Success"));
        selectedSupplierLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedSupplier.Name", converter: stringToBool));

        var endorseCancelButton = new Button { AutomationId = "CheckEndorseCancelButton", Text = "إلغاء" };
        endorseCancelButton.SetValue(VisualElement.StyleProperty, FindResource("SecondaryButton"));
        endorseCancelButton.SetBinding(Button.CommandProperty, new Binding("CancelEndorseCommand"));

        var endorseConfirmButton = new Button { AutomationId = "CheckEndorseConfirmButton", Text = "تأكيد التظهير" };
        endorseConfirmButton.SetValue(VisualElement.StyleProperty, FindResource("PrimaryButton"));
        endorseConfirmButton.SetBinding(Button.CommandProperty, new Binding("ConfirmEndorseCommand"));

        var endorseButtonsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
            },
            ColumnSpacing = 8,
        };
        endorseButtonsGrid.Add(endorseCancelButton, 0);
        endorseButtonsGrid.Add(endorseConfirmButton, 1);

        var endorseStack = new VerticalStackLayout { Spacing = 10 };
        endorseStack.Children.Add(endorseTitle);
        endorseStack.Children.Add(supplierSearchEntry);
        endorseStack.Children.Add(supplierResults);
        endorseStack.Children.Add(selectedSupplierLabel);
        endorseStack.Children.Add(endorseButtonsGrid);

        var endorsePopup = new Border
        {
            AutomationId = "CheckEndorsePopup",
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(14) },
            Padding = new Thickness(20),
            WidthRequest = 340,
            MaximumHeightRequest = 400,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = new ScrollView { Content = endorseStack },
        };
        endorsePopup.SetValue(VisualElement.BackgroundColorProperty, FindResource("Bg1"));
        endorsePopup.SetValue(Border.StrokeProperty, FindResource("BorderSubtle"));

        var endorseOverlay = new Grid();
        endorseOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEndorsePopupOpen"));
        endorseOverlay.SetValue(VisualElement.BackgroundColorProperty, FindResource("ScrimOverlay"));
        endorseOverlay.Children.Add(endorsePopup);

        var rootGrid = new Grid();
        rootGrid.Children.Add(scroll);
        rootGrid.Children.Add(endorseOverlay);

        Content = rootGrid;
    }

    /// <summary>
    /// One journal line of the cheque (a CheckJournalEntryRow): number, date, description, debit.
    /// </summary>
    private static object LoadJournalEntryTemplate()
    {
        // In a journal row, the description column takes the leftover width, so long text is cut
        // at its tail instead of pushing the debit off the row.
        var row = new Grid
        {
            Padding = new Thickness(0, 8),
            ColumnSpacing = 12,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
        };

        // Each row is its own grid, so Auto columns would size differently per row; the fixed
        // width of 80 keeps numbers and dates aligned down the list.
        var entryNoLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 11, WidthRequest = 80 };
        entryNoLabel.SetBinding(Label.TextProperty, new Binding(nameof(CheckJournalEntryRow.EntryNo)));
        entryNoLabel.SetValue(Label.TextColorProperty, FindResource("Success"));
        row.Add(entryNoLabel, 0);

        var dateLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 11, WidthRequest = 80 };
        // Uses the same day/month/year format as the header's due date.
        dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(CheckJournalEntryRow.EntryDate), stringFormat: "{0:dd/MM/yyyy}"));
        dateLabel.SetValue(Label.TextColorProperty, FindResource("TextTertiary"));
        row.Add(dateLabel, 1);

        var descriptionLabel = new Label { FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation };
        descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(CheckJournalEntryRow.Description)));
        row.Add(descriptionLabel, 2);

        var debitLabel = new Label { FontFamily = "JetBrainsMono", FontSize = 12 };
        // Under a culture with comma grouping, a debit of 1234.5 shows as "1,234.50".
        debitLabel.SetBinding(Label.TextProperty, new Binding(nameof(CheckJournalEntryRow.TotalDebit), stringFormat: "{0:N2}"));
        row.Add(debitLabel, 3);

        return row;
    }

    /// <summary>
    /// One supplier in the endorse search results. The list has no selection binding, so tapping
    /// the row is the only way to pick: it runs the view model's PickSupplierCommand with the row.
    /// </summary>
    private static object LoadSupplierTemplate()
    {
        // The label is the whole row, so its padding is what gives the tap target its height.
        var nameLabel = new Label { FontSize = 13, Padding = new Thickness(4, 8) };
        nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Supplier.Name)));

        var tap = new TapGestureRecognizer();
        // Inside the template the binding context is the Supplier, so the command is found by
        // walking up to the nearest ancestor whose binding context is a CheckDetailViewModel.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
            nameof(CheckDetailViewModel.PickSupplierCommand),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckDetailViewModel))));
        // The path "." passes the Supplier item itself as the command parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        nameLabel.GestureRecognizers.Add(tap);

        return nameLabel;
    }

    /// <summary>
    /// Visibility and command both come from the binding context by path name.
    /// </summary>
    private static Button CreateActionButton(string automationId, string text, string styleKey, string visiblePath, string commandPath)
    {
        var button = new Button { AutomationId = automationId, Text = text };
        button.SetValue(VisualElement.StyleProperty, FindResource(styleKey));
        // When a flag such as CanDeposit is false the button is hidden, so only the actions the
        // view model allows are shown.
        button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
        // Paths are plain strings with no compile-time check; a misspelt path leaves the button
        // with no command.
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        return button;
    }
}
