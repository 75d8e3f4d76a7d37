using Welnovik.App.Services;
using Welnovik.App.Views;

namespace Welnovik.App;

public partial class AppShell : Shell
{
    // IAuthService لرسم اسم المستخدم والفرع في الـ chrome.
    private readonly IAuthService _auth;

    public AppShell()
    {
        InitializeComponent();
        _auth = ServiceLocator.Get<IAuthService>();

        // يرسم بيانات المستخدم من الجلسة الحالية.
        BindUserChrome();

        // الأيقونة تتبع ThemeService.
        ThemeIcon.Data = IconPaths.GetGeometry(ThemeService.IsLight ? "moon" : "sun");

        // إن لم تكن الجلسة محمّلة بعد، نسترجعها في الخلفية ثم نعيد الرسم.
        if (_auth.CurrentUser is null) _ = RestoreSessionAndRebindAsync();

        // The title is refreshed after every navigation and once at start-up, since Navigated has
        // not fired yet.
        Navigated += (_, _) => UpdatePageTitle();
        UpdatePageTitle();

        // Route for Login.
        Routing.RegisterRoute("login", typeof(LoginPage));
    }

    /// <summary>
    /// يسترجع الجلسة في الخلفية. إن لم توجد جلسة يعود إلى شاشة الدخول،
    /// وإلا يعيد رسم بيانات المستخدم على الخيط الرئيسي.
    /// </summary>
    private async Task RestoreSessionAndRebindAsync()
    {
        try
        {
            var user = await _auth.RestoreSessionAsync();
            if (user is null)
            {
                // No saved session: the root is replaced with a login page wrapped in a
                // NavigationPage, on the main thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                    await RootPageSwap.ToAsync(() =>
                        new NavigationPage(ServiceLocator.Get<LoginPage>())));
                return;
            }
            // Only reached when a session was restored; labels are redrawn on the main thread
            // because this continues after an await that may resume off it.
            MainThread.BeginInvokeOnMainThread(BindUserChrome);
        }
        catch
        {
            // فشل استرجاع الجلسة يُتجاهل.
        }
    }

    /// <summary>يرسم اسم المستخدم والفرع من CurrentUser فوراً (أو قيماً افتراضية قبل الدخول).</summary>
    private void BindUserChrome()
    {
        var user = _auth.CurrentUser;
        // With no user yet, the chrome shows "—" for the name, an empty role and "كل الفروع" for
        // the branch.
        UserNameLabel.Text = string.IsNullOrWhiteSpace(user?.FullName) ? "—" : user!.FullName;
        UserRoleLabel.Text = user?.RoleCode ?? "";
        UserInitialsLabel.Text = Initials(user?.FullName);
        BranchNameLabel.Text = string.IsNullOrWhiteSpace(user?.BranchName) ? "كل الفروع" : user!.BranchName;
    }

    private static string Initials(string? fullName)
    {
        if (string.IsNullOrWhiteSpace(fullName)) return "?";
        var parts = fullName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Takes the first letter of the first and last words: "ahmed ali hassan" gives "AH", a
        // single word "omar" gives "O".
        return parts.Length switch
        {
            0 => "?",
            1 => parts[0][..1].ToUpperInvariant(),
            _ => (parts[0][..1] + parts[^1][..1]).ToUpperInvariant(),
        };
    }

    private void UpdatePageTitle()
    {
        try
        {
            // Get current item title
            var title = CurrentItem?.CurrentItem?.CurrentItem?.Title;
            // Falls back to the app name when the innermost shell item has no title.
            PageTitleLabel.Text = string.IsNullOrWhiteSpace(title) ? "Welnovik" : title;
        }
        catch
        {
            // ignore
        }
    }

    private void OnThemeToggleTapped(object sender, EventArgs e)
    {
        ThemeService.Toggle();
    }

    /// <summary>
    /// async void because it is an event handler; any failure is caught here so it does not escape
    /// the handler.
    /// </summary>
    private async void OnLogoutTapped(object sender, EventArgs e)
    {
        try
        {
            // إنهاء الجلسة.
            await _auth.LogoutAsync();
            ServiceLocator.Get<WindowManager>().CloseAll();
            // ارجع إلى شاشة الدخول.
            await RootPageSwap.ToAsync(() => new NavigationPage(ServiceLocator.Get<LoginPage>()));
        }
        catch (Exception)
        {
            // safe to ignore.
        }
    }
}
