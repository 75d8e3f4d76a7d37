using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;
using Welnovik.App.Views;
using Welnovik.Core.Helpers;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Dashboard, POS, receipt, drawer, refund and sales jobs through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class PosTests(AppFixture app)
{
    private static readonly HttpClient Http = new();
    private const string Rice = "أرز مصري ٥ كجم", Tea = "شاي أخضر ٢٠ كيس", Fajr = "مؤسسة الفجر للتجارة";

    // ---------------------------------------------------------------- helpers

    private JsonElement Get(string path)
    {
        // Paths under /_stub are read without a token; every other path gets a fresh cashier
        // token. A non-success status throws, and only the "data" member of the reply is returned.
        var req = new HttpRequestMessage(HttpMethod.Get, app.ApiBase + path);
        if (!path.StartsWith("/_stub")) req.Headers.Authorization = new("Bearer", Token());
        return JsonDocument.Parse(Http.SendAsync(req).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result).RootElement.GetProperty("data");
    }

    /// <summary>A session of another till (the cashier's), as the server stand-in hands it out.</summary>
    private string Token()
    {
        // Logs in again on every call, so each request carries a new session rather than a cached
        // one.
        var login = Http.PostAsync(app.ApiBase + "/auth/login", new StringContent("{\"username\":\"cashier\",\"password\":\"Waha-Cash-2025\"}", Encoding.UTF8, "application/json")).Result;
        return JsonDocument.Parse(login.Content.ReadAsStringAsync().Result).RootElement.GetProperty("data").GetProperty("token").GetString()!;
    }
    private JsonElement LastInvoice() => Get("/_stub/invoices").EnumerateArray().Last();
    private void Patch(string bucket, long id, string json) =>
        Http.PostAsync($"{app.ApiBase}/_stub/{bucket}/{id}", new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    /// <summary>
    /// Wait returns false if the flush takes longer than 30 seconds, which fails the assertion
    /// instead of hanging the test.
    /// </summary>
    private void Flush() => Assert.True(app.Service<SyncOrchestrator>().FlushNowAsync().Wait(30000));
    private WindowManager Windows => app.Service<WindowManager>();
    /// <summary>
    /// Runs on the UI thread because the binding context belongs to a live page. First throws if no
    /// open window has the key.
    /// </summary>
    private T Vm<T>(string key) => app.Host.Ui.Run(() => (T)Windows.Snapshot.First(w => w.Key == key).Content.BindingContext);

    private void Start(string user = "admin", string pass = "Waha-Admin-2025")
    {
        app.Login(user, pass);
        // Closing every window after login gives each test an empty desktop, whatever the previous
        // test left open.
        app.Host.Ui.Run(() => Windows.CloseAll());
    }

    /// <summary>The [N] of the nearest numbered element at or above the last line holding the text.</summary>
    private static string Ref(string tree, string text)
    {
        var lines = tree.Split('\n');
        // Starts at the last line containing the text and walks upward to the first line that
        // begins with "[N]". For example, a customer's name line nested under a numbered row
        // yields that row's number. If the text is missing, FindLastIndex gives -1, the loop never
        // runs, and the method throws.
        for (var i = Array.FindLastIndex(lines, l => l.Contains(text)); i >= 0; i--)
            if (Regex.Match(lines[i], @"^\s*\[(\d+)\]") is { Success: true } m) return m.Groups[1].Value;
        throw new ArgumentException("no element near " + text);
    }

    private void PickCustomer(string name)
    {
        app.Do("tap PosCustomerPickerButton");
        app.Do($"type PosCustomerSearchEntry {name}");
        // The search tap returns the refreshed tree, and the customer's row is then tapped by its
        // element number.
        app.Do("tap " + Ref(app.Do("tap PosCustomerSearchButton"), name));
    }

    /// <summary>Rings up a sale on the POS screen (SKUs scanned into the search box) and returns the receipt's tree.</summary>
    private string Sale(string method, string? paid, string? customer, params string[] skus)
    {
        // Leftover receipt windows are closed first, so the WaitFor below can only match the
        // receipt of this sale.
        app.Host.Ui.Run(() => { foreach (var w in Windows.Snapshot.Where(w => w.Key?.StartsWith("receipt-") == true).ToList()) Windows.ForceClose(w.Id); });
        app.Do("open pos");
        // Typing a code and then tapping the entry adds the item to the cart. A code repeated in
        // the list adds to the existing line's quantity.
        foreach (var sku in skus) { app.Do($"type PosSearchEntry {sku}"); app.Do("tap PosSearchEntry"); }
        if (customer is not null) PickCustomer(customer);
        app.Do($"tap Pos{method}Button");
        if (paid is not null) app.Do($"type PosAmountEntry {paid}");
        app.Do("tap PosCheckoutButton");
        return app.WaitFor(t => t.Contains("ReceiptPage @"));
    }

    /// <summary>A sale another till sends (its own token), at the given time.</summary>
    private string PushSale(DateTime at, decimal paid, params (long Product, decimal Qty)[] items)
    {
        // Shaped as one sync operation: a new client id, an invoice create, the invoice-culture
        // timestamp, and a single cash payment of the given amount.
        var op = new
        {
            client_op_id = Guid.NewGuid(), entity = "invoice", op = "create", client_ts = at.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            payload = new { branch_id = 1, items = items.Select(i => new { product_id = i.Product, quantity = i.Qty }), payments = new[] { new { method = "cash", amount = paid } } },
        };
        // The device id differs from the app's own, so the server records the invoice as coming
        // from another till.
        var req = new HttpRequestMessage(HttpMethod.Post, app.ApiBase + "/sync/push") { Content = new StringContent(JsonSerializer.Serialize(new { device_id = "other-till", ops = new[] { op } }), Encoding.UTF8, "application/json") };
        req.Headers.Authorization = new("Bearer", Token());
        Http.SendAsync(req).Result.EnsureSuccessStatusCode();
        return LastInvoice().GetProperty("invoice_no").GetString()!;
    }

    /// <summary>
    /// Takes the text from the first occurrence of from up to the first occurrence of to after it.
    /// This keeps one list's assertions from matching text that appears in a neighbouring list.
    /// </summary>
    private static string Section(string tree, string from, string to) => tree[tree.IndexOf(from)..tree.IndexOf(to, tree.IndexOf(from))];

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void DashboardShowsTodayAgainstYesterdayRecentInvoicesLowStockAndTopProducts()
    {
        Start();
        // Guarantees at least one invoice on yesterday's date. The percentage below divides by
        // yesterday's total, and decimal division by zero would throw.
        PushSale(DateTime.UtcNow.AddDays(-1), 300, (1, 2));
        Sale("Card", null, null, "WA-202", "WA-202", "WA-101");
        Flush();
        var no = LastInvoice().GetProperty("invoice_no").GetString()!;
        var rows = Get("/_stub/invoices").EnumerateArray().ToList();
        decimal Day(DateTime d) => rows.Where(r => r.GetProperty("issued_at").GetString()!.StartsWith(d.ToString("yyyy-MM-dd"))).Sum(r => r.GetProperty("grand_total").GetDecimal());
        var (today, yesterday) = (Day(DateTime.UtcNow), Day(DateTime.UtcNow.AddDays(-1)));
        // Percentage change rounded to one decimal. For example, 234 today against 300 yesterday
        // gives (234 − 300) / 300 × 100 = −22.0.
        var pct = Math.Round((today - yesterday) / yesterday * 100m, 1);

        app.Do("open dashboard");
        var tree = app.WaitFor(t => t.Contains(no));
        Assert.Contains(today.ToString("N2") + " ج.م", tree);
        // Only a positive change gets an added "+". A negative value already carries its "−" from
        // ToString, so −22.0 renders as "-22.0%", and zero shows no sign.
        Assert.Contains((pct > 0 ? "+" : "") + pct.ToString("0.0", CultureInfo.InvariantCulture) + "%", tree);
        Assert.Contains(no, Section(tree, "DashboardRecentInvoicesList", "DashboardLowStockList"));
        Assert.Contains("عدس أصفر ١ كجم", Section(tree, "DashboardLowStockList", "DashboardTopProductsList"));
        Assert.Contains(Tea, Section(tree, "DashboardTopProductsList", "@taskbar"));
    }

    [Fact]
    public void RefreshButtonAndPullEachReloadOnce()
    {
        Start();
        app.Do("open dashboard");
        app.WaitFor(t => t.Contains("DashboardRecentInvoicesList"));
        var first = PushSale(DateTime.UtcNow, 110, (4, 1));
        // The tap returns the tree after the reload, so the pushed invoice must already be listed.
        Assert.Contains(first, app.Do("tap DashboardRefreshButton"));

        var second = PushSale(DateTime.UtcNow, 42, (5, 1));
        // Setting IsRefreshing on the page's RefreshView triggers the same reload that a pull
        // gesture does.
        app.Host.Ui.Run(() => ((RefreshView)((DashboardPage)Windows.Snapshot.First(w => w.Key == "dashboard").Content).Content).IsRefreshing = true);
        var tree = app.WaitFor(t => t.Contains(second));
        var vm = Vm<DashboardViewModel>("dashboard");
        // Waiting for the view model to go idle ensures ErrorMessage is read after the reload has
        // finished.
        app.WaitFor(_ => !vm.IsBusy);
        Assert.Null(vm.ErrorMessage);
        Assert.Contains(first, tree);
    }

    [Fact]
    public void SaleFromTheLocalCatalogueIsRecordedSentAndOpensTheReceipt()
    {
        Start();
        var receipt = Sale("Cash", "300", null, "WA-202", "WA-101", "WA-202");
        // WA-202 twice and WA-101 once total 234.00; with 300 tendered, the change is 66.00.
        Assert.Contains("\"234.00\"", receipt);
        Assert.Contains("\"66.00\"", receipt);
        Assert.Contains("\"0\"", Section(receipt, "PosCartList", "PosCashButton")); // cart cleared for the next sale
        Flush();
        var inv = LastInvoice();
        Assert.Equal(234m, inv.GetProperty("grand_total").GetDecimal());
        Assert.Equal("cash", inv.GetProperty("payment_method").GetString());
        var detail = Get("/invoices/" + inv.GetProperty("id").GetInt64());
        Assert.Equal(2, detail.GetProperty("items").GetArrayLength());
        // The two WA-202 scans arrive as one line with quantity 2, which is why the detail has
        // only two items.
        Assert.Contains(detail.GetProperty("items").EnumerateArray(), i => i.GetProperty("sku").GetString() == "WA-202" && i.GetProperty("quantity").GetDecimal() == 2);
    }

    [Fact]
    public void CustomerIsShownClearedAndSentWithTheSale()
    {
        Start();
        app.Do("open pos");
        PickCustomer("هبة");
        Assert.Contains("\"هبة عادل\"", app.Do("tree"));
        Assert.Contains("\"عميل نقدي\"", app.Do("tap PosClearCustomerButton"));

        // The customer's balance is captured before the sale so that the increase can be measured.
        var balance = Get("/_stub/customers").EnumerateArray().First(c => c.GetProperty("name").GetString() == Fajr);
        Sale("Balance", null, "الفجر", "WA-201");
        Flush();
        var inv = LastInvoice();
        Assert.Equal(balance.GetProperty("id").GetInt64(), inv.GetProperty("customer_id").GetInt64());
        // Paying by balance is recorded with payment method "credit".
        Assert.Equal("credit", inv.GetProperty("payment_method").GetString());
        var after = Get("/_stub/customers").EnumerateArray().First(c => c.GetProperty("name").GetString() == Fajr);
        // WA-201 costs 110, and the whole amount goes onto the customer's account.
        Assert.Equal(balance.GetProperty("current_balance").GetDecimal() + 110m, after.GetProperty("current_balance").GetDecimal());

        Sale("Balance", "50", "الفجر", "WA-201"); // the part handed over is cash, the rest goes on account
        Flush();
        Assert.Equal(50m, LastInvoice().GetProperty("paid_amount").GetDecimal());
        var partial = Get("/_stub/customers").EnumerateArray().First(c => c.GetProperty("name").GetString() == Fajr);
        // Of the 110, 50 is paid, so the account grows by 110 − 50 = 60.
        Assert.Equal(after.GetProperty("current_balance").GetDecimal() + 60m, partial.GetProperty("current_balance").GetDecimal());
    }

    [Fact]
    public void ReceiptPrintsToThePrinterOpensTheDrawerAndStartsANewSale()
    {
        Start();
        var folder = Directory.CreateTempSubdirectory("welnovik-printer").FullName;
        // Binding to port 0 lets the operating system choose a free port. The listener is stopped
        // right away so the printer process can bind to that port.
        var port = ((Func<int>)(() => { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); var p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }))();
        // Starts the printer listener built in the same configuration as the tests, passing it the
        // port and the folder. Each job it receives appears as a file in that folder.
        var printer = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppFixture.RepoRoot, "stubs/Printer/bin", AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug", "net10.0/Welnovik.PrinterListener.dll")}\" {port} \"{folder}\"") { RedirectStandardOutput = true })!;
        var settings = app.Service<RuntimeSettings>();
        try
        {
            // Gives the listener process time to start listening before the app connects.
            Thread.Sleep(1500);
            settings.PrinterHost = "127.0.0.1";
            settings.PrinterPort = port;
            // Switches the company currency so that the receipt must show the configured currency
            // rather than the default one. The flush lets the app receive the change before the
            // sale.
            Patch("company_settings", 1, "{\"currency\":\"SAR\"}");
            Flush();
            Sale("Cash", null, "الفجر", "WA-202");
            // File names are sorted, so the receipt is the first job and the drawer command is the
            // second.
            string[] Jobs() => Directory.GetFiles(folder).Order().ToArray();
            app.Do("tap ReceiptPrintButton");
            app.WaitFor(_ => Jobs().Length == 1);
            var text = Encoding.UTF8.GetString(File.ReadAllBytes(Jobs()[0]));
            foreach (var part in new[] { "أسواق الواحة", "٢٤ شارع التحرير", "رقم ضريبي: 512-884-301", "عميل: " + Fajr, Tea, "42.00 ر.س", "طريقة الدفع: نقدي", "info@alwaha.test" })
                Assert.Contains(part, text);
            // The old currency suffix must not appear anywhere on the printed receipt.
            Assert.DoesNotContain("ج.م", text);

            Assert.Contains("تم فتح الدرج", app.Do("tap ReceiptOpenDrawerButton"));
            app.WaitFor(_ => Jobs().Length == 2);
            // The drawer job is its own file and holds exactly these five bytes and nothing else.
            Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x32, 0xFA }, File.ReadAllBytes(Jobs()[1]));
            // Starting a new sale closes the receipt window.
            Assert.DoesNotContain("ReceiptPage @", app.Do("tap ReceiptNewSaleButton"));
        }
        finally
        {
            // Restores the printer, the currency and the server state in every case, because later
            // tests in the collection share this fixture.
            settings.PrinterHost = null;
            Patch("company_settings", 1, "{\"currency\":\"EGP\"}");
            Flush();
            printer.Kill();
        }
    }

    [Fact]
    public void DrawerShiftOpensTakesCashInAndOutCountsTheSaleAndClosesWithItsVariance()
    {
        Start();
        var user = app.Service<IAuthService>().CurrentUser!;
        var drawer = app.Service<DrawerRepository>();
        while (drawer.CurrentForCashierAsync(user.Id, 0).Result is { } open) drawer.CloseAsync(open.LocalId, 0).Wait();

        app.Do("open pos");
        app.Do("tap PosDrawerChip");
        app.Do("type DrawerOpeningAmountEntry 100");
        Assert.Contains("تم فتح الدرج", app.Do("tap DrawerOpenButton"));
        app.Do("type DrawerMovementAmountEntry 50");
        app.Do("tap DrawerCashInButton");
        app.Do("type DrawerMovementAmountEntry 20");
        // Drawer balance: opening 100 + cash in 50 − cash out 20 = 130.00.
        Assert.Contains("\"130.00\"", app.Do("tap DrawerCashOutButton"));
        app.Do("tap DrawerCloseWindowButton");

        Sale("Cash", "100", null, "WA-102", "WA-102", "WA-102");
        app.Do("tap ReceiptNewSaleButton");
        // Three WA-102 at 19 make a 57 sale. The drawer adds the sale total, not the 100 tendered,
        // so 130 + 57 = 187.00.
        Assert.Contains("\"187.00\"", app.Do("tap PosDrawerChip"));
        app.Do("type DrawerClosingAmountEntry 180");
        var tree = app.Do("tap DrawerCloseShiftButton");
        // The variance is the counted amount minus the expected amount: 180 − 187 = −7.00.
        Assert.Contains("تم إقفال الدرج — الفارق: -7.00", tree);
        // Once the shift is closed, the drawer window offers to open a new one.
        Assert.Contains("DrawerOpenButton", tree);
    }

    [Fact]
    public void RefundFromTheInvoiceDetailIsRecordedAndSent()
    {
        Start();
        Sale("Card", null, null, "WA-101", "WA-202");
        Flush();
        var original = LastInvoice();
        var (id, no) = (original.GetProperty("id").GetInt64(), original.GetProperty("invoice_no").GetString()!);
        app.Do("open sales");
        // The quoted invoice number marks the row's text, and Ref turns it into the row's element
        // number.
        app.Do("tap " + Ref(app.WaitFor(t => t.Contains(no)), $"\"{no}\""));
        app.WaitFor(t => t.Contains("InvoiceDetailRefundButton"));
        var tree = app.Do("tap InvoiceDetailRefundButton");
        // The refund window's key is "refund-" followed by the invoice id.
        var lines = Vm<RefundModalViewModel>("refund-" + id).Lines;
        Assert.Equal(new[] { 0m, 14m }, lines.Select(l => l.TaxRate)); // the server line's rate, not the 14 % default

        app.Do("toggle " + Ref(tree, Rice));
        app.Do("type RefundReasonEntry تالف");
        // Only the rice line (WA-101, 150) is refunded. Its tax rate is 0, which is why tax_total
        // below is 0.
        Assert.Contains("إجمالي المرتجع: 150.00", app.Do("tap RefundSubmitButton"));
        // Confirms the prompt shown after submitting, which actually records the refund.
        app.Do("answer yes");
        app.WaitFor(t => !t.Contains("RefundModalPage @"));
        Flush();
        var refund = LastInvoice();
        Assert.Equal(id, refund.GetProperty("original_invoice_id").GetInt64());
        // The refund is stored as a new invoice linked to the original and carries a negative
        // total.
        Assert.Equal(-150m, refund.GetProperty("grand_total").GetDecimal());
        Assert.Equal(0m, refund.GetProperty("tax_total").GetDecimal());
    }

    [Fact]
    public void InstallmentControlOpensTheInstallmentSale()
    {
        Start();
        app.Do("open pos");
        app.Do("tap PosInstallmentButton");
        // Reads the window list on the UI thread and requires a window with the expected key
        // holding an InstallmentSalePage.
        Assert.Contains(app.Host.Ui.Run(() => Windows.Snapshot.ToList()), w => w.Key == "installment-sale" && w.Content is InstallmentSalePage);
    }

    [Fact]
    public void SalesListSearchesFiltersAndCountsTheTiles()
    {
        Start();
        Sale("Cash", "50", "أحمد", "WA-101");
        Flush();
        // The sales list is expected to show the newest 50 server invoices, so the tiles are
        // computed over the same rows.
        var rows = Get("/_stub/invoices").EnumerateArray().TakeLast(50).ToList();
        var tree = app.Do("open sales");
        var vm = Vm<SalesViewModel>("sales");
        app.WaitFor(_ => !vm.IsBusy && vm.Invoices.Count == rows.Count);
        Assert.Equal(rows.Sum(r => r.GetProperty("grand_total").GetDecimal()).ToString("N2"), vm.TotalText);
        // The pending tile counts invoices whose status is either "partial" or "pending".
        Assert.Equal(rows.Count(r => r.GetProperty("status").GetString() is "partial" or "pending").ToString(), vm.PendingText);

        app.Do("type SalesSearchEntry أحمد");
        tree = app.Do("tap SalesSearchEntry");
        Assert.All(vm.Invoices, r => Assert.Equal("أحمد سمير", r.CustomerName));
        Assert.Contains("150.00 ج.م", tree);

        // Replaces the search text with a blank one, so that only the status filter narrows the
        // reload.
        app.Do("type SalesSearchEntry  ");
        app.Do("pick SalesStatusPicker partial");
        app.Do("tap SalesRefreshButton");
        app.WaitFor(_ => !vm.IsBusy);
        Assert.NotEmpty(vm.Invoices);
        Assert.All(vm.Invoices, r => Assert.Equal("partial", r.Status));
    }

    [Fact]
    public void RowTapOpensTheInvoiceDetails()
    {
        Start();
        Sale("Transfer", null, "الفجر", "WA-301", "WA-202");
        Flush();
        var no = LastInvoice().GetProperty("invoice_no").GetString()!;
        app.Do("open sales");
        app.Do("tap " + Ref(app.WaitFor(t => t.Contains(no)), $"\"{no}\""));
        var tree = app.WaitFor(t => t.Contains("InvoiceDetailPage @") && t.Contains("WA-301"));
        // Assertions are limited to the tree from the detail page onward, so text in the sales
        // list cannot satisfy them.
        var detail = tree[tree.IndexOf("InvoiceDetailPage @")..];
        // The WA-301 line is 210.00 and the WA-202 line is 42.00, which together make 252.00.
        foreach (var part in new[] { no, Fajr, "ياسر فهمي", "فرع الدقي", "bank_transfer", "\"210.00\"", "\"42.00\"", "\"252.00\"" })
            Assert.Contains(part, detail);
    }

    // ---------------------------------------------------------------- rules and error paths

    [Fact]
    public void Checkout_RefusesAnEmptyCartAnUnpaidSaleWithoutCustomerAndCashWithoutAShift()
    {
        Start();
        app.Do("open pos");
        app.Do("tap PosCheckoutButton");
        Assert.Equal("السلة فارغة", Vm<PosViewModel>("pos").ErrorMessage);
        app.Do("type PosSearchEntry WA-101");
        app.Do("tap PosSearchEntry");
        app.Do("tap PosBalanceButton");
        // Paying by balance with no customer picked and no amount entered is refused as underpaid.
        Assert.Contains("المبلغ المدفوع أقل من الإجمالي", app.Do("tap PosCheckoutButton"));

        // Drawers are enabled only for this part of the test; the finally block switches them off
        // again for the tests that follow.
        Patch("company_settings", 1, "{\"drawer_enabled\":true}");
        try
        {
            Flush();
            // Logs in as the cashier, whose open drawers are then closed so that no shift exists.
            Start("cashier", "Waha-Cash-2025");
            var user = app.Service<IAuthService>().CurrentUser!;
            var drawer = app.Service<DrawerRepository>();
            while (drawer.CurrentForCashierAsync(user.Id, 0).Result is { } open) drawer.CloseAsync(open.LocalId, 0).Wait();
            var before = Get("/_stub/invoices").GetArrayLength();
            app.Do("open pos");
            app.Do("type PosSearchEntry WA-202");
            app.Do("tap PosSearchEntry");
            app.Do("tap PosCashButton");
            var tree = app.Do("tap PosCheckoutButton");
            Assert.Contains("لا يوجد شيفت مفتوح", tree);
            Assert.Equal(ShiftLockHelper.NoOpenShiftForSale, Vm<PosViewModel>("pos").ErrorMessage);
            // A card payment does not need a shift, so the same cart now checks out. Exactly one
            // new invoice must reach the server.
            app.Do("tap PosCardButton");
            app.Do("tap PosCheckoutButton");
            app.WaitFor(t => t.Contains("ReceiptPage @"));
            Flush();
            Assert.Equal(before + 1, Get("/_stub/invoices").GetArrayLength());
        }
        finally
        {
            Patch("company_settings", 1, "{\"drawer_enabled\":false}");
            Flush();
        }
    }

    [Fact]
    public void Cart_ScanMergesByProductMinusDropsTheLineAndTotalsSplitEachLinesTax()
    {
        Start();
        app.Do("open pos");
        // The barcode and the SKU both resolve to catalogue items. After each scan the search box
        // is cleared.
        foreach (var code in new[] { "6221100000011", "WA-202", "WA-202" }) { app.Do($"type PosSearchEntry {code}"); app.Do("tap PosSearchEntry"); }
        var vm = Vm<PosViewModel>("pos");
        Assert.Equal("", vm.SearchText);
        Assert.Equal(2, vm.ItemCount);
        // Prices include tax, and the tax is split out per line. The two WA-202 items come to 84,
        // which is 73.68 net plus 10.32 tax at 14 %. The rice line of 150 carries no tax, so the
        // subtotal is 150 + 73.68 = 223.68.
        Assert.Equal((234m, 223.68m, 10.32m), (vm.GrandTotal, vm.Subtotal, vm.TaxTotal));
        app.Do("type PosAmountEntry 250");
        Assert.Equal(16m, vm.ChangeAmount);

        var tree = app.Do("tree");
        app.Do("tap " + (int.Parse(Ref(tree, Rice)) + 2)); // the rice row's "-" button
        Assert.Equal(new[] { "WA-202" }, vm.Cart.Select(l => l.Sku));
        Assert.Equal(0m, vm.TaxTotal + vm.Subtotal - vm.GrandTotal);
        // After the rice line is dropped, the total is 84, and 250 − 84 leaves 166 in change.
        Assert.Equal(166m, vm.ChangeAmount);
    }

    [Fact]
    public void Refund_RefusesNothingSelectedAndMoreThanSold_AndUnknownInvoiceShowsTheServerMessage()
    {
        Start();
        Sale("Card", null, null, "WA-402");
        Flush();
        var id = LastInvoice().GetProperty("id").GetInt64();
        // Opens the refund window directly with the invoice id, bypassing the sales list.
        app.Host.Ui.Run(() => Nav.Open<RefundModalPage>(new Dictionary<string, object?> { ["id"] = id }, "refund-" + id, "modal"));
        var tree = app.WaitFor(t => t.Contains("WA-402  ·"));
        Assert.Contains("اختر صنف واحد على الأقل", app.Do("tap RefundSubmitButton"));
        app.Do("toggle " + Ref(tree, "WA-402  ·"));
        // The element after the row's toggle is its quantity entry. Entering 3 exceeds the single
        // item sold.
        app.Do($"type {int.Parse(Ref(tree, "WA-402  ·")) + 1} 3");
        Assert.Contains("كمية المرتجع أكبر من كمية الفاتورة", app.Do("tap RefundSubmitButton"));

        // An id the server does not know makes the detail page show the server's not-found
        // message.
        app.Host.Ui.Run(() => Nav.Open<InvoiceDetailPage>(new Dictionary<string, object?> { ["id"] = 999999L }, "invoice-999999"));
        app.WaitFor(t => t.Contains("الفاتورة غير موجودة"));
    }

    [Fact]
    public void ServerDown_SalesListsTodaysLocalSalesWhoseRowOpensTheRefund_AndTheDashboardShowsTheError()
    {
        Start();
        Sale("Cash", null, null, "WA-401", "WA-401");
        app.Do("tap ReceiptNewSaleButton");
        app.Do("open dashboard");
        // The server is restarted in the finally block, so later tests find it running again.
        app.StopServer();
        try
        {
            var tree = app.Do("open sales");
            var vm = Vm<SalesViewModel>("sales");
            tree = app.WaitFor(t => !vm.IsBusy && t.Contains("لا يوجد اتصال — تُعرض مبيعات اليوم المحلية فقط"));
            // Two WA-401 items make the 40 sale rung up at the start of this test.
            var row = vm.Invoices.First(r => r.GrandTotal == 40m);
            // Local sales carry only the paid or partial status.
            Assert.All(vm.Invoices, r => Assert.Contains(r.Status, new[] { "paid", "partial" }));
            // Offline, opening a row brings up the refund window for that local sale. The row
            // shows quantity 2 sold for WA-401.
            app.Host.Ui.Run(() => vm.OpenInvoiceCommand.Execute(row));
            Assert.Contains("WA-401  ·  أصلي: 2", app.WaitFor(t => t.Contains("RefundModalPage @") && t.Contains("WA-401")));

            app.Do("tap DashboardRefreshButton");
            var dash = Vm<DashboardViewModel>("dashboard");
            // A refresh while the server is down must end with an error message, and that message
            // must also appear in the page's tree.
            app.WaitFor(_ => !dash.IsBusy && dash.ErrorMessage is not null);
            Assert.Contains(dash.ErrorMessage!, app.Do("tree"));
        }
        finally { app.StartServer(); }
    }
}
