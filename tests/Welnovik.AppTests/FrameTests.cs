/*
 * Drives the app's shell-level behaviour through the shared AppFixture. Each test sends text
 * commands with Do, Login or RunHost and asserts on the returned UI tree text, and also checks
 * secure storage, preferences and services such as SyncOrchestrator and WindowManager. The fixture
 * is shared by the whole "app" collection, so tests that change global state (signed-in user,
 * running server, theme, rail preference) put it back themselves, by logging out first, using a
 * finally block, or toggling a second time. Reads of UI objects go through Host.Ui.Run so they
 * happen on the UI thread.
 */
using Microsoft.Maui.Storage;
using Welnovik.App;
using Welnovik.App.Controls;
using Welnovik.App.Services;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Frame jobs through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class FrameTests(AppFixture app)
{
    /// <summary>
    /// Blocks on the async read so assertions can compare the stored session token directly; null
    /// or empty means no session was kept.
    /// </summary>
    private static string? Token() => SecureStorage.Default.GetAsync("zw_token").Result;

    [Fact]
    public void StartShowsTheLoginForm()
    {
        // Another test may have left a user signed in, so logging out first guarantees the login
        // form is on screen.
        app.Logout();
        var tree = app.Do("tree");
        Assert.Contains("Entry \"Username\"", tree);
        Assert.Contains("Entry \"Password\"", tree);
        Assert.Contains("Button \"تسجيل الدخول\"", tree);
    }

    [Fact]
    public void SignInShowsTheUserAndTheRetailTiles()
    {
        var tree = app.Login("admin", "Waha-Admin-2025");
        Assert.Contains("ياسر فهمي", tree);
        Assert.False(string.IsNullOrEmpty(Token()));
        // Each navigation entry carries an "@nav-" marker, so counting those lines gives the tile
        // count for the retail tenant (14 here, against 18 for the gym tenant below).
        Assert.Equal(14, tree.Split('\n').Count(l => l.Contains("@nav-")));
        Assert.True(app.Service<SyncOrchestrator>().IsRunning);
    }

    [Fact]
    public void WrongPasswordShowsTheServerMessage()
    {
        app.Logout();
        app.Do("type Username admin");
        app.Do("type Password wrong");
        var tree = app.Do("tap تسجيل الدخول");
        Assert.StartsWith("== NavigationPage", tree);
        Assert.Contains("اسم المستخدم أو كلمة المرور غير صحيحة", tree);
    }

    [Fact]
    public void DemoAccountSignsInWhileTheServerIsDown()
    {
        app.Logout();
        // With the server stopped, a normal account cannot sign in, and the next steps show that
        // only the demo account still can.
        app.StopServer();
        try
        {
            app.Do("type Username khaled");
            app.Do("type Password wrong");
            // A real user with a wrong password gets the connection error, not the bad-password
            // message, because the server cannot be reached.
            Assert.Contains("تعذّر الاتصال بالسيرفر", app.Do("tap تسجيل الدخول"));
            var tree = app.Login("admin", "DEMO_PASSWORD_PLACEHOLDER");
            Assert.Contains("وضع تجريبي", tree);
            // A demo sign-in stores no token and starts no sync, so nothing tries to reach the
            // missing server.
            Assert.True(string.IsNullOrEmpty(Token()));
            Assert.False(app.Service<SyncOrchestrator>().IsRunning);
        }
        finally
        {
            // Restores the signed-out state and the running server even if an assertion failed, so
            // later tests in the collection are not broken.
            app.Logout();
            app.StartServer();
        }
    }

    [Fact]
    public void StoredSessionIsRestoredAtStartAndABadOneGoesBackToLogin()
    {
        // A fresh data folder per run keeps this session separate from the shared fixture's, and
        // lets the three host runs below share one stored session.
        var data = Path.Combine(Path.GetTempPath(), "welnovik-f4-" + Guid.NewGuid().ToString("N"));
        var first = app.RunHost(data, "type Username cashier", "type Password Waha-Cash-2025", "tap تسجيل الدخول", "wait 1500");
        Assert.Contains("== AppShell", first);

        // The second run only waits and dumps the tree, so reaching AppShell proves the session
        // stored by the first run was restored at start.
        var restart = app.RunHost(data, "wait 1500", "tree");
        Assert.StartsWith("== AppShell", restart);
        // The user's name has to appear in the part of the output after the first "verbs:" marker.
        Assert.Contains("نادية كمال", restart.Split("verbs:")[1]);

        var secure = Path.Combine(data, "secure.json");
        // Swaps the stored token for an invalid value, so the next start has a session that the
        // server will reject.
        File.WriteAllText(secure, File.ReadAllText(secure).Replace(ReadToken(secure), "not-a-session"));
        var badToken = app.RunHost(data, "wait 1500", "tree");
        // The shell may appear briefly before the session is rejected, so the test checks that the
        // last NavigationPage comes after the last AppShell, meaning the app ended on the login
        // page.
        Assert.True(badToken.LastIndexOf("== NavigationPage") > badToken.LastIndexOf("== AppShell"), badToken);
        Assert.DoesNotContain("not-a-session", File.ReadAllText(secure));
    }

    /// <summary>
    /// Reads the token straight from the host's secure.json so the replacement above targets its
    /// exact value; the null-forgiving operator assumes the key is present.
    /// </summary>
    private static string ReadToken(string secureFile) =>
        System.Text.Json.JsonDocument.Parse(File.ReadAllText(secureFile)).RootElement.GetProperty("zw_token").GetString()!;

    [Fact]
    public void SignOutStopsSyncForgetsTheTokenAndClosesTheWindows()
    {
        app.Login("admin", "Waha-Admin-2025");
        app.Do("open accounts");
        // An accounts window is open at sign-out so that the later login can prove open windows
        // were closed and not restored for the next user.
        app.Do("tap TopbarLogoutButton");
        app.WaitFor(t => t.StartsWith("== NavigationPage"));
        Assert.True(string.IsNullOrEmpty(Token()));
        Assert.False(app.Service<SyncOrchestrator>().IsRunning);
        Assert.DoesNotContain("@window-accounts", app.Login("cashier", "Waha-Cash-2025"));
    }

    [Fact]
    public void GymTenantGetsTheGymTiles()
    {
        var tree = app.Login("gymadmin", "Qimma-Gym-2025");
        // Signing in to a gym tenant stores its business type in preferences, and that value
        // selects the larger gym tile set.
        Assert.Equal("gym", Preferences.Default.Get(LocalizationManager.BusinessTypeKey, ""));
        Assert.Equal(18, tree.Split('\n').Count(l => l.Contains("@nav-")));
        Assert.Contains("@nav-members", tree);
    }

    [Fact]
    public void ScreensOpenAsWindowsOnceAndClose()
    {
        app.Login("admin", "Waha-Admin-2025");
        app.Do("open sales");
        // Opening the same screen twice must reuse its window, so the snapshot below holds exactly
        // one entry keyed "sales".
        app.Do("open sales");
        var manager = app.Service<WindowManager>();
        // The window list belongs to the UI thread, so it is copied inside Ui.Run before it is
        // inspected.
        Assert.Single(app.Host.Ui.Run(() => manager.Snapshot.Where(w => w.Key == "sales").ToList()));
        Assert.Contains("@close-sales", app.Do("tree"));
        app.Do("tap close-sales");
        Assert.DoesNotContain(app.Host.Ui.Run(() => manager.Snapshot.ToList()), w => w.Key == "sales");
        app.Do("open customers");
        app.Do("open inventory");
        var tree = app.Do("open customers");
        // Reopening customers after inventory brings it to the front, and the front window is
        // written later in the tree than the ones behind it.
        Assert.True(tree.IndexOf("@window-customers") > tree.IndexOf("@window-inventory"), "a focused window is drawn above the others");
    }

    [Fact]
    public void ThemeToggleSwapsThePaletteAndRebuildsTheShell()
    {
        app.Login("admin", "Waha-Admin-2025");
        var before = ThemeService.Current;
        var shell = app.Host.Ui.Run(() => app.Host.Window.Page);
        app.Do("tap theme-toggle");
        Assert.NotEqual(before, ThemeService.Current);
        // The toggle replaces the window's page with a new shell instance instead of restyling the
        // old one.
        Assert.NotSame(shell, app.Host.Ui.Run(() => app.Host.Window.Page));
        app.Do("tap theme-toggle");
        Assert.Equal(before, ThemeService.Current);
    }

    [Fact]
    public void RailToggleIsRememberedAndTilesShowOnlyWhileCollapsed()
    {
        app.Login("admin", "Waha-Admin-2025");
        // Reads the current state (default true) and taps whichever arrow flips it, so the test
        // works from either starting state.
        var collapsed = Preferences.Default.Get(NavRail.CollapsedPreferenceKey, true);
        var tree = app.Do(collapsed ? "tap »" : "tap «");
        Assert.Equal(!collapsed, Preferences.Default.Get(NavRail.CollapsedPreferenceKey, true));
        Assert.Equal(!collapsed, tree.Contains("@tile-dashboard"));
        // Taps the opposite arrow so the stored preference goes back to what it was for later
        // tests.
        app.Do(collapsed ? "tap «" : "tap »");
    }

    [Fact]
    public void ConfirmationWaitsForTheAnswerAndToastsShow()
    {
        app.Login("admin", "Waha-Admin-2025");
        var dialogs = app.Service<IDialogService>();
        // ConfirmAsync is started on the UI thread and its task is kept; it must stay pending
        // until the alert is answered.
        var answer = app.Host.Ui.Run(() => dialogs.ConfirmAsync("تأكيد", "حذف؟"));
        Assert.Contains("?? alert: تأكيد: حذف؟", app.WaitFor(t => t.Contains("?? alert")));
        app.Do("answer yes");
        // The wait is capped at 5000 ms, and the result must be true because the answer was "yes".
        Assert.True(answer.Wait(5000) && answer.Result);

        app.Host.Ui.Run(() => dialogs.Toast("تم الحفظ"));
        Assert.Contains("تم الحفظ", app.Do("tree"));
    }
}
