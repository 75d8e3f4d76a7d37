/*
 * Runs inventory and purchasing jobs end to end. The server's /_stub endpoints set and read stock
 * and purchase data, the sync layer pushes the app's outbox and pulls server changes, and the
 * inventory and purchases screens are driven with printed-tree verbs. Checks usually compare local
 * repository figures first, then the server's buckets after an explicit Sync, so a test shows both
 * the local write and its push. UI elements are found by walking the printed tree from a list
 * marker to a row anchor and then to a marker line, and are tapped or typed into by their bracket
 * number.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Maui.Storage;
using Welnovik.App.Services;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Stock and purchases jobs through the host and server stand-ins.</summary>
[Collection("app")]
public sealed class StockTests(AppFixture app)
{
    /// <summary>
    /// One client serves every direct server call in a test. Api adds the stored bearer token to
    /// each request.
    /// </summary>
    private readonly HttpClient _http = new();

    // Seeded server ids: products 1 WA-101 .. 9 WA-402; branches 1 الدقي, 2 المعادي; suppliers 1-3.
    private void SignIn()
    {
        // The time taken before signing in. The loop waits up to 50 × 200 ms, ten seconds in all,
        // for a pull that finished after it, and a null LastPulledAt counts as not yet pulled.
        // Local data then reflects the server before the test reads it.
        var since = DateTime.UtcNow;
        app.Login("admin", "Waha-Admin-2025");
        var sync = app.Service<SyncOrchestrator>();
        for (var i = 0; i < 50 && !(sync.LastPulledAt >= since); i++) Thread.Sleep(200);
        // Closes every window so each test opens its screens from scratch.
        app.Host.Ui.Run(() => app.Service<WindowManager>().CloseAll());
    }

    /// <summary>Push the outbox, then pull, as "مزامنة الآن" does.</summary>
    private void Sync() => app.Service<SyncOrchestrator>().FlushNowAsync().Wait();

    private JsonElement Stub(string bucket) =>
        JsonDocument.Parse(_http.GetStringAsync($"{app.ApiBase}/_stub/{bucket}").Result).RootElement.GetProperty("data");

    /// <summary>
    /// Sets a product's quantity for one branch directly on the server and throws on a failure
    /// status. The app sees the change only after a pull.
    /// </summary>
    private void SetStock(long product, long branch, decimal qty) =>
        _http.PostAsJsonAsync($"{app.ApiBase}/_stub/stock/{product}", new { branch_id = branch, quantity = qty }).Result.EnsureSuccessStatusCode();

    /// <summary>
    /// The server quantity for the product and branch. With no matching row, FirstOrDefault gives
    /// 0.
    /// </summary>
    private decimal ServerStock(long product, long branch) => Stub("stock").EnumerateArray()
        .Where(r => r.GetProperty("product_id").GetInt64() == product && r.GetProperty("branch_id").GetInt64() == branch)
        .Select(r => r.GetProperty("quantity").GetDecimal()).FirstOrDefault();

    /// <summary>
    /// The app's local quantity, checked before any Sync to show the local write happened first.
    /// </summary>
    private decimal Local(long product, long branch) => app.Service<StockRepository>().CurrentQtyAsync(product, branch).Result;

    private static decimal Num(JsonElement e, string name) => e.GetProperty(name).GetDecimal();

    /// <summary>
    /// Single throws unless exactly one server order has the id.
    /// </summary>
    private JsonElement Order(long id) => Stub("purchase_orders").EnumerateArray().Single(p => p.GetProperty("id").GetInt64() == id);

    private decimal Balance(long supplier) => Num(Stub("suppliers").EnumerateArray().Single(s => s.GetProperty("id").GetInt64() == supplier), "current_balance");

    /// <summary>A call on the app's API with the signed-in user's token.</summary>
    private HttpResponseMessage Api(HttpMethod method, string path, object? body = null) => _http.Send(new HttpRequestMessage(method, app.ApiBase + path)
    {
        Headers = { Authorization = new AuthenticationHeaderValue("Bearer", SecureStorage.Default.GetAsync("zw_token").Result) },
        Content = body is null ? null : JsonContent.Create(body),
    });

    /// <summary>An order made through the sync layer and pushed: server id and number.</summary>
    private (long Id, string PoNo) NewOrder(long supplier, params (long Product, decimal Qty, decimal Cost)[] lines)
    {
        // Records the order through SyncService as the app does, for branch 1 and creator 1 with a
        // 14 percent tax rate on each line, then pushes it.
        app.Service<SyncService>().RecordPurchaseOrderAsync(new PurchaseOrder { SupplierId = supplier, BranchId = 1, CreatedBy = 1 },
            lines.Select(l => new PurchaseOrderItem { ProductId = l.Product, Quantity = l.Qty, UnitCost = l.Cost, TaxRate = 14 })).Wait();
        Sync();
        // The server order with the largest id is taken as the one just pushed.
        var po = Stub("purchase_orders").EnumerateArray().MaxBy(p => p.GetProperty("id").GetInt64());
        return (po.GetProperty("id").GetInt64(), po.GetProperty("po_no").GetString()!);
    }

    private void ReceiveAll(long poId)
    {
        // Receives every line in full, using the server's item ids and ordered quantities, then
        // pushes.
        var lines = Order(poId).GetProperty("items").EnumerateArray()
            .Select(i => new PoReceiveLine(i.GetProperty("id").GetInt64(), i.GetProperty("product_id").GetInt64(), Num(i, "quantity"))).ToList();
        app.Service<SyncService>().RecordPurchaseReceiveAsync(poId, lines, 1, 1).Wait();
        Sync();
    }

    /// <summary>[N] of the first line with marker, up (or down) from the first line with anchor below the line with after.</summary>
    private static string Ref(string tree, string after, string anchor, string marker, bool down = false)
    {
        var lines = tree.Split('\n');
        var i = Array.FindIndex(lines, l => l.Contains(after));
        // From the first line holding after, moves to the first line at or below it holding
        // anchor. It then steps up, or down, until a line holds marker; e.g. from a row's SKU up
        // to its "tappable Grid", or down to the first Entry under it.
        i = Array.FindIndex(lines, i, l => l.Contains(anchor));
        while (!lines[i].Contains(marker)) i += down ? 1 : -1;
        return Regex.Match(lines[i], @"\[(\d+)\]").Groups[1].Value;
    }

    private string Tap(string tree, string after, string anchor, string marker, bool down = false) =>
        app.Do("tap " + Ref(tree, after, anchor, marker, down));

    /// <summary>
    /// Always walks down from the row's anchor to the first Entry, which is the row's first input.
    /// </summary>
    private void Type(string tree, string list, string anchor, string text) =>
        app.Do($"type {Ref(tree, list, anchor, "Entry", true)} {text}");

    /// <summary>The text printed on the line after a tile's or caption's label.</summary>
    private static string After(string tree, string label)
    {
        var lines = tree.Split('\n');
        // Returns the line after the first line holding the quoted label, trimmed of spaces and
        // quotes; e.g. a tile label followed by "\"2\"" gives 2.
        return lines[Array.FindIndex(lines, l => l.Contains($"\"{label}\"")) + 1].Trim().Trim('"');
    }

    /// <summary>Runs a verb and waits (3 s at most) for a text, e.g. a toast.</summary>
    private string Expect(string verb, string text)
    {
        // The verb's own tree is ignored, because the message may appear after it returns.
        app.Do(verb);
        return app.WaitFor(t => t.Contains(text), 3000);
    }

    /// <summary>The printed lines of the purchases row holding the order number.</summary>
    private static string RowOf(string tree, string poNo) => Regex.Split(tree.Split($"\"{poNo}\"")[1], @"\] row |@taskbar")[0];

    private string OpenPurchasesAt(string poNo)
    {
        app.Do("open purchases");
        // The quoted order number appears once the loaded list includes the order.
        return app.WaitFor(t => t.Contains($"\"{poNo}\""));
    }

    [Fact]
    public void InventoryTilesAndTheCategoryLowAndOutFilters()
    {
        SignIn();
        // Product 4 has none in either branch, and product 5 has 3 in branch 1 and none in branch
        // 2. That gives one low and one out product in the picked category.
        SetStock(4, 1, 0); SetStock(4, 2, 0); SetStock(5, 1, 3); SetStock(5, 2, 0);
        Sync();
        app.Do("open inventory");
        app.WaitFor(t => t.Contains("\"WA-101\""));
        Thread.Sleep(300);
        app.Do("pick InventoryCategoryPicker مشروبات ساخنة");
        // The category pick leaves only WA-201 and WA-202, so the item tile reads 2. The value
        // tile is 30 × 3 with two decimals, 90.00.
        var tree = app.WaitFor(t => !t.Contains("\"WA-101\"") && t.Contains("\"WA-201\"") && t.Contains("\"WA-202\""));
        Assert.Equal("2", After(tree, "إجمالي الأصناف"));
        Assert.Equal((30m * 3).ToString("N2"), After(tree, "قيمة المخزون"));
        Assert.Equal("1", After(tree, "أصناف منخفضة"));
        Assert.Equal("1", After(tree, "نفد المخزون"));

        // Each filter pick is followed by a refresh. Low keeps only WA-202, which has 3, and out
        // keeps only WA-201, which has 0; each row has its status label.
        app.Do("pick InventoryStockFilterPicker low");
        app.Do("tap InventoryRefreshButton");
        Assert.Contains("\"منخفض\"", app.WaitFor(t => !t.Contains("\"WA-201\"") && t.Contains("\"WA-202\"")));
        app.Do("pick InventoryStockFilterPicker out");
        app.Do("tap InventoryRefreshButton");
        Assert.Contains("\"نفد\"", app.WaitFor(t => t.Contains("\"WA-201\"") && !t.Contains("\"WA-202\"")));
    }

    [Fact]
    public void RowTapSetsTheCountedQuantityAndThePullBringsTheNewFigure()
    {
        SignIn();
        SetStock(1, 1, 40);
        Sync();
        app.Do("open inventory");
        app.Do("type InventorySearchEntry WA-101");
        app.Do("tap InventorySearchEntry");
        // Only the tree after the list marker is checked, so the search entry's own text cannot
        // satisfy the wait.
        var tree = app.WaitFor(t => t.Split("@InventoryProductsList")[1] is var l && l.Contains("\"WA-101\"") && !l.Contains("\"WA-102\""));
        Tap(tree, "@InventoryProductsList", "\"WA-101\"", "tappable Grid");
        // The adjust dialog opens on the current quantity, 40.00.
        app.WaitFor(t => t.Contains("@StockAdjustModalPage") && t.Contains("\"40.00\""));
        app.Do("type StockAdjustNewQtyEntry 25");
        app.Do("type StockAdjustReasonEntry جرد");
        app.Do("tap StockAdjustSubmitButton");
        // Counting 25 against 40 asks to confirm a deduction of 15.00 before anything is written.
        app.WaitFor(t => t.Contains("?? alert: تأكيد التسوية: خصم 15.00 وحدة من المخزون"));
        app.Do("answer yes");
        app.WaitFor(t => !t.Contains("@StockAdjustModalPage"));
        // The local quantity is 25 right after confirming, before any push.
        Assert.Equal(25m, Local(1, 1));

        Sync();
        Assert.Equal(25m, ServerStock(1, 1));
        // After the push, the server product's stock_quantity is the figure the refreshed list
        // must print.
        var total = Num(Stub("products").EnumerateArray().Single(p => p.GetProperty("id").GetInt64() == 1), "stock_quantity");
        app.Do("tap InventoryRefreshButton");
        app.WaitFor(t => t.Split("@InventoryProductsList")[1].Contains($"\"{total}\""));
    }

    [Fact]
    public void TransferMovesTwoItemsFromTheUsersBranchToAnother()
    {
        SignIn();
        // Products 8 and 9 start with 50 and 100 in branch 1 and none in branch 2.
        SetStock(8, 1, 50); SetStock(8, 2, 0); SetStock(9, 1, 100); SetStock(9, 2, 0);
        Sync();
        app.Do("open inventory");
        app.Do("tap OpenTransferButton");
        // The source picker already shows branch 1, the user's branch, so only the destination is
        // picked.
        app.WaitFor(t => t.Contains("= \"فرع الدقي\" of") && t.Contains("@TransferToBranchPicker"));
        app.Do("pick TransferToBranchPicker فرع المعادي");
        foreach (var sku in new[] { "WA-401", "WA-402" })
        {
            app.Do($"type TransferProductSearchEntry {sku}");
            var found = app.Do("tap TransferProductSearchButton");
            Tap(found, "@TransferSearchResults", $"\"{sku}\"", "tappable Grid");
        }
        var tree = app.WaitFor(t => t.Split("@TransferLines")[1].Contains("\"WA-402\""));
        // Moving 5 of product 8 and 30 of product 9 gives 45 and 5, then 70 and 30. These hold
        // locally at once and on the server after the push.
        Type(tree, "@TransferLines", "\"WA-401\"", "5");
        Type(tree, "@TransferLines", "\"WA-402\"", "30");
        app.Do("type TransferNotesEntry نقل للمعادي");
        app.Do("tap StockTransferSubmitButton");
        app.WaitFor(t => !t.Contains("@StockTransferModalPage"));
        Assert.Equal(new[] { 45m, 5m, 70m, 30m }, new[] { Local(8, 1), Local(8, 2), Local(9, 1), Local(9, 2) });

        Sync();
        Assert.Equal(new[] { 45m, 5m, 70m, 30m }, new[] { ServerStock(8, 1), ServerStock(8, 2), ServerStock(9, 1), ServerStock(9, 2) });
    }

    [Fact]
    public void PurchasesListShowsTheServersOrdersAndTiles()
    {
        SignIn();
        // Supplier 1 orders 5 × 14 of product 2 and 2 × 55 of product 3.
        var (id, poNo) = NewOrder(1, (2, 5, 14m), (3, 2, 55m));
        var tree = OpenPurchasesAt(poNo);
        var row = RowOf(tree, poNo);
        Assert.Contains("\"شركة الدلتا للأغذية\"", row);
        // The row shows the supplier, the server's grand_total as the server prints it, and the
        // unpaid status.
        Assert.Contains($"\"{Num(Order(id), "grand_total")}\"", row);
        Assert.Contains("\"unpaid\"", row);

        var orders = Stub("purchase_orders").EnumerateArray().ToList();
        // Tiles cover every order in the bucket, including those left by earlier tests: the count,
        // the pending or partial orders, the sum of grand_total, and the amount owed. Each order
        // adds grand_total minus paid_amount to the amount owed, floored at 0, so an overpaid
        // order does not lower it.
        Assert.Equal(orders.Count.ToString(), After(tree, "أوامر الشراء"));
        Assert.Equal(orders.Count(o => o.GetProperty("delivery_status").GetString() is "pending" or "partial").ToString(), After(tree, "طلبات معلقة"));
        Assert.Equal(orders.Sum(o => Num(o, "grand_total")).ToString("N2"), After(tree, "إجمالي المشتريات"));
        Assert.Equal(orders.Sum(o => Math.Max(0, Num(o, "grand_total") - Num(o, "paid_amount"))).ToString("N2"), After(tree, "مديونيات الموردين"));
    }

    [Fact]
    public void NewOrderWithTwoLinesIsKeptLocallyAndListedAfterThePush()
    {
        SignIn();
        app.Do("open purchases");
        app.Do("tap NewPurchaseButton");
        // Waits for the supplier list to load into the picker before picking.
        app.WaitFor(t => t.Contains("@NewPurchaseSupplierPicker") && t.Contains("مكتبة النهضة للتوريدات"));
        app.Do("pick NewPurchaseSupplierPicker مكتبة النهضة للتوريدات");
        foreach (var sku in new[] { "WA-401", "WA-402" })
        {
            app.Do($"type NewPurchaseProductSearchEntry {sku}");
            var found = app.Do("tap NewPurchaseProductSearchButton");
            Tap(found, "@NewPurchaseSearchResults", $"\"{sku}\"", "tappable Grid");
        }
        var tree = app.Do("tree");
        Type(tree, "@NewPurchaseLines", "\"WA-401\"", "10");
        // The second line's first Entry takes the quantity 100 and the next element takes the cost
        // 2.5.
        var line2 = int.Parse(Ref(tree, "@NewPurchaseLines", "\"WA-402\"", "Entry", true));
        app.Do($"type {line2} 100");
        app.Do($"type {line2 + 1} 2.5");
        tree = app.Do("type NewPurchaseNotesEntry توريد أدوات");
        // The first line's 10 at its existing cost makes 120, since 370 - 250 = 120. Tax at 14
        // percent of 370.00 is 51.80, so the total is 421.80.
        Assert.Equal("370.00", After(tree, "المجموع الفرعي"));
        Assert.Equal("51.80", After(tree, "الضريبة"));
        app.Do("tap NewPurchaseSubmitButton");
        app.WaitFor(t => !t.Contains("@NewPurchaseModalPage"));
        // Before the push, the order exists locally with a PO-LOC- number. After Sync, the newest
        // server order has supplier 3, the same total and two items, and the reopened list shows
        // its server number.
        Assert.Contains(app.Service<PurchaseRepository>().AllAsync().Result,
            p => p.PoNo.StartsWith("PO-LOC-") && p.GrandTotal == 421.80m && p.Notes == "توريد أدوات");

        Sync();
        var po = Stub("purchase_orders").EnumerateArray().MaxBy(p => p.GetProperty("id").GetInt64());
        Assert.Equal(3, po.GetProperty("supplier_id").GetInt64());
        Assert.Equal(421.8m, Num(po, "grand_total"));
        Assert.Equal(2, po.GetProperty("items").GetArrayLength());
        app.Do("tap close-purchases");
        OpenPurchasesAt(po.GetProperty("po_no").GetString()!);
    }

    [Fact]
    public void RowTapReceivesGoodsIntoTheBranchStock()
    {
        SignIn();
        // Orders 10 of product 2 and 4 of product 3. Only the named line is changed to 6, and the
        // other is received in full.
        var (id, poNo) = NewOrder(1, (2, 10, 14m), (3, 4, 55m));
        var (before2, before3) = (Local(2, 1), Local(3, 1));
        var tree = OpenPurchasesAt(poNo);
        Tap(tree, "@PurchasesList", $"\"{poNo}\"", "tappable Grid");
        tree = app.WaitFor(t => t.Contains("@PurchaseReceiveModalPage") && t.Contains("مكرونة"));
        Type(tree, "@ReceiveLines", "مكرونة", "6");
        app.Do("tap ReceiveSubmitButton");
        app.WaitFor(t => !t.Contains("@PurchaseReceiveModalPage"));
        // Local branch-1 stock rises by 6 and 4. After the push, the server marks the order
        // partial with received quantities 6 and 4.
        Assert.Equal((before2 + 6, before3 + 4), (Local(2, 1), Local(3, 1)));

        Sync();
        var po = Order(id);
        Assert.Equal("partial", po.GetProperty("delivery_status").GetString());
        Assert.Equal(new[] { 6m, 4m }, po.GetProperty("items").EnumerateArray().Select(i => Num(i, "received_qty")));
    }

    [Fact]
    public void ReturnButtonSendsReceivedGoodsBackToTheSupplier()
    {
        SignIn();
        // Supplier 2 orders 6 × 35 of product 7 and 2 × 160 of product 6, received in full so that
        // goods can be returned.
        var (id, poNo) = NewOrder(2, (7, 6, 35m), (6, 2, 160m));
        ReceiveAll(id);
        var (balance, stock7) = (Balance(2), ServerStock(7, 1));
        var tree = OpenPurchasesAt(poNo);
        Tap(tree, "@PurchasesList", $"\"{poNo}\"", "Button \"↩ مرتجع\"", true);
        tree = app.WaitFor(t => t.Contains("@PurchaseReturnModalPage") && t.Contains("\"WA-301\""));
        Type(tree, "@ReturnLines", "\"WA-302\"", "2");
        Type(tree, "@ReturnLines", "\"WA-301\"", "1");
        app.Do("type ReturnNotesEntry تالف");
        app.Do("tap ReturnSubmitButton");
        app.WaitFor(t => !t.Contains("@PurchaseReturnModalPage"));

        // Returned quantities are read from the app's own API with the stored token. No Sync comes
        // before these checks, so the server has the return as soon as it is submitted.
        var detail = JsonDocument.Parse(Api(HttpMethod.Get, $"/purchases/{id}").Content.ReadAsStream()).RootElement.GetProperty("data");
        Assert.Equal(new[] { 2m, 1m }, detail.GetProperty("items").EnumerateArray().Select(i => Num(i, "returned_qty")));
        // Returning 2 of product 7 and 1 of product 6 lowers the supplier balance by cost plus 14
        // percent: (2 × 35 + 160) × 1.14 = 262.20. Branch-1 stock of product 7 falls by 2.
        Assert.Equal(balance - (2 * 35m + 160m) * 1.14m, Balance(2));
        Assert.Equal(stock7 - 2, ServerStock(7, 1));
    }

    [Fact]
    public void PayButtonPaysTheRowsSupplier()
    {
        SignIn();
        var (_, poNo) = NewOrder(3, (9, 20, 3m));
        var server = Balance(3);
        // The local supplier balance shown in the dialog. Paying 50 lowers it before any push, and
        // the server balance falls by 50 after the push, with a bank_transfer payment recorded.
        var before = app.Service<SupplierRepository>().GetByServerIdAsync(3).Result!.CurrentBalance;
        var tree = OpenPurchasesAt(poNo);
        Tap(tree, "@PurchasesList", $"\"{poNo}\"", "Button \"سداد للمورد\"", true);
        tree = app.WaitFor(t => t.Contains("@PaymentModalPage"));
        Assert.Contains($"الرصيد الحالي: {before:N2}", tree);
        Assert.Contains("مكتبة النهضة للتوريدات", tree);
        app.Do("type PaymentAmountEntry 50");
        app.Do("pick PaymentMethodPicker bank_transfer");
        app.Do("tap PaymentSubmitButton");
        app.WaitFor(t => !t.Contains("@PaymentModalPage"));
        Assert.Equal(before - 50, app.Service<SupplierRepository>().GetByServerIdAsync(3).Result!.CurrentBalance);

        Sync();
        Assert.Equal(server - 50, Balance(3));
        Assert.Contains(Stub("payments").EnumerateArray(), p => p.GetProperty("party_id").GetInt64() == 3 && Num(p, "amount") == 50 && p.GetProperty("method").GetString() == "bank_transfer");
    }

    [Fact]
    public void StockRules_NoChangeNegativeCountSameBranchAndShortStockShowTheirMessages()
    {
        SignIn();
        // Product 3 has 8 in branch 1.
        SetStock(3, 1, 8);
        Sync();
        app.Do("open inventory");
        app.Do("type InventorySearchEntry WA-103");
        app.Do("tap InventorySearchEntry");
        var tree = app.WaitFor(t => t.Split("@InventoryProductsList")[1] is var l && l.Contains("\"WA-103\"") && !l.Contains("\"WA-101\""));
        Tap(tree, "@InventoryProductsList", "\"WA-103\"", "tappable Grid");
        app.WaitFor(t => t.Contains("@StockAdjustModalPage") && t.Contains("\"8.00\""));
        // Submitting the unchanged 8.00 is refused with a toast. -3 gets past the confirmation and
        // is then refused because the count is negative.
        Expect("tap StockAdjustSubmitButton", "لا يوجد تغيير");
        app.Do("type StockAdjustNewQtyEntry -3");
        app.Do("tap StockAdjustSubmitButton");
        app.WaitFor(t => t.Contains("?? alert"));
        app.Do("answer yes");
        app.WaitFor(t => t.Contains("الكمية الفعلية لا يمكن أن تكون سالبة"));
        app.Do("tap StockAdjustCancelButton");

        app.Do("tap OpenTransferButton");
        app.WaitFor(t => t.Contains("= \"فرع الدقي\" of"));
        app.Do("pick TransferToBranchPicker فرع الدقي");
        // Transfer checks run in order: same branch, no lines, then asking for 12 when 8 are on
        // hand. The refusal names both figures, and local stock stays at 8.
        Expect("tap StockTransferSubmitButton", "لا يمكن التحويل لنفس الفرع");
        app.Do("pick TransferToBranchPicker فرع المعادي");
        Expect("tap StockTransferSubmitButton", "أضف أصنافًا بكمية موجبة");
        app.Do("type TransferProductSearchEntry WA-103");
        var found = app.Do("tap TransferProductSearchButton");
        tree = Tap(found, "@TransferSearchResults", "\"WA-103\"", "tappable Grid");
        Type(tree, "@TransferLines", "\"WA-103\"", "12");
        app.Do("tap StockTransferSubmitButton");
        app.WaitFor(t => t.Contains("الصنف 3: المتاح 8 والمطلوب 12"));
        Assert.Equal(8m, Local(3, 1));
    }

    [Fact]
    public void PurchaseRules_MissingSupplierOrLinesZeroQuantitiesReceivedOrdersAndOverReturns()
    {
        SignIn();
        // One order stays pending, and the other is received in full.
        var pending = NewOrder(1, (1, 3, 120m));
        var received = NewOrder(2, (7, 4, 35m));
        ReceiveAll(received.Id);

        app.Do("open purchases");
        app.Do("tap NewPurchaseButton");
        // Waits for the supplier picker to load before the empty submits.
        app.WaitFor(t => t.Contains("| مكتبة النهضة للتوريدات]"));
        // The form checks the supplier first, then that its lines have a positive quantity and a
        // non-negative cost.
        Expect("tap NewPurchaseSubmitButton", "اختر المورد أولًا");
        app.Do("pick NewPurchaseSupplierPicker شركة الدلتا للأغذية");
        Expect("tap NewPurchaseSubmitButton", "أضف أصنافًا بكمية موجبة وتكلفة غير سالبة");
        app.Do("tap NewPurchaseCancelButton");

        var tree = OpenPurchasesAt(received.PoNo);
        // Only the received order offers a return button, and tapping its row opens no receive
        // dialog.
        Assert.DoesNotContain("↩ مرتجع", RowOf(tree, pending.PoNo));
        Assert.Contains("↩ مرتجع", RowOf(tree, received.PoNo));
        tree = Tap(tree, "@PurchasesList", $"\"{received.PoNo}\"", "tappable Grid");
        Assert.DoesNotContain("@PurchaseReceiveModalPage", tree);

        Tap(tree, "@PurchasesList", $"\"{pending.PoNo}\"", "tappable Grid");
        tree = app.WaitFor(t => t.Contains("@PurchaseReceiveModalPage") && t.Contains("Entry \"الكمية\""));
        // A zero quantity on the pending order's only line leaves nothing to receive.
        Type(tree, "@ReceiveLines", "أرز", "0");
        Expect("tap ReceiveSubmitButton", "لا توجد كميات صالحة للاستلام");
        app.Do("tap ReceiveCancelButton");

        tree = app.Do("tree");
        Tap(tree, "@PurchasesList", $"\"{received.PoNo}\"", "Button \"↩ مرتجع\"", true);
        tree = app.WaitFor(t => t.Contains("@PurchaseReturnModalPage") && t.Contains("\"WA-302\""));
        // With all return quantities at zero, the return is refused. Then 3 of the 4 received are
        // returned through the API while the dialog stays open, which leaves 1. Asking for 2 is
        // refused, and the message shows 1 available and 2 requested.
        Expect("tap ReturnSubmitButton", "لا توجد كميات صالحة للإرجاع");
        var item = Order(received.Id).GetProperty("items")[0].GetProperty("id").GetInt64();
        Api(HttpMethod.Post, $"/purchases/{received.Id}/return", new { lines = new[] { new { purchase_order_item_id = item, quantity = 3 } } }).EnsureSuccessStatusCode();
        Type(tree, "@ReturnLines", "\"WA-302\"", "2");
        app.Do("tap ReturnSubmitButton");
        Assert.Contains("سائل أطباق ١ لتر: المتاح للإرجاع 1 والمطلوب 2", app.WaitFor(t => t.Contains("المتاح للإرجاع")));
    }

    [Fact]
    public void PaymentRules_ZeroAmountIsRefusedAndCashLeavesAnOpenDrawer()
    {
        SignIn();
        var (_, poNo) = NewOrder(1, (2, 1, 14m));
        var drawer = app.Service<DrawerRepository>();
        // Uses the current drawer session for (1, 1), or opens one with 500. The finally closes
        // the session either way.
        var session = drawer.CurrentForCashierAsync(1, 1).Result?.LocalId ?? drawer.OpenAsync(1, 1, 500m).Result;
        try
        {
            var cash = drawer.ExpectedAmountAsync(session).Result;
            var tree = OpenPurchasesAt(poNo);
            Tap(tree, "@PurchasesList", $"\"{poNo}\"", "Button \"سداد للمورد\"", true);
            app.WaitFor(t => t.Contains("@PaymentModalPage"));
            // An empty amount is refused. For 40, no method is picked, yet the drawer's expected
            // amount falls by 40, so the preselected method pays from the open drawer.
            Expect("tap PaymentSubmitButton", "المبلغ غير صحيح");
            app.Do("type PaymentAmountEntry 40");
            app.Do("tap PaymentSubmitButton");
            app.WaitFor(t => !t.Contains("@PaymentModalPage"));
            Assert.Equal(cash - 40, drawer.ExpectedAmountAsync(session).Result);
        }
        finally { drawer.CloseAsync(session, 0m).Wait(); }
    }
}
