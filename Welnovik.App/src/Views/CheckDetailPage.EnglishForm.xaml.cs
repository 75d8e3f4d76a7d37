/*
 * Builds the check detail view in code rather than markup. Labelled fields bind two-way to the
 * Check properties, and the action buttons bind their visibility and commands by property name to
 * the view model. The endorse popup is stacked over the scrolling form in one Grid, and
 * IsEndorsePopupOpen shows or hides it.
 */
using Windows.System;
using Welnovik.App.ViewModels;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

public partial class CheckDetailPage : ContentView, IWindowContent
{
    public CheckDetailPage()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        var checkNumberEntry = new Entry { Placeholder = "Check number" };
        checkNumberEntry.SetBinding(Entry.TextProperty, "Check.CheckNumber", BindingMode.TwoWay);

        var directionLabel = new Label();
        directionLabel.SetBinding(Label.TextProperty, "Check.DirectionLabel");

        var statusLabel = new Label { FontAttributes = FontAttributes.Bold };
        statusLabel.SetBinding(Label.TextProperty, "Check.StatusLabel");

        var partyLabel = new Label();
        partyLabel.SetBinding(Label.TextProperty, "Check.PartyName");

        var bankEntry = new Entry { Placeholder = "Bank" };
        bankEntry.SetBinding(Entry.TextProperty, "Check.BankName", BindingMode.TwoWay);

        var amountEntry = new Entry { Placeholder = "Amount", Keyboard = Keyboard.Numeric };
        amountEntry.SetBinding(Entry.TextProperty, "Check.Amount", BindingMode.TwoWay);

        var dueDatePicker = new DatePicker();
        dueDatePicker.SetBinding(DatePicker.DateProperty, "Check.DueDate", BindingMode.TwoWay);

        var endorsedLabel = new Label();
        endorsedLabel.SetBinding(Label.TextProperty, "Check.EndorsedToSupplierName");
        endorsedLabel.Triggers.Add(HideWhen("Check.EndorsedToSupplierName", null));

        var errorLabel = new Label { TextColor = Colors.Red };
        errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
        errorLabel.Triggers.Add(HideWhen("ErrorMessage", string.Empty));

        var actions = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                CreateActionButton("Deposit", "CanDeposit", "DepositCommand"),
                CreateActionButton("Endorse", "CanEndorse", "StartEndorseCommand"),
                CreateActionButton("Clear", "CanClear", "ClearCommand"),
                CreateActionButton("Bounce", "CanBounce", "BounceCommand"),
                CreateActionButton("Cancel check", "CanCancel", "CancelCheckCommand")
            }
        };

        var journalView = new CollectionView();
        journalView.SetBinding(ItemsView.ItemsSourceProperty, "Check.JournalEntries");

        var details = new VerticalStackLayout
        {
            Padding = new Thickness(16),
            Spacing = 8,
            Children =
            {
                Field("Check number", checkNumberEntry),
                Field("Direction", directionLabel),
                Field("Status", statusLabel),
                Field("Party", partyLabel),
                Field("Bank", bankEntry),
                Field("Amount", amountEntry),
                Field("Due date", dueDatePicker),
                Field("Endorsed to", endorsedLabel),
                errorLabel,
                actions,
                Field("Journal entries", journalView)
            }
        };

        var supplierSearchBar = new SearchBar { Placeholder = "Search supplier" };
        supplierSearchBar.SetBinding(SearchBar.TextProperty, "SupplierSearchText", BindingMode.TwoWay);
        supplierSearchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchSuppliersCommand");

        var supplierList = new CollectionView
        {
            SelectionMode = SelectionMode.Single,
            HeightRequest = 240,
            ItemTemplate = new DataTemplate(() =>
            {
                var nameLabel = new Label { Padding = new Thickness(8, 4) };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                return nameLabel;
            })
        };
        supplierList.SetBinding(ItemsView.ItemsSourceProperty, "VisibleSuppliers");
        supplierList.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedSupplier", BindingMode.TwoWay);

        var selectedSupplierLabel = new Label { FontAttributes = FontAttributes.Bold };
        selectedSupplierLabel.SetBinding(Label.TextProperty, "SelectedSupplier.Name");

        var cancelEndorseButton = new Button { Text = "Cancel" };
        cancelEndorseButton.SetBinding(Button.CommandProperty, "CancelEndorseCommand");

        var confirmEndorseButton = new Button { Text = "Endorse" };
        confirmEndorseButton.SetBinding(Button.CommandProperty, "ConfirmEndorseCommand");

        var endorsePopup = new Grid
        {
            BackgroundColor = Color.FromArgb("#80000000"),
            Children =
            {
                new Border
                {
                    BackgroundColor = Colors.White,
                    Padding = new Thickness(16),
                    WidthRequest = 420,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Content = new VerticalStackLayout
                    {
                        Spacing = 8,
                        Children =
                        {
                            new Label { Text = "Endorse to supplier", FontAttributes = FontAttributes.Bold },
                            supplierSearchBar,
                            supplierList,
                            selectedSupplierLabel,
                            new HorizontalStackLayout
                            {
                                Spacing = 8,
                                HorizontalOptions = LayoutOptions.End,
                                Children = { cancelEndorseButton, confirmEndorseButton }
                            }
                        }
                    }
                }
            }
        };
        endorsePopup.SetBinding(VisualElement.IsVisibleProperty, "IsEndorsePopupOpen", BindingMode.TwoWay);

        Content = new Grid
        {
            Children =
            {
                new ScrollView { Content = details },
                endorsePopup
            }
        };
    }

    private static View Field(string caption, View view) =>
        new VerticalStackLayout
        {
            Spacing = 2,
            Children =
            {
                new Label { Text = caption, FontSize = 12 },
                view
            }
        };

    private static Button CreateActionButton(string text, string visibilityPath, string commandPath)
    {
        var button = new Button { Text = text };
        button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }

    /// <summary>
    /// The label is hidden while the bound value equals the given value, such as null for the
    /// endorsed supplier name or an empty string for the error message.
    /// </summary>
    private static DataTrigger HideWhen(string path, object? value) =>
        new(typeof(Label))
        {
            Binding = new Binding(path),
            Value = value,
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        };
}
