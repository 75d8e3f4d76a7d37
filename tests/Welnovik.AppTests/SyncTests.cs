/*
 * Exercises the app's sync path end to end against a server that the shared fixture can stop,
 * start, patch and read back as JSON. Each test records local changes through SyncService, which
 * queues them in the outbox, then drives SyncOrchestrator's FlushNowAsync or the delta pull
 * worker, and checks the pending outbox count, the server rows and the SQLite rows. All tests
 * share one AppFixture through the "app" collection, so server and local data carry over between
 * tests. Names get a random six-character suffix so lookups by name stay unique. Every StopServer
 * is paired with StartServer in a finally block, so a failing assertion cannot leave the server
 * down for later tests.
 */
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Welnovik.Sync;

namespace Welnovik.AppTests;

/// <summary>Sync jobs through the app's SyncService, OutboxProcessor and DeltaPullWorker.</summary>
[Collection("app")]
public sealed class SyncTests(AppFixture app)
{
    private SyncService Sync => app.Service<SyncService>();
    private SyncOrchestrator Loop => app.Service<SyncOrchestrator>();

    /// <summary>
    /// Loads a row by its local Guid key from the shared SQLite connection, giving null when no row
    /// has that key, so callers can re-read a row after sync has changed it.
    /// </summary>
    private async Task<T?> Local<T>(Guid localId) where T : new() =>
        await (await app.Service<SqliteLocalDb>().ConnectionAsync()).FindAsync<T>(localId);

    /// <summary>
    /// True when any element of a JSON array satisfies the predicate; EnumerateArray throws if the
    /// element is not an array.
    /// </summary>
    private static bool Has(System.Text.Json.JsonElement rows, Func<System.Text.Json.JsonElement, bool> match) =>
        rows.EnumerateArray().Any(match);

    [Fact]
    public async Task S1_ChangesMadeOfflineArePushedOnceTheServerIsBack()
    {
        app.Login("admin", "Waha-Admin-2025");
        var name = "عميل " + Guid.NewGuid().ToString("N")[..6];
        // With the server stopped, the two recorded changes can only end up queued, which the
        // count of 2 below confirms.
        app.StopServer();
        try
        {
            var customer = new Customer { Name = name, Phone = "0100" };
            await Sync.RecordCustomerCreateAsync(customer);
            // The payment passes no server id and the customer's local id, so it points at a
            // customer the server has not numbered yet; the name goes in the notes so the payment
            // can be found on the server later.
            await Sync.RecordCustomerPaymentAsync(null, customer.LocalId, 25m, "cash", notes: name);
            Assert.Equal(2, await app.Service<OutboxRepository>().CountPendingAsync());
        }
        finally { app.StartServer(); }

        // Two flushes run before counting, and together they must leave nothing pending.
        await Loop.FlushNowAsync();
        await Loop.FlushNowAsync();
        Assert.Equal(0, await app.Service<OutboxRepository>().CountPendingAsync());
        var serverCustomer = app.Server("customers").EnumerateArray().Single(c => c.GetProperty("name").GetString() == name);
        var id = serverCustomer.GetProperty("id").GetInt64();
        // The payment's party_id must equal the id the server gave the customer, which shows the
        // local reference was swapped for the server id before sending.
        Assert.True(Has(app.Server("payments"), p => p.GetProperty("notes").GetString() == name && p.GetProperty("party_id").GetInt64() == id));
        // The local customer row must carry that server id too.
        Assert.Contains(await app.Service<CustomerRepository>().SearchAsync(name), c => c.ServerId == id);
    }

    [Fact]
    public async Task S2_AServerChangeReachesTheLocalStoreOnTheNextPull()
    {
        app.Login("admin", "Waha-Admin-2025");
        var name = "منتج معدّل " + Guid.NewGuid().ToString("N")[..6];
        // One flush must pull the patched product with server id 2 into the local store, keeping
        // both the new name and the decimal price exactly.
        app.ServerPatch("products", 2, new { name_ar = name, sale_price = 77.5m });
        await Loop.FlushNowAsync();
        var conn = await app.Service<SqliteLocalDb>().ConnectionAsync();
        var product = await conn.Table<Product>().Where(p => p.ServerId == 2).FirstAsync();
        Assert.Equal(name, product.NameAr);
        Assert.Equal(77.5m, product.SalePrice);
        Assert.NotNull(Loop.LastPulledAt);
    }

    [Fact]
    public async Task S3_APulledRowDoesNotOverwriteAnUnsentLocalChange()
    {
        app.Login("admin", "Waha-Admin-2025");
        await Loop.FlushNowAsync();
        var conn = await app.Service<SqliteLocalDb>().ConnectionAsync();
        // Taken after a flush so this snapshot's balance is the baseline the payment is measured
        // against.
        var before = await conn.Table<Customer>().Where(c => c.ServerId == 1).FirstAsync();
        app.ServerPatch("customers", 1, new { notes = "server edit" });
        await Task.Delay(50);
        // Stopping the loop keeps a background flush from pushing the payment before the pull, so
        // the pull meets a change that has not been sent yet.
        await Loop.StopAsync();
        await Sync.RecordCustomerPaymentAsync(1, null, 10m);
        await app.Service<IDeltaPullWorker>().PullUntilCaughtUpAsync();
        await Loop.StartAsync();
        var kept = await Local<Customer>(before.LocalId);
        // The pulled server row must not replace the local one: the row is marked Conflict and
        // keeps the local balance, e.g. a balance of 100 becomes 90 after the 10 payment.
        Assert.Equal(SyncStatus.Conflict, kept!.SyncStatus);
        Assert.Equal(before.CurrentBalance - 10m, kept.CurrentBalance);

        // After the payment is pushed, the next pull may apply the server row, so the status
        // returns to Synced and the server's notes arrive.
        await Loop.FlushNowAsync();
        var after = await Local<Customer>(before.LocalId);
        Assert.Equal(SyncStatus.Synced, after!.SyncStatus);
        Assert.Equal("server edit", after.Notes);
    }

    [Fact]
    public async Task S4_SignInStartsTheLoopsADemoSessionQueuesUntilTheNextOnlineSignIn()
    {
        // An online sign-in starts the loop and sign-out stops it.
        app.Login("admin", "Waha-Admin-2025");
        Assert.True(Loop.IsRunning);
        app.Logout();
        Assert.False(Loop.IsRunning);

        var name = "عميل تجريبي " + Guid.NewGuid().ToString("N")[..6];
        app.StopServer();
        try
        {
            // With the server down, this sign-in must not start the loop, so the customer recorded
            // here stays queued locally.
            app.Login("admin", "DEMO_PASSWORD_PLACEHOLDER");
            Assert.False(Loop.IsRunning);
            await Sync.RecordCustomerCreateAsync(new Customer { Name = name });
            app.Logout();
        }
        finally { app.StartServer(); }
        // Restarting the server alone must not send the queued customer; only the next online
        // sign-in may.
        Assert.DoesNotContain(app.Server("customers").EnumerateArray(), c => c.GetProperty("name").GetString() == name);

        app.Login("admin", "Waha-Admin-2025");
        // Polls up to 50 times at 200 ms, about 10 seconds in total, for the loop started by
        // sign-in to push the queued customer.
        for (var i = 0; i < 50 && !app.Server("customers").EnumerateArray().Any(c => c.GetProperty("name").GetString() == name); i++)
            await Task.Delay(200);
        var outbox = app.Service<OutboxRepository>();
        // The failure text lists pending and failed outbox entries, local status and server ids;
        // it is built as an argument, so those queries run even when the assertion passes.
        Assert.True(app.Server("customers").EnumerateArray().Any(c => c.GetProperty("name").GetString() == name),
            $"pending {await outbox.CountPendingAsync()}, attention {string.Join(";", (await outbox.NeedsAttentionAsync()).Select(e => e.LastError))}, local {string.Join(";", (await app.Service<CustomerRepository>().SearchAsync(name)).Select(c => $"{c.SyncStatus}/{c.ServerId}"))}, outbox {string.Join(";", (await (await app.Service<SqliteLocalDb>().ConnectionAsync()).Table<OutboxEntry>().Where(e => e.Entity == "customer").ToListAsync()).Select(e => $"{e.SyncedAt}/{e.ServerId}/{e.AttemptCount}"))}");
        Assert.Contains(app.Server("customers").EnumerateArray(), c => c.GetProperty("name").GetString() == name);
    }
}
