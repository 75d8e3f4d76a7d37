/*
 * Builds the employees-and-roles screen entirely in code. The screen is a pull-to-refresh area
 * holding an employees card beside a roles card, covered by an employee form overlay. Bindings use
 * property paths against the page's inherited binding context, which supplies the lists, form
 * values and commands. The page keeps no fields of its own. Colours, styles and converters are
 * looked up by key in application resources, so Application.Current must exist and hold those keys
 * before construction. List rows come from DataTemplate factories, and their buttons reach up to
 * the EmployeesViewModel ancestor to run per-row commands.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;

namespace Welnovik.App.Views;

/// <summary>
/// إدارة الموظفين + الأدوار الوظيفية. محتوى داخل غلاف الوندو العام.
/// </summary>
public partial class EmployeesPage : ContentView, IWindowContent
{
    public EmployeesPage()
    {
        // Calls the private builder below, which assigns Content; the constructor does nothing
        // else.
        InitializeComponent();
    }

    /// <summary>
    /// The root grid gets the refresh view first and the form overlay second, so the overlay draws
    /// on top with its scrim when IsFormOpen is true. The lists sit in a 2:1 star split, giving
    /// employees two thirds of the width. The form grid has six auto rows: name spanning both
    /// columns, then username/password, email/phone, role/branch, the active switch, and the form
    /// error.
    /// </summary>
    private void InitializeComponent()
    {
        AutomationId = "EmployeesPage";
        FlowDirection = FlowDirection.RightToLeft;

        var stringToBool = (IValueConverter)Resource("StringToBoolConverter");

        // بطاقة الموظفين
        var headerSubtitle = new Label
        {
            FontSize = 11,
            TextColor = (Color)Resource("TextTertiary"),
        };
        headerSubtitle.SetBinding(Label.TextProperty, "HeaderSubText");

        var headerText = new VerticalStackLayout
        {
            Spacing = 2,
            Children =
            {
                new Label { Text = "الموظفين", Style = (Style)Resource("HeadingMd") },
                headerSubtitle,
            },
        };
        Grid.SetColumn(headerText, 0);

        var newEmployeeButton = new Button
        {
            AutomationId = "NewEmployeeButton",
            Text = "+ موظف جديد",
            Style = (Style)Resource("PrimaryButton"),
            HeightRequest = 34,
            Padding = new Thickness(14, 0),
            FontSize = 12,
        };
        newEmployeeButton.SetBinding(Button.CommandProperty, "NewEmployeeCommand");
        Grid.SetColumn(newEmployeeButton, 1);

        var employeesHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            Padding = new Thickness(18, 14),
            Children = { headerText, newEmployeeButton },
        };
        Grid.SetRow(employeesHeader, 0);

        var errorLabel = new Label
        {
            TextColor = (Color)Resource("Danger"),
            FontSize = 12,
            Padding = new Thickness(18, 0, 18, 10),
        };
        errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorMessage", converter: stringToBool));
        Grid.SetRow(errorLabel, 1);

        var employeesList = new CollectionView
        {
            AutomationId = "EmployeesList",
            EmptyView = "لا يوجد موظفون",
            ItemTemplate = new DataTemplate(CreateEmployeeItem),
        };
        employeesList.SetBinding(ItemsView.ItemsSourceProperty, "Employees");
        Grid.SetRow(employeesList, 2);

        var employeesCard = new Border
        {
            Style = (Style)Resource("ZwCard"),
            Padding = new Thickness(0),
            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)),
                Children = { employeesHeader, errorLabel, employeesList },
            },
        };
        Grid.SetColumn(employeesCard, 0);

        // بطاقة الأدوار
        var rolesHeader = new Label
        {
            Text = "الأدوار الوظيفية",
            Style = (Style)Resource("HeadingMd"),
            Padding = new Thickness(18, 14),
        };
        Grid.SetRow(rolesHeader, 0);

        var rolesList = new CollectionView
        {
            AutomationId = "RolesList",
            EmptyView = "لا توجد أدوار",
            ItemTemplate = new DataTemplate(CreateRoleItem),
        };
        rolesList.SetBinding(ItemsView.ItemsSourceProperty, "Roles");
        Grid.SetRow(rolesList, 1);

        var rolesCard = new Border
        {
            Style = (Style)Resource("ZwCard"),
            Padding = new Thickness(0),
            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)),
                Children = { rolesHeader, rolesList },
            },
        };
        Grid.SetColumn(rolesCard, 1);

        var refreshView = new RefreshView
        {
            RefreshColor = (Color)Resource("Brand400"),
            Content = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star)),
                Padding = new Thickness(20),
                ColumnSpacing = 16,
                Children = { employeesCard, rolesCard },
            },
        };
        refreshView.SetBinding(RefreshView.CommandProperty, "LoadCommand");
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

        // نموذج الموظف
        var formTitle = new Label { Style = (Style)Resource("HeadingMd") };
        formTitle.SetBinding(Label.TextProperty, "FormTitle");
        Grid.SetRow(formTitle, 0);

        var nameField = FormField("الاسم الكامل", FormEntry("EmployeeNameEntry", "FormFullName"), 0, 0);
        Grid.SetColumnSpan(nameField, 2);

        var passwordEntry = FormEntry("EmployeePasswordEntry", "FormPassword");
        passwordEntry.IsPassword = true;

        var emailEntry = FormEntry("EmployeeEmailEntry", "FormEmail");
        emailEntry.Keyboard = Keyboard.Email;

        var phoneEntry = FormEntry("EmployeePhoneEntry", "FormPhone");
        phoneEntry.Keyboard = Keyboard.Telephone;

        var activeSwitch = new Switch
        {
            AutomationId = "EmployeeActiveSwitch",
            OnColor = (Color)Resource("Brand400"),
        };
        activeSwitch.SetBinding(Switch.IsToggledProperty, new Binding("FormIsActive", BindingMode.TwoWay));

        var activeRow = new HorizontalStackLayout
        {
            Spacing = 8,
            Children =
            {
                activeSwitch,
                new Label { Text = "نشط", FontSize = 12, VerticalOptions = LayoutOptions.Center },
            },
        };
        Grid.SetRow(activeRow, 4);
        Grid.SetColumn(activeRow, 0);
        Grid.SetColumnSpan(activeRow, 2);

        var formError = new Label
        {
            TextColor = (Color)Resource("Danger"),
            FontSize = 12,
        };
        formError.SetBinding(Label.TextProperty, "FormError");
        formError.SetBinding(VisualElement.IsVisibleProperty, new Binding("FormError", converter: stringToBool));
        Grid.SetRow(formError, 5);
        Grid.SetColumn(formError, 0);
        Grid.SetColumnSpan(formError, 2);

        var formFields = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            ColumnSpacing = 14,
            RowSpacing = 12,
            Children =
            {
                nameField,
                FormField("اسم المستخدم", FormEntry("EmployeeUsernameEntry", "FormUsername"), 1, 0),
                FormField("كلمة السر (اتركها فارغة لعدم التغيير)", passwordEntry, 1, 1),
                FormField("البريد", emailEntry, 2, 0),
                FormField("الهاتف", phoneEntry, 2, 1),
                FormField("الدور الوظيفي", FormPicker("EmployeeRolePicker", "Roles", "FormRole"), 3, 0),
                FormField("الفرع", FormPicker("EmployeeBranchPicker", "Branches", "FormBranch"), 3, 1),
                activeRow,
                formError,
            },
        };

        var formScroll = new ScrollView { Content = formFields };
        Grid.SetRow(formScroll, 1);

        var cancelButton = new Button
        {
            AutomationId = "EmployeeCancelButton",
            Text = "إلغاء",
            Style = (Style)Resource("SecondaryButton"),
        };
        cancelButton.SetBinding(Button.CommandProperty, "CloseFormCommand");
        Grid.SetColumn(cancelButton, 0);

        var saveButton = new Button
        {
            AutomationId = "EmployeeSaveButton",
            Text = "حفظ",
            Style = (Style)Resource("PrimaryButton"),
        };
        saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
        Grid.SetColumn(saveButton, 1);

        var formButtons = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 10,
            Children = { cancelButton, saveButton },
        };
        Grid.SetRow(formButtons, 2);

        var formCard = new Border
        {
            Style = (Style)Resource("ZwCard"),
            WidthRequest = 480,
            MaximumHeightRequest = 600,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "EmployeeFormOverlay",
            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 14,
                Children = { formTitle, formScroll, formButtons },
            },
        };

        var formOverlay = new Grid
        {
            BackgroundColor = (Color)Resource("ScrimOverlay"),
            Children = { formCard },
        };
        formOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsFormOpen");

        Content = new Grid
        {
            Children = { refreshView, formOverlay },
        };
    }

    /// <summary>
    /// One employee row: name and handle, role and branch, status and last login, and the edit,
    /// activate/deactivate and reset-password buttons. The buttons bind to the page's
    /// EmployeesViewModel through the ancestor binding context and pass the row itself.
    /// </summary>
    private static object CreateEmployeeItem()
    {
        // Shown only while the row's IsOnline is true, marking employees currently online.
        var onlineDot = new BoxView
        {
            WidthRequest = 8,
            HeightRequest = 8,
            CornerRadius = 4,
            Color = (Color)Resource("Success"),
            VerticalOptions = LayoutOptions.Center,
        };
        onlineDot.SetBinding(VisualElement.IsVisibleProperty, "IsOnline");

        var name = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
        name.SetBinding(Label.TextProperty, "FullName");

        var handle = new Label { FontSize = 11, TextColor = (Color)Resource("TextTertiary") };
        handle.SetBinding(Label.TextProperty, "Handle");

        var role = new Label { FontSize = 11, TextColor = (Color)Resource("TextSecondary") };
        role.SetBinding(Label.TextProperty, "RoleName");

        var branch = new Label { FontSize = 11, TextColor = (Color)Resource("TextSecondary") };
        branch.SetBinding(Label.TextProperty, "BranchName");

        var status = new Label { FontSize = 11, FontAttributes = FontAttributes.Bold };
        status.SetBinding(Label.TextProperty, "StatusLabel");

        var lastLogin = new Label { FontSize = 10, TextColor = (Color)Resource("TextTertiary") };
        lastLogin.SetBinding(Label.TextProperty, "LastLoginText");

        var info = new VerticalStackLayout
        {
            Spacing = 3,
            Children =
            {
                new HorizontalStackLayout { Spacing = 6, Children = { onlineDot, name, handle } },
                new HorizontalStackLayout { Spacing = 10, Children = { role, branch } },
                new HorizontalStackLayout { Spacing = 10, Children = { status, lastLogin } },
            },
        };
        // The info takes the star column and the buttons the auto column, so the buttons keep
        // their natural width and the info fills the remainder.
        Grid.SetColumn(info, 0);

        var buttons = new HorizontalStackLayout
        {
            Spacing = 6,
            VerticalOptions = LayoutOptions.Center,
            Children =
            {
                RowButton("EmployeeEditButton", "تعديل", null, "EditEmployeeCommand"),
                RowButton("EmployeeToggleActiveButton", null, "ToggleActiveLabel", "ToggleActiveCommand"),
                RowButton("EmployeeResetPasswordButton", "إعادة تعيين كلمة السر", null, "ResetPasswordCommand"),
            },
        };
        Grid.SetColumn(buttons, 1);

        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10,
            Padding = new Thickness(18, 10),
            Children = { info, buttons },
        };
    }

    /// <summary>A row button bound to a view-model command with the row as its parameter.</summary>
    private static Button RowButton(string automationId, string? text, string? textPath, string commandPath)
    {
        // Every row button shares this size and the secondary style; only the id, text and command
        // differ.
        var button = new Button
        {
            AutomationId = automationId,
            Style = (Style)Resource("SecondaryButton"),
            HeightRequest = 30,
            Padding = new Thickness(10, 0),
            FontSize = 11,
        };
        // With both text and textPath null the button has no caption; if both are given, the
        // binding set next replaces the fixed text.
        if (text is not null) button.Text = text;
        if (textPath is not null) button.SetBinding(Button.TextProperty, textPath);
        // The row's own binding context is the employee item, so the command is looked up on the
        // nearest ancestor context of type EmployeesViewModel instead.
        button.SetBinding(Button.CommandProperty, new Binding(
            commandPath,
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ViewModels.EmployeesViewModel))));
        // The "." path passes the row item itself, letting one view-model command act on whichever
        // employee was clicked.
        button.SetBinding(Button.CommandParameterProperty, new Binding("."));
        return button;
    }

    /// <summary>
    /// One role row: colour swatch, Arabic name and code, a "system" badge, the permission summary
    /// and the number of users holding the role.
    /// </summary>
    private static object CreateRoleItem()
    {
        var swatch = new BoxView
        {
            WidthRequest = 10,
            HeightRequest = 10,
            CornerRadius = 5,
            VerticalOptions = LayoutOptions.Center,
        };
        // The role's hex string goes through the shared converter to become the swatch colour.
        swatch.SetBinding(BoxView.ColorProperty, new Binding("ColorHex", converter: (IValueConverter)Resource("HexToColorConverter")));

        var name = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold };
        name.SetBinding(Label.TextProperty, "NameAr");

        var code = new Label { FontSize = 11, TextColor = (Color)Resource("TextTertiary"), VerticalOptions = LayoutOptions.Center };
        code.SetBinding(Label.TextProperty, "Code");

        var systemBadge = new Border
        {
            Style = (Style)Resource("ZwPillInfo"),
            Content = new Label { Text = "نظام", FontSize = 9, FontAttributes = FontAttributes.Bold },
        };
        systemBadge.SetBinding(VisualElement.IsVisibleProperty, "IsSystem");

        var perms = new Label { FontSize = 11, TextColor = (Color)Resource("TextSecondary") };
        perms.SetBinding(Label.TextProperty, "PermsSummary");

        var users = new Label { FontSize = 10, TextColor = (Color)Resource("TextTertiary") };
        // The count is formatted into the label, e.g. UserCount 3 shows "3 مستخدم".
        users.SetBinding(Label.TextProperty, new Binding("UserCount", stringFormat: "{0} مستخدم"));

        return new VerticalStackLayout
        {
            Spacing = 3,
            Padding = new Thickness(18, 8),
            Children =
            {
                new HorizontalStackLayout { Spacing = 6, Children = { swatch, name, code, systemBadge } },
                perms,
                users,
            },
        };
    }

    /// <summary>
    /// Row and column go on the wrapper stack, not the input, because the wrapper is what the form
    /// grid holds; e.g. the email field lands at row 2, column 0.
    /// </summary>
    private static VerticalStackLayout FormField(string caption, View input, int row, int column)
    {
        var field = new VerticalStackLayout
        {
            Spacing = 4,
            Children =
            {
                new Label { Text = caption, Style = (Style)Resource("CaptionLabel") },
                input,
            },
        };
        Grid.SetRow(field, row);
        Grid.SetColumn(field, column);
        return field;
    }

    private static Entry FormEntry(string automationId, string path)
    {
        var entry = new Entry
        {
            AutomationId = automationId,
            Style = (Style)Resource("ZwEntry"),
        };
        // TwoWay writes typed text back to the form property, which the save command can then
        // read.
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
        return entry;
    }

    private static Picker FormPicker(string automationId, string itemsPath, string selectedPath)
    {
        // Both the role and branch pickers display NameAr, so items in either list need that
        // property.
        var picker = new Picker
        {
            AutomationId = automationId,
            ItemDisplayBinding = new Binding("NameAr"),
            BackgroundColor = (Color)Resource("Bg1"),
        };
        picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
        // TwoWay stores the picked object itself in the form property, not an index or a name.
        picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
        return picker;
    }

    /// <summary>
    /// Every resource lookup in the page goes through here; each call site casts the result to the
    /// type it expects.
    /// </summary>
    private static object Resource(string key) => Application.Current!.Resources[key];
}
