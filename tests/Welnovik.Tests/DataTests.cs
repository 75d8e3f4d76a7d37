/*
 * Tests the on-device SQLite store and its repositories: where each tenant's database file is
 * placed and named, how an older payload version is upgraded when the file is opened, what the
 * offline demo seeder writes, and how repositories mark sync status, search products and keep
 * stock, drawer, journal and invoice figures consistent. Each test builds a fresh store through
 * TestEnv.NewDb and checks the result with raw SQL or repository calls. TestEnv holds static Home,
 * Tenant and Secure state that tests read and change, so the home-folder test restores the
 * previous home in a finally block.
 */
using SQLite;
using Welnovik.Data;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;

namespace Welnovik.Tests;

public class LocalStoreTests
{
    /// <summary>
    /// Expected name of the folder the store is placed in. It is compared against path segments, so
    /// it must match the folder the store creates, character for character.
    /// </summary>
    const string Folder = "برنامج حسابات";

    /// <summary>
    /// Runs a scalar query and reads its first column as an int; used here to count sqlite_master
    /// rows.
    /// </summary>
    static Task<int> Count(SQLiteAsyncConnection c, string sql, params object[] args) => c.ExecuteScalarAsync<int>(sql, args);

    [Fact]
    public async Task Each_company_opens_its_own_prepared_file_under_documents()
    {
        // The host has surrounding spaces and mixed case; the expected path shows it is trimmed
        // and lowercased before it becomes part of the file name.
        var db = TestEnv.NewDb(" Acme.Welnovik.COM ");
        var conn = await db.ConnectionAsync();
        Assert.Equal(Path.Combine(TestEnv.Home, "Documents", Folder, "welnovik-acme.welnovik.com.db"), conn.DatabasePath);
        // A freshly opened store already has its full schema: 32 user tables (SQLite's own
        // sqlite_% tables excluded) plus the unique stock index on product and branch.
        Assert.Equal(32, await Count(conn, "SELECT count(*) FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%'"));
        Assert.Equal(1, await Count(conn, "SELECT count(*) FROM sqlite_master WHERE type='index' AND name='ux_product_stock_product_branch'"));
        // Opening stamps the payload-version cursor with "4"; the upgrade test below relies on 3
        // being older than this.
        Assert.Equal("4", (await conn.FindAsync<SyncCursor>("_payload_version"))!.ServerTs);
        // The database key kept in secure storage is 64 uppercase hex characters, which is 32
        // bytes.
        Assert.Matches("^[0-9A-F]{64}$", TestEnv.Secure.Values["zw_db_key"]);

        // The switch reports false while the tenant is unchanged and true once TestEnv.Tenant
        // differs, and the next connection then points at the new tenant's file.
        Assert.False(await db.SwitchTenantIfNeededAsync());
        TestEnv.Tenant = "other.welnovik.com";
        Assert.True(await db.SwitchTenantIfNeededAsync());
        Assert.EndsWith(Path.Combine(Folder, "welnovik-other.welnovik.com.db"), (await db.ConnectionAsync()).DatabasePath);
    }

    /// <summary>
    /// Blank and default hosts, with or without www and in any case, share one file; any other host
    /// gets its own file, with characters such as ':' and '/' replaced, so "a:b/c" ends in
    /// a_b_c.db.
    /// </summary>
    [Theory]
    [InlineData("", "welnovik.db")] [InlineData("welnovik.example", "welnovik.db")] [InlineData("www.welnovik.example", "welnovik.db")]
    [InlineData("welnovik.com", "welnovik.db")] [InlineData("WWW.welnovik.com", "welnovik.db")] [InlineData("a:b/c", "welnovik-a_b_c.db")]
    public async Task Default_hosts_share_welnovik_db_and_unsafe_chars_become_underscores(string host, string file) =>
        Assert.Equal(file, Path.GetFileName((await TestEnv.NewDb(host).ConnectionAsync()).DatabasePath));

    [Fact]
    public async Task Without_a_documents_folder_the_file_stays_in_a_rooted_folder()
    {
        var home = Path.Combine(TestEnv.Root, "home-no-docs");
        // UseHome returns the previous home so the finally block can put it back; withDocuments
        // false leaves no Documents folder, which forces the fallback location.
        var old = TestEnv.UseHome(home, withDocuments: false);
        try
        {
            var path = (await TestEnv.NewDb().ConnectionAsync()).DatabasePath;
            // The fallback path is absolute, lies under the given home and still ends in the same
            // folder name.
            Assert.True(Path.IsPathRooted(path), path);
            Assert.StartsWith(home, path);
            Assert.Equal(Folder, Path.GetFileName(Path.GetDirectoryName(path)));
        }
        finally { TestEnv.UseHome(old, withDocuments: false); }
    }

    [Fact]
    public async Task Older_payload_file_drops_synced_duplicates_and_replays_the_pull()
    {
        // A random tenant gives a new file that no other test shares; calling NewDb again with the
        // same tenant reopens that file.
        var tenant = "old-" + Guid.NewGuid().ToString("N")[..8];
        var conn = await TestEnv.NewDb(tenant).ConnectionAsync();
        // All three rows share ServerId 9: two synced duplicates and one with unsent local edits.
        await conn.InsertAllAsync(new[]
        {
            new Customer { ServerId = 9, Name = "first", SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 9, Name = "copy", SyncStatus = SyncStatus.Synced },
            new Customer { ServerId = 9, Name = "edited", SyncStatus = SyncStatus.Local },
        });
        await conn.InsertAsync(new SyncCursor { Entity = "_all", ServerTs = "2026-01-01 00:00:00" });
        // Setting the version back to 3 makes the file look like an older layout on the next open.
        await conn.UpdateAsync(new SyncCursor { Entity = "_payload_version", ServerTs = "3" });

        // Reopening upgrades the file: one synced row per server id is kept ("first" survives,
        // "copy" is dropped), the Local row stays, the pull cursor is cleared to "" so the next
        // pull starts over, and the version becomes 4.
        var reopened = await TestEnv.NewDb(tenant).ConnectionAsync();
        Assert.Equal(["edited", "first"], (await reopened.Table<Customer>().ToListAsync()).Select(c => c.Name).Order());
        Assert.Equal("", (await reopened.FindAsync<SyncCursor>("_all"))!.ServerTs);
        Assert.Equal("4", (await reopened.FindAsync<SyncCursor>("_payload_version"))!.ServerTs);
    }

    [Fact]
    public async Task Demo_seed_fills_an_empty_store_with_synced_rows_and_stock()
    {
        var db = TestEnv.NewDb();
        // Seeding runs because the store has no products; the expected counts are 2 branches, 4
        // categories, 2 units, 5 customers and 3 suppliers.
        await new OfflineSeeder(db).SeedIfEmptyAsync();
        var c = await db.ConnectionAsync();
        Assert.Equal((2, 4, 2, 5, 3), (await c.Table<Branch>().CountAsync(), await c.Table<Category>().CountAsync(),
            await c.Table<Unit>().CountAsync(), await c.Table<Customer>().CountAsync(), await c.Table<Supplier>().CountAsync()));
        var products = await c.Table<Product>().ToListAsync();
        // Products carry server ids 1 to 20 and are all Synced, so none of them is queued for
        // push.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => (long?)i), products.Select(p => p.ServerId).Order());
        Assert.All(products, p => Assert.Equal(SyncStatus.Synced, p.SyncStatus));
        Assert.NotEmpty(await new ProductRepository(db).LowStockAsync());
        var settings = (await new CompanySettingsRepository(db).GetAsync())!;
        // The seeded company settings use EGP with a VAT rate of 14.
        Assert.Equal(("EGP", 14m), (settings.Currency, settings.VatRate));

        var stock = new StockRepository(db);
        // Product 1 starts at 124 in branch 1; a transfer of 24 to branch 2 leaves 100 and 24, so
        // the transfer updates stock on both sides locally even though the sync loop is not
        // running.
        Assert.Equal(124m, await stock.CurrentQtyAsync(1, 1));
        await SyncTests.Service(db).RecordStockTransferAsync(1, 2, [new(1, 24m)], null, 1);
        Assert.Equal((100m, 24m), (await stock.CurrentQtyAsync(1, 1), await stock.CurrentQtyAsync(1, 2)));
    }

    [Fact]
    public async Task Seeder_leaves_a_store_that_has_any_product_alone()
    {
        var db = TestEnv.NewDb();
        var c = await db.ConnectionAsync();
        // One product is enough for the seeder to treat the store as filled, so no branches are
        // added and the count stays 0.
        await c.InsertAsync(new Product { ServerId = 500, NameAr = "x", SyncStatus = SyncStatus.Synced });
        await new OfflineSeeder(db).SeedIfEmptyAsync();
        Assert.Equal((1, 0), (await c.Table<Product>().CountAsync(), await c.Table<Branch>().CountAsync()));
    }
}

public class RepositoryTests
{
    [Fact]
    public async Task Local_writes_are_marked_local_and_conflicts_stay_flagged()
    {
        var repo = new CustomerRepository(TestEnv.NewDb());
        var fresh = new Customer { Name = "a", SyncStatus = SyncStatus.Synced };
        // Insert sets the row to Local whatever status the caller gave it.
        await repo.InsertAsync(fresh);
        Assert.Equal(SyncStatus.Local, (await repo.GetAsync(fresh.LocalId))!.SyncStatus);

        var synced = new Customer { Name = "b", ServerId = 2 };
        var conflict = new Customer { Name = "c", ServerId = 3 };
        await repo.InsertAsync(synced); await repo.InsertAsync(conflict);
        synced.SyncStatus = SyncStatus.Synced; conflict.SyncStatus = SyncStatus.Conflict;
        // Update also resets the status to Local, except that a Conflict status is kept.
        await repo.UpdateAsync(synced); await repo.UpdateAsync(conflict);
        Assert.Equal((SyncStatus.Local, SyncStatus.Conflict),
            ((await repo.GetByServerIdAsync(2))!.SyncStatus, (await repo.GetByServerIdAsync(3))!.SyncStatus));
    }

    [Fact]
    public async Task Product_search_ranks_codes_then_name_prefix_then_contains_active_only()
    {
        var db = TestEnv.NewDb();
        var repo = new ProductRepository(db);
        // Fixture: one inactive product, one whose Sku equals the query word, one service with no
        // stock fields and one whose stock of 2 is under its minimum of 5.
        foreach (var p in new[]
        {
            new Product { NameAr = "حليب كامل", Sku = "S-1", Barcode = "111", StockQuantity = 10 },
            new Product { NameAr = "زبادي بالحليب", Sku = "S-2", Barcode = "222", StockQuantity = 10 },
            new Product { NameAr = "حليب قديم", Sku = "S-3", IsActive = false },
            new Product { NameAr = "كيس", Sku = "حليب", Barcode = "333", StockQuantity = 2, MinStock = 5 },
            new Product { NameAr = "توصيل", Sku = "SV", IsService = true },
        }) await repo.InsertAsync(p);

        // The exact Sku match ranks first, then the name that starts with the word, then the name
        // that only contains it; the inactive product is left out.
        Assert.Equal(["كيس", "حليب كامل", "زبادي بالحليب"], (await repo.SearchAsync("حليب")).Select(p => p.NameAr));
        Assert.Equal("زبادي بالحليب", (await repo.SearchAsync("222")).Single().NameAr);
        // A blank query returns every active product, the service included; the results are sorted
        // here because the order of a blank search is not checked.
        Assert.Equal(["توصيل", "حليب كامل", "زبادي بالحليب", "كيس"], (await repo.SearchAsync(" ")).Select(p => p.NameAr).Order());
        // Only the product with 2 in stock against a minimum of 5 is reported as low.
        Assert.Equal(["كيس"], (await repo.LowStockAsync()).Select(p => p.NameAr));
    }

    [Fact]
    public async Task Stock_drawer_journal_and_invoices_keep_their_books()
    {
        var db = TestEnv.NewDb();
        var stock = new StockRepository(db);
        var move = new StockMovement { ProductId = 1, BranchId = 1, QuantityChange = 10 };
        // RecordMovementAsync fills BalanceAfter on the object it is given: 0 + 10 = 10, and the
        // next movement of −3 leaves 7.
        await stock.RecordMovementAsync(move);
        await stock.RecordMovementAsync(new StockMovement { ProductId = 1, BranchId = 1, QuantityChange = -3 });
        Assert.Equal((10m, 7m), (move.BalanceAfter, await stock.CurrentQtyAsync(1, 1)));

        var drawers = new DrawerRepository(db);
        // Expected cash is 100 + 50 sale + 5 cash_in − 20 refund − 10 expense − 5 cash_out = 120;
        // the "note" kind is not counted. Closing with 118 counted gives a variance of 118 − 120 =
        // −2.
        var session = await drawers.OpenAsync(cashierId: 4, branchId: 1, openingAmount: 100);
        foreach (var (kind, amount) in new[] { ("sale", 50m), ("cash_in", 5m), ("refund", 20m), ("expense", 10m), ("cash_out", 5m), ("note", 999m) })
            await drawers.RecordMovementAsync(new DrawerMovement { SessionLocalId = session, Kind = kind, Amount = amount });
        var closed = (await drawers.CloseAsync(session, 118))!;
        Assert.Equal((120m, -2m), (closed.ExpectedAmount, closed.Variance));

        var journal = new JournalRepository(db);
        // Debits of 100.005 against credits of 100 differ by 0.005 and pass as balanced, whereas a
        // 0.02 gap in the next test throws; both lines are stored.
        var entryId = await journal.CreateBalancedAsync(new JournalEntry(), [new JournalLine { Debit = 100.005m }, new JournalLine { Credit = 100m }]);
        Assert.Equal(2, (await journal.LinesAsync(entryId)).Count);

        var invoices = new InvoiceRepository(db);
        var today = new Invoice { BranchId = 1, IssuedAt = DateTime.UtcNow, Status = "paid" };
        var id = await invoices.CreateWithChildrenAsync(today, [new InvoiceItem { ProductId = 1 }], [new InvoicePayment { Amount = 5 }]);
        // The draft and yesterday's paid invoice make sure only today's paid invoice is returned
        // for branch 1.
        await invoices.CreateWithChildrenAsync(new Invoice { BranchId = 1, IssuedAt = DateTime.UtcNow, Status = "draft" }, [], []);
        await invoices.CreateWithChildrenAsync(new Invoice { BranchId = 1, IssuedAt = DateTime.UtcNow.Date.AddDays(-1), Status = "paid" }, [], []);
        Assert.Equal((1, 1), ((await invoices.GetItemsAsync(id)).Count, (await invoices.GetPaymentsAsync(id)).Count));
        Assert.Equal(id, (await invoices.TodaysSalesAsync(1)).Single().LocalId);
    }

    [Fact]
    public async Task Unbalanced_entry_second_drawer_and_failed_child_write_nothing()
    {
        var db = TestEnv.NewDb();
        var c = await db.ConnectionAsync();
        // The unbalanced entry throws and leaves no journal entry behind.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            new JournalRepository(db).CreateBalancedAsync(new JournalEntry(), [new JournalLine { Debit = 100.02m }, new JournalLine { Credit = 100m }]));
        Assert.Equal(0, await c.Table<JournalEntry>().CountAsync());

        var drawers = new DrawerRepository(db);
        await drawers.OpenAsync(4, 1, 0);
        // A cashier can hold only one open drawer; opening a second one at another branch throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => drawers.OpenAsync(4, 2, 0));

        var item = new InvoiceItem();
        // Inserting the same item object twice raises a SQLiteException, and the whole write is
        // undone, so no invoice remains.
        await Assert.ThrowsAnyAsync<SQLiteException>(() => new InvoiceRepository(db).CreateWithChildrenAsync(new Invoice(), [item, item], []));
        Assert.Equal(0, await c.Table<Invoice>().CountAsync());
    }
}
