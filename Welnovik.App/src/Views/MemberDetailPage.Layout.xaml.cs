using Microsoft.Maui.Controls.Shapes;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

/// <summary>
/// The member file's layout, built in code: header with photo and status, the action bar, the
/// visits / invoices / info tabs and the renew overlay. The named controls are bound in
/// ApplyBindings (MemberDetailPage.Bindings.xaml.cs); the rest is bound here.
/// </summary>
public partial class MemberDetailPage : ContentView, IWindowContent
{
    /// <summary>
    /// These stay null until InitializeComponent assigns them. Reading one before it runs throws
    /// NullReferenceException, and ApplyBindings expects all of them to be set.
    /// </summary>
    private Label fName = null!;
    private Button editButton = null!, deactivateButton = null!, reactivateButton = null!, sendCardButton = null!;
    private Button tabAttendance = null!, tabInvoices = null!, tabInfo = null!;
    private View panelAttendance = null!, noVisitsArea = null!;
    private CollectionView visitsList = null!;
    private View panelInvoices = null!, noInvoicesArea = null!;
    private CollectionView invoicesList = null!;
    private View panelInfo = null!;
    private Label fPhone = null!, fEmail = null!, fGender = null!, fGroup = null!, fSince = null!, fNotes = null!;
    private View renewOverlay = null!, renewDuration = null!;
    private Picker renewPlans = null!;
    private Label renewSessions = null!;
    private Entry fRenewMonths = null!, fRenewAmount = null!;
    private HorizontalStackLayout renewMethod = null!;
    private Button cancelRenewButton = null!;

    /// <summary>
    /// Root rows from top to bottom are header, action bar, error, tab strip and panels, and only
    /// the panels row takes the remaining height. The renew overlay shares the outer grid cell with
    /// root and is added after it, so it draws on top of the whole page.
    /// </summary>
    private void InitializeComponent()
    {
        AutomationId = "MemberDetailPage";
        FlowDirection = FlowDirection.RightToLeft;

        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Padding = 16,
            RowSpacing = 12
        };

        root.Add(BuildHeader(), 0, 0);
        root.Add(BuildActions(), 0, 1);

        var error = new Label { FontSize = 12, TextColor = (Color)Resource("Danger") };
        error.SetBinding(Label.TextProperty, new Binding(nameof(MemberDetailViewModel.ErrorMessage)));
        error.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MemberDetailViewModel.ErrorMessage),
            converter: (IValueConverter)Resource("StringToBoolConverter")));
        root.Add(error, 0, 2);

        var tabs = new HorizontalStackLayout { Spacing = 6 };
        tabAttendance = TabButton("MemberTabAttendance", "الزيارات", "attendance");
        tabInvoices = TabButton("MemberTabInvoices", "الفواتير", "invoices");
        tabInfo = TabButton("MemberTabInfo", "البيانات", "info");
        tabs.Add(tabAttendance);
        tabs.Add(tabInvoices);
        tabs.Add(tabInfo);
        root.Add(tabs, 0, 3);

        var panels = new Grid();
        panelAttendance = BuildListPanel("لا توجد زيارات مسجلة", out noVisitsArea, out visitsList);
        visitsList.ItemTemplate = VisitTemplate;
        panelInvoices = BuildListPanel("لا توجد فواتير لهذا العضو", out noInvoicesArea, out invoicesList);
        invoicesList.ItemTemplate = InvoiceItemTemplate;
        panelInfo = BuildInfoPanel();
        panels.Add(panelAttendance);
        panels.Add(panelInvoices);
        panels.Add(panelInfo);
        root.Add(panels, 0, 4);

        renewOverlay = BuildRenewOverlay();

        Content = new Grid { Children = { root, renewOverlay } };
    }

    /// <summary>
    /// A three-column card holding the avatar, the member details and the photo buttons. The outer
    /// columns take only the width they need.
    /// </summary>
    private View BuildHeader()
    {
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 14
        };

        // Photo, or the initial when there is none.
        var photo = new Image { AutomationId = "MemberPhoto", Aspect = Aspect.AspectFill, WidthRequest = 64, HeightRequest = 64 };
        // Photo and initial follow the same Member.HasPhoto flag, the initial through
        // InverseBoolConverter, so exactly one of them shows. If that converter resource is
        // missing, the flag passes through unchanged and both show together.
        photo.SetBinding(Image.SourceProperty, new Binding("Member.PhotoUrl"));
        photo.SetBinding(VisualElement.IsVisibleProperty, new Binding("Member.HasPhoto"));
        var initial = new Label
        {
            FontSize = 26,
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)Resource("Brand600")
        };
        initial.SetBinding(Label.TextProperty, new Binding("Member.Initial"));
        initial.SetBinding(VisualElement.IsVisibleProperty, new Binding("Member.HasPhoto",
            converter: (IValueConverter)Resource("InverseBoolConverter")));
        // A corner radius of 32 on a 64×64 box makes the avatar a circle.
        var avatar = new Border
        {
            WidthRequest = 64,
            HeightRequest = 64,
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = 32 },
            BackgroundColor = (Color)Resource("Brand100"),
            VerticalOptions = LayoutOptions.Start,
            Content = new Grid { Children = { photo, initial } }
        };
        grid.Add(avatar, 0);

        var info = new VerticalStackLayout { Spacing = 4, VerticalOptions = LayoutOptions.Center };
        // Its text is not bound here; ApplyBindings binds fName.
        fName = new Label { AutomationId = "MemberName", Style = StyleOf("HeadingLg") };
        info.Add(fName);

        var line1 = new HorizontalStackLayout { Spacing = 10 };
        line1.Add(BoundLabel("Member.Code", 12, "TextSecondary", "JetBrainsMono"));
        var statusPill = new Border { Style = StyleOf("ZwPillInfo"), Padding = new Thickness(8, 2) };
        statusPill.Content = BoundLabel("Member.StatusLabel", 11, "TextPrimary");
        line1.Add(statusPill);
        line1.Add(BoundLabel("Member.PlanLabel", 12, "TextSecondary"));
        info.Add(line1);

        var line2 = new HorizontalStackLayout { Spacing = 10 };
        line2.Add(BoundLabel("Member.DaysLeftText", 12, "TextSecondary"));
        var sessions = BoundLabel("Member.SessionsText", 12, "TextSecondary");
        sessions.SetBinding(VisualElement.IsVisibleProperty, new Binding("Member.HasSessions"));
        line2.Add(sessions);
        info.Add(line2);
        grid.Add(info, 1);

        var photoButtons = new VerticalStackLayout { Spacing = 6, VerticalOptions = LayoutOptions.Center };
        // Change photo shows whenever a member is loaded; remove photo shows only while the member
        // has one.
        var changePhoto = ActionButton("MemberChangePhoto", "تغيير الصورة", "GhostButton",
            nameof(MemberDetailViewModel.ChangePhotoCommand), nameof(MemberDetailViewModel.HasMember));
        var removePhoto = ActionButton("MemberRemovePhoto", "حذف الصورة", "GhostButton",
            nameof(MemberDetailViewModel.RemovePhotoCommand), "Member.HasPhoto");
        photoButtons.Add(changePhoto);
        photoButtons.Add(removePhoto);
        grid.Add(photoButtons, 2);

        return new Border { Style = StyleOf("ZwCard"), Padding = 14, Content = grid };
    }

    private View BuildActions()
    {
        // FlexLayout has no spacing property, so the gaps between wrapped buttons come from each
        // ActionButton's margin (8 on the right, 6 below).
        var bar = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, Direction = Microsoft.Maui.Layouts.FlexDirection.Row };

        bar.Add(ActionButton("MemberRenew", "تجديد", "PrimaryButton",
            nameof(MemberDetailViewModel.OpenRenewCommand), nameof(MemberDetailViewModel.CanRenew)));
        bar.Add(ActionButton("MemberFreeze", "تجميد", "SecondaryButton",
            nameof(MemberDetailViewModel.FreezeCommand), nameof(MemberDetailViewModel.CanFreeze)));
        bar.Add(ActionButton("MemberUnfreeze", "فك التجميد", "SecondaryButton",
            nameof(MemberDetailViewModel.UnfreezeCommand), nameof(MemberDetailViewModel.CanUnfreeze)));

        // With null paths, edit, deactivate and reactivate get no command and stay visible until
        // ApplyBindings binds them. Send card gets its command here but no visibility flag.
        editButton = ActionButton("MemberEdit", "تعديل", "SecondaryButton", null, null);
        bar.Add(editButton);
        sendCardButton = ActionButton("MemberSendCard", "إرسال البطاقة", "SecondaryButton",
            nameof(MemberDetailViewModel.SendCardCommand), null);
        bar.Add(sendCardButton);
        deactivateButton = ActionButton("MemberDeactivate", "تعطيل", "DangerButton", null, null);
        bar.Add(deactivateButton);
        reactivateButton = ActionButton("MemberReactivate", "إعادة التفعيل", "PrimaryButton", null, null);
        bar.Add(reactivateButton);

        return bar;
    }

    /// <summary>
    /// Returns the empty-state label and the list through out parameters so the caller can keep
    /// both and switch between them, since neither is hidden here. The label sits in an Auto row
    /// above the list, which takes the rest.
    /// </summary>
    private static View BuildListPanel(string emptyText, out View emptyArea, out CollectionView list)
    {
        var grid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        emptyArea = new Label
        {
            Text = emptyText,
            Style = StyleOf("SecondaryLabel"),
            Padding = new Thickness(20),
            HorizontalTextAlignment = TextAlignment.Center
        };
        grid.Add(emptyArea, 0, 0);
        list = new CollectionView { SelectionMode = SelectionMode.None };
        grid.Add(list, 0, 1);
        return new Border { Style = StyleOf("ZwCard"), Padding = 12, Content = grid };
    }

    private View BuildInfoPanel()
    {
        var grid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
            ColumnSpacing = 16,
            RowSpacing = 10
        };
        fPhone = InfoRow(grid, 0, "الهاتف");
        fEmail = InfoRow(grid, 1, "البريد");
        fGender = InfoRow(grid, 2, "النوع");
        fGroup = InfoRow(grid, 3, "المجموعة");
        fSince = InfoRow(grid, 4, "بداية الاشتراك");
        fNotes = InfoRow(grid, 5, "ملاحظات");
        return new Border { Style = StyleOf("ZwCard"), Padding = 14, Content = new ScrollView { Content = grid } };
    }

    /// <summary>
    /// Appends one Auto row per call, so calls must pass rows 0, 1, 2… in order for each caption
    /// and value to land in the row just added. The value label is returned unbound.
    /// </summary>
    private static Label InfoRow(Grid grid, int row, string caption)
    {
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.Add(new Label { Text = caption, Style = StyleOf("CaptionLabel"), VerticalOptions = LayoutOptions.Center }, 0, row);
        var value = new Label { FontSize = 13, LineBreakMode = LineBreakMode.WordWrap };
        grid.Add(value, 1, row);
        return value;
    }

    private View BuildRenewOverlay()
    {
        var card = new VerticalStackLayout { Spacing = 10 };
        card.Add(new Label { Text = "تجديد الاشتراك", Style = StyleOf("HeadingMd") });

        renewPlans = new Picker
        {
            AutomationId = "MemberRenewPlanPicker",
            Title = "اختر الخطة",
            HeightRequest = 40,
            BackgroundColor = (Color)Resource("Bg1"),
            ItemDisplayBinding = new Binding("Label")
        };
        card.Add(Field("الخطة", renewPlans));

        renewSessions = new Label { FontSize = 12, TextColor = (Color)Resource("TextSecondary") };
        card.Add(renewSessions);

        fRenewMonths = new Entry
        {
            AutomationId = "MemberRenewMonthsEntry",
            Style = StyleOf("ZwEntry"),
            HeightRequest = 40,
            Keyboard = Keyboard.Numeric
        };
        // The months entry is kept together with its caption in renewDuration so the whole field
        // can be shown or hidden at once.
        renewDuration = Field("عدد الشهور", fRenewMonths);
        card.Add(renewDuration);

        // The CommandParameters are set here, before ApplyBindings reads them for the bold trigger.
        renewMethod = new HorizontalStackLayout { Spacing = 6 };
        // No command is bound to these buttons here.
        renewMethod.Add(MethodButton("MemberRenewCash", "نقدي", "cash"));
        renewMethod.Add(MethodButton("MemberRenewCard", "بطاقة", "card"));
        renewMethod.Add(MethodButton("MemberRenewWallet", "محفظة", "wallet"));
        renewMethod.Add(MethodButton("MemberRenewCredit", "آجل", "credit"));
        card.Add(Field("طريقة الدفع", renewMethod));

        fRenewAmount = new Entry
        {
            AutomationId = "MemberRenewAmountEntry",
            Style = StyleOf("ZwEntry"),
            HeightRequest = 40,
            Keyboard = Keyboard.Numeric,
            Placeholder = "سعر الخطة"
        };
        card.Add(Field("المبلغ", fRenewAmount));

        var footer = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
            ColumnSpacing = 10
        };
        // Held in a field because nothing here gives it a command or a click handler.
        cancelRenewButton = new Button { AutomationId = "MemberRenewCancel", Text = "إلغاء", Style = StyleOf("SecondaryButton") };
        footer.Add(cancelRenewButton, 0);
        var confirm = new Button { AutomationId = "MemberRenewConfirm", Text = "تأكيد التجديد", Style = StyleOf("PrimaryButton") };
        confirm.SetBinding(Button.CommandProperty, new Binding(nameof(MemberDetailViewModel.ConfirmRenewCommand)));
        // Confirm is disabled while IsBusy is true, so a renewal in progress cannot be confirmed
        // again.
        confirm.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(MemberDetailViewModel.IsBusy),
            converter: (IValueConverter)Resource("InverseBoolConverter")));
        footer.Add(confirm, 1);
        card.Add(footer);

        var panel = new Border
        {
            Style = StyleOf("ZwCard"),
            Padding = 18,
            WidthRequest = 420,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = card
        };
        // The overlay starts hidden; once shown, it covers the page with the scrim behind the
        // centred 420-wide panel.
        var overlay = new Grid { AutomationId = "MemberRenewOverlay", IsVisible = false, Children = { panel } };
        overlay.SetValue(VisualElement.BackgroundColorProperty, Resource("ScrimOverlay"));
        return overlay;
    }

    /// <summary>
    /// The tab key ("attendance", "invoices", "info") travels as CommandParameter; no command is
    /// bound here.
    /// </summary>
    private static Button TabButton(string automationId, string text, string tab) =>
        new() { AutomationId = automationId, Text = text, Style = StyleOf("GhostButton"), HeightRequest = 34, CommandParameter = tab };

    private static Button MethodButton(string automationId, string text, string method) =>
        new() { AutomationId = automationId, Text = text, Style = StyleOf("SecondaryButton"), HeightRequest = 34, Padding = new Thickness(12, 0), CommandParameter = method };

    /// <summary>
    /// A button bound to a command path and, when given, shown only while the flag path is true.
    /// Null paths are left for ApplyBindings to bind.
    /// </summary>
    private static Button ActionButton(string automationId, string text, string style, string? commandPath, string? visiblePath)
    {
        var button = new Button
        {
            AutomationId = automationId,
            Text = text,
            Style = StyleOf(style),
            HeightRequest = 36,
            Margin = new Thickness(0, 0, 8, 6),
            Padding = new Thickness(14, 0)
        };
        if (commandPath is not null) button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        if (visiblePath is not null) button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
        return button;
    }

    private static Label BoundLabel(string path, double fontSize, string colorKey, string? fontFamily = null)
    {
        var label = new Label { FontSize = fontSize, TextColor = (Color)Resource(colorKey), VerticalOptions = LayoutOptions.Center };
        if (fontFamily is not null) label.FontFamily = fontFamily;
        label.SetBinding(Label.TextProperty, new Binding(path));
        return label;
    }

    private static VerticalStackLayout Field(string caption, View input)
    {
        var stack = new VerticalStackLayout { Spacing = 3 };
        stack.Add(new Label { Text = caption, Style = StyleOf("CaptionLabel") });
        stack.Add(input);
        return stack;
    }

    /// <summary>
    /// A missing key yields a null Style rather than an exception, because casting null to a
    /// reference type succeeds.
    /// </summary>
    private static Style StyleOf(string key) => (Style)Resource(key);

    /// <summary>Null for a missing key, so a missing style or color leaves the default.</summary>
    private static object Resource(string key) =>
        Application.Current?.Resources.TryGetValue(key, out var value) == true ? value : null!;
}
