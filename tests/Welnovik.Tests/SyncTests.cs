/*
 * Tests the offline sync path: SyncService writes records locally and queues snake_case outbox
 * operations, OutboxProcessor pushes pending operations and applies the server's replies,
 * DeltaPullWorker pages server changes into the store, and SyncOrchestrator runs both loops and
 * reacts to connectivity. LocalApi is an in-process HTTP stub: it records each request's path and
 * body and answers through the handler it was given. Push and pull send the device id stored in
 * TestEnv.Secure, and the orchestrator test switches TestEnv.Net to simulate losing and regaining
 * the network.
 */
using System.Text.Json;
using Microsoft.Maui.Networking;
using Welnovik.Api;
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.Tests;

public class SyncTests
{
    /// <summary>A SyncService whose sync is not running, so records only queue.</summary>
    public static SyncService Service(SqliteLocalDb db, ISyncApi? api = null)
    {
        // The default client points at a local address with no stub handler; the returned service
        // is never started, so nothing is sent unless a test flushes.
        api ??= LocalApi.For<ISyncApi>("http://127.0.0.1:9/api");
        var outbox = new OutboxRepository(db);
        var processor = new OutboxProcessor(outbox, api);
        // One OutboxRepository instance is shared by the service and the processor, so the
        // processor sees the operations the service queues.
        return new SyncService(db, new InvoiceRepository(db), new PurchaseRepository(db), new StockRepository(db),
            new AttendanceRepository(db), outbox, processor, new SyncOrchestrator(processor, new DeltaPullWorker(db, api)));
    }

    /// <summary>
    /// Parses an entry's queued JSON so that tests can check single properties.
    /// </summary>
    static JsonElement Payload(OutboxEntry e) => JsonDocument.Parse(e.PayloadJson).RootElement;

    [Fact]
    public async Task Records_write_locally_and_queue_snake_case_ops()
    {
        var db = TestEnv.NewDb();
        var svc = Service(db);
        var stock = new StockRepository(db);
        // Puts 10 units of product 5 in branch 1 before the count and the refund.
        await stock.RecordMovementAsync(new StockMovement { ProductId = 5, BranchId = 1, QuantityChange = 10 });

        var customer = await svc.RecordCustomerCreateAsync(new Customer { Name = "منى", Tier = "vip" });
        await svc.RecordStockAdjustmentAsync(1, [new StockCountLine(5, 8)], null, 3);
        // Refunds 2 units at 57 against server invoice 44; the local invoice gets a grand total of
        // −114 (2 × 57), a tax total of −14 and status refunded, and the 2 units return to stock.
        var refund = await svc.RecordInvoiceRefundAsync(44, null, [new RefundLineInput(5, 2, 57m, 14m)], "cash", "تالف", 1, 3);
        // The member must already exist locally under server id 12; the check-in raises its
        // attendance count to 1.
        await db.ConnectionAsync().Result.InsertAsync(new Member { ServerId = 12, Name = "m", SyncStatus = SyncStatus.Synced });
        await svc.RecordAttendanceCheckInAsync(new AttendanceEntry { MemberId = 12, EnteredAt = DateTime.UtcNow });

        var ops = await new OutboxRepository(db).PendingBatchAsync();
        // Operations are queued in call order, named entity/op in snake_case.
        Assert.Equal(["customer/create", "stock_adjustment/create", "invoice/refund", "attendance/check_in"], ops.Select(o => o.Entity + "/" + o.Op));
        Assert.Equal(customer, ops[0].LocalEntityId);
        var p0 = Payload(ops[0]);
        // Payload keys are snake_case, credit_limit defaults to 0 and null fields such as phone
        // are omitted.
        Assert.Equal(("منى", "vip", 0m), (p0.GetProperty("name").GetString(), p0.GetProperty("tier").GetString(), p0.GetProperty("credit_limit").GetDecimal()));
        Assert.False(p0.TryGetProperty("phone", out _));
        Assert.Equal(8m, Payload(ops[1]).GetProperty("items")[0].GetProperty("quantity").GetDecimal());
        Assert.Equal(44, Payload(ops[2]).GetProperty("original_invoice_id").GetInt64());

        var inv = (await new InvoiceRepository(db).GetAsync(refund))!;
        Assert.Equal((-114m, -14m, "refunded"), (inv.GrandTotal, inv.TaxTotal, inv.Status));
        Assert.Equal(10m, await stock.CurrentQtyAsync(5, 1)); // 10, counted 8, 2 returned
        Assert.Equal(1, (await db.ConnectionAsync().Result.Table<Member>().FirstAsync()).AttendanceCount);
    }

    [Fact]
    public async Task Invalid_records_are_refused_before_anything_is_written()
    {
        var db = TestEnv.NewDb();
        var svc = Service(db);
        // Each call breaks a rule and throws ArgumentException: a refund with neither invoice
        // reference, a refund with no lines, a zero customer payment, a supplier payment with 0 as
        // its first argument, an order with no items, a negative counted quantity, a transfer to
        // the same branch and a check-in with no member.
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordInvoiceRefundAsync(null, null, [new RefundLineInput(1, 1, 1, 0)], "cash", null, 1, 1));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordInvoiceRefundAsync(5, null, [], "cash", null, 1, 1));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordCustomerPaymentAsync(5, null, 0));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordSupplierPaymentAsync(0, 10));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordPurchaseOrderAsync(new PurchaseOrder { SupplierId = 1 }, []));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordStockAdjustmentAsync(1, [new StockCountLine(1, -1)], null, null));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordStockTransferAsync(1, 1, [new TransferLine(1, 1)], null, null));
        await Assert.ThrowsAsync<ArgumentException>(() => svc.RecordAttendanceCheckInAsync(new AttendanceEntry()));
        // A transfer that is otherwise valid still fails when branch 1 has no stock, and the
        // message reports the 0 available.
        var short_ = await Assert.ThrowsAsync<InvalidOperationException>(() => svc.RecordStockTransferAsync(1, 2, [new TransferLine(1, 1)], null, null));
        Assert.Contains("المتاح 0", short_.Message);

        var c = await db.ConnectionAsync();
        // None of the refused calls left anything in the outbox, the stock movements or the
        // invoices.
        Assert.Equal((0, 0, 0), (await c.Table<OutboxEntry>().CountAsync(), await c.Table<StockMovement>().CountAsync(), await c.Table<Invoice>().CountAsync()));
    }

    [Fact]
    public async Task Flush_pushes_oldest_fifty_writes_server_ids_back_and_then_resolves_local_refs()
    {
        // The stub applies every operation and assigns server id 77.
        using var api = new LocalApi((_, body) => LocalApi.Applied(body, 77));
        var db = TestEnv.NewDb();
        var svc = Service(db);
        var customer = await svc.RecordCustomerCreateAsync(new Customer { Name = "n" });
        // The payment refers to the customer by local id only, so it cannot be sent until that
        // customer has a server id.
        await svc.RecordCustomerPaymentAsync(null, customer, 30m);
        var outbox = new OutboxRepository(db);
        // With 52 queued operations, the oldest 50 are the customer create, the payment and 48
        // fillers.
        for (var i = 0; i < 50; i++) await outbox.EnqueueAsync("stock_adjustment", "create", "{}");
        var processor = new OutboxProcessor(outbox, api.Client<ISyncApi>());

        // Of those 50 the payment is held back, so 49 are sent. Applying the reply gives the
        // customer ServerId 77 and Synced, which leaves 3 pending: the payment and the 2 fillers
        // outside the batch.
        await processor.FlushOnceAsync(); // oldest 50; the payment waits for its customer's id
        var (path, _, body) = api.Requests.Single();
        var sent = JsonDocument.Parse(body).RootElement;
        var first = sent.GetProperty("ops")[0];
        Assert.Equal("/api/sync/push", path);
        Assert.Equal(TestEnv.Secure.Values["zw_device_id"], sent.GetProperty("device_id").GetString());
        Assert.Equal((49, "customer", "create", "n"), (sent.GetProperty("ops").GetArrayLength(), first.GetProperty("entity").GetString(),
            first.GetProperty("op").GetString(), first.GetProperty("payload").GetProperty("name").GetString()));
        // client_ts uses the "yyyy-MM-dd HH:mm:ss" layout.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", first.GetProperty("client_ts").GetString());
        var row = (await new CustomerRepository(db).GetAsync(customer))!;
        Assert.Equal((77L, SyncStatus.Synced, 3), (row.ServerId, row.SyncStatus, processor.PendingCount));

        // The second flush sends the remaining 3; the payment's local customer reference is
        // replaced by 77 and the _local_refs key is removed from its payload.
        await processor.FlushOnceAsync();
        var payment = JsonDocument.Parse(api.Requests.Last().Body).RootElement.GetProperty("ops")[0];
        Assert.Equal(("customer_payment", 77L), (payment.GetProperty("entity").GetString(), payment.GetProperty("payload").GetProperty("customer_id").GetInt64()));
        Assert.False(payment.GetProperty("payload").TryGetProperty("_local_refs", out _));
        Assert.Equal((2, 0), (api.Requests.Count, processor.PendingCount));
    }

    /// <summary>
    /// A duplicate counts as synced unless its original status was rejected; a rejection needs
    /// attention; ok:false and HTTP 500 leave the operation pending for retry. Every case that is
    /// not synced records one attempt.
    /// </summary>
    [Theory]
    [InlineData("duplicate", null, true, false)]
    [InlineData("duplicate", "rejected", false, true)]
    [InlineData("rejected", null, false, true)]
    [InlineData("ok_false", null, false, false)]
    [InlineData("http_500", null, false, false)]
    public async Task Push_reply_decides_synced_needs_attention_or_retry(string reply, string? original, bool synced, bool attention)
    {
        using var api = new LocalApi((_, body) =>
        {
            // Echoes the first operation's client_op_id so that the result is matched to the
            // queued entry.
            var id = JsonDocument.Parse(body).RootElement.GetProperty("ops")[0].GetProperty("client_op_id").GetString();
            return reply switch
            {
                "ok_false" => (200, """{"ok":false,"error":{"code":"x","message":"busy"}}"""),
                "http_500" => (500, "oops"),
                _ => (200, JsonSerializer.Serialize(new { ok = true, data = new { results = new[] { new { client_op_id = id, status = reply, original_status = original, error = "no" } } } })),
            };
        });
        var db = TestEnv.NewDb();
        var id = await new OutboxRepository(db).EnqueueAsync("customer", "create", "{}");
        var processor = new OutboxProcessor(new OutboxRepository(db), api.Client<ISyncApi>());
        await processor.FlushOnceAsync();

        var entry = (await db.ConnectionAsync().Result.FindAsync<OutboxEntry>(id))!;
        Assert.Equal((synced, attention, synced ? 0 : 1), (entry.SyncedAt is not null, entry.NeedsAttention, entry.AttemptCount));
        Assert.Equal((synced ? 0 : 1, attention ? 1 : 0), (processor.PendingCount, processor.NeedsAttentionCount));
    }

    /// <summary>
    /// The first page sets the company settings, adds active product A and inactive product B,
    /// includes a product whose id is a string and is not stored (only A and B appear), and has
    /// has_more true, which forces a second request.
    /// </summary>
    const string Page1 = """
        {"ok":true,"data":{"company_settings":{"name_ar":"ش","currency":"SAR","vat_rate":15},
         "products":[{"id":1,"sku":"A","name_ar":"أ","is_active":1},{"id":2,"sku":"B","name_ar":"ب","is_active":0},{"id":"3","sku":"C"}],
         "server_ts":"2026-01-01 00:00:01","has_more":true}}
        """;
    /// <summary>
    /// The second page renames product 1 using a string "1" for is_active, updates customer 7,
    /// which has an unsent local edit, adds customer 8 and sets stock.
    /// </summary>
    const string Page2 = """
        {"ok":true,"data":{"products":[{"id":1,"sku":"A","name_ar":"أ٢","is_active":"1"}],"customers":[{"id":7,"name":"جديد","current_balance":100,"updated_at":"2020-01-01 00:00:00"},{"id":8,"name":"عميل","is_active":true}],
         "stock":[{"product_id":1,"branch_id":1,"quantity":9}],"server_ts":"2026-01-01 00:00:02","has_more":false}}
        """;

    [Fact]
    public async Task Pull_upserts_pages_by_server_id_until_caught_up()
    {
        using var api = new LocalApi((path, _) => (200, path.Contains("since=") ? Page2 : Page1));
        var db = TestEnv.NewDb();
        await db.ConnectionAsync().Result.InsertAsync(new Customer { ServerId = 7, Name = "قديم", CurrentBalance = 100, SyncStatus = SyncStatus.Synced });
        // The payment of 30 lowers customer 7's local balance from 100 to 70 and stays queued
        // without being pushed.
        await Service(db).RecordCustomerPaymentAsync(7, null, 30m); // unsent local edit
        var worker = new DeltaPullWorker(db, api.Client<ISyncApi>());
        await worker.PullUntilCaughtUpAsync();

        // Paths are unescaped before matching because the since value is URL-encoded.
        var paths = api.Requests.Select(r => Uri.UnescapeDataString(r.Path)).ToList();
        Assert.Equal(2, paths.Count);
        Assert.All(paths, p => Assert.Contains("device_id=" + TestEnv.Secure.Values["zw_device_id"], p));
        // The second request asks for changes since the first page's server_ts.
        Assert.Contains("since=2026-01-01 00:00:01", paths[1]);

        var c = await db.ConnectionAsync();
        Assert.Equal(["A", "B"], (await c.Table<Product>().ToListAsync()).Select(p => p.Sku).Order());
        // A blank search finds only the active product A under its new name; the inactive B is
        // left out.
        Assert.Equal("أ٢", (await new ProductRepository(db).SearchAsync("")).Single().NameAr);
        Assert.Equal("عميل", (await new CustomerRepository(db).GetByServerIdAsync(8))!.Name);
        var edited = (await new CustomerRepository(db).GetByServerIdAsync(7))!;
        // The locally edited customer keeps its name and its balance of 70 and is flagged Conflict
        // instead of taking the server copy.
        Assert.Equal(("قديم", 70m, SyncStatus.Conflict), (edited.Name, edited.CurrentBalance, edited.SyncStatus));
        Assert.Equal(9m, await new StockRepository(db).CurrentQtyAsync(1, 1));
        Assert.Equal("SAR", (await new CompanySettingsRepository(db).GetAsync())!.Currency);
        // The cursor ends at the last page's server_ts.
        Assert.Equal("2026-01-01 00:00:02", (await c.FindAsync<SyncCursor>("_all"))!.ServerTs);
        Assert.NotNull(worker.LastPulledAt);
    }

    [Fact]
    public async Task Pulled_order_lines_take_the_place_of_the_devices_own_lines()
    {
        // Pull returns order 40 with server item ids 401 and 402; push applies every operation
        // with id 40.
        using var api = new LocalApi((path, body) => path.Contains("/sync/pull")
            ? (200, """{"ok":true,"data":{"purchase_orders":[{"id":40,"po_no":"PO-1","items":[{"id":401,"product_id":5,"quantity":10},{"id":402,"product_id":6,"quantity":4}]}],"server_ts":"t","has_more":false}}""")
            : LocalApi.Applied(body, 40));
        var db = TestEnv.NewDb();
        var client = api.Client<ISyncApi>();
        var svc = Service(db, client);
        var po = await svc.RecordPurchaseOrderAsync(new PurchaseOrder { SupplierId = 1, BranchId = 1 },
            [new PurchaseOrderItem { ProductId = 5, Quantity = 10 }, new PurchaseOrderItem { ProductId = 6, Quantity = 4 }]);
        // The push gives the local order server id 40, and the pull then replaces its lines with
        // the server's lines.
        await new OutboxProcessor(new OutboxRepository(db), client).FlushOnceAsync();
        await new DeltaPullWorker(db, client).PullUntilCaughtUpAsync();

        var purchases = new PurchaseRepository(db);
        Assert.Equal([401L, 402L], (await purchases.ItemsAsync(po)).Select(i => i.ServerId!.Value).Order());
        // Receiving the full ordered quantities by server line id marks the local order received.
        await svc.RecordPurchaseReceiveAsync(40, [new PoReceiveLine(401, 5, 10), new PoReceiveLine(402, 6, 4)], 1, null);
        Assert.Equal("received", (await db.ConnectionAsync().Result.FindAsync<PurchaseOrder>(po))!.DeliveryStatus);
    }

    /// <summary>
    /// On ok:false the pull stops after one request and writes no cursor; a reply with has_more
    /// always true stops at 25 requests, and the cursor is written.
    /// </summary>
    [Theory]
    [InlineData("""{"ok":false,"error":{"message":"down"}}""", 1, false)]
    [InlineData("""{"ok":true,"data":{"server_ts":"t","has_more":true}}""", 25, true)]
    public async Task Pull_stops_on_failure_or_at_the_page_cap(string reply, int requests, bool cursorWritten)
    {
        using var api = new LocalApi((_, _) => (200, reply));
        var db = TestEnv.NewDb();
        await new DeltaPullWorker(db, api.Client<ISyncApi>()).PullUntilCaughtUpAsync();
        Assert.Equal(requests, api.Requests.Count);
        Assert.Equal(cursorWritten, await db.ConnectionAsync().Result.FindAsync<SyncCursor>("_all") is not null);
    }

    [Fact]
    public async Task Orchestrator_runs_both_loops_flushes_on_demand_and_on_reconnect()
    {
        using var api = new LocalApi((path, body) => path.Contains("/sync/pull")
            ? (200, """{"ok":true,"data":{"server_ts":"t","has_more":false}}""")
            : LocalApi.Applied(body, 5));
        var db = TestEnv.NewDb();
        var client = api.Client<ISyncApi>();
        var push = new OutboxProcessor(new OutboxRepository(db), client);
        var pull = new DeltaPullWorker(db, client);
        var sync = new SyncOrchestrator(push, pull);
        // Counts the pull requests made so far.
        int Pulls() => api.Requests.Count(r => r.Path.Contains("/sync/pull"));
        try
        {
            await sync.StartAsync();
            Assert.True(sync.IsRunning && push.IsRunning && pull.IsRunning);
            // Waits for the first pull after start.
            await TestEnv.WaitFor(() => sync.LastPulledAt is not null);

            // While offline, a flush sends no request at all.
            TestEnv.Net.Set(NetworkAccess.None);
            var seen = api.Requests.Count;
            await sync.FlushNowAsync();
            Assert.Equal(seen, api.Requests.Count);

            var pulls = Pulls();
            // Getting the network back leads to a new pull.
            TestEnv.Net.Set(NetworkAccess.Internet);
            await TestEnv.WaitFor(() => Pulls() > pulls);

            // A queued operation is pushed on demand and both counters return to 0.
            await new OutboxRepository(db).EnqueueAsync("customer", "create", "{}");
            await sync.FlushNowAsync();
            Assert.Contains(api.Requests, r => r.Path == "/api/sync/push");
            Assert.Equal((0, 0), (sync.PendingOutboxCount, sync.NeedsAttentionOutboxCount));

            // After a stop all three loops report not running, and a flush sends nothing.
            await sync.StopAsync();
            Assert.False(sync.IsRunning || push.IsRunning || pull.IsRunning);
            seen = api.Requests.Count;
            await sync.FlushNowAsync();
            Assert.Equal(seen, api.Requests.Count);
        }
        finally
        {
            // Stops again and restores the network in case an assertion failed midway, since other
            // tests share TestEnv.Net.
            await sync.StopAsync();
            TestEnv.Net.Set(NetworkAccess.Internet);
        }
    }
}
