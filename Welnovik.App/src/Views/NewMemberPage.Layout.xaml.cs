/*
 * Builds the new-member form in code as a right-to-left, three-row grid: header, a scrolling card
 * of inputs, and a cancel/submit footer. Controls bind by path to properties and commands on the
 * inherited BindingContext. Field and ChoiceButton give captions and choice buttons one shared
 * shape.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class NewMemberPage : ContentView, IWindowContent
{
    private void InitializeComponent()
    {
        AutomationId = "NewMemberPage";
        FlowDirection = FlowDirection.RightToLeft;

        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            Padding = 14,
            RowSpacing = 8
        };

        var header = new VerticalStackLayout { Spacing = 2 };
        var heading = new Label { Style = StyleOf("HeadingLg") };
        heading.SetBinding(Label.TextProperty, new Binding("PageHeading"));
        header.Add(heading);
        header.Add(new Label { Text = "اشتراك جيم / نادي / حضانة — يُنشأ برقم عضوية تلقائي", Style = StyleOf("SecondaryLabel"), FontSize = 11.5 });
        root.Add(header, 0, 0);

        var card = new VerticalStackLayout { Spacing = 8 };
        card.Add(new Label { Text = "بيانات العضو", Style = StyleOf("HeadingMd"), FontSize = 14 });

        var memberGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1.3, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1.6, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10
        };

        var nameEntry = new Entry { AutomationId = "NewMemberNameEntry", Style = StyleOf("ZwEntry"), HeightRequest = 40, Placeholder = "اسم العضو" };
        nameEntry.SetBinding(Entry.TextProperty, new Binding("Name", BindingMode.TwoWay));
        memberGrid.Add(Field("الاسم", nameEntry), 0);

        var phoneEntry = new Entry { AutomationId = "NewMemberPhoneEntry", Style = StyleOf("ZwEntry"), HeightRequest = 40, Keyboard = Keyboard.Telephone, Placeholder = "01xxxxxxxxx" };
        phoneEntry.SetBinding(Entry.TextProperty, new Binding("Phone", BindingMode.TwoWay));
        memberGrid.Add(Field("الهاتف (اختياري)", phoneEntry), 1);

        var emailEntry = new Entry { AutomationId = "NewMemberEmailEntry", Style = StyleOf("ZwEntry"), HeightRequest = 40, Keyboard = Keyboard.Email };
        emailEntry.SetBinding(Entry.TextProperty, new Binding("Email", BindingMode.TwoWay));
        memberGrid.Add(Field("البريد (اختياري)", emailEntry), 2);

        var genders = new HorizontalStackLayout { Spacing = 6 };
        genders.Add(ChoiceButton("NewMemberGenderMale", "ذكر", "SetGenderCommand", "m"));
        genders.Add(ChoiceButton("NewMemberGenderFemale", "أنثى", "SetGenderCommand", "f"));
        memberGrid.Add(Field("النوع", genders), 3);

        card.Add(memberGrid);

        card.Add(new BoxView { HeightRequest = 1, BackgroundColor = (Color)Resource("BorderSubtle") });
        card.Add(new Label { Text = "الاشتراك", Style = StyleOf("HeadingMd"), FontSize = 14 });

        var planGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10
        };

        var planPicker = new Picker { AutomationId = "NewMemberPlanPicker", HeightRequest = 40 };
        planPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Plans"));
        planPicker.ItemDisplayBinding = new Binding("Label");
        planPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedPlan", BindingMode.TwoWay));
        planPicker.Title = "اختر الخطة";
        planPicker.BackgroundColor = (Color)Resource("Bg1");
        planGrid.Add(Field("خطة الاشتراك", planPicker), 0);

        var groupPicker = new Picker { AutomationId = "NewMemberGroupPicker", HeightRequest = 40 };
        groupPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Groups"));
        groupPicker.ItemDisplayBinding = new Binding("Name");
        groupPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedGroup", BindingMode.TwoWay));
        groupPicker.Title = "بدون مجموعة";
        groupPicker.BackgroundColor = (Color)Resource("Bg1");
        planGrid.Add(Field("المجموعة (اختياري)", groupPicker), 1);

        card.Add(planGrid);

        var selected = new FormattedString();
        selected.Spans.Add(new Span { Text = "المختار: " });
        var planName = new Span();
        planName.SetBinding(Span.TextProperty, new Binding("SelectedPlan.NameAr") { TargetNullValue = "—" });
        planName.FontAttributes = FontAttributes.Bold;
        selected.Spans.Add(planName);
        card.Add(new Label { FontSize = 11.5, TextColor = (Color)Resource("Success"), FormattedText = selected });

        var charge = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10
        };
        charge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNew"));

        charge.Add(new Label { Text = "تحصيل الآن", FontSize = 12.5, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center }, 0);

        var chargeSwitch = new Switch { AutomationId = "NewMemberChargeNowSwitch" };
        chargeSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ChargeNow", BindingMode.TwoWay));
        chargeSwitch.OnColor = (Color)Resource("Brand400");
        chargeSwitch.HorizontalOptions = LayoutOptions.Start;
        chargeSwitch.VerticalOptions = LayoutOptions.Center;
        charge.Add(chargeSwitch, 1);

        var methods = new HorizontalStackLayout { Spacing = 6 };
        methods.Add(ChoiceButton("NewMemberPayCash", "نقدي", "SetMethodCommand", "cash"));
        methods.Add(ChoiceButton("NewMemberPayCard", "بطاقة", "SetMethodCommand", "card"));
        methods.Add(ChoiceButton("NewMemberPayWallet", "محفظة", "SetMethodCommand", "wallet"));
        methods.Add(ChoiceButton("NewMemberPayCredit", "آجل", "SetMethodCommand", "credit"));

        var methodScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal, HeightRequest = 34 };
        methodScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCharge"));
        methodScroll.VerticalOptions = LayoutOptions.Center;
        methodScroll.Content = methods;
        charge.Add(methodScroll, 2);

        var amountEntry = new Entry { AutomationId = "NewMemberAmountEntry", Style = StyleOf("ZwEntry"), HeightRequest = 34, WidthRequest = 110, Keyboard = Keyboard.Numeric, Placeholder = "سعر الخطة" };
        amountEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCharge"));
        amountEntry.SetBinding(Entry.TextProperty, new Binding("Amount", BindingMode.TwoWay));
        charge.Add(amountEntry, 3);

        card.Add(charge);

        var notesEditor = new Editor { AutomationId = "NewMemberNotesEditor", Style = StyleOf("ZwEditor"), HeightRequest = 36 };
        notesEditor.SetBinding(Editor.TextProperty, new Binding("Notes", BindingMode.TwoWay));
        card.Add(Field("ملاحظات (اختياري)", notesEditor));

        var error = new Label { AutomationId = "NewMemberError" };
        error.SetBinding(Label.TextProperty, new Binding("ErrorMessage"));
        error.TextColor = (Color)Resource("Danger");
        error.FontSize = 12;
        error.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorMessage", converter: (IValueConverter)Resource("StringToBoolConverter")));
        card.Add(error);

        var border = new Border { Style = StyleOf("ZwCard"), Padding = 14, Content = card };
        root.Add(new ScrollView { Content = border }, 0, 1);

        var footer = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10
        };

        var cancelButton = new Button { AutomationId = "NewMemberCancelButton", Text = "إلغاء", Style = StyleOf("SecondaryButton") };
        cancelButton.Clicked += OnCancelClicked;
        footer.Add(cancelButton, 0);

        var submitButton = new Button { AutomationId = "NewMemberSubmitButton" };
        submitButton.SetBinding(Button.TextProperty, new Binding("SubmitLabel"));
        submitButton.Style = StyleOf("PrimaryButton");
        submitButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: (IValueConverter)Resource("InverseBoolConverter")));
        submitButton.SetBinding(Button.CommandProperty, new Binding("SubmitCommand"));
        footer.Add(submitButton, 1);

        root.Add(footer, 0, 2);

        Content = root;
    }

    private static VerticalStackLayout Field(string caption, View input)
    {
        var stack = new VerticalStackLayout { Spacing = 3 };
        stack.Add(new Label { Text = caption, Style = StyleOf("CaptionLabel") });
        stack.Add(input);
        return stack;
    }

    /// <summary>
    /// Buttons in a group bind the same command path and differ only by CommandParameter, so
    /// SetMethodCommand receives "cash", "card" and so on.
    /// </summary>
    private static Button ChoiceButton(string automationId, string text, string commandPath, string parameter)
    {
        var button = new Button { AutomationId = automationId, Text = text, Style = StyleOf("SecondaryButton"), HeightRequest = 34, Padding = new Thickness(12, 0) };
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        button.CommandParameter = parameter;
        return button;
    }

    private static Style StyleOf(string key) => (Style)Resource(key);

    /// <summary>
    /// A key missing from the application resources yields null instead of throwing.
    /// </summary>
    private static object Resource(string key) =>
        Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
}
