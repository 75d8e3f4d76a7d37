/*
 * Runs end-to-end tests for customers, instalment plans and cheques. Each test drives the running
 * app through `app.Do` text commands and reads back the rendered UI tree. Records are seeded on
 * the stub server and then pulled into the local store with `Sync`, so the app sees them before
 * any screen opens. Results are checked three ways: against the tree, against local repositories
 * and view models, and against server rows. Every test starts with `Login` so no window from an
 * earlier test is still open. Names get a random `Tag()` suffix so searches match only this test's
 * records.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.Core.Helpers;
using Welnovik.Core.Models;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Customers, instalments and cheques through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class CustomersTests(AppFixture app)
{
    /// <summary>
    /// Shared by all tests in the class and raised atomically in `Party`, so each seeded party gets
    /// its own id, starting at 7001.
    /// </summary>
    private static int _nextId = 7000;
    private static readonly HttpClient Http = new();
    /// <summary>
    /// Takes six hex characters of a new GUID; these go into names and cheque numbers so a search
    /// hits only the current test's rows.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..6];
    /// <summary>
    /// Blocks on the task so the synchronous xUnit facts can call the async app services.
    /// </summary>
    private static T Wait<T>(Task<T> t) => t.GetAwaiter().GetResult();

    /// <summary>Signs in as admin with no window left open by earlier tests.</summary>
    private string Login()
    {
        app.Login("admin", "Waha-Admin-2025");
        // Closing windows must run on the UI thread, so it goes through `Host.Ui.Run`.
        app.Host.Ui.Run(() => app.Service<WindowManager>().CloseAll());
        // Waits until the tree lists no `@window-` node, so the next `open` starts on an empty
        // screen.
        return app.WaitFor(t => !t.Contains("@window-"));
    }
    /// <summary>
    /// Pushes the local outbox and pulls server changes at once; tests call it after seeding the
    /// server so the local store holds the new rows.
    /// </summary>
    private void Sync() => app.Service<SyncOrchestrator>().FlushNowAsync().GetAwaiter().GetResult();

    /// <summary>A customer or supplier made on the server (test hook) and pulled into the local store.</summary>
    private long Party(string bucket, string name, decimal balance = 0, string tier = "regular")
    {
        // Draws a fresh id from the shared counter; it is used both as the stub key and in the
        // `T-{id}` code.
        var id = Interlocked.Increment(ref _nextId);
        // Creates or overwrites the row in `bucket` through the stub's test route, and fails the
        // test on a non-success status.
        Http.PostAsJsonAsync($"{app.ApiBase}/_stub/{bucket}/{id}", new { code = $"T-{id}", name, tier, current_balance = balance }).Result.EnsureSuccessStatusCode();
        // The local repositories and screens only see the new party after this pull.
        Sync();
        return id;
    }

    /// <summary>
    /// Fetches every row of the stub bucket and picks the one with the given id; `First` throws if
    /// the row is absent.
    /// </summary>
    private JsonElement ServerRow(string bucket, long id) =>
        Http.GetFromJsonAsync<JsonElement>($"{app.ApiBase}/_stub/{bucket}").Result.GetProperty("data").EnumerateArray().First(r => r.GetProperty("id").GetInt64() == id);

    /// <summary>
    /// Fails the test with the server's error message when the envelope is not Ok. Otherwise it
    /// serialises the untyped payload so properties can be read by name.
    /// </summary>
    private static JsonElement Data(ApiEnvelope<object> env)
    {
        Assert.True(env.Ok, env.Error?.Message);
        return JsonSerializer.SerializeToElement(env.Data);
    }

    /// <summary>Sells 12 × the delivery service (25, no stock) on instalments: total 300, 50 down, 3 periods from <paramref name="first"/>; gives the invoice no.</summary>
    private string Sale(long customerId, DateTime first) =>
        Data(Wait(app.Service<IInvoicesApi>().CreateAsync(new
        {
            branch_id = 1, customer_id = customerId, items = new[] { new { product_id = 10, quantity = 12, discount_pct = 0 } },
            installment = new { down_payment = 50, periods = 3, period_length_months = 1, extra_pct = 0, initial_date = first.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), first_payment_method = "cash" },
        }))).GetProperty("invoice_no").GetString()!;

    /// <summary>
    /// Records a cheque payment and returns the id of the cheque it created. With `dir` "in" a
    /// customer pays; any other value makes a supplier payment. The default amount is 400.
    /// </summary>
    private long Cheque(string dir, long party, string no, decimal amount = 400)
    {
        var body = new { amount, method = "cheque", check_no = no, check_bank = "بنك مصر", check_due = "2027-02-01" };
        // Both APIs take the same body; only the party side differs.
        return Data(Wait(dir == "in" ? app.Service<ICustomersApi>().PayAsync(party, body) : app.Service<ISuppliersApi>().PayAsync(party, body))).GetProperty("check_id").GetInt64();
    }

    /// <summary>
    /// Runs a portfolio search and returns the ids of the matching cheques, in list order.
    /// </summary>
    private List<long> Cheques(string q) =>
        Wait(app.Service<IChecksApi>().ListAsync(q: q)).Data!.Select(o => JsonSerializer.SerializeToElement(o).GetProperty("id").GetInt64()).ToList();

    /// <summary>The [N] of the nearest tappable element at or above the label showing just <paramref name="text"/>.</summary>
    private static string RowRef(string tree, string text)
    {
        // The tree is one node per line, and a row's label sits below its tappable container.
        var lines = tree.Split('\n');
        // Starts at the first line that is exactly the quoted label, or that ends in a tappable
        // with that label, then walks upward. If nothing matches, `FindIndex` gives -1, the loop
        // body never runs and the method throws.
        for (var i = Array.FindIndex(lines, l => l.Trim() == $"\"{text}\"" || l.EndsWith($"tappable \"{text}\"")); i >= 0; i--)
            if (Regex.Match(lines[i], @"\[(\d+)\] tappable") is { Success: true } m) return m.Groups[1].Value;
        throw new Xunit.Sdk.XunitException($"no row '{text}' in\n{tree}");
    }

    /// <summary>
    /// Returns the `[N]` reference of the first node matching `pattern`. If nothing matches it
    /// returns an empty string, because a failed match has an empty group.
    /// </summary>
    private static string RefOf(string tree, string pattern) => Regex.Match(tree, @"\[(\d+)\] " + pattern).Groups[1].Value;

    /// <summary>
    /// Opens the screen, types into its search entry and taps the entry to run the search; it
    /// returns the tree after that tap.
    /// </summary>
    private string Search(string screen, string entry, string text)
    {
        app.Do($"open {screen}");
        app.Do($"type {entry} {text}");
        return app.Do($"tap {entry}");
    }

    /// <summary>
    /// Finds the customer by name in the customers list, taps its row and waits for the detail page
    /// to render its stats block.
    /// </summary>
    private string Profile(string name)
    {
        app.Do($"tap {RowRef(Search("customers", "CustomersSearchEntry", name), name)}");
        return app.WaitFor(t => t.Contains("@CustomerDetailPage") && t.Contains("عدد الفواتير"));
    }

    /// <summary>
    /// Finds the plans by customer name, then taps the row labelled with the invoice number, so the
    /// right plan opens when the customer has several.
    /// </summary>
    private string Plan(string customer, string invoiceNo)
    {
        app.Do($"tap {RowRef(Search("installments-list", "InstallmentsSearchEntry", customer), invoiceNo)}");
        return app.WaitFor(t => t.Contains("جدول الأقساط") && t.Contains("تحصيل"));
    }

    /// <summary>
    /// The cheque number is used both as the search text and as the row label to tap.
    /// </summary>
    private string OpenCheque(string no)
    {
        app.Do($"tap {RowRef(Search("checks-list", "ChecksSearchEntry", no), no)}");
        return app.WaitFor(t => t.Contains("@CheckDetailPage") && t.Contains("القيود المحاسبية"));
    }

    /// <summary>Runs a confirmed cheque action and returns the reloaded card.</summary>
    private string Act(string button, string status, params string[] answers)
    {
        // The button starts an action that asks one or more questions in turn, such as a
        // confirmation and then a reason.
        app.Do($"tap {button}");
        // Waits for each prompt, marked `?? ` in the tree, before answering, so an answer is never
        // sent before its prompt is shown.
        foreach (var a in answers) { app.WaitFor(t => t.Contains("?? ")); app.Do($"answer {a}"); }
        // The card reloads after the action; the new status label marks that the reload is done.
        return app.WaitFor(t => t.Contains($"\"{status}\""));
    }

    [Fact]
    public void SearchListsCustomersAndTheFourTilesFollowTheList()
    {
        Login();
        var tag = Tag();
        Party("customers", $"C1 {tag} أ", 120, "vip");
        Party("customers", $"C1 {tag} ب", 0);
        var tree = Search("customers", "CustomersSearchEntry", $"C1 {tag}");
        Assert.Contains($"C1 {tag} أ", tree);
        Assert.Contains($"C1 {tag} ب", tree);
        var tiles = app.Host.Ui.Run(() => app.Service<WindowManager>().Snapshot.Single(w => w.Key == "customers").Content.BindingContext as CustomersViewModel)!;
        // Worked values for the two seeded customers: 2 in total; 1 VIP out of 2, so 50%; debts
        // 120 + 0 = 120.00; and an average balance of 120 / 2 = 60.00.
        Assert.Equal(("2", "1", "50٪", "120.00", "60.00"), (tiles.TotalText, tiles.VipText, tiles.VipSubText, tiles.DebtsText, tiles.AvgBalanceText));
    }

    [Fact]
    public void RowTapOpensTheProfileWithStatsAndRecentInvoices()
    {
        Login();
        var name = $"C2 {Tag()}";
        // The first instalment is a month ahead, so nothing is due yet when the profile opens.
        var no = Sale(Party("customers", name, 100), DateTime.Today.AddMonths(1));
        Sync();
        Profile(name);
        var tree = app.WaitFor(t => t.Contains($"\"{no}\""));
        // One invoice, with sales of 300 (12 × 25).
        Assert.Matches("\"عدد الفواتير\"\\s+\"1\"\\s+\"مبيعات إجمالية\"\\s+\"300\"", tree);
        // The opening 100 plus the financed 250 (300 less the 50 down payment) gives a balance of
        // 350.00.
        Assert.Contains("\"350.00\"", tree);
    }

    [Fact]
    public void StatementShowsTheRangeAndItsClosingBalance()
    {
        Login();
        var name = $"C3 {Tag()}";
        Sale(Party("customers", name, 100), DateTime.Today.AddMonths(1));
        Profile(name);
        app.Do("tap CustomerDetailStatementButton");
        var tree = app.WaitFor(t => t.Contains("فاتورة تقسيط"));
        // One statement row: the invoice 300.00, the down payment 50.00, and the running balance
        // 100 + 300 − 50 = 350.00.
        Assert.Matches("\"300.00\"\\s+\"50.00\"\\s+\"350.00\"", tree);
        Assert.Contains("\"350.00 (عليه)\"", tree);
        // Ending the range yesterday leaves out today's sale, so only the opening 100 remains.
        app.Do($"date StatementToPicker {DateTime.Today.AddDays(-1):yyyy-MM-dd}");
        app.Do("tap StatementLoadButton");
        tree = app.WaitFor(t => t.Contains("\"100.00 (عليه)\""));
        Assert.DoesNotContain("فاتورة تقسيط", tree);
        // Closing the statement must remove its overlay node from the tree.
        Assert.DoesNotContain("@CustomerStatementOverlay", app.Do("tap CustomerStatementCloseButton"));
    }

    [Fact]
    public void CollectingAPaymentLowersTheBalanceQueuesItAndPutsCashInTheDrawer()
    {
        Login();
        var name = $"C4 {Tag()}";
        var id = Party("customers", name, 300);
        var (user, drawer) = (app.Service<IAuthService>().CurrentUser!, app.Service<DrawerRepository>());
        // `opened` is true only when no drawer was open and this test opened one with a zero
        // float; the cleanup uses it to close only that drawer.
        var opened = Wait(drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0)) is null && Wait(drawer.OpenAsync(user.Id, user.BranchId ?? 0, 0)) != Guid.Empty;
        var session = Wait(drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0))!;
        // Taken before the payment so the cash effect can be checked as a difference.
        var before = Wait(drawer.ExpectedAmountAsync(session.LocalId));
        // 300 − 120 leaves a balance of 180.00. The cleanup runs even when an assertion fails, so
        // a drawer this test opened does not carry over into later tests.
        try
        {
            Profile(name);
            app.Do("tap CustomerDetailCollectPaymentButton");
            app.Do("type PaymentAmountEntry 120");
            app.Do("tap PaymentSubmitButton");
            var tree = app.WaitFor(t => !t.Contains("@PaymentModalPage") && t.Contains("\"180.00\""));
            Assert.Contains("تم تسجيل الدفعة", tree);
            Assert.Equal(180m, Wait(app.Service<CustomerRepository>().GetByServerIdAsync(id))!.CurrentBalance);
            // A cash collection of 120 must raise the drawer's expected amount by the same 120.
            Assert.Equal(before + 120m, Wait(drawer.ExpectedAmountAsync(session.LocalId)));
            // The payment is queued locally, so the server balance changes only after this push.
            Sync();
            Assert.Equal(180m, ServerRow("customers", id).GetProperty("current_balance").GetDecimal());
        }
        finally { if (opened) Wait(drawer.CloseAsync(session.LocalId, 0)); }
    }

    [Fact]
    public void PlansListWithSearchAndStatusFilter()
    {
        Login();
        var name = $"N1 {Tag()}";
        var id = Party("customers", name);
        // The first instalment fell due two months ago, so this plan is overdue.
        var late = Sale(id, DateTime.Today.AddMonths(-2));
        // This plan starts two months ahead and is not overdue.
        var later = Sale(id, DateTime.Today.AddMonths(2));
        var tree = Search("installments-list", "InstallmentsSearchEntry", name);
        Assert.Contains(late, tree);
        Assert.Contains(later, tree);
        // The overdue filter must keep the late plan and drop the later one.
        tree = app.Do("tap InstallmentsFilterOverdue");
        Assert.Contains(late, tree);
        Assert.DoesNotContain(later, tree);
        Assert.Contains(later, app.Do("tap InstallmentsFilterAll"));
    }

    [Fact]
    public void PlanRowOpensItsSchedule()
    {
        Login();
        var name = $"N2 {Tag()}";
        // With the first due date yesterday, instalment #1 is already overdue when the schedule
        // opens.
        var no = Sale(Party("customers", name), DateTime.Today.AddDays(-1));
        var tree = Plan(name, no);
        // 250 split over 3 periods gives 83.33 and 83.33, and the last one takes the rounding
        // remainder: 250 − 166.66 = 83.34.
        Assert.Matches("\"overdue\"\\s+\"83.33\"[\\s\\S]*\"pending\"\\s+\"83.33\"[\\s\\S]*\"pending\"\\s+\"83.34\"", tree);
        // Totals row: 300 grand total, 50 paid and 250 remaining.
        Assert.Matches("\"300.00\"\\s+\"50.00\"\\s+\"250.00\"", tree);
    }

    [Fact]
    public void CollectingADueInstalmentMarksItPaid()
    {
        Login();
        var name = $"N3 {Tag()}";
        var id = Party("customers", name);
        // The due date is three days back, so the first instalment shows a collect button.
        var no = Sale(id, DateTime.Today.AddDays(-3));
        var tree = Plan(name, no);
        // Taps the first collect button in the schedule, which belongs to the earliest due
        // instalment.
        app.Do($"tap {RefOf(tree, "Button \"تحصيل\"")}");
        app.Do("tap تأكيد");
        tree = app.WaitFor(t => t.Contains("\"paid\""));
        Assert.Contains("تم تحصيل القسط", tree);
        // Paid 50 + 83.33 = 133.33, and remaining 300 − 133.33 = 166.67.
        Assert.Matches("\"300.00\"\\s+\"133.33\"\\s+\"166.67\"", tree);
        // The customer started at 0, owed the financed 250, and 250 − 83.33 = 166.67 on the
        // server.
        Assert.Equal(166.67m, ServerRow("customers", id).GetProperty("current_balance").GetDecimal());
    }

    [Fact]
    public void InstalmentSaleFromTheFormMakesThePlan()
    {
        Login();
        var name = $"N4 {Tag()}";
        Party("customers", name);
        app.Do("open installments-list");
        var tree = app.Do("tap InstallmentsNewSaleButton");
        var customers = RefOf(tree, "Entry \"Search customers\"");
        app.Do($"type {customers} {name}");
        tree = app.Do($"tap {customers}");
        // The customer results list is the node two lines below the customer search entry; `select
        // … 0` picks its first row.
        app.Do($"select {Regex.Match(tree, @"Entry ""Search customers""[^\n]*\n[^\n]*\n\s*\[(\d+)\] List").Groups[1].Value} 0");
        var products = RefOf(app.Do("tree"), "Entry \"Search products\"");
        app.Do($"type {products} خدمة");
        tree = app.Do("tap Search");
        // Tapping the product row in the search results and then again in the refreshed tree adds
        // the product twice; the plan below has a grand total of 50.
        app.Do($"tap {RowRef(tree, "خدمة توصيل للمنزل")}");
        tree = app.Do($"tap {RowRef(app.Do("tree"), "خدمة توصيل للمنزل")}");
        app.Do($"type {RefOf(tree, "Entry \"Down payment\"")} 10");
        tree = app.Do($"type {RefOf(tree, "Entry \"Periods\"")} 2");
        Assert.Contains("\"#1\"", tree);
        Assert.Contains("\"#2\"", tree);
        // 50 less the down payment of 10 gives a financed amount of 40.00, split into rows #1 and
        // #2.
        Assert.Contains("\"Financed: 40.00\"", tree);
        app.Do("tap Submit");
        app.WaitFor(t => !t.Contains("@window-installment-sale") && t.Contains(name));
        var plan = JsonSerializer.SerializeToElement(Wait(app.Service<IInstallmentsApi>().ListAsync(search: name)).Data!.Single());
        // The plan is read back through the API and found by customer name: total 50, 10 paid as
        // the down payment, and 2 instalments left.
        Assert.Equal((50m, 10m, 2), (plan.GetProperty("grand_total").GetDecimal(), plan.GetProperty("paid_amount").GetDecimal(), plan.GetProperty("remaining_count").GetInt32()));
    }

    [Fact]
    public void PortfolioListsChequesByDirection()
    {
        Login();
        var tag = Tag();
        // The customer and the supplier share a name, but the cheque numbers differ by a trailing
        // 1 or 2, so each direction can be told apart.
        Cheque("in", Party("customers", $"K1 {tag}"), $"{tag}1");
        Cheque("out", Party("suppliers", $"K1 {tag}"), $"{tag}2");
        var tree = Search("checks-list", "ChecksSearchEntry", tag);
        Assert.Contains($"{tag}1", tree);
        Assert.Contains($"{tag}2", tree);
        // The outgoing filter must hide the customer's incoming cheque.
        tree = app.Do("tap ChecksDirectionOut");
        Assert.DoesNotContain($"{tag}1", tree);
        Assert.Contains($"{tag}2", tree);
    }

    [Fact]
    public void RowOpensTheChequeWithItsActionsAndJournal()
    {
        Login();
        var tag = Tag();
        Cheque("in", Party("customers", $"K2 {tag}"), tag);
        var tree = OpenCheque(tag);
        Assert.Contains("\"معلّق\"", tree);
        // A pending incoming cheque offers deposit, endorse, bounce and cancel, but not clear.
        foreach (var b in new[] { "CheckDepositButton", "CheckEndorseButton", "CheckBounceButton", "CheckCancelButton" }) Assert.Contains("@" + b, tree);
        Assert.DoesNotContain("@CheckClearButton", tree);
        Assert.Contains($"استلام شيك من K2 {tag}", tree);
    }

    [Fact]
    public void DepositMovesAnIncomingChequeToDeposited()
    {
        Login();
        var tag = Tag();
        Cheque("in", Party("customers", $"K3 {tag}"), tag);
        OpenCheque(tag);
        // After confirming, the card reloads with the deposited status, and clearing becomes the
        // next step.
        var tree = Act("CheckDepositButton", "مودَع", "yes");
        Assert.Contains("تم إيداع الشيك", tree);
        Assert.Contains("@CheckClearButton", tree);
        Assert.DoesNotContain("@CheckDepositButton", tree);
    }

    [Fact]
    public void ClearPaysAnOutgoingCheque()
    {
        Login();
        var tag = Tag();
        Cheque("out", Party("suppliers", $"K4 {tag}"), tag);
        OpenCheque(tag);
        // Clearing an outgoing cheque takes away the bounce action.
        var tree = Act("CheckClearButton", "مصروف", "yes");
        Assert.Contains("صرف الشيك", tree);
        Assert.DoesNotContain("@CheckBounceButton", tree);
    }

    [Fact]
    public void BounceGivesTheAmountBackToTheCustomerWithTheReason()
    {
        Login();
        var tag = Tag();
        // The customer starts at 1000, the 400 cheque payment brings the balance to 600, and the
        // bounce must return it to 1000.
        var id = Party("customers", $"K5 {tag}", 1000);
        Cheque("in", id, tag);
        OpenCheque(tag);
        // The bounce asks for a confirmation and then a reason; the reason is shown in the journal
        // description.
        var tree = Act("CheckBounceButton", "مرتد", "yes", "رصيد غير كافٍ");
        Assert.Contains("ارتداد الشيك: رصيد غير كافٍ", tree);
        Assert.Equal(1000m, ServerRow("customers", id).GetProperty("current_balance").GetDecimal());
    }

    [Fact]
    public void CancelVoidsAnOutgoingCheque()
    {
        Login();
        var tag = Tag();
        // The supplier starts at 900, and the 400 outgoing cheque is reversed by the cancel, so
        // the balance returns to 900.
        var id = Party("suppliers", $"K6 {tag}", 900);
        Cheque("out", id, tag);
        OpenCheque(tag);
        Assert.Contains("إلغاء الشيك: خطأ في الرقم", Act("CheckCancelButton", "ملغى", "yes", "خطأ في الرقم"));
        Assert.Equal(900m, ServerRow("suppliers", id).GetProperty("current_balance").GetDecimal());
    }

    [Fact]
    public void EndorseHandsAnIncomingChequeToASupplier()
    {
        Login();
        var tag = Tag();
        Cheque("in", Party("customers", $"K7 {tag}"), tag);
        var supplier = $"K7 مورد {tag}";
        // The supplier is created after the cheque, with a balance of 1000.
        var supplierId = Party("suppliers", supplier, 1000);
        OpenCheque(tag);
        app.Do("tap CheckEndorseButton");
        app.Do($"type CheckEndorseSupplierSearchEntry {supplier}");
        // Taps the supplier's row in the search results; the form must then show that supplier as
        // the selected one.
        Assert.Contains($"المحدد: {supplier}", app.Do($"tap {RowRef(app.Do("tap CheckEndorseSupplierSearchEntry"), supplier)}"));
        app.Do("tap CheckEndorseConfirmButton");
        Assert.Contains($"مُظهَّر لـ: {supplier}", app.WaitFor(t => t.Contains("\"مظهَّر\"")));
        // Endorsing the 400 cheque settles part of the supplier's 1000 balance, leaving 600.
        Assert.Equal(600m, ServerRow("suppliers", supplierId).GetProperty("current_balance").GetDecimal());
    }

    [Fact]
    public void NewChequeFormRecordsAnOutgoingCheque()
    {
        Login();
        var tag = Tag();
        var supplier = $"K8 {tag}";
        Party("suppliers", supplier);
        app.Do("open checks-list");
        app.Do("tap NewCheckButton");
        app.Do("tap NewCheckDirectionOutButton");
        app.Do($"type NewCheckPartySearchEntry {supplier}");
        app.Do($"tap {RowRef(app.Do("tap NewCheckPartySearchEntry"), supplier)}");
        app.Do("type NewCheckAmountEntry 750");
        app.Do($"type NewCheckNumberEntry {tag}");
        // The date is sent through the picker so it can be checked on the server as a date-only
        // value at midnight.
        app.Do("date NewCheckDueDatePicker 2027-03-15");
        app.Do("tap NewCheckSubmitButton");
        var tree = app.WaitFor(t => !t.Contains("@NewCheckPage") && t.Contains(tag));
        Assert.Contains("تم تسجيل الشيك", tree);
        // Finds the new cheque by its unique number and loads its full record.
        var row = Data(Wait(app.Service<IChecksApi>().ShowAsync(Cheques(tag).Single())));
        Assert.Equal(("out", 750m, "2027-03-15T00:00:00"), (row.GetProperty("direction").GetString(), row.GetProperty("amount").GetDecimal(), row.GetProperty("due_date").GetString()));
    }

    [Fact]
    public void ServerAllowsExactlyTheChequeMovesTheLifecycleTableShows()
    {
        Login();
        var api = app.Service<IChecksApi>();
        var customer = Party("customers", $"L7 {Tag()}");
        var supplier = Party("suppliers", $"L7 {Tag()}");
        // Each entry is a status a cheque can reach, with the call that moves a new cheque there;
        // null means the cheque stays pending as created.
        var reach = new (string Dir, string Status, Func<long, Task<ApiEnvelope<object>>>? Move)[]
        {
            ("in", "pending", null), ("in", "deposited", id => api.DepositAsync(id, new { })),
            ("in", "endorsed", id => api.EndorseAsync(id, new { supplier_id = supplier })), ("in", "bounced", id => api.BounceAsync(id, new { notes = "x" })),
            ("out", "pending", null), ("out", "cleared", id => api.ClearAsync(id, new { })),
        };
        // Six reachable states times five actions makes 30 cheques, each new and of amount 10, so
        // no move interferes with another.
        foreach (var (dir, status, move) in reach)
            foreach (var action in new[] { "deposit", "endorse", "clear", "bounce", "cancel" })
            {
                var id = Cheque(dir, dir == "in" ? customer : supplier, Tag(), 10);
                // `Data` asserts that the set-up move succeeded before the action under test is
                // tried.
                if (move is not null) Data(Wait(move(id)));
                var env = Wait(action switch
                {
                    "deposit" => api.DepositAsync(id, new { }), "endorse" => api.EndorseAsync(id, new { supplier_id = supplier }),
                    "clear" => api.ClearAsync(id, new { }), "bounce" => api.BounceAsync(id, new { notes = "x" }), _ => api.CancelAsync(id, new { notes = "x" }),
                });
                // The server must accept an action exactly when `ChecksLifecycle.AllowedActions`
                // lists it for that direction and status; the failure message names the case.
                Assert.True(ChecksLifecycle.AllowedActions(dir, status).Contains(action) == env.Ok, $"{dir}/{status} {action}: {env.Error?.Message}");
            }
    }

    [Fact]
    public void HarmlessMistakesAndStaleScreensShowTheirMessages()
    {
        Login();
        var tag = Tag();
        var id = Party("customers", $"M {tag}", 50);
        Profile($"M {tag}");
        app.Do("tap CustomerDetailCollectPaymentButton");
        // Submitting with no amount must give the amount warning.
        Assert.Contains("المبلغ غير صحيح", app.Do("tap PaymentSubmitButton"));
        app.Do("tap PaymentCancelButton");

        var no = Sale(id, DateTime.Today);
        var tree = Plan($"M {tag}", no);
        app.Do($"tap {RefOf(tree, "Button \"تحصيل\"")}");
        // The collect dialog's entry is pre-filled with the instalment amount 83.33; setting it to
        // 0 must be refused.
        app.Do($"type {RefOf(app.Do("tree"), "Entry \"\" = \"83.33\"")} 0");
        Assert.Contains("المبلغ غير صحيح", app.Do("tap تأكيد"));

        app.Do("open checks-list");
        app.Do("tap NewCheckButton");
        // An empty new-cheque form is refused before anything is sent.
        Assert.Contains("أكمل بيانات الشيك أولًا", app.Do("tap NewCheckSubmitButton"));
        app.Do("tap NewCheckCancelButton");

        var cheque = Cheque("in", id, tag);
        OpenCheque(tag);
        // Bounces the cheque on the server while its card is still open, so the card now shows an
        // out-of-date pending state.
        Data(Wait(app.Service<IChecksApi>().BounceAsync(cheque, new { notes = "behind the screen" })));
        app.Do("tap CheckDepositButton");
        app.WaitFor(t => t.Contains("?? alert"));
        app.Do("answer yes");
        // The deposit is confirmed in the app, and the server's refusal for a bounced cheque must
        // reach the screen.
        Assert.Contains("لا يمكن إيداع شيك مرتد", app.WaitFor(t => t.Contains("لا يمكن")));
    }

    [Fact]
    public void CashCollectionsWaitForAnOpenShiftWhenTheDrawerIsOn()
    {
        Login();
        var user = app.Service<IAuthService>().CurrentUser!;
        var drawer = app.Service<DrawerRepository>();
        // Any open drawer is closed first, so cash collections have no shift to post to.
        if (Wait(drawer.CurrentForCashierAsync(user.Id, user.BranchId ?? 0)) is { } open) Wait(drawer.CloseAsync(open.LocalId, 0));
        var name = $"S {Tag()}";
        Party("customers", name, 200);
        // Turns on the drawer rule on the server; the `Sync` inside the try brings it to the app.
        Http.PostAsJsonAsync($"{app.ApiBase}/_stub/company_settings/1", new { drawer_enabled = true }).Result.EnsureSuccessStatusCode();
        try
        {
            Sync();
            Profile(name);
            app.Do("tap CustomerDetailCollectPaymentButton");
            app.Do("type PaymentAmountEntry 20");
            // With the drawer rule on and no open shift, a cash payment is refused.
            Assert.Contains("يجب فتح شيفت", app.Do("tap PaymentSubmitButton"));
            app.Do("pick PaymentMethodPicker card");
            // A card payment does not go through the drawer, so it succeeds and the balance drops
            // from 200 to 180.
            app.Do("tap PaymentSubmitButton");
            Assert.Contains("\"180.00\"", app.WaitFor(t => !t.Contains("@PaymentModalPage")));
        }
        finally
        {
            // Turns the rule off again and syncs, so later tests run without it.
            Http.PostAsJsonAsync($"{app.ApiBase}/_stub/company_settings/1", new { drawer_enabled = false }).Result.EnsureSuccessStatusCode();
            Sync();
        }
    }

    [Fact]
    public void DatesLeaveGregorianUnderAnArabicCulture()
    {
        Login();
        var id = Party("customers", $"D {Tag()}", 10);
        Sale(id, DateTime.Today.AddMonths(1));
        var tag = Tag();
        var statement = app.Service<CustomerDetailViewModel>();
        var cheque = app.Service<NewCheckViewModel>();
        var customer = Wait(app.Service<CustomerRepository>().GetByServerIdAsync(id));
        cheque.RequestClose = () => { };
        app.Host.Ui.Run(() =>
        {
            var culture = CultureInfo.CurrentCulture;
            // Both loads start under a culture whose default calendar is not Gregorian, to check
            // that dates still go out in Gregorian form.
            CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
            try
            {
                statement.ServerId = id;
                var t1 = statement.LoadStatementAsync();
                cheque.SelectedCustomer = customer;
                cheque.Amount = 5; cheque.CheckNumber = tag; cheque.DueDate = new DateTime(2027, 4, 2);
                // Both tasks start while the culture is switched; the caller waits on them after
                // the original culture is restored.
                return Task.WhenAll(t1, cheque.SubmitAsync());
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }).GetAwaiter().GetResult();
        // The opening 10 plus the invoice 300 less the 50 down payment gives 260, from one
        // statement entry.
        Assert.Equal((260m, 1), app.Host.Ui.Run(() => (statement.Statement!.ClosingBalance, statement.Statement.Entries.Count)));
        Assert.Null(app.Host.Ui.Run(() => cheque.ErrorMessage));
        var row = Data(Wait(app.Service<IChecksApi>().ShowAsync(Cheques(tag).Single())));
        // The cheque's due date must arrive on the server as the Gregorian date that was entered.
        Assert.Equal("2027-04-02T00:00:00", row.GetProperty("due_date").GetString());
    }
}
