/*
 * Runs end-to-end tests for expenses, the chart of accounts, journals and reports. Data is mostly
 * seeded by calling the server's REST API directly with the app's own stored bearer token (`Api`).
 * Some data goes through the sync push endpoint as the outbox would send it (`Push`). The tests
 * then drive screens with `app.Do` and check the text tree or the bound view model found through
 * `Vm<T>`. Balance checks are taken as before/after differences around the seeded record, because
 * other tests share the same server data. Each test starts with `Fresh`, which signs in, closes
 * all windows and returns a unique tag.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Welnovik.Api;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.App.Views;

namespace Welnovik.AppTests;

/// <summary>Expenses, accounts and reports through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class ExpensesTests(AppFixture app)
{
    /// <summary>
    /// Formatted with the invariant culture so it matches the date text the list shows.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    // ------------------------------------------------------------ expenses

    [Fact]
    public void ListFiltersByStatusMethodAndSearchWithThePostedTotal()
    {
        // The three expenses share the tag as beneficiary, so a search returns only them.
        var tag = Fresh();
        Expense(100, "5900", "cash", tag);
        Expense(250, "5300", "bank_transfer", tag);
        Expense(75.5m, "5500", "card", tag);
        app.Do("open expenses-list");
        app.Do($"type ExpensesSearchEntry {tag}");
        app.Do("tap ExpensesSearchEntry");
        var tree = app.WaitFor(t => Count(t, tag) == 3);
        // The posted total for the filter is 100 + 250 + 75.5 = 425.50.
        Assert.Contains("إجمالي المرحّل للفلتر الحالي: 425.50", tree);
        Assert.Contains($"{Today} · تحويل بنكي", tree);
        app.Do("tap ExpensesMethodBank");
        // The bank method filter leaves only the 250 transfer.
        Assert.Contains("للفلتر الحالي: 250.00", app.WaitFor(t => Count(t, tag) == 1));
        app.Do("tap ExpensesMethodAll");
        app.Do("tap ExpensesStatusVoid");
        // None of the new expenses is voided, so the void filter shows none of them and a total of
        // 0.00.
        Assert.Contains("للفلتر الحالي: 0.00", app.WaitFor(t => Count(t, tag) == 0));
        app.Do("tap ExpensesStatusPosted");
        app.WaitFor(t => Count(t, tag) == 3);
    }

    [Fact]
    public void RowTapOpensTheExpenseWithItsChequeAndJournal()
    {
        var tag = Fresh();
        var e = Expense(1800, "5200", "cheque", tag, "CH-" + tag);
        var tree = OpenFromList(tag);
        // The detail shows the category with its code, the thousands-formatted amount, the cheque
        // number, the cheque status, and a journal number made of `JV-` and the expense number.
        foreach (var shown in new[] { "الإيجار (5200)", "1,800.00", "CH-" + tag, "معلّق", "JV-" + Str(e, "expense_no"), "@ExpenseDetailVoidButton" })
            Assert.Contains(shown, tree);
    }

    [Fact]
    public void VoidAfterConfirmReversesTheEntryAndTheListReloads()
    {
        var tag = Fresh();
        // The expense number is kept to find the reversing entry, which has the same number with
        // `-R` added.
        var no = Str(Expense(60, "5900", "cash", tag), "expense_no");
        OpenFromList(tag);
        app.Do("tap ExpenseDetailVoidButton");
        app.WaitFor(t => t.Contains("?? alert: إلغاء المصروف"));
        app.Do("answer yes");
        var tree = app.WaitFor(t => t.Contains($"JV-{no}-R"));
        Assert.Contains("أُلغي المصروف وعُكس قيده", tree);
        Assert.Contains("إلغاء من التطبيق", tree);
        Assert.DoesNotContain("@ExpenseDetailVoidButton", tree);
        app.Do("tap ExpenseDetailCloseButton");
        // Once the detail window closes, the list reloads; the voided expense no longer counts in
        // the posted total.
        tree = app.WaitFor(t => !t.Contains("@ExpenseDetailPage") && t.Contains("للفلتر الحالي: 0.00"));
        Assert.Contains("ملغى", tree);
    }

    [Fact]
    public void ChequeButtonOpensTheFundingCheque()
    {
        var tag = Fresh();
        var e = Expense(900, "5500", "cheque", tag, "CH-" + tag);
        // The detail is opened straight by id, without going through the list.
        OpenDetail(e.GetProperty("id").GetInt64());
        app.Do("tap ExpenseDetailOpenCheckButton");
        app.WaitFor(t => t.Contains("@CheckDetailPage"));
        // The cheque window's key is `check-` plus the cheque id returned when the expense was
        // created.
        Assert.Contains(Windows(), w => w.Key == "check-" + e.GetProperty("check_id").GetInt64());
    }

    [Fact]
    public void NewExpenseIsPostedAndTheWindowClosesIntoTheReloadedList()
    {
        var tag = Fresh();
        app.Do("open expenses-list");
        app.Do("tap NewExpenseButton");
        // Waits for the categories to load into the picker before picking one.
        app.WaitFor(t => t.Contains("الصيانة (5500)"));
        app.Do("pick NewExpenseCategoryPicker الصيانة (5500)");
        app.Do("type NewExpenseAmountEntry 640.25");
        app.Do($"type NewExpenseBeneficiaryEntry {tag}");
        app.Do("tap NewExpenseMethodCheque");
        app.Do($"type NewExpenseCheckNumberEntry CH-{tag}");
        app.Do("tap NewExpenseSubmitButton");
        var tree = app.WaitFor(t => !t.Contains("@NewExpensePage") && t.Contains("المستفيد: " + tag));
        Assert.Contains("تم تسجيل المصروف", tree);
        // Reads the saved row back from the server through a search on the tag, and checks amount,
        // method and category code.
        var row = Api(HttpMethod.Get, "expenses?q=" + tag).GetProperty("data")[0];
        Assert.Equal((640.25m, "cheque", "5500"), (row.GetProperty("amount").GetDecimal(), Str(row, "method"), Str(row, "category_code")));
        Assert.True(row.GetProperty("check_id").GetInt64() > 0);
    }

    // ------------------------------------------------------------ accounts

    [Fact]
    public void BalancesAndKpisFollowThePostedRecords()
    {
        var tag = Fresh();
        app.Do("open accounts");
        var vm = Vm<AccountsViewModel>();
        app.WaitFor(t => t.Contains("مصروفات متنوعة") && !vm.IsBusy);
        // Reads the balance of account 5900 from the view model as it is at call time, so it
        // reflects each reload.
        decimal Misc() => vm.Balances.First(a => a.Code == "5900").Balance;
        var (misc, assets) = (Misc(), vm.TotalAssets);
        Expense(77.25m, "5900", "cash", tag);
        app.Host.Ui.Run(() => vm.LoadCommand.Execute(null));
        // Waits until the reload shows the new 77.25 added to 5900.
        app.WaitFor(_ => !vm.IsBusy && Misc() == misc + 77.25m);
        // A cash expense lowers assets by the same amount.
        Assert.Equal(assets - 77.25m, vm.TotalAssets);
        // The expense KPI must equal the sum of all balances of expense-type accounts.
        Assert.Equal(vm.Balances.Where(a => a.Type == "expense").Sum(a => a.Balance), vm.TotalExpenses);
        Assert.Contains((misc + 77.25m).ToString("N2"), app.Do("tree"));
    }

    [Fact]
    public void JournalTabListsThePostedEntries()
    {
        var tag = Fresh();
        var no = Str(Expense(33, "5300", "bank_transfer", tag), "expense_no");
        app.Do("open accounts");
        app.Do("tap AccountsTabJournal");
        // The journal card loads on demand when its tab is tapped; the entry is found through the
        // tag in its description.
        var tree = app.WaitFor(t => t.Contains("@AccountsJournalCard") && t.Contains(tag));
        Assert.Contains($"JV-{no}", tree);
    }

    [Fact]
    public void TrialBalanceIsBalancedAndFollowsThePeriod()
    {
        var tag = Fresh();
        Expense(410, "5400", "cash", tag);
        app.Do("open accounts");
        var vm = Vm<AccountsViewModel>();
        app.Do("tap AccountsTabTrialBalance");
        var tree = app.WaitFor(t => t.Contains("الرواتب والأجور") && t.Contains("متوازن"));
        var tb = vm.TrialBalance!;
        // The total debit must equal the sum of the period debits of the accounts.
        Assert.Equal(tb.Accounts.Sum(a => a.PeriodDebit), tb.TotalDebit);
        Assert.Contains($"مدين {tb.TotalDebit:N2}", tree);
        app.Do("date TrialBalanceFromPicker 2020-01-01");
        app.Do("date TrialBalanceToPicker 2020-01-31");
        app.Do("tap TrialBalanceLoadButton");
        // A range with no entries gives an empty trial balance with a zero total debit.
        app.WaitFor(_ => vm.TrialBalance is { Accounts.Count: 0, TotalDebit: 0 });
    }

    [Fact]
    public void OneJournalTakesClearedChequesReceivedStockGymMoneyAndOpeningDebts()
    {
        var tag = Fresh();
        // An expense paid by cheque leaves a cheque to clear later in this test.
        var check = Expense(500, "5900", "cheque", tag, "CH-" + tag).GetProperty("check_id").GetInt64();
        // The purchase order is created before the balances are read, so only its receipt falls
        // between the two readings.
        var po = Push(("purchase_order", "create", new { supplier_id = 1, branch_id = 1, items = new[] { new { product_id = 9, quantity = 10 } } }));
        app.Do("open accounts");
        var vm = Vm<AccountsViewModel>();
        app.WaitFor(_ => !vm.IsBusy && vm.Balances.Count > 0);
        var codes = new[] { "1100", "1200", "1300", "2300" };
        // The order of `codes` fixes the order of this array.
        decimal[] Balances() => codes.Select(c => vm.Balances.First(a => a.Code == c).Balance).ToArray();
        var before = Balances();
        var item = Api(HttpMethod.Get, $"purchases/{po}").GetProperty("data").GetProperty("items")[0].GetProperty("id").GetInt64();
        // Receives all 10 ordered units of product 9.
        Push(("purchase_order", "receive", new { po_id = po, lines = new[] { new { po_item_id = item, qty_received = 10 } } }));
        // Clearing the cheque on the server returns its journal entries; the last one is the
        // clearing entry shown later.
        var entry = Api(HttpMethod.Post, $"checks/{check}/clear", new { }).GetProperty("data").GetProperty("journal_entries").EnumerateArray().Last();
        Api(HttpMethod.Post, "members", new { name = tag, plan = "monthly", initial_payment = new { method = "cash", amount = 350 } });
        // Seeds a customer with an opening balance of 200 under a random stub id.
        Api(HttpMethod.Post, $"_stub/customers/{Random.Shared.Next(10000, 99999)}", new { name = tag, current_balance = 200 });
        app.Host.Ui.Run(() => vm.LoadCommand.Execute(null));
        // Waits for the stock account, index 2, to change, as a sign that the reload picked up the
        // new records.
        app.WaitFor(_ => !vm.IsBusy && Balances()[2] != before[2]);
        // cash from the subscription, the customer's opening debt, the received stock at cost, the cleared cheque
        Assert.Equal(new[] { before[0] + 350, before[1] + 200, before[2] + 30, before[3] - 500 }, Balances());
        app.Do("tap AccountsTabJournal");
        app.WaitFor(t => t.Contains(Str(entry, "entry_no")) && t.Contains(Str(entry, "description")));
    }

    // ------------------------------------------------------------ reports

    [Fact]
    public void ProfitAndLossFollowsTheRecordedExpenses()
    {
        var tag = Fresh();
        app.Do("open reports");
        var vm = Vm<ReportsViewModel>();
        app.WaitFor(_ => vm.Pnl is not null && !vm.IsBusy);
        // The baseline comes from the loaded report, so the check holds with expenses that other
        // tests have already posted.
        var before = vm.Pnl!.TotalExpenses;
        Expense(120, "5500", "cash", tag);
        app.Do("tap Refresh");
        app.WaitFor(_ => !vm.IsBusy && vm.Pnl!.TotalExpenses == before + 120);
        // Net profit must be gross profit less total expenses.
        Assert.Equal(vm.Pnl!.GrossProfit - vm.Pnl.TotalExpenses, vm.Pnl.NetProfit);
        var tree = app.Do("tree");
        Assert.Contains((before + 120).ToString("N2"), tree);
        // The membership block must not appear for the admin tenant.
        Assert.DoesNotContain("Membership", tree);
    }

    [Fact]
    public void GymTenantSeesTheMembershipBlock()
    {
        // Signs in as the gym tenant, whose report includes the membership block.
        Fresh("gymadmin", "Qimma-Gym-2025");
        // Two check-ins for different members add to the attendance counted in the report.
        Push(("attendance", "check_in", new { member_id = 1 }), ("attendance", "check_in", new { member_id = 2 }));
        app.Do("open reports");
        var vm = Vm<ReportsViewModel>();
        app.WaitFor(t => t.Contains("Visitors") && !vm.IsBusy);
        // Counts, from the stub's raw attendance, the visits on or after the report's start date,
        // to compare with the report.
        var visits = Api(HttpMethod.Get, "_stub/attendance").GetProperty("data").EnumerateArray()
            .Where(a => DateTime.Parse(Str(a, "entered_at"), CultureInfo.InvariantCulture) >= vm.FromDate.Date).ToList();
        Assert.Equal(visits.Count, vm.Membership!.Attendance!.Visits);
        // Visitors are the distinct members among those visits.
        Assert.Equal(visits.Select(a => a.GetProperty("member_id").GetInt64()).Distinct().Count(), vm.Membership.Attendance.Visitors);
    }

    [Fact]
    public void DailySalesCountsThePushedInvoicesAndCloses()
    {
        Fresh();
        var vm = OpenReport("المبيعات اليومية");
        // `FirstOrDefault` gives (0, 0) when there is no row for today yet, so the counts can
        // still be compared.
        var (count, total) = vm.DailySales.Where(r => r.SaleDate == DateTime.Today).Select(r => (r.InvoiceCount, r.GrandTotal)).FirstOrDefault();
        Push(Sale(new { product_id = 1, quantity = 2 }), Sale(new { product_id = 8, quantity = 5 }));
        Reopen(vm, "المبيعات اليومية", () => vm.DailySales.First(r => r.SaleDate == DateTime.Today).InvoiceCount == count + 2);
        // Together the two pushed sales raise today's grand total by 400.
        Assert.Equal(total + 400, vm.DailySales.First(r => r.SaleDate == DateTime.Today).GrandTotal);
        app.Do("tap ReportsCloseReportButton");
        // Closing the extra report clears it from the view model and removes its close button.
        Assert.False(vm.HasExtraReport);
        Assert.DoesNotContain("@ReportsCloseReportButton", app.Do("tree"));
    }

    [Fact]
    public void TopProductsCountTheSoldUnits()
    {
        Fresh();
        var vm = OpenReport("الأكثر مبيعًا");
        // Sums the quantity sold for SKU WA-103, which the pushed sale of product 3 must raise by
        // 40.
        decimal Lentils() => vm.TopProducts.Where(r => r.Sku == "WA-103").Sum(r => r.Quantity);
        var before = Lentils();
        Push(Sale(new { product_id = 3, quantity = 40 }));
        var tree = Reopen(vm, "الأكثر مبيعًا", () => Lentils() == before + 40);
        Assert.Contains("عدس أصفر ١ كجم", tree);
    }

    [Fact]
    public void VatOfTheFromMonthAddsTheSaleTax()
    {
        Fresh();
        // Sets the start date to the first of the month before the report loads, so the VAT report
        // covers this month.
        var vm = OpenReport("ضريبة القيمة المضافة", v => v.FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
        var before = vm.Vat!.OutputVat;
        Push(Sale(new { product_id = 4, quantity = 1 }));
        // One unit of product 4 adds 13.51 of output VAT.
        var tree = Reopen(vm, "ضريبة القيمة المضافة", () => vm.Vat!.OutputVat == before + 13.51m);
        // Net VAT is output VAT less input VAT.
        Assert.Equal(vm.Vat!.OutputVat - vm.Vat.InputVat, vm.Vat.NetVat);
        Assert.Contains(vm.Vat.NetVat.ToString("N2"), tree);
    }

    [Fact]
    public void StockValueIsUnitsAtCostPerBranch()
    {
        Fresh();
        var vm = OpenReport("قيمة المخزون");
        // Takes the units and cost value of one named branch before the stock change.
        var (units, value) = Branch(vm);
        var qty = Api(HttpMethod.Get, "_stub/stock").GetProperty("data").EnumerateArray()
            .First(s => s.GetProperty("product_id").GetInt64() == 9 && s.GetProperty("branch_id").GetInt64() == 1).GetProperty("quantity").GetDecimal();
        // Raises product 9's stock in branch 1 by 10 units directly on the stub.
        Api(HttpMethod.Post, "_stub/stock/9", new { branch_id = 1, quantity = qty + 10 });
        Reopen(vm, "قيمة المخزون", () => Branch(vm).Units == units + 10);
        // 10 more units add 30 to the cost value, which is 3 per unit.
        Assert.Equal(value + 30, Branch(vm).Value);
        // The report total must equal the sum of the per-branch cost values.
        Assert.Equal(vm.StockByBranch.Sum(b => b.CostValue), vm.StockValue!.TotalValue);
    }

    [Fact]
    public void CustomerDebtsShowWhatIsOwedOnCredit()
    {
        var tag = Fresh();
        // `Push` returns the server id of the new customer, which the invoice then uses.
        var id = Push(("customer", "create", new { name = "R7 " + tag, phone = "0100" }));
        // The invoice is paid fully on credit, so 190 goes onto the customer's balance.
        Push(("invoice", "create", new { branch_id = 1, customer_id = id, items = new[] { new { product_id = 2, quantity = 10 } }, payments = new[] { new { method = "credit", amount = 190 } } }));
        var vm = OpenReport("مديونيات العملاء");
        var row = vm.Debts.Single(d => d.Name == "R7 " + tag);
        // The last invoice date is shown in the same invariant format as `Today`.
        Assert.Equal((190m, Today), (row.CurrentBalance, row.LastInvoiceText));
    }

    [Fact]
    public void LoyaltyListsTheCustomersPoints()
    {
        var tag = Fresh();
        var id = Push(("customer", "create", new { name = "R8 " + tag }));
        // The points are set directly on the stub customer row.
        Api(HttpMethod.Post, $"_stub/customers/{id}", new { loyalty_points = 345 });
        var vm = OpenReport("نقاط الولاء");
        Assert.Equal(345, vm.Loyalty.Single(l => l.Name == "R8 " + tag).LoyaltyPoints);
    }

    [Fact]
    public void TrainerCommissionsListTheActiveTrainers()
    {
        var tag = Fresh("gymadmin", "Qimma-Gym-2025");
        var trainer = app.Service<ITrainersApi>().CreateAsync(new { name = "R9 " + tag, commission_pct = 10 }).Result.Data!;
        var group = app.Service<IGroupsApi>().CreateAsync(new { name = "R9 " + tag, trainer_id = trainer.Id, capacity = 5 }).Result.Data!;
        app.Service<IMembersApi>().CreateAsync(new { name = "R9 " + tag, gender = "m", plan = "monthly", group_id = group.Id, initial_payment = new { method = "cash", amount = 500 } }).Wait();
        var vm = OpenReport("عمولات المدربين");
        var row = vm.Commissions.Single(c => c.Name == "R9 " + tag);
        // A 10% commission on the member's 500 payment accrues 50; nothing is paid yet, so 50 is
        // outstanding.
        Assert.Equal((10m, 50m, 0m, 50m), (row.CommissionPct, row.Accrued, row.Paid, row.Outstanding));
    }

    [Fact]
    public void ALoadThatFailsShowsItsError()
    {
        Fresh();
        // Points the app at an address that refuses connections; the `finally` restores the
        // fixture's base.
        Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", "http://127.0.0.1:9/api");
        try
        {
            // Each entry is a list of commands split on `|`; the journal needs its tab tapped
            // before it loads.
            foreach (var open in new[] { "open expenses-list", "open reports", "open accounts|tap AccountsTabJournal" })
            {
                // Closes windows between screens so each one loads again under the broken address.
                app.Host.Ui.Run(() => app.Service<WindowManager>().CloseAll());
                foreach (var verb in open.Split('|')) app.Do(verb);
                // The connection error text must be shown on the screen.
                app.WaitFor(t => t.Contains("\"Connection refused (127.0.0.1:9)\""));
            }
        }
        finally { Environment.SetEnvironmentVariable("WELNOVIK_API_BASE", app.ApiBase); }
    }

    // ------------------------------------------------------------ rules and error paths

    [Fact]
    public void NewExpense_IncompleteFormWarnsAndAServerRejectionShows()
    {
        var tag = Fresh();
        // Picks a stub account id from 900 to 998; its code is `59` followed by that id.
        var account = 900 + Random.Shared.Next(99);
        Api(HttpMethod.Post, $"_stub/accounts/{account}", new { code = $"59{account}", name_ar = "مؤقت " + tag, type = "expense" });
        app.Do("open expenses-list");
        app.Do("tap NewExpenseButton");
        // Waits for the temporary category, found through the tag in its name, to appear in the
        // form.
        app.WaitFor(t => t.Contains(tag));
        // An empty form is refused with the amount and category warning.
        Assert.Contains("أكمل بيانات المصروف أولًا (المبلغ + التصنيف)", app.Do("tap NewExpenseSubmitButton"));
        app.Do($"pick NewExpenseCategoryPicker مؤقت {tag} (59{account})");
        app.Do("type NewExpenseAmountEntry 50");
        app.Do("tap NewExpenseMethodCheque");
        // Choosing cheque also requires a cheque number, so the warning lists three fields.
        Assert.Contains("(المبلغ + التصنيف + رقم الشيك)", app.Do("tap NewExpenseSubmitButton"));
        app.Do("tap NewExpenseMethodCash");
        // Deactivates the category on the server after it was picked, so the server refuses the
        // next submit.
        Api(HttpMethod.Post, $"_stub/accounts/{account}", new { is_active = false });
        app.Do("tap NewExpenseSubmitButton");
        // the server's refusal reaches ErrorMessage; the form stays open
        Assert.Contains("@NewExpensePage", app.WaitFor(t => t.Contains("اختر تصنيف مصروف صحيحًا")));
        // The server must hold no expense for that category.
        Assert.Equal(0, Api(HttpMethod.Get, $"expenses?category_account_id={account}").GetProperty("meta").GetProperty("total").GetInt32());
    }

    [Fact]
    public void Void_WaitsForConfirmationAndAnExpenseVoidsOnce()
    {
        var tag = Fresh();
        var e = Expense(45, "5900", "cash", tag);
        var id = e.GetProperty("id").GetInt64();
        OpenDetail(id);
        app.Do("tap ExpenseDetailVoidButton");
        app.WaitFor(t => t.Contains("?? alert"));
        // Declining the confirmation must leave the expense posted.
        app.Do("answer no");
        Assert.Equal("posted", Str(Api(HttpMethod.Get, $"expenses/{id}").GetProperty("data"), "status"));
        // Voids the expense on the server behind the open detail window, so the window's state is
        // now out of date.
        Api(HttpMethod.Post, $"expenses/{id}/void", new { reason = "test" });
        app.Do("tap ExpenseDetailVoidButton");
        app.WaitFor(t => t.Contains("?? alert"));
        app.Do("answer yes");
        // The second void must be refused with the server's already-voided message.
        app.WaitFor(t => t.Contains("المصروف ملغى بالفعل"));
    }

    [Fact]
    public void Accounts_FallBackToThePulledChartWhenTheServerIsDown()
    {
        Fresh();
        // Reads the live server balance of account 1300, to check the screen against it after the
        // server goes down.
        var stock = decimal.Parse(Str(Api(HttpMethod.Get, "accounts/balances").GetProperty("data").EnumerateArray().First(a => Str(a, "code") == "1300"), "balance"), CultureInfo.InvariantCulture);
        // Waits until the local account store mirrors that balance, because the screen falls back
        // to it once the server stops.
        app.WaitFor(_ => app.Service<Welnovik.Data.Repos.AccountRepository>().BalancesAsync().Result.Any(a => a.Code == "1300" && a.Balance == stock));
        app.StopServer();
        try
        {
            app.Do("open accounts");
            var vm = Vm<AccountsViewModel>();
            app.WaitFor(_ => !vm.IsBusy && vm.Balances.Count > 0);
            Assert.Contains(vm.Balances, a => a.Code == "5900");
            Assert.Contains(stock.ToString("N2"), app.Do("tree"));
            // The fallback must show balances without an error message.
            Assert.Null(vm.ErrorMessage);
        }
        finally
        {
            // Logs out before the server restarts, so the next test signs in afresh.
            app.Logout();
            app.StartServer();
        }
    }

    [Fact]
    public void Reports_SendGregorianDatesUnderAnArabicCulture()
    {
        var tag = Fresh();
        Expense(15, "5900", "cash", tag);
        app.Do("open reports");
        var vm = Vm<ReportsViewModel>();
        app.WaitFor(_ => vm.Pnl is not null && !vm.IsBusy);
        var expected = vm.Pnl!.TotalExpenses;
        var culture = app.Host.Ui.Run(() => CultureInfo.CurrentCulture);
        // Switches the culture only while the load starts, clears the old report so the wait below
        // sees a new one, and restores the culture in the same UI call.
        app.Host.Ui.Run(() => { CultureInfo.CurrentCulture = new CultureInfo("ar-SA"); vm.Pnl = null; vm.LoadCommand.Execute(null); CultureInfo.CurrentCulture = culture; });
        app.WaitFor(_ => vm.Pnl is not null && !vm.IsBusy);
        // The report includes at least the 15 just recorded.
        Assert.True(expected >= 15);
        Assert.Equal(expected, vm.Pnl!.TotalExpenses);
    }

    // ------------------------------------------------------------ helpers

    /// <summary>Signs in, closes every window and returns a fresh tag for the test's records.</summary>
    private string Fresh(string user = "admin", string password = "Waha-Admin-2025")
    {
        // Defaults to the admin tenant; gym tests pass their own sign-in.
        app.Login(user, password);
        app.Host.Ui.Run(() => app.Service<WindowManager>().CloseAll());
        // `T` followed by eight hex characters of a new GUID keeps each test's records apart in
        // searches.
        return "T" + Guid.NewGuid().ToString("N")[..8];
    }

    /// <summary>List rows of the tag (its beneficiary line; the search entry holds the tag too).</summary>
    private static int Count(string tree, string tag) => Regex.Matches(tree, Regex.Escape("المستفيد: " + tag)).Count;
    /// <summary>
    /// `ToString` on the element gives a string property's text, and also the text of a number or
    /// any other kind.
    /// </summary>
    private static string Str(JsonElement e, string key) => e.GetProperty(key).ToString();

    /// <summary>
    /// Snapshots the open windows on the UI thread, where the window manager is read.
    /// </summary>
    private List<Welnovik.Core.Helpers.WindowEntry<View>> Windows() =>
        app.Host.Ui.Run(() => app.Service<WindowManager>().Snapshot.ToList());

    private T Vm<T>()
    {
        // Waits until some window is bound to `T`, since a window opened by `app.Do` may still be
        // loading.
        app.WaitFor(_ => Windows().Any(w => w.Content.BindingContext is T));
        // If more than one window binds `T`, the last one in the snapshot is used.
        return Windows().Select(w => w.Content.BindingContext).OfType<T>().Last();
    }

    /// <summary>
    /// Calls the server as the signed-in user and returns the parsed JSON root; the status code is
    /// not checked, so an error body is returned like any other.
    /// </summary>
    private JsonElement Api(HttpMethod method, string path, object? body = null)
    {
        using var http = new HttpClient();
        // Uses the bearer token the app saved in secure storage at sign-in.
        http.DefaultRequestHeaders.Authorization = new("Bearer", SecureStorage.Default.GetAsync("zw_token").Result);
        using var req = new HttpRequestMessage(method, $"{app.ApiBase}/{path}") { Content = body is null ? null : JsonContent.Create(body) };
        var text = http.SendAsync(req).Result.Content.ReadAsStringAsync().Result;
        // `Clone` gives an element that stays valid apart from the parsed document.
        return JsonDocument.Parse(text).RootElement.Clone();
    }

    private JsonElement Expense(decimal amount, string code, string method, string beneficiary, string? check = null)
    {
        // Finds the category by account code among the server's expense categories; `First` throws
        // if the code is absent.
        var category = Api(HttpMethod.Get, "expenses/categories").GetProperty("data").EnumerateArray().First(c => Str(c, "code") == code);
        // Returns the `data` object of the created expense, which holds its id, number and cheque
        // id.
        return Api(HttpMethod.Post, "expenses", new { amount, category_id = category.GetProperty("id").GetInt64(), method, beneficiary, check_number = check }).GetProperty("data");
    }

    /// <summary>
    /// Builds a cash-paid invoice op for branch 1; the payment of 100000 is set higher than any
    /// sale these tests push.
    /// </summary>
    private static (string, string, object) Sale(params object[] items) =>
        ("invoice", "create", new { branch_id = 1, items, payments = new[] { new { method = "cash", amount = 100000 } } });

    /// <summary>Sends ops as the app's outbox does; returns the server id of the last one.</summary>
    private long Push(params (string Entity, string Op, object Payload)[] ops)
    {
        // Each op gets its own new `client_op_id`.
        var res = Api(HttpMethod.Post, "sync/push", new { device_id = "tests", ops = ops.Select(o => new { client_op_id = Guid.NewGuid(), entity = o.Entity, op = o.Op, payload = o.Payload }) });
        // The results follow the op order, so the last result belongs to the last op; at least one
        // op is needed.
        var last = res.GetProperty("data").GetProperty("results")[ops.Length - 1];
        // Returns 0 when the last result has no numeric server id.
        return last.GetProperty("server_id").ValueKind == JsonValueKind.Number ? last.GetProperty("server_id").GetInt64() : 0;
    }

    private string OpenFromList(string tag)
    {
        app.Do("open expenses-list");
        app.Do($"type ExpensesSearchEntry {tag}");
        app.Do("tap ExpensesSearchEntry");
        var tree = app.WaitFor(t => Count(t, tag) == 1);
        // Takes the text before the tag's beneficiary label and picks the last tappable border
        // above it, which is the row holding that label.
        var border = tree[..tree.IndexOf("المستفيد: " + tag)].Split('\n').Last(l => l.Contains("tappable Border"));
        app.Do("tap " + Regex.Match(border, @"\[(\d+)\]").Groups[1].Value);
        return app.WaitFor(t => t.Contains("@ExpenseDetailPage") && t.Contains("القيود المحاسبية"));
    }

    private void OpenDetail(long id)
    {
        // Opens the detail window directly on the UI thread with the expense id as its parameter
        // and `expense-{id}` as its window key.
        app.Host.Ui.Run(() => Nav.Open<ExpenseDetailPage>(new Dictionary<string, object?> { ["id"] = id }, $"expense-{id}"));
        app.WaitFor(t => t.Contains("@ExpenseDetailVoidButton"));
    }

    private ReportsViewModel OpenReport(string button, Action<ReportsViewModel>? setup = null)
    {
        app.Do("open reports");
        var vm = Vm<ReportsViewModel>();
        // The profit and loss report loads first when the screen opens; the extra report is
        // requested only after that.
        app.WaitFor(_ => vm.Pnl is not null && !vm.IsBusy);
        // Runs the optional setup on the UI thread, before the report button is tapped, so the
        // load uses the new values.
        if (setup is not null) app.Host.Ui.Run(() => setup(vm));
        app.Do("tap " + button);
        // The load is done when the close button is shown, the active title matches the button
        // text, and the view model is not busy.
        app.WaitFor(t => t.Contains("@ReportsCloseReportButton") && vm.ActiveReportTitle == button && !vm.IsBusy);
        return vm;
    }

    private string Reopen(ReportsViewModel vm, string button, Func<bool> done)
    {
        // Taps the report button again to reload, then waits until the given condition holds.
        app.Do("tap " + button);
        return app.WaitFor(_ => !vm.IsBusy && done());
    }

    /// <summary>
    /// Returns the first row of the named branch; `First` throws if the branch is missing.
    /// </summary>
    private static (decimal Units, decimal Value) Branch(ReportsViewModel vm) =>
        vm.StockByBranch.Where(b => b.BranchName == "فرع الدقي").Select(b => (b.TotalUnits, b.CostValue)).First();
}
