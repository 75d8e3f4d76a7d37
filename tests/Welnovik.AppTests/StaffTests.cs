/*
 * Drives the follow-up task, employee and settings screens of the running app through the shared
 * app fixture. It mixes text verbs sent with app.Do against the printed UI tree with direct calls
 * on the screens' view models, which run on the UI thread. Every screen helper signs in,
 * force-closes windows with that screen's key and reopens it, so view-model state starts fresh in
 * each test. Server data persists across tests, so every name, username and code gets a random
 * tag. Outcomes are checked in the printed tree, on the view model, and on the server through its
 * /_stub buckets or a login request sent over HTTP.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Maui.Storage;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Follow-up tasks, employees and settings through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class StaffTests(AppFixture app)
{
    /// <summary>
    /// Six hex characters from a new GUID, e.g. "3f9a0c", appended to customer names, usernames,
    /// branch names and codes so that rows from repeated runs do not clash on fields the server
    /// keeps unique.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..6];

    /// <summary>Signs in, opens the screen afresh and waits for its first load.</summary>
    private T Open<T>(string key, Func<string, bool> loaded, string user = "admin", string pass = "Waha-Admin-2025")
    {
        // Signing in on every open lets each screen helper choose its account, as GymSettings does
        // with a different tenant's admin.
        app.Login(user, pass);
        var wm = app.Service<WindowManager>();
        // Closes every existing window with this key on the UI thread, so the open below builds a
        // new window. The ToList collects the matching windows before any of them is closed.
        app.Host.Ui.Run(() => { foreach (var w in wm.Snapshot.Where(w => w.Key == key).ToList()) wm.ForceClose(w.Id); });
        app.Do("open " + key);
        // The caller's predicate on the printed tree marks the first load as finished. Without
        // this wait, the view model could be handed back while it is still loading.
        app.WaitFor(loaded);
        // Last picks the newest window with the key, which after the closes above is the one just
        // opened. Its page's BindingContext is the view model the test then drives.
        return app.Host.Ui.Run(() => (T)wm.Snapshot.Last(w => w.Key == key).Content.BindingContext);
    }

    /// <summary>The [N] of the first element with <paramref name="marker"/> at or after the line holding <paramref name="row"/>.</summary>
    private static string Ref(string tree, string row, string marker)
    {
        var lines = tree.Split('\n');
        // Fails with the whole tree in the message when no line holds the row text, which makes a
        // missing row easy to see.
        var start = Array.FindIndex(lines, l => l.Contains(row));
        Assert.True(start >= 0, $"no '{row}' in:\n{tree}");
        // Scans down from the row's line to the first line holding the marker and returns the
        // digits in its brackets; e.g. "[17] Button ..." gives "17". First throws if no later line
        // has the marker.
        return Regex.Match(lines.Skip(start).First(l => l.Contains(marker)), @"\[(\d+)\]").Groups[1].Value;
    }

    /// <summary>The printed lines of the list row holding <paramref name="text"/>.</summary>
    private static string Row(string tree, string text) => tree.Split(text) is { Length: > 1 } p ? p[1].Split(" row ")[0] : "";

    /// <summary>
    /// Prints the tree, finds the marker in the row holding the text, and taps that element by its
    /// number. It returns the tree printed after the tap, which callers such as the plan test
    /// reuse.
    /// </summary>
    private string TapInRow(string row, string marker) => app.Do("tap " + Ref(app.Do("tree"), row, marker));

    private bool CanSignIn(string user, string pass)
    {
        // A separate client posts the credentials directly to the server's /auth/login, so the
        // result reflects what the server accepts now. Only the status code is used.
        using var http = new HttpClient();
        var r = http.PostAsJsonAsync(app.ApiBase + "/auth/login", new { username = user, password = pass }).Result;
        return r.IsSuccessStatusCode;
    }

    private JsonElement Stub(string bucket)
    {
        using var http = new HttpClient();
        // Returns the data property of the server's /_stub/{bucket} dump. Tests use it to see what
        // the app actually pushed.
        return JsonDocument.Parse(http.GetStringAsync($"{app.ApiBase}/_stub/{bucket}").Result).RootElement.GetProperty("data");
    }

    /// <summary>
    /// Runs an async view-model action on the UI thread and blocks for at most 10 seconds. The Wait
    /// result is not checked, so a timeout only shows up through the asserts that follow.
    /// </summary>
    private void Run(Func<Task> action) => app.Host.Ui.Run(action).Wait(10000);

    // ------------------------------------------------------------ follow-up tasks

    private EscalationTasksViewModel Tasks() => Open<EscalationTasksViewModel>("escalation-tasks", t => t.Contains("مفتوحة: "));

    private void AddTask(EscalationTasksViewModel vm, string name) =>
        Run(() => { (vm.NewCustomerName, vm.NewNote) = (name, "متابعة " + name); return vm.SubmitAddAsync(); });

    /// <summary>Adds a task and shows every status.</summary>
    private (EscalationTasksViewModel Vm, string Name) ShownTask()
    {
        var (vm, name) = (Tasks(), "عميل " + Tag());
        AddTask(vm, name);
        // Tapping the all filter makes the new task visible whatever filter the screen was left
        // on, and only then is its name waited for.
        app.Do("tap EscalationFilterAll");
        app.WaitFor(t => t.Contains(name));
        return (vm, name);
    }

    [Fact]
    public void FiltersShowTasksByStatusWithCounts()
    {
        var vm = Tasks();
        var (a, b) = ("عميل أ " + Tag(), "عميل ب " + Tag());
        AddTask(vm, a);
        AddTask(vm, b);
        // Starting b moves it to in_progress while a stays open, so each status filter below holds
        // just one of the two new tasks.
        Run(() => vm.StartAsync(vm.Tasks.First(t => t.CustomerName == b)));

        app.Do("tap EscalationFilterAll");
        var all = app.WaitFor(t => t.Contains(a) && t.Contains(b));
        // With the all filter on, the view model's list covers every status, so each count label
        // must match the number of tasks with that status in the list.
        Assert.Contains($"مفتوحة: {vm.Tasks.Count(t => t.Status == "open")}", all);
        Assert.Contains($"قيد التنفيذ: {vm.Tasks.Count(t => t.Status == "in_progress")}", all);
        app.Do("tap EscalationFilterInProgress");
        // a disappearing marks the filtered reload. Every task then left in the view model is
        // in_progress, so the filter narrows the loaded list itself and not only the display.
        var inProgress = app.WaitFor(t => !t.Contains(a));
        Assert.Contains(b, inProgress);
        Assert.All(vm.Tasks, t => Assert.Equal("in_progress", t.Status));
        app.Do("tap EscalationFilterOpen");
        // The open filter shows a again and leaves out the started b.
        Assert.DoesNotContain(b, app.WaitFor(t => t.Contains(a)));
    }

    [Fact]
    public void StartShowsTheTaskInProgress()
    {
        var (vm, name) = ShownTask();
        // After the start tap, the wait holds until this task's row shows its in-progress status.
        // The start button must then be gone from that row.
        TapInRow(name, "@EscalationStartButton");
        var row = Row(app.WaitFor(t => Row(t, name).Contains("🔵 قيد التنفيذ")), name);
        Assert.DoesNotContain("@EscalationStartButton", row);
        // The started task carries the staff name the server gives to the signed-in admin.
        Assert.Equal("ياسر فهمي", vm.Tasks.First(x => x.CustomerName == name).StaffName);
    }

    [Fact]
    public void DoneFinishesTheTask()
    {
        var (vm, name) = ShownTask();
        // The done count is read before the tap, so the wait looks for exactly one more; e.g. 4
        // before means the label must show 5.
        var done = vm.DoneCount;
        TapInRow(name, "@EscalationDoneButton");
        var tree = app.WaitFor(t => t.Contains($"تمّت: {done + 1}"));
        Assert.Contains("🟢 تمّت", Row(tree, name));
    }

    [Fact]
    public void AddTaskSendsTheCustomerAndGoesBackToOpen()
    {
        var vm = Tasks();
        // Starting on the done filter shows that a successful submit switches the filter back to
        // open, where the new task appears.
        app.Do("tap EscalationFilterDone");
        app.Do("tap EscalationAddButton");
        var name = "منى سعيد " + Tag();
        app.Do($"type EscalationCustomerName {name}");
        app.Do("type EscalationCustomerRef 0100 123 4567");
        app.Do("type EscalationNote تسأل عن الاشتراك السنوي");
        app.Do("tap EscalationSubmit");
        var tree = app.WaitFor(t => t.Contains(name));
        // The typed 0100 123 4567 is printed as +01001234567: spaces are dropped and a plus is
        // prefixed. The stored CustomerRef keeps the typed text, and the channel defaults to
        // whatsapp.
        Assert.Contains("+01001234567", tree);
        Assert.False(vm.ShowAddForm);
        Assert.Equal("open", vm.FilterStatus);
        var task = vm.Tasks.First(t => t.CustomerName == name);
        Assert.Equal(("0100 123 4567", "whatsapp", "open"), (task.CustomerRef, task.Channel, task.Status));
    }

    [Fact]
    public void EmptyTaskFormShowsItsMessageAndSendsNothing()
    {
        var vm = Tasks();
        // The open count before the attempt. Reloading at the end and comparing it shows that no
        // task reached the server.
        var count = vm.OpenCount;
        app.Do("tap EscalationAddButton");
        // Submitting the untouched form returns at once with the validation message, and the form
        // stays open.
        var tree = app.Do("tap EscalationSubmit");
        Assert.Contains("اكتب اسم العميل أو رقمه أو وصف المهمة", tree);
        Assert.True(vm.ShowAddForm);
        Run(() => vm.LoadAsync());
        Assert.Equal(count, vm.OpenCount);
    }

    // ------------------------------------------------------------ employees

    private EmployeesViewModel Employees() => Open<EmployeesViewModel>("employees", t => t.Contains("ياسر فهمي") && t.Contains("كاشير"));

    /// <summary>Adds an employee (password Emp-2025) through the view model.</summary>
    private (EmployeesViewModel Vm, string Name, string User) NewEmployee()
    {
        // The username is "emp" plus the tag, e.g. emp3f9a0c, and the full name is built from it,
        // so a row can be found by either one.
        var (vm, user) = (Employees(), "emp" + Tag());
        var name = "موظف " + user;
        // NewEmployee resets the form before the fields are set, and the password given here is
        // the one CanSignIn checks in later tests. Waiting for the name in the tree marks the
        // reload after the save.
        Run(() => { vm.NewEmployee(); (vm.FormFullName, vm.FormUsername, vm.FormPassword) = (name, user, "Emp-2025"); return vm.SaveAsync(); });
        app.WaitFor(t => t.Contains(name));
        return (vm, name, user);
    }

    [Fact]
    public void ListShowsStaffRolesAndBranches()
    {
        var vm = Employees();
        var tree = app.Do("tree");
        // The header subtitle is printed quoted, so the match needs the view model's exact text.
        Assert.Contains($"\"{vm.HeaderSubText}\"", tree);
        Assert.Contains("@cashier", tree);
        Assert.Contains("كل الصلاحيات", tree);
        Assert.Contains("نقطة البيع · المبيعات · العملاء", tree);
        // Roles and branches load together with the list, and the admin role counts at least the
        // signed-in admin.
        Assert.Contains(vm.Roles, r => r.Code == "admin" && r.UserCount >= 1);
        Assert.Contains(vm.Branches, b => b.NameAr == "فرع المعادي");
    }

    [Fact]
    public void NewEmployeeIsSavedAndCanSignIn()
    {
        var vm = Employees();
        app.Do("tap NewEmployeeButton");
        // A new form opens with the cashier role preselected.
        Assert.Equal("cashier", vm.FormRole?.Code);
        var user = "sami" + Tag();
        app.Do("type EmployeeNameEntry سامي عبد الله");
        app.Do($"type EmployeeUsernameEntry {user}");
        app.Do("type EmployeePasswordEntry Sami-2025");
        app.Do("pick EmployeeBranchPicker فرع المعادي");
        app.Do("tap EmployeeSaveButton");
        // The row is found by "@" plus the username. Once it appears, the form has closed, the row
        // shows the picked branch, and the server accepts the new password.
        var tree = app.WaitFor(t => t.Contains("@" + user));
        Assert.False(vm.IsFormOpen);
        Assert.Contains("فرع المعادي", Row(tree, "@" + user));
        Assert.True(CanSignIn(user, "Sami-2025"));
    }

    [Fact]
    public void EditChangesRoleAndKeepsThePassword()
    {
        var (vm, name, user) = NewEmployee();
        TapInRow(name, "@EmployeeEditButton");
        // Edit fills the form from the row, so the title carries the employee's name.
        Assert.Equal("تعديل " + name, vm.FormTitle);
        app.Do("type EmployeePhoneEntry 01099887766");
        app.Do("pick EmployeeRolePicker مدير فرع");
        app.Do("tap EmployeeSaveButton");
        // The wait is on the view model because the role change is shown by RoleCode after the
        // reload.
        app.WaitFor(t => vm.Employees.Any(e => e.Username == user && e.RoleCode == "manager"));
        Assert.Contains("مدير فرع", Row(app.Do("tree"), name));
        Assert.Equal("01099887766", vm.Employees.First(e => e.Username == user).Phone);
        // No password is typed on edit, and the one set when the employee was created still signs
        // in.
        Assert.True(CanSignIn(user, "Emp-2025"));
    }

    [Fact]
    public void DeactivateAndReactivateAfterConfirming()
    {
        var (vm, name, user) = NewEmployee();
        TapInRow(name, "@EmployeeToggleActiveButton");
        // The toggle asks for confirmation first. The alert prints in the tree with a "?? alert"
        // prefix and is answered with the answer verb.
        Assert.Contains($"?? alert: تعطيل الموظف: تعطيل {name}؟", app.WaitFor(t => t.Contains("?? alert")));
        app.Do("answer yes");
        var row = Row(app.WaitFor(t => Row(t, name).Contains("معطّل")), name);
        Assert.Contains("Button \"تفعيل\"", row);
        // A deactivated employee is refused by the server's login, and reactivating makes the same
        // password work again.
        Assert.False(CanSignIn(user, "Emp-2025"));
        TapInRow(name, "@EmployeeToggleActiveButton");
        app.WaitFor(t => t.Contains("?? alert"));
        app.Do("answer yes");
        app.WaitFor(t => vm.Employees.First(e => e.Username == user).IsActive);
        Assert.True(CanSignIn(user, "Emp-2025"));
    }

    [Fact]
    public void ResetPasswordShowsANewPasswordThatSignsIn()
    {
        var (_, name, user) = NewEmployee();
        TapInRow(name, "@EmployeeResetPasswordButton");
        app.WaitFor(t => t.Contains("?? alert: إعادة تعيين كلمة السر"));
        app.Do("answer yes");
        var alert = app.WaitFor(t => t.Contains("?? alert: كلمة السر المؤقتة"));
        // The temporary password is the first run of non-space characters after the alert's label.
        // The alert is dismissed before the login checks.
        var password = Regex.Match(alert, @"كلمة السر المؤقتة: (\S+)").Groups[1].Value;
        app.Do("answer ok");
        Assert.True(CanSignIn(user, password));
        // After the reset, the old password no longer signs in.
        Assert.False(CanSignIn(user, "Emp-2025"));
    }

    [Fact]
    public void FormChecksRequiredFieldsAndShowsServerRejections()
    {
        var (vm, _, user) = NewEmployee();
        app.Do("tap NewEmployeeButton");
        // The client checks in order: an empty name first, then a missing password for a new
        // employee. Each message comes back in the tree at once.
        Assert.Contains("\"الاسم مطلوب\"", app.Do("tap EmployeeSaveButton"));
        app.Do("type EmployeeNameEntry ريم حسن");
        // Reusing the username just created lets the third save reach the server, which refuses it
        // as taken. The form stays open and the list still holds only one employee with that
        // username.
        app.Do($"type EmployeeUsernameEntry {user}");
        Assert.Contains("\"كلمة السر مطلوبة للموظف الجديد\"", app.Do("tap EmployeeSaveButton"));
        app.Do("type EmployeePasswordEntry Reem-2025");
        app.Do("tap EmployeeSaveButton");
        app.WaitFor(t => t.Contains("\"اسم المستخدم مستخدم من قبل\""));
        Assert.True(vm.IsFormOpen);
        Assert.Single(vm.Employees, e => e.Username == user);
    }

    // ------------------------------------------------------------ settings

    private SettingsViewModel Settings(string user = "admin", string pass = "Waha-Admin-2025") =>
        Open<SettingsViewModel>("settings", t => t.Contains("BR-01") && t.Contains("\"pcs\""), user, pass);

    [Fact]
    public void LanguageSwitchIsStoredAndShown()
    {
        Settings();
        try
        {
            // The language tap returns the reloaded tree with the current language code and stores
            // it in Preferences under LangKey. The finally switches back to Arabic so that later
            // tests read Arabic labels.
            Assert.Contains("اللغة الحالية: en", app.Do("tap SettingsLanguageEn"));
            Assert.Equal("en", Preferences.Default.Get(LocalizationManager.LangKey, ""));
        }
        finally { app.Do("tap SettingsLanguageAr"); }
        Assert.Equal("ar", app.L10n.Language);
    }

    [Fact]
    public void CountrySwitchChangesCurrencyAndVat()
    {
        Settings();
        // The country is restored to the value read before the test, through L10n on the UI
        // thread, whatever the fixture started with.
        var before = app.L10n.Country;
        try
        {
            // Picking SA shows its currency and a 15 percent tax rate and stores SA under
            // CountryKey. AE then shows its own currency.
            var tree = app.Do("tap SettingsCountrySa");
            Assert.Contains("الدولة: SA", tree);
            Assert.Contains("العملة: SAR", tree);
            Assert.Contains("نسبة الضريبة: 15", tree);
            Assert.Equal("SA", Preferences.Default.Get(LocalizationManager.CountryKey, ""));
            Assert.Contains("العملة: AED", app.Do("tap SettingsCountryAe"));
        }
        finally { app.Host.Ui.Run(() => { app.L10n.SetCountry(before); return 0; }); }
    }

    [Fact]
    public void ServerUrlIsCheckedStoredAndAFreshInstallShowsTheUsedDefault()
    {
        var vm = Settings();
        try
        {
            app.Do("type SettingsApiBase not a url");
            Assert.Contains("الرابط غير صحيح", app.Do("tap SettingsSaveServer"));
            app.Do("type SettingsApiBase http://127.0.0.1:5999/api/");
            Assert.Contains("تم حفظ الرابط", app.Do("tap SettingsSaveServer"));
            Assert.Equal("http://127.0.0.1:5999/api", Preferences.Default.Get("zw_api_base", ""));
            // The resolver keeps returning the fixture's server address even with a saved URL, and
            // the finally removes the saved value.
            Assert.Equal(app.ApiBase, ApiBaseResolver.Current().ToString()); // WELNOVIK_API_BASE wins
        }
        finally { Preferences.Default.Remove("zw_api_base"); }

        // fresh is read while the environment variable is still set, yet it must equal what the
        // resolver returns once the variable is cleared. So the screen shows the default address
        // rather than the environment override. The variable is put back in finally so later tests
        // still reach the fixture's server.
        var fresh = app.Host.Ui.Run(() => app.Service<SettingsViewModel>().ApiBase);
        var env = Environment.GetEnvironmentVariable(ApiBaseResolver.EnvVar);
        Environment.SetEnvironmentVariable(ApiBaseResolver.EnvVar, null);
        try { Assert.Equal(ApiBaseResolver.Current().ToString(), fresh); }
        finally { Environment.SetEnvironmentVariable(ApiBaseResolver.EnvVar, env); }
    }

    [Fact]
    public void PrinterSettingsAreStored()
    {
        Settings();
        try
        {
            app.Do("type SettingsPrinterHost 192.168.1.50");
            app.Do("type SettingsPrinterPort 9101");
            app.Do("type SettingsPrinterColumns 42");
            Assert.Contains("تم حفظ بيانات الطابعة", app.Do("tap SettingsSavePrinter"));
            // Host, port and columns land in Preferences under separate keys, and the numbers are
            // stored as ints: 9101 and 42.
            Assert.Equal(("192.168.1.50", 9101, 42), (Preferences.Default.Get("zw_printer_host", ""), Preferences.Default.Get("zw_printer_port", 0), Preferences.Default.Get("zw_printer_columns", 0)));
        }
        finally { app.Service<RuntimeSettings>().PrinterHost = null; }
    }

    [Fact]
    public void PrinterTestReachesThePrinterStandIn()
    {
        var vm = Settings();
        string Test()
        {
            // The result is cleared first, and the wait holds until it no longer starts with the
            // in-progress prefix. So each call returns the outcome of its own tap, not an earlier
            // one.
            app.Host.Ui.Run(() => vm.PrinterTestResult = null);
            app.Do("tap SettingsTestPrinter");
            app.WaitFor(_ => vm.PrinterTestResult is { } r && !r.StartsWith("جاري"));
            return vm.PrinterTestResult!;
        }
        // Takes a free port and the listener built in the same configuration as this run, Release
        // or Debug according to the base directory path. The last argument is a new temp path for
        // each run.
        var port = AppFixture.FreePort();
        var dll = Path.Combine(AppFixture.RepoRoot, "stubs/Printer/bin", AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug", "net10.0/Welnovik.PrinterListener.dll");
        var printer = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port} \"{Path.Combine(Path.GetTempPath(), "staff-printer-" + Tag())}\"") { RedirectStandardOutput = true })!;
        try
        {
            // Reading this line blocks until the listener has started, so the first connection
            // does not race its startup.
            printer.StandardOutput.ReadLine(); // "printer listening on ..."
            Assert.Equal("✓ الطابعة جاهزة", Test()); // no host saved: the null printer
            Run(() => { (vm.PrinterHost, vm.PrinterPort) = ("127.0.0.1", port); vm.SavePrinter(); return Task.CompletedTask; });
            Assert.Equal("✓ الطابعة جاهزة", Test());
            // Killing the listener and waiting for it to exit makes the third printer test fail to
            // connect, reported with the failure prefix.
            printer.Kill(true);
            printer.WaitForExit();
            Assert.StartsWith("✗ لا يمكن الوصول للطابعة", Test());
        }
        finally
        {
            // The listener is killed only if it is still running, because the normal path already
            // stopped it. The printer host is cleared for later tests.
            if (!printer.HasExited) printer.Kill(true);
            app.Service<RuntimeSettings>().PrinterHost = null;
        }
    }

    [Fact]
    public void SyncNowPushesTheOutboxAndPullsAndTakesAnUnreachableServerInItsStride()
    {
        var vm = Settings();
        var name = "عميل مزامنة " + Tag();
        // Queues a customer create in the local outbox on the UI thread, where it stays pending
        // until a push succeeds.
        app.Host.Ui.Run(() => app.Service<OutboxRepository>().EnqueueAsync("customer", "create", JsonSerializer.Serialize(new { name }))).Wait();
        var sync = app.Service<SyncOrchestrator>();
        Assert.True(sync.IsRunning);
        // Pointing the resolver at port 9 on loopback makes this sync-now unable to connect. The
        // call must still return, and the variable is reset to the fixture's address before the
        // real sync.
        Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", "http://127.0.0.1:9/api");
        try { app.Host.Ui.Run(vm.SyncNowAsync).Wait(); } // unreachable: nothing thrown
        finally { Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", app.ApiBase); }
        app.Do("tap SettingsSyncNow");
        // The tapped sync-now pushes the queued customer, which the server's customers bucket then
        // holds under the tagged name.
        app.WaitFor(_ => Stub("customers").EnumerateArray().Any(c => c.GetProperty("name").GetString() == name));
        // Waits for the pending-operations label to read 0 and for a pull time to be set. The
        // last-pull label prints that time to the minute in yyyy-MM-dd HH:mm.
        var tree = app.WaitFor(t => t.Contains("عمليات بانتظار الرفع: 0") && vm.LastPulledAt is not null);
        Assert.Contains("المزامنة تعمل", tree);
        Assert.Contains($"آخر سحب: {vm.LastPulledAt:yyyy-MM-dd HH:mm}", tree);
    }

    [Fact]
    public void LogoutGoesBackToTheLoginForm()
    {
        Settings();
        app.Do("tap SettingsLogout");
        // Logout goes back to a NavigationPage with the login form, removes the stored token and
        // closes every managed window.
        Assert.Contains("Entry \"Username\"", app.WaitFor(t => t.StartsWith("== NavigationPage")));
        Assert.True(string.IsNullOrEmpty(SecureStorage.Default.GetAsync("zw_token").Result));
        Assert.Empty(app.Host.Ui.Run(() => app.Service<WindowManager>().Snapshot.ToList()));
    }

    [Fact]
    public void CompanyProfileIsSavedWhole()
    {
        var vm = Settings();
        // The three fields are recorded here and written back in finally, so the server keeps its
        // profile for other tests.
        var original = (vm.CompanyName, vm.CompanyPhone, vm.CompanyTaxNo);
        try
        {
            // Typing with no text empties the name, and saving is refused before any request.
            app.Do("type SettingsCompanyName");
            Assert.Contains("اسم المنشأة مطلوب", app.Do("tap SettingsSaveCompany"));
            app.Do("type SettingsCompanyName أسواق الواحة " + Tag());
            app.Do("type SettingsCompanyPhone +20 2 2555 0199");
            app.Do("type SettingsCompanyTaxNo 512-884-999");
            app.Do("tap SettingsSaveCompany");
            app.WaitFor(t => t.Contains("تم حفظ بيانات المنشأة"));
            var saved = Stub("company_settings");
            // The server stores the Arabic name, phone and tax number as typed. name_en keeps its
            // earlier value, so the save sends the whole profile, including fields the form never
            // changed.
            Assert.Equal((vm.CompanyName, "+20 2 2555 0199", "512-884-999"), (saved.GetProperty("name_ar").GetString(), saved.GetProperty("phone").GetString(), saved.GetProperty("tax_no").GetString()));
            Assert.Equal("Al Waha Markets", saved.GetProperty("name_en").GetString());
        }
        finally { Run(() => { (vm.CompanyName, vm.CompanyPhone, vm.CompanyTaxNo) = original; return vm.SaveCompanyAsync(); }); }
    }

    [Fact]
    public void AddBranchReloadsTheBranches()
    {
        var vm = Settings();
        // With no name the add is refused. After a named add, the name field is cleared and the
        // reloaded list gives the branch a server code of BR plus digits, e.g. BR-03.
        Assert.Contains("اسم الفرع مطلوب", app.Do("tap SettingsAddBranch"));
        var name = "فرع " + Tag();
        app.Do($"type SettingsNewBranchName {name}");
        app.Do("tap SettingsAddBranch");
        app.WaitFor(t => t.Contains($"= \"{name}\""));
        Assert.Equal("", vm.NewBranchName);
        Assert.Matches(@"^BR-\d+$", vm.Branches.First(b => b.NameAr == name).Code);
    }

    [Fact]
    public void AddUnitReloadsTheUnitsAndARepeatedCodeIsRefused()
    {
        var vm = Settings();
        var code = "u" + Tag();
        app.Do("type SettingsNewUnitName كرتونة");
        app.Do($"type SettingsNewUnitCode {code}");
        app.Do("tap SettingsAddUnit");
        // The quoted code appears once the units reload. The second add reuses the code with
        // another name, and the server's refusal names the code; the view model still has a single
        // unit with it.
        app.WaitFor(t => t.Contains($"\"{code}\""));
        app.Do("type SettingsNewUnitName دستة");
        app.Do($"type SettingsNewUnitCode {code}");
        app.Do("tap SettingsAddUnit");
        app.WaitFor(t => t.Contains($"الرمز {code} مستخدم لوحدة أخرى"));
        Assert.Single(vm.Units, u => u.Code == code);
    }

    private SettingsViewModel GymSettings()
    {
        // Signs in as another tenant's admin, whose settings list subscription plans, and waits
        // for the seeded monthly plan. ShowPlans must be on for that account.
        var vm = Open<SettingsViewModel>("settings", t => t.Contains("خطط الاشتراك") && t.Contains("monthly"), "gymadmin", "Qimma-Gym-2025");
        Assert.True(vm.ShowPlans);
        return vm;
    }

    [Fact]
    public void PlanIsAddedThenEditedThroughTheOverlay()
    {
        var vm = GymSettings();
        var code = "eve-" + Tag();
        // The overlay's entries and its Save button are reached by their numbers, looked up under
        // the form heading by each entry's placeholder text.
        var tree = app.Do("tap SettingsNewPlan");
        app.Do($"type {Ref(tree, "خطة جديدة", "Entry \"Plan name (Arabic)\"")} شهري مسائي");
        app.Do($"type {Ref(tree, "خطة جديدة", "Entry \"Plan code\"")} {code}");
        app.Do($"type {Ref(tree, "خطة جديدة", "Entry \"Price\"")} 280");
        app.Do($"tap {Ref(tree, "خطة جديدة", "Button \"Save\"")}");
        // Waits for both the quoted code in the list and a closed form, so the save finished and
        // the list reloaded.
        app.WaitFor(t => t.Contains($"\"{code}\"") && !vm.IsPlanFormOpen);

        // Editing from the row opens the form in edit mode with a heading that includes the plan
        // name, so the entries are looked up under that heading.
        tree = TapInRow(code, "@SettingsPlanEdit");
        Assert.False(vm.IsCreatingPlan);
        app.Do($"type {Ref(tree, "تعديل شهري مسائي", "Entry \"Duration (months)\"")} 2");
        app.Do($"type {Ref(tree, "تعديل شهري مسائي", "Entry \"Price\"")} 520");
        app.Do($"tap {Ref(tree, "تعديل شهري مسائي", "Button \"Save\"")}");
        // Setting a duration of 2 months makes the plan a duration kind. The row prints the name
        // and the price with two decimals, 520.00.
        app.WaitFor(t => t.Contains("شهري مسائي — 520.00") && !vm.IsPlanFormOpen);
        var plan = vm.Plans.First(p => p.Code == code);
        Assert.Equal(("duration", 2, 520m), (plan.Kind, plan.DurationMonths, plan.Price));
    }

    [Fact]
    public void StopAndReactivateAPlan()
    {
        var vm = GymSettings();
        var code = "stop-" + Tag();
        Run(() =>
        {
            // Builds a 12-session plan priced 540 through the view model. Counts and prices are
            // strings, as the form's entries hold them.
            vm.NewPlan();
            (vm.PlanNameAr, vm.PlanCode, vm.PlanIsSessions, vm.PlanSessionCount, vm.PlanPrice) = ("باقة ١٢ حصة", code, true, "12", "540");
            return vm.SavePlanAsync();
        });
        app.WaitFor(t => t.Contains($"\"{code}\""));
        TapInRow(code, "@SettingsPlanDeactivate");
        Assert.Contains("إيقاف «باقة ١٢ حصة»؟", app.WaitFor(t => t.Contains("?? alert")));
        app.Do("answer yes");
        // After confirming, the row swaps its deactivate button for a reactivate one. Keying Row
        // on the quoted code ties the check to this plan's row.
        var row = app.WaitFor(t => Row(t, $"\"{code}\"").Contains("@SettingsPlanReactivate"));
        Assert.DoesNotContain("@SettingsPlanDeactivate", Row(row, $"\"{code}\""));
        TapInRow(code, "@SettingsPlanReactivate");
        // Reactivating needs no confirmation here; the plan turns active after the tap.
        app.WaitFor(t => vm.Plans.First(p => p.Code == code).IsActive);
    }

    [Fact]
    public void PlanFormChecksItsFieldsAndShowsServerRejections()
    {
        var vm = GymSettings();
        // Each save fixes one field and reaches the next check in order: empty name, price -5,
        // zero sessions, then the taken code monthly, which only the server refuses. The first
        // three messages are set on PlanFormError as soon as the save returns.
        Run(() => { vm.NewPlan(); vm.PlanNameAr = ""; return vm.SavePlanAsync(); });
        Assert.Equal("اسم الخطة مطلوب", vm.PlanFormError);
        Run(() => { (vm.PlanNameAr, vm.PlanPrice) = ("خطة", "-5"); return vm.SavePlanAsync(); });
        Assert.Equal("السعر غير صحيح", vm.PlanFormError);
        Run(() => { (vm.PlanPrice, vm.PlanIsSessions, vm.PlanSessionCount) = ("100", true, "0"); return vm.SavePlanAsync(); });
        Assert.Equal("عدد الحصص غير صحيح", vm.PlanFormError);
        Run(() => { (vm.PlanSessionCount, vm.PlanCode) = ("4", "monthly"); return vm.SavePlanAsync(); });
        Assert.Contains("الكود monthly مستخدم لخطة أخرى", app.WaitFor(t => t.Contains("مستخدم لخطة أخرى")));
        Assert.True(vm.IsPlanFormOpen);
        // Closes the overlay, which is still open after the server's refusal.
        Run(() => { vm.ClosePlanForm(); return Task.CompletedTask; });
    }

    [Fact]
    public void PlansStayHiddenForARetailTenant()
    {
        var vm = Settings();
        // The retail admin's settings hide the plans section in both the view model and the tree.
        Assert.False(vm.ShowPlans);
        Assert.DoesNotContain("خطط الاشتراك", app.Do("tree"));
    }
}
