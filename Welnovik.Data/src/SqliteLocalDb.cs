using System.Reflection;
using Microsoft.Maui.Storage;
using Welnovik.Data.Entities;

namespace Welnovik.Data;

/// <summary>
/// Holds one lazily opened, encrypted connection at a time, for the tenant that was active when it
/// was opened.
/// </summary>
public class SqliteLocalDb
{
    /// <summary>
    /// A null value means nothing is open. It is set only under _initLock, and the unlocked reads
    /// elsewhere tolerate seeing a stale value.
    /// </summary>
    protected SQLite.SQLiteAsyncConnection _conn;
    private readonly SemaphoreSlim _initLock = new(1, 1);

    /// <summary>
    /// The currently active tenant, as the lower-cased storefront host.
    /// Set by the authentication layer when a company signs in or is restored.
    ///
    /// The data layer is shared by every company that signs in on this device, so the
    /// database file is keyed by the active tenant. When no tenant is active it falls
    /// back to the shared default database.
    ///
    /// It is intentionally a plain delegate rather than a direct dependency on the auth
    /// store.
    /// </summary>
    public static Func<string?>? TenantKeyProvider { get; set; }

    /// <summary>
    /// Any exception or null from the provider falls back to the empty key, which maps to the
    /// shared file. For example, " Shop.Welnovik.Example " becomes "shop.welnovik.example".
    /// </summary>
    private static string CurrentTenantKey()
    {
        var key = "";
        try { key = TenantKeyProvider?.Invoke() ?? ""; } catch { /* keep shared database */ }
        return key.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// The file name for a tenant's database.
    ///
    /// The default (no tenant / apex domain) keeps the historical "welnovik.db" name so a
    /// device upgraded from the previous single-database build still finds its data.
    /// Any other tenant gets its own file, with characters unsafe in a file name
    /// replaced by '_'.
    /// </summary>
    private static string FileNameFor(string key)
    {
        // The empty key and the apex hosts all share one file name.
        if (key is "" or "welnovik.example" or "www.welnovik.example" or "welnovik.com" or "www.welnovik.com") return "welnovik.db";
        // The mapping is not one-to-one. For example, "a:b" and "a/b" both become "a_b" and would
        // share a file. A character outside ASCII that counts as a letter is kept as it is.
        var safe = new string(key.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray());
        // The result is "welnovik-" + safe + ".db", for example "welnovik-shop.welnovik.example.db".
        return Path.GetFileNameWithoutExtension("welnovik.db") + "-" + safe + ".db";
    }

    /// <summary>
    /// Closes the open connection when the active tenant has changed.
    ///
    /// Returns true when the connection was closed; the next ConnectionAsync call then
    /// opens the new tenant's database and creates its tables.
    /// </summary>
    public virtual async Task<bool> SwitchTenantIfNeededAsync()
    {
        var key = CurrentTenantKey();
        // The fast path skips the lock. If nothing is open, there is nothing to switch, because
        // the next ConnectionAsync reads the current key anyway.
        if (_conn == null || _openedForKey == key)
            return false;

        await _initLock.WaitAsync();
        try
        {
            // The same test is repeated under the lock because another caller may have switched or
            // closed the connection while this one waited.
            if (_conn == null || _openedForKey == key)
                return false;

            // Close cleanly first so the previous company's file is released and
            // fully flushed before this tenant's file is opened.
            try { await _conn.CloseAsync(); } catch { }
            // Clearing _openedForKey together with _conn keeps the "null means nothing open" rule.
            _conn = null;
            _openedForKey = null;
            return true;
        }
        finally { _initLock.Release(); }
    }

    /// <summary>The tenant key the open connection was created for; null = nothing open.</summary>
    private string? _openedForKey;

    /// <summary>
    /// Version of the offline pull payload these database files understand.
    /// A file marked with an older version has its pull cursor reset once.
    /// </summary>
    private const int PullPayloadVersion = 4;

    /// <summary>
    /// Uses double-checked locking. A caller holding a connection returned earlier keeps using it
    /// even after SwitchTenantIfNeededAsync closes it.
    /// </summary>
    public virtual async Task<SQLite.SQLiteAsyncConnection> ConnectionAsync()
    {
        if (_conn is not null) return _conn;
        await _initLock.WaitAsync();
        try
        {
            if (_conn is not null) return _conn;

            // One key is shared by every tenant file on the device. Losing it from secure storage
            // makes all existing files unreadable.
            var key = await GetOrCreateKeyAsync();

            // Essential: MAUI default FileSystem.AppDataDirectory points under the
            // %LOCALAPPDATA%\Packages\<Publisher>\... folder on Windows. The user cannot
            // find that folder and cannot back it up. Write the offline DB to
            // \Documents instead — universally visible and easily copyable.
            string baseDir;
            try
            {
                var docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // No Documents folder (""): use a rooted folder, never the working directory.
                if (docs == "") docs = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                baseDir = Path.Combine(docs, "برنامج حسابات");
                Directory.CreateDirectory(baseDir);
            }
            catch
            {
                // If the Documents folder cannot be created, the file moves here, and data already
                // saved under Documents is no longer found.
                baseDir = FileSystem.AppDataDirectory; // fallback
            }

            // The tenant key is read after the key fetch, so a tenant change during the await is
            // picked up here.
            var tenantKey = CurrentTenantKey();
            var dbPath = Path.Combine(baseDir, FileNameFor(tenantKey));
            // FullMutex serialises use of the one connection across threads. Dates are stored as
            // ticks, so the string format applies only where text dates are used.
            var opts = new SQLite.SQLiteConnectionString(
                dbPath,
                SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.FullMutex,
                storeDateTimeAsTicks: true,
                key: key,
                dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff");
            var conn = new SQLite.SQLiteAsyncConnection(opts);

            // The key must be applied before any real statement. Check it ...
            await conn.ExecuteScalarAsync<string>("SELECT 'ok'");

            // ... then create and upgrade the tables before the connection is handed out: callers
            // outside the lock see _conn only once it is ready.
            await CreateTablesAsync(conn);
            _openedForKey = tenantKey;
            return _conn = conn;
        }
        finally { _initLock.Release(); }
    }

    /// <summary>
    /// Creates every offline table and every local-only index.
    ///
    /// This also adds tables and columns that a previously released database file does
    /// not yet contain.
    /// </summary>
    private static async Task CreateTablesAsync(SQLite.SQLiteAsyncConnection conn)
    {
        await ConfigureConnectionAsync(conn);

        await conn.CreateTableAsync<Branch>();
        await conn.CreateTableAsync<Category>();
        await conn.CreateTableAsync<Unit>();
        await conn.CreateTableAsync<UserEntity>();
        await conn.CreateTableAsync<Role>();
        await conn.CreateTableAsync<CompanySettingsEntity>();
        await conn.CreateTableAsync<Product>();
        // Must run before the ProductStock table is created. Creating that table would add the
        // unique index, which fails while duplicate rows are still present.
        await PrepareProductStockUniqueIndexAsync(conn);
        await conn.CreateTableAsync<ProductStock>();
        await conn.CreateTableAsync<StockMovement>();
        await conn.CreateTableAsync<Customer>();
        await conn.CreateTableAsync<Supplier>();
        await conn.CreateTableAsync<LoyaltyTransaction>();
        await conn.CreateTableAsync<Invoice>();
        await conn.CreateTableAsync<InvoiceItem>();
        await conn.CreateTableAsync<InvoicePayment>();
        await conn.CreateTableAsync<InvoiceRefund>();
        await conn.CreateTableAsync<HeldCart>();
        await conn.CreateTableAsync<PurchaseOrder>();
        await conn.CreateTableAsync<PurchaseOrderItem>();
        await conn.CreateTableAsync<SupplierPayment>();
        await conn.CreateTableAsync<Account>();
        await conn.CreateTableAsync<JournalEntry>();
        await conn.CreateTableAsync<JournalLine>();
        await conn.CreateTableAsync<DrawerSession>();
        await conn.CreateTableAsync<DrawerMovement>();
        // Health centre — the fitness module is part of the offline store too, so
        // members, trainers, training groups and attendance work with no signal.
        await conn.CreateTableAsync<Member>();
        await conn.CreateTableAsync<Trainer>();
        await conn.CreateTableAsync<TrainingGroup>();
        await conn.CreateTableAsync<AttendanceEntry>();
        await conn.CreateTableAsync<AuditLogEntry>();
        await conn.CreateTableAsync<OutboxEntry>();
        await conn.CreateTableAsync<SyncCursor>();

        // Files written for an older payload version get their pull cursor reset so
        // the next pull fetches everything again.
        await ReplayPullWhenPayloadGrewAsync(conn);
    }

    /// <summary>
    /// The negative value is in KiB: -32768 means 32768 KiB, which is 32 MiB. A failure here is
    /// ignored, and the default cache is used.
    /// </summary>
    private static async Task ConfigureConnectionAsync(SQLite.SQLiteAsyncConnection conn)
    {
        // A deliberately generous page cache: the database is encrypted and an empty
        // cache makes the first reads decrypt many pages. 32 MiB is bounded rather than
        // growing with the catalogue.
        try { await conn.ExecuteScalarAsync<long>("PRAGMA cache_size = -32768"); }
        catch (SQLite.SQLiteException) { }
    }

    /// <summary>
    /// Prepares an existing product_stock table for one stock-balance row per product
    /// and branch.
    ///
    /// When the unique index does not exist yet, every row but the latest one per
    /// product and branch is deleted, and the older single-column indexes are dropped.
    /// </summary>
    private static async Task PrepareProductStockUniqueIndexAsync(SQLite.SQLiteAsyncConnection conn)
    {
        // On a fresh file there is no table yet; CreateTableAsync makes it with the index already
        // in place.
        if (await conn.ExecuteScalarAsync<int>(
                "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'product_stock'") == 0)
            return;

        // The index already exists, so there is nothing left to migrate.
        if (await conn.ExecuteScalarAsync<int>(
                "SELECT count(*) FROM sqlite_master WHERE type = 'index' AND name = ?",
                "ux_product_stock_product_branch") > 0)
            return;

        // This keeps the highest rowid per product and branch, which is the newest insert. Unlike
        // server rows elsewhere, it does not keep the earliest.
        await conn.ExecuteAsync(
            "DELETE FROM product_stock WHERE rowid NOT IN (" +
            "SELECT MAX(rowid) FROM product_stock GROUP BY ProductId, BranchId)");

        // Indexes created by earlier releases are functionally redundant with this
        // unique one. Drop only them; every other local index remains untouched.
        await conn.ExecuteAsync("DROP INDEX IF EXISTS product_stock_BranchId");
        await conn.ExecuteAsync("DROP INDEX IF EXISTS product_stock_ProductId");
    }

    /// <summary>
    /// Converges a file written by an older offline-payload version.
    ///
    /// Duplicate synced rows are removed, the "_all" pull cursor is reset so the next
    /// pull fetches everything again, and the file is marked with the current version.
    /// </summary>
    private static async Task ReplayPullWhenPayloadGrewAsync(SQLite.SQLiteAsyncConnection conn)
    {
        // The payload version is stored as text in ServerTs. A missing or unparsable value counts
        // as 0.
        var marker = await conn.FindAsync<SyncCursor>("_payload_version");
        var seenPayload = int.TryParse(marker?.ServerTs, out var p) ? p : 0;
        if (seenPayload >= PullPayloadVersion) return;

        // Duplicates are removed only when upgrading from below 4, and before the cursor reset, so
        // the full re-pull starts from one row per ServerId.
        if (seenPayload < 4) await DropDuplicateServerRowsAsync(conn);

        var pull = await conn.FindAsync<SyncCursor>("_all");
        if (pull is not null)
        {
            // An empty ServerTs means a full pull. If there is no "_all" cursor yet, the first
            // pull is already full.
            pull.ServerTs = "";
            await conn.UpdateAsync(pull);
        }

        // A new object with the same key replaces the row, because Entity is the lookup key used
        // by FindAsync.
        var marked = new SyncCursor { Entity = "_payload_version", ServerTs = PullPayloadVersion.ToString() };
        if (marker is null) await conn.InsertAsync(marked);
        else await conn.UpdateAsync(marked);
    }

    /// <summary>
    /// Deletes extra synced copies of a row that share the same ServerId, keeping the
    /// earliest inserted row for each ServerId.
    /// </summary>
    public static async Task<int> DropDuplicateServerRowsAsync(SQLite.SQLiteAsyncConnection conn)
    {
        // Returns the total number of rows deleted across all tables.
        var removed = 0;
        const int synced = (int)SyncStatus.Synced;
        // Finds every concrete SyncEntity type by reflection, including types whose tables were
        // never created. Those tables fail and are skipped in the catch below.
        foreach (var type in typeof(SyncEntity).Assembly.GetTypes()
                                                 .Where(t => t.IsClass && !t.IsAbstract && typeof(SyncEntity).IsAssignableFrom(t)))
        {
            // This uses the synchronous connection to read the mapped table name, so attribute
            // renames are honoured.
            var table = conn.GetConnection()
                .GetMapping(type, SQLite.CreateFlags.None).TableName;
            try
            {
                // ServerId is the only server-stamped key; the earliest rowid is the
                // first copy the pull pipeline inserted.
                removed += await conn.ExecuteAsync(
                    $"DELETE FROM \"{table}\" WHERE ServerId IS NOT NULL AND SyncStatus = ? " +
                    $"AND rowid NOT IN (SELECT MIN(rowid) FROM \"{table}\" WHERE ServerId IS NOT NULL GROUP BY ServerId)",
                    synced);
            }
            catch (SQLite.SQLiteException) { /* table or column absent in an older cache */ }
        }
        return removed;
    }

    /// <summary>
    /// This is a random 256-bit key stored as 64 hex characters. An empty stored value is treated
    /// as missing, and a new key is created.
    /// </summary>
    private static async Task<string> GetOrCreateKeyAsync()
    {
        var existing = await SecureStorage.Default.GetAsync("zw_db_key");
        if (!string.IsNullOrEmpty(existing)) return existing;
        var bytes = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);
        var hex = Convert.ToHexString(bytes);
        // If saving fails, the exception propagates and the database is not opened. That avoids
        // encrypting with a key that was never stored.
        await SecureStorage.Default.SetAsync("zw_db_key", hex);
        return hex;
    }
}
