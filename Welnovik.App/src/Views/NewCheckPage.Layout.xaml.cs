/*
 * Builds the new-check form in code as a right-to-left grid: a heading, a scrolling body of bound
 * party and detail cards, and a cancel/save bar, with styles looked up by key.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Welnovik.App.Views
{
    public partial class NewCheckPage : ContentView, global::Welnovik.App.Services.IWindowContent
    {
        private void InitializeComponent()
        {
            AutomationId = "NewCheckPage";
            FlowDirection = FlowDirection.RightToLeft;

            var root = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                Padding = new Thickness(20),
                RowSpacing = 16
            };

            var title = new Label { Text = "شيك جديد", Style = (Style)FindStaticResource("HeadingXl") };
            Grid.SetRow(title, 0);
            root.Children.Add(title);

            var scroll = new ScrollView();
            Grid.SetRow(scroll, 1);
            var body = new VerticalStackLayout { Spacing = 14 };

            // Party card
            var partyCard = new Border { Style = (Style)FindStaticResource("ZwCard") };
            var partyStack = new VerticalStackLayout { Spacing = 10 };

            var directionGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 10
            };

            var directionInButton = new Button
            {
                AutomationId = "NewCheckDirectionInButton",
                Text = "⬇ وارد من عميل",
                Style = (Style)FindStaticResource("PrimaryButton"),
                CommandParameter = "in"
            };
            Grid.SetColumn(directionInButton, 0);
            directionInButton.SetBinding(Button.CommandProperty, new Binding("SetDirectionCommand"));
            directionGrid.Children.Add(directionInButton);

            var directionOutButton = new Button
            {
                AutomationId = "NewCheckDirectionOutButton",
                Text = "⬆ صادر لمورد",
                Style = (Style)FindStaticResource("SecondaryButton"),
                CommandParameter = "out"
            };
            Grid.SetColumn(directionOutButton, 1);
            directionOutButton.SetBinding(Button.CommandProperty, new Binding("SetDirectionCommand"));
            directionGrid.Children.Add(directionOutButton);

            partyStack.Children.Add(directionGrid);

            var searchStack = new VerticalStackLayout { Spacing = 4 };
            var partyLabel = new Label { Style = (Style)FindStaticResource("CaptionLabel") };
            partyLabel.SetBinding(Label.TextProperty, new Binding("PartyLabel"));
            searchStack.Children.Add(partyLabel);

            var partySearchEntry = new Entry
            {
                AutomationId = "NewCheckPartySearchEntry",
                Style = (Style)FindStaticResource("SearchEntry"),
                Placeholder = "ابحث بالاسم أو الكود..."
            };
            partySearchEntry.SetBinding(Entry.TextProperty, new Binding("PartySearchText", BindingMode.TwoWay));
            partySearchEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("SearchPartyCommand"));
            searchStack.Children.Add(partySearchEntry);
            partyStack.Children.Add(searchStack);

            var customerResults = new CollectionView
            {
                AutomationId = "NewCheckPartyResultsCustomers",
                HeightRequest = 140,
                ItemTemplate = new DataTemplate(new CustomerResultTemplate { root = this }.LoadDataTemplate)
            };
            customerResults.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VisibleCustomers"));
            customerResults.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCustomer"));
            partyStack.Children.Add(customerResults);

            var supplierResults = new CollectionView
            {
                AutomationId = "NewCheckPartyResultsSuppliers",
                HeightRequest = 140,
                ItemTemplate = new DataTemplate(new SupplierResultTemplate { root = this }.LoadDataTemplate)
            };
            supplierResults.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VisibleSuppliers"));
            supplierResults.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsCustomer", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            partyStack.Children.Add(supplierResults);

            var selectedPartyLabel = new Label { FontSize = 12 };
            selectedPartyLabel.SetBinding(Label.TextProperty, new Binding("SelectedPartyName", stringFormat: "المحدد: {0}"));
            selectedPartyLabel.SetValue(Label.TextColorProperty, FindStaticResource("Success"));
            selectedPartyLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SelectedPartyName", converter: (IValueConverter)FindStaticResource("StringToBoolConverter")));
            partyStack.Children.Add(selectedPartyLabel);

            partyCard.Content = partyStack;
            body.Children.Add(partyCard);

            // Details card
            var detailsCard = new Border { Style = (Style)FindStaticResource("ZwCard") };
            var detailsStack = new VerticalStackLayout { Spacing = 12 };
            detailsStack.Children.Add(new Label { Text = "تفاصيل الشيك", Style = (Style)FindStaticResource("HeadingMd") });

            var detailsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                ColumnSpacing = 14,
                RowSpacing = 12
            };

            var amountStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(amountStack, 0);
            Grid.SetColumn(amountStack, 0);
            amountStack.Children.Add(new Label { Text = "المبلغ", Style = (Style)FindStaticResource("CaptionLabel") });
            var amountEntry = new Entry
            {
                AutomationId = "NewCheckAmountEntry",
                Style = (Style)FindStaticResource("ZwEntry"),
                Keyboard = Keyboard.Numeric,
                Placeholder = "0.00"
            };
            amountEntry.SetBinding(Entry.TextProperty, new Binding("Amount", BindingMode.TwoWay));
            amountStack.Children.Add(amountEntry);
            detailsGrid.Children.Add(amountStack);

            var numberStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(numberStack, 0);
            Grid.SetColumn(numberStack, 1);
            numberStack.Children.Add(new Label { Text = "رقم الشيك", Style = (Style)FindStaticResource("CaptionLabel") });
            var numberEntry = new Entry
            {
                AutomationId = "NewCheckNumberEntry",
                Style = (Style)FindStaticResource("ZwEntry"),
                Placeholder = "مثال: 1234567"
            };
            numberEntry.SetBinding(Entry.TextProperty, new Binding("CheckNumber", BindingMode.TwoWay));
            numberStack.Children.Add(numberEntry);
            detailsGrid.Children.Add(numberStack);

            var bankStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(bankStack, 1);
            Grid.SetColumn(bankStack, 0);
            bankStack.Children.Add(new Label { Text = "اسم البنك (اختياري)", Style = (Style)FindStaticResource("CaptionLabel") });
            var bankEntry = new Entry
            {
                AutomationId = "NewCheckBankNameEntry",
                Style = (Style)FindStaticResource("ZwEntry"),
                Placeholder = "مثال: البنك الأهلي المصري"
            };
            bankEntry.SetBinding(Entry.TextProperty, new Binding("BankName", BindingMode.TwoWay));
            bankStack.Children.Add(bankEntry);
            detailsGrid.Children.Add(bankStack);

            var dueDateStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(dueDateStack, 1);
            Grid.SetColumn(dueDateStack, 1);
            dueDateStack.Children.Add(new Label { Text = "تاريخ الاستحقاق", Style = (Style)FindStaticResource("CaptionLabel") });
            var dueDatePicker = new DatePicker { AutomationId = "NewCheckDueDatePicker" };
            dueDatePicker.SetBinding(DatePicker.DateProperty, new Binding("DueDate", BindingMode.TwoWay));
            dueDatePicker.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Bg2"));
            dueDatePicker.SetValue(DatePicker.TextColorProperty, FindStaticResource("TextPrimary"));
            dueDateStack.Children.Add(dueDatePicker);
            detailsGrid.Children.Add(dueDateStack);

            var notesStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetRow(notesStack, 2);
            Grid.SetColumn(notesStack, 0);
            Grid.SetColumnSpan(notesStack, 2);
            notesStack.Children.Add(new Label { Text = "ملاحظات (اختياري)", Style = (Style)FindStaticResource("CaptionLabel") });
            var notesEntry = new Entry
            {
                AutomationId = "NewCheckNotesEntry",
                Style = (Style)FindStaticResource("ZwEntry")
            };
            notesEntry.SetBinding(Entry.TextProperty, new Binding("Notes", BindingMode.TwoWay));
            notesStack.Children.Add(notesEntry);
            detailsGrid.Children.Add(notesStack);

            detailsStack.Children.Add(detailsGrid);
            detailsCard.Content = detailsStack;
            body.Children.Add(detailsCard);

            var errorLabel = new Label { FontSize = 12 };
            errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorMessage"));
            errorLabel.SetValue(Label.TextColorProperty, FindStaticResource("Danger"));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ErrorMessage", converter: (IValueConverter)FindStaticResource("StringToBoolConverter")));
            body.Children.Add(errorLabel);

            scroll.Content = body;
            root.Children.Add(scroll);

            // Action buttons
            var actionsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 10
            };
            Grid.SetRow(actionsGrid, 2);

            var cancelButton = new Button
            {
                AutomationId = "NewCheckCancelButton",
                Text = "إلغاء",
                Style = (Style)FindStaticResource("SecondaryButton")
            };
            Grid.SetColumn(cancelButton, 0);
            cancelButton.Clicked += OnCancelClicked;
            actionsGrid.Children.Add(cancelButton);

            var submitButton = new Button
            {
                AutomationId = "NewCheckSubmitButton",
                Text = "حفظ الشيك",
                Style = (Style)FindStaticResource("PrimaryButton")
            };
            Grid.SetColumn(submitButton, 1);
            submitButton.SetBinding(Button.CommandProperty, new Binding("SubmitCommand"));
            actionsGrid.Children.Add(submitButton);

            root.Children.Add(actionsGrid);

            Content = root;
        }

        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key throws out of InitializeComponent, so a misspelled style name stops
            // the page from being built.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
