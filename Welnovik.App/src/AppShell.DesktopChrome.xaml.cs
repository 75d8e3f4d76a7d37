/*
 * Builds the desktop shell chrome in code: a flyout header with a brand block and a current-branch
 * card, a top bar with a page title, a theme toggle, a user chip and a logout button, and one home
 * content item. The constructor stores the session, theme and navigation services, builds the
 * layout, registers page routes, subscribes to session and theme changes, and then fills the
 * chrome once. UpdateReactiveChrome rewrites the label and icon fields that InitializeComponent
 * creates, so layout must come first. Colors and styles are read from application resources by
 * key, so those keys must exist before the shell is built.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.Core;
using ShapePath = Microsoft.Maui.Controls.Shapes.Path;

namespace Welnovik.App;

/// <summary>
/// AppShell — Welnovik desktop shell.
///
/// Structure:
///   FlyoutHeader  (ColumnDefinition 260-wide flyout)
///     ├── brand header: logo mark + "Welnovik" wordmark + subtitle
///     └── current-branch card
///
///   TitleView  (full shell top bar, 60px)
///     ├── Col 0: bold page title (e.g. "نظام نقاط البيع والمحاسبة · لوحة التحكم")
///     └── Col 1: theme toggle + user info chip + logout
///
/// RTL support:
///   The Shell root has FlowDirection="RightToLeft" set at the element level.
///   This causes MAUI Grid ColumnDefinitions to place columns from right to left,
///   giving the correct desktop-native arrangement without any explicit ordering.
/// </summary>
public partial class AppShell : Shell
{
    private readonly AppSession _session;
    private readonly IThemeService _themeService;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// Set to this in InitializeComponent.
    /// </summary>
    private AppShell RootShell;
    /// <summary>
    /// Created in InitializeComponent and later rewritten by UpdateReactiveChrome whenever the
    /// session or theme changes.
    /// </summary>
    private Label BranchNameLabel;
    private Label PageTitleLabel;
    private ShapePath ThemeIcon;
    private Label UserInitialsLabel;
    private Label UserNameLabel;
    private Label UserRoleLabel;

    public AppShell(AppSession session, IThemeService themeService, INavigationService navigationService)
    {
        _session = session;
        _themeService = themeService;
        _navigationService = navigationService;

        // Must run before UpdateReactiveChrome and before the event subscriptions below, because
        // both write to the fields it creates.
        InitializeComponent();

        // Register every route that the flyout navigates to.
        // Layered groups: Any / Admin / Cashier
        RegisterRoute("home",            typeof(Views.HomePage));
        // Each call maps a route string to a page type, so navigating to that string creates the
        // page.
        RegisterRoute("pos",             typeof(Views.PosPage));
        RegisterRoute("products",        typeof(Views.ProductsPage));
        RegisterRoute("inventory",       typeof(Views.InventoryPage));
        RegisterRoute("invoices",        typeof(Views.InvoicesPage));
        RegisterRoute("barcode",         typeof(Views.BarcodePage));
        RegisterRoute("payroll",         typeof(Views.PayrollPage));
        RegisterRoute("customers",       typeof(Views.CustomersPage));
        RegisterRoute("expenses",        typeof(Views.ExpensesPage));
        RegisterRoute("offline",         typeof(Views.OfflinePage));
        RegisterRoute("reports",         typeof(Views.ReportsPage));
        RegisterRoute("suppliers",        typeof(Views.SuppliersPage));
        RegisterRoute("purchases",        typeof(Views.PurchaseInvoicesPage));
        RegisterRoute("settings",        typeof(Views.SettingsPage));
        RegisterRoute("ai-chat",         typeof(Views.AiChatPage));
        RegisterRoute("label-templates", typeof(Views.LabelTemplateDesignerPage));
        RegisterRoute("support",         typeof(Views.SupportPortalPage));
        RegisterRoute("support-admin",   typeof(Views.SupportAdminPage));
        RegisterRoute("activation",      typeof(Views.ActivationPage));
        RegisterRoute("setup",           typeof(Views.SetupWizardPage));
        RegisterRoute("users",           typeof(Views.UsersPage));
        RegisterRoute("activity-log",    typeof(Views.ActivityLogPage));
        RegisterRoute("sync-dashboard",  typeof(Views.SyncDashboardPage));
        RegisterRoute("immutable-records", typeof(Views.ImmutableRecordsPage));

        // Live updates for branch name, page title, theme, and user chip.
        _session.SessionChanged += OnSessionChanged;
        // The handler reads the theme mode again and swaps the toggle icon.
        _themeService.PreferenceChanged += OnThemePreferenceChanged;

        // Fills the chrome from the current session and theme so it is correct before any change
        // event fires.
        UpdateReactiveChrome();
    }

    // ── Layout ─────────────────────────────────────────────────────────────────

    [MemberNotNull(nameof(RootShell), nameof(BranchNameLabel), nameof(PageTitleLabel), nameof(ThemeIcon),
        nameof(UserInitialsLabel), nameof(UserNameLabel), nameof(UserRoleLabel))]
    private void InitializeComponent()
    {
        RootShell = this;

        FlowDirection = FlowDirection.RightToLeft;
        SetResource(this, FlyoutBackgroundColorProperty, "Bg1");
        SetResource(this, Shell.BackgroundColorProperty, "Bg0");
        Title = "Welnovik";
        FlyoutBehavior = DeviceInfo.Idiom == DeviceIdiom.Phone ? FlyoutBehavior.Flyout : FlyoutBehavior.Disabled;
        FlyoutWidth = 260;

        // ── Flyout header: brand mark + wordmark, then the current-branch card ──
        var flyoutHeader = new VerticalStackLayout();
        SetResource(flyoutHeader, VisualElement.BackgroundColorProperty, "Bg1");

        var brandGrid = new Grid
        {
            Padding = new Thickness(18, 20, 18, 16),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 12,
        };

        var logoMark = new Border
        {
            HeightRequest = 36,
            WidthRequest = 36,
            StrokeShape = RoundedShape(10),
            Stroke = Brush.Transparent,
        };
        Grid.SetColumn(logoMark, 0);
        SetResource(logoMark, VisualElement.BackgroundColorProperty, "BrandFill");

        var logoPath = StrokeIcon("M4 4h16L8 20h12", 2.6, 20, "TextOnBrand");
        logoPath.HorizontalOptions = LayoutOptions.Center;
        logoPath.VerticalOptions = LayoutOptions.Center;
        logoMark.Content = logoPath;
        brandGrid.Children.Add(logoMark);

        var brandText = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Spacing = 1,
        };
        Grid.SetColumn(brandText, 1);

        var wordmark = new Label { Text = "Welnovik" };
        SetResource(wordmark, VisualElement.StyleProperty, "HeadingMd");
        SetResource(wordmark, Label.TextColorProperty, "TextPrimary");
        brandText.Children.Add(wordmark);

        var subtitle = new Label
        {
            Text = "نظام نقاط البيع والمحاسبة",
            FontSize = 10.5,
        };
        SetResource(subtitle, Label.TextColorProperty, "TextTertiary");
        brandText.Children.Add(subtitle);

        brandGrid.Children.Add(brandText);
        flyoutHeader.Children.Add(brandGrid);

        var branchCard = new Border
        {
            Margin = new Thickness(14, 0, 14, 14),
            Padding = new Thickness(12, 10),
            StrokeThickness = 1,
            StrokeShape = RoundedShape(10),
        };
        SetResource(branchCard, VisualElement.BackgroundColorProperty, "Bg2");
        SetResource(branchCard, Border.StrokeProperty, "BorderSubtle");

        var branchGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 10,
        };

        var branchDot = new Ellipse
        {
            WidthRequest = 8,
            HeightRequest = 8,
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetColumn(branchDot, 0);
        SetResource(branchDot, Shape.FillProperty, "Brand400");
        branchGrid.Children.Add(branchDot);

        var branchText = new VerticalStackLayout { Spacing = 1 };
        Grid.SetColumn(branchText, 1);

        var branchCaption = new Label
        {
            Text = "الفرع الحالي",
            FontSize = 10,
        };
        SetResource(branchCaption, Label.TextColorProperty, "TextTertiary");
        branchText.Children.Add(branchCaption);

        BranchNameLabel = new Label
        {
            Text = "—",
            FontSize = 12,
            FontAttributes = FontAttributes.Bold,
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        SetResource(BranchNameLabel, Label.TextColorProperty, "TextPrimary");
        branchText.Children.Add(BranchNameLabel);
        branchGrid.Children.Add(branchText);

        var branchChevron = StrokeIcon("M6 9l6 6 6-6", 1.6, 14, "TextTertiary");
        branchChevron.VerticalOptions = LayoutOptions.Center;
        Grid.SetColumn(branchChevron, 2);
        branchGrid.Children.Add(branchChevron);

        branchCard.Content = branchGrid;
        flyoutHeader.Children.Add(branchCard);

        FlyoutHeader = flyoutHeader;

        // ── Flyout item template ──
        var itemTemplate = new DataTemplate();
        var itemTemplateLoader = new FlyoutItemTemplate
        {
            root = this,
            parentValues = new object[] { itemTemplate, this },
        };
        itemTemplate.LoadTemplate = itemTemplateLoader.LoadDataTemplate;
        ItemTemplate = itemTemplate;

        // ── Top bar ──
        var topBar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            Padding = new Thickness(20, 0),
            HeightRequest = 60,
        };

        PageTitleLabel = new Label
        {
            Text = "Welnovik",
            FontSize = 17,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
        };
        Grid.SetColumn(PageTitleLabel, 0);
        SetResource(PageTitleLabel, Label.TextColorProperty, "TextPrimary");
        topBar.Children.Add(PageTitleLabel);

        var topBarActions = new HorizontalStackLayout
        {
            Spacing = 10,
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetColumn(topBarActions, 1);

        // Theme toggle: icon under a transparent button.
        var themeToggle = new Grid
        {
            WidthRequest = 34,
            HeightRequest = 34,
        };

        ThemeIcon = StrokeIcon(null, 1.6, 17, "TextSecondary");
        ThemeIcon.HorizontalOptions = LayoutOptions.Center;
        ThemeIcon.VerticalOptions = LayoutOptions.Center;
        ThemeIcon.InputTransparent = true;
        themeToggle.Children.Add(ThemeIcon);

        var themeToggleButton = new Button
        {
            AutomationId = "theme-toggle",
            Text = "",
            BackgroundColor = Colors.Transparent,
            BorderWidth = 0,
        };
        themeToggleButton.Clicked += OnThemeToggleTapped;
        themeToggle.Children.Add(themeToggleButton);
        topBarActions.Children.Add(themeToggle);

        // User info chip.
        var userChip = new Border
        {
            BackgroundColor = Colors.Transparent,
            StrokeThickness = 1,
            StrokeShape = RoundedShape(999),
            Padding = new Thickness(10, 0),
            HeightRequest = 34,
            VerticalOptions = LayoutOptions.Center,
        };
        SetResource(userChip, Border.StrokeProperty, "BorderSubtle");

        var userChipContent = new HorizontalStackLayout
        {
            Spacing = 8,
            VerticalOptions = LayoutOptions.Center,
        };

        var avatar = new Border
        {
            WidthRequest = 26,
            HeightRequest = 26,
            StrokeShape = RoundedShape(999),
            Stroke = Brush.Transparent,
        };
        SetResource(avatar, VisualElement.BackgroundColorProperty, "BrandFill");

        UserInitialsLabel = new Label
        {
            Text = "?",
            FontSize = 11,
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        SetResource(UserInitialsLabel, Label.TextColorProperty, "TextOnBrand");
        avatar.Content = UserInitialsLabel;
        userChipContent.Children.Add(avatar);

        var userText = new VerticalStackLayout
        {
            Spacing = 0,
            VerticalOptions = LayoutOptions.Center,
        };

        UserNameLabel = new Label
        {
            Text = "—",
            FontSize = 12,
            FontAttributes = FontAttributes.Bold,
        };
        SetResource(UserNameLabel, Label.TextColorProperty, "TextPrimary");
        userText.Children.Add(UserNameLabel);

        UserRoleLabel = new Label
        {
            Text = "",
            FontSize = 10,
        };
        SetResource(UserRoleLabel, Label.TextColorProperty, "TextTertiary");
        userText.Children.Add(UserRoleLabel);

        userChipContent.Children.Add(userText);
        userChip.Content = userChipContent;
        topBarActions.Children.Add(userChip);

        // Logout: icon under a transparent button.
        var logoutFrame = new Border
        {
            BackgroundColor = Colors.Transparent,
            StrokeThickness = 1,
            StrokeShape = RoundedShape(8),
            WidthRequest = 34,
            HeightRequest = 34,
        };
        SetResource(logoutFrame, Border.StrokeProperty, "BorderSubtle");

        var logoutGrid = new Grid();

        var logoutIcon = StrokeIcon("M9 21H5a2 2 0 0 1-2-2V5a2 2 0 0 1 2-2h4M16 17l5-5-5-5M21 12H9", 1.6, 16, "TextSecondary");
        logoutIcon.HorizontalOptions = LayoutOptions.Center;
        logoutIcon.VerticalOptions = LayoutOptions.Center;
        logoutIcon.InputTransparent = true;
        logoutGrid.Children.Add(logoutIcon);

        var logoutButton = new Button
        {
            AutomationId = "TopbarLogoutButton",
            Text = "",
            BackgroundColor = Colors.Transparent,
            BorderWidth = 0,
        };
        ToolTipProperties.SetText(logoutButton, "تسجيل الخروج");
        SemanticProperties.SetDescription(logoutButton, "تسجيل الخروج");
        logoutButton.Clicked += OnLogoutTapped;
        logoutGrid.Children.Add(logoutButton);

        logoutFrame.Content = logoutGrid;
        topBarActions.Children.Add(logoutFrame);

        topBar.Children.Add(topBarActions);
        SetTitleView(this, topBar);

        // ── Home content ──
        Items.Add(new ShellContent
        {
            Title = "الرئيسية",
            ContentTemplate = new DataTemplate(typeof(Views.HomePage)),
            Route = "home",
        });
    }

    private static void SetResource(BindableObject target, BindableProperty property, string key)
    {
        // Copies the resource's current value instead of linking to the resource, so later theme
        // switches do not update it by themselves. This is why UpdateReactiveChrome sets the theme
        // icon stroke again. Application.Current must already exist.
        target.SetValue(property, Application.Current!.Resources[key]);
    }

    private static Geometry ParsePathData(string data)
    {
        // Parses the path markup with the invariant culture, so decimal points read the same under
        // any locale.
        return (Geometry)new PathGeometryConverter().ConvertFromInvariantString(data)!;
    }

    private static Microsoft.Maui.Controls.Shapes.RoundRectangle RoundedShape(double radius)
    {
        // Passing a radius much larger than the element, such as 999, makes it render as a pill or
        // a circle.
        return new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(radius) };
    }

    /// <summary>
    /// Builds a square stroked icon of the given size. With null data the icon has no geometry
    /// until one is assigned later, as UpdateReactiveChrome does for the theme icon.
    /// </summary>
    private static ShapePath StrokeIcon(string? data, double strokeThickness, double size, string strokeKey)
    {
        // Uniform stretch scales the path to fit the size square and keeps its aspect ratio.
        var icon = new ShapePath
        {
            StrokeThickness = strokeThickness,
            StrokeLineCap = PenLineCap.Round,
            StrokeLineJoin = PenLineJoin.Round,
            Aspect = Stretch.Uniform,
            WidthRequest = size,
            HeightRequest = size,
        };
        if (data != null)
            icon.Data = ParsePathData(data);
        SetResource(icon, Shape.StrokeProperty, strokeKey);
        return icon;
    }

    // ── Session / theme hooks ──────────────────────────────────────────────────

    private void OnSessionChanged(object? sender, SessionState state)
    {
        // Session change can mean user logged out (sign-out clears session).
        UpdateReactiveChrome();
    }

    private void OnThemePreferenceChanged(object? sender, EventArgs e)
    {
        // Re-read the icon's brush on the new theme so the template takes.
        UpdateReactiveChrome();
    }

    // ── Reactive chrome updaters ───────────────────────────────────────────────

    private void UpdateReactiveChrome()
    {
        // Read once, so every label below comes from the same session snapshot.
        var session = _session.Current;

        // Current branch name — shell-level so taps never lose context.
        BranchNameLabel.Text = session.Branch?.Name ?? "—";

        // Page title: derive from current shell item or current route path.
        PageTitleLabel.Text = "Welnovik";

        // Theme icon: Dark mode → sun (to switch to light);
        //             Light mode → moon (to switch to dark).
        ThemeIcon.Data = _themeService.CurrentMode == "Dark"
            ? PathData.Sun
            : PathData.Moon;

        // Stroke re-applied per theme so the icon always contrasts with the bg.
        ThemeIcon.Stroke = (Color)Application.Current!.Resources["TextSecondary"];

        // User info chip.
        UserNameLabel.Text = session.FullName;
        UserRoleLabel.Text  = session.Role;
        // Takes the first letter of the first two non-empty space-separated words. For example,
        // "ab  cd ef" splits into "ab", "", "cd", "ef". The empty part is dropped, 'a' and 'c' are
        // taken, and the result is "AC". A null or whitespace-only name gives "?". Only spaces
        // separate words.
        UserInitialsLabel.Text = string.IsNullOrWhiteSpace(session.FullName)
            ? "?"
            : string.Concat(session.FullName.Split(' ')
                .Where(s => !string.IsNullOrEmpty(s))
                .Take(2)
                .Select(s => s[0])).ToUpper();
    }

    // ── Shell chrome event handlers ────────────────────────────────────────────

    /// <summary>
    /// Header tap toggles the flyout open/closed — useful when the flyout
    /// has been swipe-hidden.
    /// </summary>
    private async void OnHeaderTapped(object? sender, EventArgs e)
    {
        // Flips the flyout between shown and hidden.
        FlyoutIsPresented = !FlyoutIsPresented;
        // Awaits an already-finished task, so the handler completes at once.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Theme toggle — Dark ⇄ Light.
    /// </summary>
    private void OnThemeToggleTapped(object? sender, EventArgs e)
    {
        // The comparison is exact. Any mode other than "Dark" switches to "Dark".
        var next = _themeService.CurrentMode == "Dark" ? "Light" : "Dark";
        // Nothing in the chrome changes here. The icon follows only through the PreferenceChanged
        // handler.
        _themeService.ApplyStrict(next);
    }

    /// <summary>
    /// Logout — clears session and resets navigation to login.
    /// </summary>
    private async void OnLogoutTapped(object? sender, EventArgs e)
    {
        // Sign-out runs before navigation starts. Because the handler is async void, a failure in
        // GoToAsync is raised on the UI context and is not returned to the button.
        _session.SignOut();
        await _navigationService.GoToAsync("login");
    }
}
