using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

/// <summary>
/// شاشة الإعدادات: أقسام اللغة والدولة والخادم والطابعة والمزامنة والحساب والمنشأة والفروع
/// والوحدات والخطط، مع نموذج الخطة فوقها. تُبنى بالكود وتربط بـ SettingsViewModel.
/// </summary>
public partial class SettingsPage : ContentView, IWindowContent
{
    /// <summary>
    /// Right-to-left is set on the page, and every section below inherits it. Each Resource lookup
    /// throws when its key is absent, so the styles and converters named here must already be in
    /// the application resources.
    /// </summary>
    private void InitializeComponent()
    {
        AutomationId = "SettingsPage";
        FlowDirection = FlowDirection.RightToLeft;

        var inverseBool = (IValueConverter)Resource("InverseBoolConverter");

        // اللغة
        var languageSection = Section("اللغة",
            BoundLabel("CurrentLanguage", "اللغة الحالية: {0}"),
            Buttons(
                CommandButton("SettingsLanguageAr", "العربية", "SetLanguageArCommand"),
                CommandButton("SettingsLanguageEn", "English", "SetLanguageEnCommand")));

        // الدولة
        var countrySection = Section("الدولة",
            BoundLabel("CurrentCountry", "الدولة: {0}"),
            BoundLabel("Currency", "العملة: {0}"),
            BoundLabel("VatRate", "نسبة الضريبة: {0}"),
            Buttons(
                CommandButton("SettingsCountryEg", "مصر", "SetCountryEgCommand"),
                CommandButton("SettingsCountrySa", "السعودية", "SetCountrySaCommand"),
                CommandButton("SettingsCountryAe", "الإمارات", "SetCountryAeCommand")));

        // الخادم
        var serverEntry = BoundEntry("SettingsApiBase", "ApiBase", Keyboard.Url);
        serverEntry.Placeholder = "https://";
        var serverSection = Section("الخادم",
            Caption("رابط الخادم"),
            serverEntry,
            Buttons(CommandButton("SettingsSaveServer", "حفظ الرابط", "SaveServerUrlCommand", primary: true)));

        // الطابعة
        var printerSection = Section("طابعة الإيصالات",
            Caption("عنوان الطابعة (IP)"),
            BoundEntry("SettingsPrinterHost", "PrinterHost", Keyboard.Url),
            Caption("المنفذ"),
            BoundEntry("SettingsPrinterPort", "PrinterPort", Keyboard.Numeric),
            Caption("عدد الأعمدة"),
            BoundEntry("SettingsPrinterColumns", "PrinterColumns", Keyboard.Numeric),
            Buttons(
                CommandButton("SettingsSavePrinter", "حفظ الطابعة", "SavePrinterCommand", primary: true),
                CommandButton("SettingsTestPrinter", "اختبار الطابعة", "TestPrinterCommand")),
            BoundLabel("PrinterTestResult"));

        // المزامنة
        var syncRunning = new Label { Text = "المزامنة تعمل", FontSize = 12 };
        syncRunning.SetBinding(VisualElement.IsVisibleProperty, "SyncRunning");
        var syncStopped = new Label { Text = "المزامنة متوقفة", FontSize = 12 };
        syncStopped.SetBinding(VisualElement.IsVisibleProperty, new Binding("SyncRunning", converter: inverseBool));
        var lastPulled = new Label { FontSize = 12 };
        lastPulled.SetBinding(Label.TextProperty, new Binding("LastPulledAt", stringFormat: "آخر سحب: {0:yyyy-MM-dd HH:mm}")
        {
            TargetNullValue = "لم يتم سحب بعد",
        });
        var syncSection = Section("المزامنة",
            syncRunning,
            syncStopped,
            BoundLabel("PendingOps", "عمليات بانتظار الرفع: {0}"),
            BoundLabel("NeedsAttentionOps", "عمليات تحتاج مراجعة: {0}"),
            lastPulled,
            Buttons(CommandButton("SettingsSyncNow", "مزامنة الآن", "SyncNowCommand", primary: true)));

        // الحساب
        var accountSection = Section("الحساب",
            BoundLabel("CurrentUserName", "المستخدم: {0}"),
            BoundLabel("CurrentBranch", "الفرع: {0}"),
            Buttons(CommandButton("SettingsLogout", "تسجيل الخروج", "LogoutCommand")));

        // المنشأة
        var companySection = Section("بيانات المنشأة",
            Caption("اسم المنشأة"),
            BoundEntry("SettingsCompanyName", "CompanyName"),
            Caption("الهاتف"),
            BoundEntry("SettingsCompanyPhone", "CompanyPhone", Keyboard.Telephone),
            Caption("العنوان"),
            BoundEntry("SettingsCompanyAddress", "CompanyAddress"),
            Caption("الرقم الضريبي"),
            BoundEntry("SettingsCompanyTaxNo", "CompanyTaxNo"),
            Buttons(CommandButton("SettingsSaveCompany", "حفظ بيانات المنشأة", "SaveCompanyCommand", primary: true)));

        // الفروع
        var branchesList = new CollectionView
        {
            AutomationId = "SettingsBranchesList",
            EmptyView = "لا توجد فروع",
            ItemTemplate = CreateBranchItemTemplate(),
        };
        branchesList.SetBinding(ItemsView.ItemsSourceProperty, "Branches");
        var branchesSection = Section("الفروع",
            branchesList,
            Caption("اسم الفرع الجديد"),
            BoundEntry("SettingsNewBranchName", "NewBranchName"),
            Buttons(CommandButton("SettingsAddBranch", "إضافة فرع", "AddBranchCommand", primary: true)));

        // الوحدات
        var unitsList = new CollectionView
        {
            AutomationId = "SettingsUnitsList",
            EmptyView = "لا توجد وحدات",
            ItemTemplate = new DataTemplate(CreateUnitItem),
        };
        unitsList.SetBinding(ItemsView.ItemsSourceProperty, "Units");
        var unitsSection = Section("الوحدات",
            unitsList,
            Caption("اسم الوحدة"),
            BoundEntry("SettingsNewUnitName", "NewUnitName"),
            Caption("الرمز"),
            BoundEntry("SettingsNewUnitCode", "NewUnitCode"),
            Buttons(CommandButton("SettingsAddUnit", "إضافة وحدة", "AddUnitCommand", primary: true)));

        // خطط الاشتراك
        var plansList = new CollectionView
        {
            AutomationId = "SettingsPlansList",
            EmptyView = "لا توجد خطط",
            ItemTemplate = new DataTemplate(CreatePlanItem),
        };
        plansList.SetBinding(ItemsView.ItemsSourceProperty, "Plans");
        var plansSection = Section("خطط الاشتراك",
            Buttons(CommandButton("SettingsNewPlan", "+ خطة جديدة", "NewPlanCommand", primary: true)),
            plansList);
        plansSection.SetBinding(VisualElement.IsVisibleProperty, "ShowPlans");

        var sections = new VerticalStackLayout
        {
            Padding = new Thickness(20),
            Spacing = 16,
            Children =
            {
                new Label { Text = "الإعدادات", Style = (Style)Resource("HeadingXl") },
                languageSection,
                countrySection,
                serverSection,
                printerSection,
                syncSection,
                accountSection,
                companySection,
                branchesSection,
                unitsSection,
                plansSection,
            },
        };

        // The plan form overlay sits in the same cell after the content, so it covers the
        // sections while it is open.
        Content = new Grid
        {
            Children =
            {
                new ScrollView { Content = sections },
                CreatePlanFormOverlay(),
            },
        };
    }

    /// <summary>
    /// Each row binds an entry to Code, an entry to NameAr and a check box to IsWarehouse of one
    /// BranchDto.
    /// </summary>
    private static DataTemplate CreateBranchItemTemplate()
    {
        // Entry text and check box state bind two-way by default. Edits in a row are pushed back
        // into that row's BranchDto where its properties can be set; nothing here saves them.
        return new DataTemplate(() =>
        {
            var codeEntry = new Entry();
            codeEntry.SetBinding(Entry.TextProperty, static (BranchDto branch) => branch.Code);

            var nameEntry = new Entry();
            nameEntry.SetBinding(Entry.TextProperty, static (BranchDto branch) => branch.NameAr);

            var warehouseCheck = new CheckBox();
            warehouseCheck.SetBinding(CheckBox.IsCheckedProperty, static (BranchDto branch) => branch.IsWarehouse);

            return new HorizontalStackLayout
            {
                Children = { codeEntry, nameEntry, warehouseCheck }
            };
        });
    }

    /// <summary>One unit row: Arabic name and code.</summary>
    private static object CreateUnitItem()
    {
        // String paths resolve at run time against each unit row. A renamed property leaves the
        // label blank rather than failing the build.
        var name = new Label { FontSize = 13 };
        name.SetBinding(Label.TextProperty, "NameAr");
        var code = new Label { FontSize = 11, TextColor = (Color)Resource("TextTertiary"), VerticalOptions = LayoutOptions.Center };
        code.SetBinding(Label.TextProperty, "Code");
        return new HorizontalStackLayout { Spacing = 10, Padding = new Thickness(0, 4), Children = { name, code } };
    }

    /// <summary>
    /// One plan row: label, code and price, with edit, stop (active plans) and reactivate
    /// (stopped plans) buttons bound through the ancestor SettingsViewModel with the row as
    /// parameter.
    /// </summary>
    private static object CreatePlanItem()
    {
        var label = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold };
        label.SetBinding(Label.TextProperty, "Label");
        var code = new Label { FontSize = 11, TextColor = (Color)Resource("TextTertiary") };
        code.SetBinding(Label.TextProperty, "Code");
        var price = new Label { FontSize = 11 };
        price.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:N2}"));

        var info = new VerticalStackLayout
        {
            Spacing = 2,
            Children = { label, new HorizontalStackLayout { Spacing = 10, Children = { code, price } } },
        };
        Grid.SetColumn(info, 0);

        var deactivate = PlanButton("SettingsPlanDeactivate", "إيقاف", "DeactivatePlanCommand");
        // Both buttons bind to the same IsActive, one through the inverse converter, so each row
        // shows exactly one of stop or reactivate.
        deactivate.SetBinding(VisualElement.IsVisibleProperty, "IsActive");
        var reactivate = PlanButton("SettingsPlanReactivate", "تفعيل", "ReactivatePlanCommand");
        reactivate.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("IsActive", converter: (IValueConverter)Resource("InverseBoolConverter")));

        var buttons = new HorizontalStackLayout
        {
            Spacing = 6,
            VerticalOptions = LayoutOptions.Center,
            Children = { PlanButton("SettingsPlanEdit", "تعديل", "EditPlanCommand"), deactivate, reactivate },
        };
        Grid.SetColumn(buttons, 1);

        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10,
            Padding = new Thickness(0, 6),
            Children = { info, buttons },
        };
    }

    private static Button PlanButton(string automationId, string text, string commandPath)
    {
        var button = new Button
        {
            AutomationId = automationId,
            Text = text,
            Style = (Style)Resource("SecondaryButton"),
            HeightRequest = 30,
            Padding = new Thickness(10, 0),
            FontSize = 11,
        };
        // Inside a row the BindingContext is the plan itself, so the command is looked up on the
        // nearest ancestor whose context is a SettingsViewModel.
        button.SetBinding(Button.CommandProperty, new Binding(
            commandPath,
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SettingsViewModel))));
        // "." passes the row's plan object as the command parameter.
        button.SetBinding(Button.CommandParameterProperty, new Binding("."));
        return button;
    }

    private static Border Section(string title, params View[] children)
    {
        var stack = new VerticalStackLayout
        {
            Spacing = 8,
            Children = { new Label { Text = title, Style = (Style)Resource("HeadingMd") } },
        };
        // Children are added after the title in the order given, which is the order on screen.
        foreach (var child in children) stack.Children.Add(child);
        return new Border { Style = (Style)Resource("ZwCard"), Content = stack };
    }

    private static Label Caption(string text) =>
        new() { Text = text, Style = (Style)Resource("CaptionLabel") };

    private static Label BoundLabel(string path, string? format = null)
    {
        var label = new Label { FontSize = 12 };
        // With no format the raw value is shown.
        label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
        return label;
    }

    private static Entry BoundEntry(string automationId, string path, Keyboard? keyboard = null)
    {
        // A null keyboard falls back to the default keyboard.
        var entry = new Entry
        {
            AutomationId = automationId,
            Style = (Style)Resource("ZwEntry"),
            Keyboard = keyboard ?? Keyboard.Default,
        };
        // Two-way is stated explicitly, so typing writes straight into the view model before any
        // save command runs.
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
        return entry;
    }

    private static Button CommandButton(string automationId, string text, string commandPath, bool primary = false)
    {
        var button = new Button
        {
            AutomationId = automationId,
            Text = text,
            Style = (Style)Resource(primary ? "PrimaryButton" : "SecondaryButton"),
        };
        // The command path resolves against the page's inherited SettingsViewModel, not a row.
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }

    private static HorizontalStackLayout Buttons(params Button[] buttons)
    {
        var row = new HorizontalStackLayout { Spacing = 8 };
        foreach (var b in buttons) row.Children.Add(b);
        return row;
    }

    /// <summary>
    /// Throws if there is no running application or the key is missing, so these resources must be
    /// loaded before this page is constructed.
    /// </summary>
    private static object Resource(string key) => Application.Current!.Resources[key];
}
