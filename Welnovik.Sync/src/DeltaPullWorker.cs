/*
 * Pulls server changes page by page into the local SQLite store and persists one shared cursor
 * after each page is fully written. A background loop started by StartAsync calls
 * PullUntilCaughtUpAsync once per interval while internet access is reported. That method calls
 * PullOnceAsync, which runs PullPageAsync behind a one-slot semaphore. A page is written bucket by
 * bucket: most buckets go through the generic upsert and a per-type mapper, some through their own
 * insert-only or keyed passes, and a final gym pass recomputes derived counters from the stored
 * rows. The device id sent with each pull is cached in a static field that every instance shares.
 */
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using SQLite;
using Welnovik.Api;
using Welnovik.Core;
using Welnovik.Core.Models;
using Welnovik.Data;
using Welnovik.Data.Entities;

namespace Welnovik.Sync;

public sealed class DeltaPullWorker : IDeltaPullWorker
{
    private readonly SqliteLocalDb _db;
    private readonly ISyncApi _sync;

    /// <summary>
    /// Non-null from StartAsync until StopAsync clears it. IsRunning reads this field, and
    /// cancelling it is how the loop is told to end.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// The running loop task, kept so StopAsync can await it before clearing state.
    /// </summary>
    private Task? _loop;
    /// <summary>
    /// In-memory only. It starts null for each new worker and is set only after a page's cursor row
    /// has been saved. It is not read back from the stored cursor.
    /// </summary>
    private DateTime? _lastPulledAt;

    /// <summary>
    /// Catch-up safety cap. It bounds a long backlog so one sync can never spin forever.
    /// The cursor persists across syncs, so anything beyond the cap is simply picked up next round.
    /// </summary>
    private const int MaxPagesPerCatchUp = 25;

    /// <summary>
    /// Static, so every worker in the process reuses the first device id it resolves.
    /// </summary>
    private static string? _deviceId;

    /// <summary>
    /// A cancelled caller token also makes this false, because the linked source reports
    /// cancellation as soon as either of its sources is cancelled.
    /// </summary>
    public bool IsRunning => _cts is not null && !_cts.IsCancellationRequested;
    public DateTime? LastPulledAt => _lastPulledAt;

    /// <summary>
    /// One pull pass at a time. With the pass serialized, a second caller reads the cursor the
    /// first one wrote and finds nothing new.
    /// </summary>
    private readonly SemaphoreSlim _pullGate = new(1, 1);

    public DeltaPullWorker(SqliteLocalDb db, ISyncApi sync)
    {
        _db = db;
        _sync = sync;
    }

    // ---------------------------------------------------------------
    //  Background loop. Each round keeps fetching while has_more
    //  is true, then waits for the configured interval.
    // ---------------------------------------------------------------

    public Task StartAsync(CancellationToken ct = default)
    {
        // A second StartAsync while a loop is live returns without creating another loop.
        if (IsRunning) return Task.CompletedTask;
        // Linked so that either the caller's token or StopAsync's Cancel ends the loop.
        _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // Task.Run moves the loop off the caller's thread. StartAsync returns at once and does not
        // wait for the first pull.
        _loop = Task.Run(() => LoopAsync(_cts.Token));
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        // Cancel comes first so that a pending Task.Delay or gate wait wakes up and the awaited
        // loop can finish.
        _cts?.Cancel();
        if (_loop is not null)
        {
            // Anything the loop ends with, including cancellation exceptions, is swallowed so that
            // stopping always completes.
            try { await _loop; } catch { }
        }
        // Clearing both fields lets a later StartAsync create a fresh linked source and loop.
        _cts = null;
        _loop = null;
    }

    private async Task LoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // When offline, the round skips the pull but still waits the full interval before
                // checking again.
                if (Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                    await PullUntilCaughtUpAsync(ct);
            }
            catch (Exception)
            {
                // Transient network error — next round picks it up.
            }

            // Cancellation during the delay throws. The throw is swallowed here, and the while
            // condition then ends the loop.
            try { await Task.Delay(AppConfig.DeltaPullInterval, ct); }
            catch { }
        }
    }

    public async Task PullUntilCaughtUpAsync(CancellationToken ct = default)
    {
        // Counts the pages that reported has_more. If every page says has_more, the loop stops
        // after 25 pages and the cursor already saved lets the next round continue from there.
        int page = 0;
        while (page < MaxPagesPerCatchUp && !ct.IsCancellationRequested)
        {
            bool hasMore = await PullOnceAsync(ct);
            // False means either the server reported no more data or the page was rejected. Both
            // end the catch-up the same way.
            if (!hasMore) return;
            page++;
        }
    }

    public async Task<bool> PullOnceAsync(CancellationToken ct = default)
    {
        // If ct is cancelled while waiting, WaitAsync throws before the try block. The slot was
        // never taken, so it is not released.
        await _pullGate.WaitAsync(ct);
        try
        {
            return await PullPageAsync(ct);
        }
        finally
        {
            _pullGate.Release();
        }
    }

    private async Task<bool> PullPageAsync(CancellationToken ct)
    {
        var conn = await _db.ConnectionAsync();
        // One cursor row, keyed "_all", tracks the position for every entity type at once.
        var cursor = await conn.FindAsync<SyncCursor>("_all");
        // A missing cursor row or a blank ServerTs both become null, so the first pull sends no
        // since value.
        string? since = string.IsNullOrWhiteSpace(cursor?.ServerTs) ? null : cursor!.ServerTs;

        var envelope = await _sync.PullAsync(since, null, null, await GetDeviceIdAsync(), ct);
        // A failed or empty envelope leaves the cursor untouched. The same page will be asked for
        // again on the next pass.
        if (!envelope.Ok || envelope.Data is null) return false;
        var data = envelope.Data;

        // ---- Master data ----
        await UpsertCompanySettingsAsync(conn, data.CompanySettings);
        // Each bucket commits in its own transaction. If a later bucket throws, the earlier
        // buckets stay written but the cursor does not move, so the page is pulled again. Keyed
        // upserts simply overwrite, and the insert-only passes skip rows they already hold.
        await UpsertBucketAsync<Branch>(conn, data.Branches, (e, raw) =>
        {
            MapBranch(e, raw);
        });
        await UpsertBucketAsync<Category>(conn, data.Categories, (e, raw) =>
        {
            MapCategory(e, raw);
        });
        await UpsertBucketAsync<Unit>(conn, data.Units, (e, raw) =>
        {
            MapUnit(e, raw);
        });
        await UpsertBucketAsync<Product>(conn, data.Products, (e, raw) =>
        {
            MapProduct(e, raw);
        });
        await UpsertBucketAsync<Customer>(conn, data.Customers, (e, raw) =>
        {
            MapCustomer(e, raw);
        });
        await UpsertBucketAsync<Supplier>(conn, data.Suppliers, (e, raw) =>
        {
            MapSupplier(e, raw);
        });
        await UpsertBucketAsync<Account>(conn, data.Accounts, (e, raw) =>
        {
            MapAccount(e, raw);
        });
        await UpsertBucketAsync<Role>(conn, data.Roles, (e, raw) =>
        {
            MapRole(e, raw);
        });

        // ---- POS round-trip: invoices + purchase orders ----
        // Without these, a device's own sales never came back down after a restart.
        await UpsertBucketAsync<Invoice>(conn, data.Invoices, (e, raw) =>
        {
            MapInvoice(e, raw);
        });
        await UpsertBucketAsync<PurchaseOrder>(conn, data.PurchaseOrders, (e, raw) =>
        {
            MapPurchaseOrder(e, raw);
        });
        // Must run after the purchase-order headers are upserted, because each line is attached to
        // the local header row found by the header's server id.
        await UpsertPurchaseOrderItemsAsync(conn, data.PurchaseOrders);

        // ---- Gym ----
        // Members must exist before attendance: the pulled attendance rows carry no member name,
        // it is stamped onto them from the member rows.
        await UpsertBucketAsync<Member>(conn, data.Members, (e, raw) =>
        {
            MapMember(e, raw);
        });
        await UpsertBucketAsync<Trainer>(conn, data.Trainers, (e, raw) =>
        {
            MapTrainer(e, raw);
        });
        await UpsertBucketAsync<TrainingGroup>(conn, data.TrainingGroups, (e, raw) =>
        {
            MapTrainingGroup(e, raw);
        });
        // Attendance rows are inserted with no member name, so this insert must come before the
        // fill pass that stamps the names onto them.
        await UpsertAttendanceAsync(conn, data.Attendance);
        // Pulled rows arrive without the derived counters — fill them from the rows just
        // written so the screens show real numbers instead of zeroes.
        await FillGymDisplayFieldsAsync(conn);

        // ---- Reporting ----
        // Held carts come back down so a cart parked on another device (or on this one before
        // a restart) stays visible.
        await UpsertBucketAsync<HeldCart>(conn, data.HeldCarts, (e, raw) => MapHeldCart(e, raw));
        // Drawer sessions persist so a shift stays open across logins.
        await UpsertBucketAsync<DrawerSession>(conn, data.DrawerSessions, (e, raw) => MapDrawerSession(e, raw));
        await UpsertInvoiceRefundsAsync(conn, data.InvoiceRefunds);
        // Stock is written last, after products. Its rows are keyed by product and branch ids
        // rather than by a row's own server id.
        await UpsertStockAsync(conn, data.Stock);

        // Cursor advanced only after a fully successful batch.
        var newCursor = cursor ?? new SyncCursor { Entity = "_all" };
        // The server's ServerTs becomes the since value for the next pull, so the next page begins
        // where this one ended.
        newCursor.ServerTs = data.ServerTs;
        newCursor.LastPulledAt = DateTime.UtcNow;
        // The cursor row is inserted only on the first successful page. Every later page updates
        // that same row.
        if (cursor is null)
            await conn.InsertAsync(newCursor);
        else
            await conn.UpdateAsync(newCursor);
        _lastPulledAt = newCursor.LastPulledAt;

        // HasMore is what keeps PullUntilCaughtUpAsync fetching further pages.
        return data.HasMore;
    }

    // ---------------------------------------------------------------
    //  Generic upsert: bucket of raw JSON → entity (keyed by
    //  ServerId) with conflictedLocalNewer detection.
    //
    //  All of a page's rows go in ONE transaction with an in-memory
    //  existing-row lookup (one chunked IN query).
    // ---------------------------------------------------------------

    private static async Task UpsertBucketAsync<T>(
        SQLiteAsyncConnection conn,
        JsonElement? bucket,
        Action<T, JsonElement> mapper)
        where T : SyncEntity, new()
    {
        // A missing bucket, or one that is not a JSON array, does nothing and opens no
        // transaction.
        if (bucket is not JsonElement rows || rows.ValueKind != JsonValueKind.Array) return;

        // The whole bucket commits or rolls back as one unit, so a failure partway through leaves
        // none of this page's rows for this type.
        await conn.RunInTransactionAsync(tx =>
        {
            // Map first so the lookup covers exactly the page's server ids.
            var entities = new List<T>();
            foreach (var raw in rows.EnumerateArray())
            {
                var e = new T();
                mapper(e, raw);
                // Rows whose "id" is absent or not a JSON number have no ServerId and are dropped
                // without being written.
                if (e.ServerId is not null) entities.Add(e);
            }
            if (entities.Count == 0) return;

            var existing = LoadByServerIds<T>(tx,
                entities.Select(static e => e.ServerId!.Value));

            foreach (var e in entities)
            {
                var longId = e.ServerId!.Value;
                // When no row is found, row stays null and the insert branch below handles it.
                existing.TryGetValue(longId, out var row);

                if (row is null)
                {
                    e.SyncStatus = SyncStatus.Synced;
                    tx.Insert(e);
                    // Recording the inserted entity means that a second row with the same id later
                    // in the same page takes the update path instead of inserting a duplicate.
                    existing[longId] = e;
                    continue;
                }

                // conflictedLocalNewer: keep the local row intact, flag it for review.
                if (row.SyncStatus == SyncStatus.Queued &&
                    e.ServerUpdatedAt is not null &&
                    row.LocalUpdatedAt > e.ServerUpdatedAt.Value)
                {
                    // Only the status changes, and the server values are discarded. For example, a
                    // queued local row edited at 10:05 against a server copy stamped 10:00 becomes
                    // Conflict. If the server copy were stamped 10:10, the server would win. A
                    // null ServerUpdatedAt also lets the server win.
                    row.SyncStatus = SyncStatus.Conflict;
                    tx.Update(row);
                    continue;
                }

                // The fresh entity takes over the local primary key and is written in full. Any
                // column the mapper does not set is written with the value a new T starts with,
                // which is why derived gym fields are refilled after the buckets.
                e.LocalId = row.LocalId;
                e.SyncStatus = SyncStatus.Synced;
                tx.Update(e);
                existing[longId] = e;
            }
        });
    }

    /// <summary>
    /// Loads the rows already keyed by server id for a pulled page, chunked to stay under
    /// SQLite's bound-parameter limit.
    /// </summary>
    private static Dictionary<long, T> LoadByServerIds<T>(
        SQLiteConnection tx, IEnumerable<long> ids) where T : SyncEntity, new()
    {
        // The table name comes from the sqlite-net mapping, so it matches whatever table name T is
        // mapped to.
        var table = tx.GetMapping<T>().TableName;
        var found = new Dictionary<long, T>();
        // Duplicate ids are removed first. For example, 1,200 distinct ids become three queries,
        // of 500, 500 and 200 ids. The ids are longs, joined straight into the IN list.
        foreach (var chunk in ids.Distinct().Chunk(500))
        {
            var sql = $"SELECT * FROM \"{table}\" " +
                      $"WHERE ServerId IN ({string.Join(",", chunk)}) " +
                      "ORDER BY rowid";
            foreach (var row in tx.Query<T>(sql))
                if (row.ServerId is long id && !found.ContainsKey(id))
                    found[id] = row;
        }
        return found;
    }

    /// <summary>
    /// Returns null for a missing key and for any non-string value, including numbers and JSON
    /// null.
    /// </summary>
    private static string? Str(JsonElement r, string k) =>
        r.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    /// <summary>
    /// Only JSON numbers count. An id sent as a string such as "42" gives null, so that row is
    /// skipped by the upserts.
    /// </summary>
    private static long? Lng(JsonElement r, string k) =>
        r.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : null;

    /// <summary>
    /// A missing key, null, or unparseable string all become 0. A string is parsed with the
    /// invariant culture.
    /// </summary>
    private static decimal Dec(JsonElement r, string k) =>
        !r.TryGetProperty(k, out var v) ? 0m
        : v.ValueKind == JsonValueKind.Number ? v.GetDecimal()
        : v.ValueKind == JsonValueKind.String && decimal.TryParse(v.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d
        : 0m;

    /// <summary>
    /// true and 1 read as true, as does the string "1". The string "true" reads as false.
    /// </summary>
    private static bool Bool(JsonElement r, string k) =>
        r.TryGetProperty(k, out var v) && v.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Number => v.GetInt32() != 0,
            JsonValueKind.String => v.GetString() == "1",
            _ => false,
        };

    /// <summary>
    /// Parsed with the invariant culture. Strings without an offset come back with an unspecified
    /// kind, not as UTC.
    /// </summary>
    private static DateTime? Dt(JsonElement r, string k) =>
        r.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.String &&
        DateTime.TryParse(v.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    // ---- Entity mappers: raw JSON → typed entity ----

    private static void MapBranch(Branch e, JsonElement r)
    {
        // With both updated_at and created_at missing, ServerUpdatedAt stays null, which disables
        // the conflict check and lets the server row win.
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.NameAr = Str(r, "name_ar") ?? "";
        e.NameEn = Str(r, "name_en");
        e.Address = Str(r, "address");
        e.Phone = Str(r, "phone");
        e.IsWarehouse = Bool(r, "is_warehouse");
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapCategory(Category e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.ParentId = Lng(r, "parent_id");
        e.NameAr = Str(r, "name_ar") ?? "";
        e.NameEn = Str(r, "name_en");
        e.ColorHex = Str(r, "color_hex");
        e.Icon = Str(r, "icon");
        // A missing sort_order becomes 0. Lng yields a long, which is narrowed to int here.
        e.SortOrder = (int?)Lng(r, "sort_order") ?? 0;
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = DateTime.UtcNow;   // categories have no updated_at — always take them
    }

    private static void MapUnit(Unit e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.NameAr = Str(r, "name_ar") ?? "";
        e.Symbol = Str(r, "symbol");
        // Stamped with pull time, so a queued local unit wins the conflict check only if it was
        // edited after this pull started.
        e.ServerUpdatedAt = DateTime.UtcNow;
    }

    private static void MapProduct(Product e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Sku = Str(r, "sku") ?? "";
        e.Barcode = Str(r, "barcode");
        e.NameAr = Str(r, "name_ar") ?? "";
        e.NameEn = Str(r, "name_en");
        e.CategoryId = Lng(r, "category_id");
        e.UnitId = Lng(r, "unit_id");
        e.SupplierId = Lng(r, "supplier_id");
        e.CostPrice = Dec(r, "cost_price");
        e.SalePrice = Dec(r, "sale_price");
        e.WholesalePrice = Dec(r, "wholesale_price");
        e.MinPrice = Dec(r, "min_price");
        e.TaxRate = Dec(r, "tax_rate");
        e.MinStock = Dec(r, "min_stock");
        e.ImagePath = Str(r, "image_path");
        e.Description = Str(r, "description");
        e.IsActive = Bool(r, "is_active");
        e.IsService = Bool(r, "is_service");
        // Head stock into the snapshot column until the per-branch pull runs.
        e.StockQuantity = Dec(r, "stock_quantity");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapCustomer(Customer e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.Name = Str(r, "name") ?? "";
        e.Phone = Str(r, "phone");
        e.PhoneAlt = Str(r, "phone_alt");
        e.Email = Str(r, "email");
        e.Address = Str(r, "address");
        // Missing text fields fall back to fixed defaults, so these columns are never null.
        e.Tier = Str(r, "tier") ?? "regular";
        e.TaxNo = Str(r, "tax_no");
        e.CreditLimit = Dec(r, "credit_limit");
        e.CurrentBalance = Dec(r, "current_balance");
        e.LoyaltyPoints = (int?)Lng(r, "loyalty_points") ?? 0;
        e.Notes = Str(r, "notes");
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapSupplier(Supplier e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.Name = Str(r, "name") ?? "";
        e.ContactName = Str(r, "contact_name");
        e.Phone = Str(r, "phone");
        e.Email = Str(r, "email");
        e.Address = Str(r, "address");
        e.TaxNo = Str(r, "tax_no");
        e.CurrentBalance = Dec(r, "current_balance");
        e.PaymentTermsDays = (int?)Lng(r, "payment_terms_days") ?? 0;
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapAccount(Account e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.NameAr = Str(r, "name_ar") ?? "";
        e.Type = Str(r, "type") ?? "asset";
        e.ParentId = Lng(r, "parent_id");
        e.IsActive = Bool(r, "is_active");
        e.IsSystem = Bool(r, "is_system");
        e.Balance = Dec(r, "balance");
        // A missing updated_at becomes the pull time rather than created_at, unlike most of the
        // other mappers.
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? DateTime.UtcNow;
    }

    private static void MapRole(Role e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.NameAr = Str(r, "name_ar") ?? "";
        e.IsSystem = Bool(r, "is_system");
        // A string value is stored as it is. An array or object is stored as its raw JSON text,
        // for example ["a","b"]. When the key is absent, the column keeps the default of a new
        // Role.
        if (r.TryGetProperty("permissions", out var perms))
            e.PermissionsJson = perms.ValueKind == JsonValueKind.String
                ? perms.GetString() ?? "[]"
                : perms.GetRawText();
        e.ServerUpdatedAt = DateTime.UtcNow;
    }

    private static void MapInvoice(Invoice e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.InvoiceNo = Str(r, "invoice_no") ?? "";
        e.BranchId = Lng(r, "branch_id") ?? 0;
        e.CustomerId = Lng(r, "customer_id");
        e.CashierId = Lng(r, "cashier_id") ?? 0;
        // A missing issued_at becomes the pull time, and that time also serves as the
        // ServerUpdatedAt fallback below.
        e.IssuedAt = Dt(r, "issued_at") ?? DateTime.UtcNow;
        e.Subtotal = Dec(r, "subtotal");
        e.DiscountTotal = Dec(r, "discount_total");
        e.TaxTotal = Dec(r, "tax_total");
        e.GrandTotal = Dec(r, "grand_total");
        e.PaidAmount = Dec(r, "paid_amount");
        e.ChangeAmount = Dec(r, "change_amount");
        e.Status = Str(r, "status") ?? "draft";
        e.PaymentMethod = Str(r, "payment_method") ?? "cash";
        e.Notes = Str(r, "notes");
        e.EInvoiceUuid = Str(r, "e_invoice_uuid");
        e.EInvoiceStatus = Str(r, "e_invoice_status") ?? "not_sent";
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? e.IssuedAt;
    }

    private static void MapPurchaseOrder(PurchaseOrder e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.PoNo = Str(r, "po_no") ?? "";
        e.SupplierId = Lng(r, "supplier_id") ?? 0;
        e.BranchId = Lng(r, "branch_id") ?? 0;
        e.IssuedAt = Dt(r, "issued_at") ?? DateTime.UtcNow;
        e.ExpectedAt = Dt(r, "expected_at");
        e.Subtotal = Dec(r, "subtotal");
        e.TaxTotal = Dec(r, "tax_total");
        e.GrandTotal = Dec(r, "grand_total");
        e.PaidAmount = Dec(r, "paid_amount");
        e.PaymentStatus = Str(r, "payment_status") ?? "unpaid";
        e.DeliveryStatus = Str(r, "delivery_status") ?? "pending";
        e.Notes = Str(r, "notes");
        // A missing creator id becomes 0 rather than null.
        e.CreatedBy = Lng(r, "created_by") ?? 0;
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? e.IssuedAt;
    }

    /// <summary>
    /// Purchase-order lines ride nested inside each PO's own pull entry, not as a bucket of their
    /// own, so they go into a separate pass over the same page rather than through UpsertBucketAsync.
    /// Each line is matched by its own server id (or, before it has one, by order and product) and
    /// attached to the local header row.
    /// </summary>
    private static async Task UpsertPurchaseOrderItemsAsync(
        SQLiteAsyncConnection conn, JsonElement? bucket)
    {
        // Runs outside any transaction, so each line is inserted or updated on its own.
        if (bucket is not JsonElement rows || rows.ValueKind != JsonValueKind.Array) return;

        foreach (var parent in rows.EnumerateArray())
        {
            var poServerId = Lng(parent, "id");
            if (poServerId is null) continue;
            if (!parent.TryGetProperty("items", out var items) ||
                items.ValueKind != JsonValueKind.Array) continue;

            // Headers the bucket upsert skipped for lack of an id are not local, so their lines
            // are passed over.
            var localPo = await conn.Table<PurchaseOrder>()
                .Where(p => p.ServerId == poServerId.Value)
                .FirstOrDefaultAsync();
            if (localPo is null) continue;

            foreach (var raw in items.EnumerateArray())
            {
                var itemServerId = Lng(raw, "id");
                // Lines without a numeric id are ignored. Server-side lines are always keyed by
                // their own id.
                if (itemServerId is null) continue;

                var productId = Lng(raw, "product_id") ?? 0;
                // The fallback takes the first unsynced line on the same header with the same
                // product. With two such local lines, the first server line claims one, and once
                // it has a server id the next server line matches the other.
                var existing = await conn.Table<PurchaseOrderItem>()
                    .Where(i => i.ServerId == itemServerId.Value)
                    .FirstOrDefaultAsync()
                    ?? await conn.Table<PurchaseOrderItem>()
                    .Where(i => i.ServerId == null && i.PoLocalId == localPo.LocalId && i.ProductId == productId)
                    .FirstOrDefaultAsync();

                // Lines match on their own server id across all headers, so a line moved to
                // another PO is re-parented, not duplicated; a line written on the device before
                // the push has no server id yet and is matched by its order and product.
                var item = existing ?? new PurchaseOrderItem();
                item.ServerId = itemServerId.Value;
                item.PoLocalId = localPo.LocalId;
                item.ProductId = productId;
                item.Quantity = Dec(raw, "quantity");
                item.ReceivedQty = Dec(raw, "received_qty");
                item.UnitCost = Dec(raw, "unit_cost");
                item.TaxRate = Dec(raw, "tax_rate");
                item.LineTotal = Dec(raw, "line_total");

                if (existing is null)
                    await conn.InsertAsync(item);
                else
                    await conn.UpdateAsync(item);
            }
        }
    }

    // ---------------------------------------------------------------
    //  Gym display fields, all in one transaction:
    //  members → groups → trainers → attendance.
    // ---------------------------------------------------------------

    private static Task FillGymDisplayFieldsAsync(SQLiteAsyncConnection conn) =>
        conn.RunInTransactionAsync(FillGymDisplayFields);

    /// <summary>
    /// Derives group and trainer names, days left and the per-group / per-trainer counters
    /// from the rows already stored, and writes back only rows that changed.
    /// </summary>
    private static void FillGymDisplayFields(SQLiteConnection conn)
    {
        // Loads entire tables, not just the page just pulled, so the derived fields are recomputed
        // for every stored row on every page.
        var groups = conn.Table<TrainingGroup>().ToList();
        var trainers = conn.Table<Trainer>().ToList();
        var members = conn.Table<Member>().ToList();
        if (groups.Count == 0 && trainers.Count == 0 && members.Count == 0) return;

        // Keyed by server id, because a member's GroupId and a group's TrainerId hold server ids,
        // not local keys.
        var groupsById = groups
            .Where(g => g.ServerId is not null)
            .ToDictionary(g => g.ServerId!.Value, g => g);
        var trainersById = trainers
            .Where(t => t.ServerId is not null)
            .ToDictionary(t => t.ServerId!.Value, t => t);

        // ---- Members: derived from the group they sit in, and from today ----
        var today = DateTime.Today;
        foreach (var m in members)
        {
            string? groupName = m.GroupId is long gid && groupsById.TryGetValue(gid, out var g)
                ? g.Name : null;
            // An expiry three days after today gives 3, and one that passed yesterday gives -1.
            // With no expiry, the pulled days_left is kept.
            int daysLeft = m.ExpiresAt is DateTime exp
                ? (exp.Date - today).Days
                : m.DaysLeft;
            // Writes only rows whose derived values changed, which avoids touching unchanged rows.
            if (m.GroupName == groupName && m.DaysLeft == daysLeft) continue;
            m.GroupName = groupName;
            m.DaysLeft = daysLeft;
            conn.Update(m);
        }

        // ---- Groups: the trainer's name on each card, who is actually in the class ----
        foreach (var g in groups)
        {
            string? trainerName = g.TrainerId is long tid && trainersById.TryGetValue(tid, out var t)
                ? t.Name : null;
            // A group without a server id can have no members pointing at it, so it is given 0
            // directly.
            int enrolled = g.ServerId is null ? 0
                : members.Count(m => m.IsActive && m.GroupId == g.ServerId && m.Status != "expired");
            if (g.TrainerName == trainerName && g.Enrolled == enrolled) continue;
            g.TrainerName = trainerName;
            g.Enrolled = enrolled;
            conn.Update(g);
        }

        // ---- Trainers: how many classes they teach, how many members they carry ----
        foreach (var t in trainers)
        {
            // Trainers without a server id keep whatever counts they already hold.
            if (t.ServerId is null) continue;
            var ownGroups = groups
                .Where(g => g.TrainerId == t.ServerId && g.ServerId is not null)
                .Select(g => g.ServerId)
                .ToHashSet();
            int groupsCount = ownGroups.Count;
            // A member is counted for a trainer through their group.
            int membersCount = members.Count(m => m.IsActive && m.GroupId is long gid && ownGroups.Contains(gid));
            if (t.GroupsCount == groupsCount && t.MembersCount == membersCount) continue;
            t.GroupsCount = groupsCount;
            t.MembersCount = membersCount;
            conn.Update(t);
        }

        // ---- Attendance: name/code/gender/plan onto every unstamped row ----
        var byId = members
            .Where(m => m.ServerId is not null)
            .ToDictionary(m => m.ServerId!.Value, m => m);
        // Only rows with no name yet are stamped. A row stamped once is not refreshed if the
        // member is later renamed.
        foreach (var a in conn.Table<AttendanceEntry>().Where(a => a.MemberName == null).ToList())
        {
            // Rows whose member is not stored locally stay unstamped and are tried again on the
            // next pass.
            if (!byId.TryGetValue(a.MemberId, out var m)) continue;
            a.MemberName = m.Name; a.MemberCode = m.Code;
            a.Gender = m.Gender; a.Plan = m.Plan; a.GroupName = m.GroupName;
            conn.Update(a);
        }
    }

    private static void MapMember(Member e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Code = Str(r, "code") ?? "";
        e.Name = Str(r, "name") ?? "";
        e.Phone = Str(r, "phone");
        e.Gender = Str(r, "gender") ?? "m";
        e.Plan = Str(r, "plan") ?? "monthly";
        e.PlanId = Lng(r, "plan_id");
        e.SessionsTotal = (int?)Lng(r, "sessions_total");
        e.SessionsRemaining = (int?)Lng(r, "sessions_remaining");
        e.ExpiresAt = Dt(r, "expires_at");
        // A missing days_left becomes 0. The fill pass later replaces it whenever expires_at is
        // present.
        e.DaysLeft = (int?)Lng(r, "days_left") ?? 0;
        e.Status = Str(r, "status") ?? "active";
        e.AttendanceCount = (int?)Lng(r, "attendance_count") ?? 0;
        e.LastVisitAt = Dt(r, "last_visit_at");
        e.GroupId = Lng(r, "group_id");
        e.Email = Str(r, "email");
        e.Notes = Str(r, "notes");
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapTrainer(Trainer e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Name = Str(r, "name") ?? "";
        e.Specialty = Str(r, "specialty");
        e.Phone = Str(r, "phone");
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    private static void MapTrainingGroup(TrainingGroup e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Name = Str(r, "name") ?? "";
        e.TrainerId = Lng(r, "trainer_id");
        e.Schedule = Str(r, "schedule");
        e.Capacity = (int?)Lng(r, "capacity") ?? 0;
        // The JSON key is color_hex, but it is stored in the Color column.
        e.Color = Str(r, "color_hex");
        e.IsActive = Bool(r, "is_active");
        e.ServerUpdatedAt = Dt(r, "updated_at") ?? Dt(r, "created_at");
    }

    // ---------------------------------------------------------------
    //  Hold-cart / drawer-session mappers
    // ---------------------------------------------------------------

    private static void MapHeldCart(HeldCart e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.Label = Str(r, "label") ?? "";
        e.BranchId = Lng(r, "branch_id") ?? 0;
        e.CashierId = Lng(r, "cashier_id") ?? 0;
        e.CustomerId = Lng(r, "customer_id");
        e.PayloadJson = Str(r, "payload") ?? "";
        e.CreatedAt = Dt(r, "created_at") ?? DateTime.UtcNow;
        // With no updated_at, ServerUpdatedAt is null, so a queued local cart never wins over the
        // server copy.
        e.ServerUpdatedAt = Dt(r, "updated_at");
    }

    private static void MapDrawerSession(DrawerSession e, JsonElement r)
    {
        e.ServerId = Lng(r, "id");
        e.BranchId = Lng(r, "branch_id") ?? 0;
        e.CashierId = Lng(r, "cashier_id") ?? 0;
        e.OpeningAmount = Dec(r, "opening_amount");
        e.OpenedAt = Dt(r, "opened_at") ?? DateTime.UtcNow;
        // The closing amounts are read only when closed_at parses. An open session keeps them null
        // even if the server sends values.
        e.ExpectedAmount = Dt(r, "closed_at") is null ? null : Dec(r, "expected_amount");
        e.ActualAmount = Dt(r, "closed_at") is null ? null : Dec(r, "actual_amount");
        e.Variance = Dt(r, "closed_at") is null ? null : Dec(r, "variance");
        e.ClosedAt = Dt(r, "closed_at");
        e.ClosedBy = Lng(r, "closed_by");
        e.Notes = Str(r, "notes");
        // A closed session's ServerUpdatedAt is its close time, and an open one's is its open
        // time.
        e.ServerUpdatedAt = Dt(r, "closed_at") ?? Dt(r, "opened_at");
    }

    /// <summary>
    /// Refunds are insert-only: rows already present are skipped entirely.
    /// </summary>
    private static async Task UpsertInvoiceRefundsAsync(
        SQLiteAsyncConnection conn, JsonElement? bucket)
    {
        if (bucket is not JsonElement rows || rows.ValueKind != JsonValueKind.Array) return;
        await conn.RunInTransactionAsync(tx =>
        {
            foreach (var r in rows.EnumerateArray())
            {
                // A row without a numeric id is skipped. Duplicates are found by one query per row
                // against the server id.
                if (Lng(r, "id") is not long sid) continue;
                bool exists = tx.Table<InvoiceRefund>().Where(x => x.ServerId == sid).FirstOrDefault() is not null;
                if (exists) continue;
                tx.Insert(new InvoiceRefund
                {
                    ServerId = Lng(r, "id"),
                    OriginalInvoice = Lng(r, "original_invoice_id") ?? Lng(r, "original_invoice") ?? 0,
                    RefundInvoice = Lng(r, "refund_invoice_id") ?? Lng(r, "refund_invoice") ?? 0,
                    Reason = Str(r, "reason"),
                    RefundedBy = Lng(r, "refunded_by") ?? 0,
                    RefundedAt = Dt(r, "refunded_at") ?? DateTime.UtcNow,
                });
            }
        });
    }

    private static async Task UpsertAttendanceAsync(
        SQLiteAsyncConnection conn, JsonElement? bucket)
    {
        if (bucket is not JsonElement rows || rows.ValueKind != JsonValueKind.Array) return;
        await conn.RunInTransactionAsync(tx =>
        {
            foreach (var r in rows.EnumerateArray())
            {
                if (Lng(r, "id") is not long sid) continue;
                bool exists = tx.Table<AttendanceEntry>().Where(a => a.ServerId == sid).FirstOrDefault() is not null;
                if (exists) continue;
                // MemberName and the other display fields stay null here, which marks the row for
                // stamping by the gym fill pass.
                tx.Insert(new AttendanceEntry
                {
                    ServerId = Lng(r, "id"),
                    MemberId = Lng(r, "member_id") ?? 0,
                    EnteredAt = Dt(r, "entered_at") ?? DateTime.UtcNow,
                    RecordedBy = Lng(r, "recorded_by"),
                });
            }
        });
    }

    private static async Task UpsertStockAsync(
        SQLiteAsyncConnection conn, JsonElement? bucket)
    {
        if (bucket is not JsonElement rows || rows.ValueKind != JsonValueKind.Array) return;
        // An empty array returns before any transaction or table scan.
        if (rows.GetArrayLength() == 0) return;
        await conn.RunInTransactionAsync(tx =>
        {
            // With several branches one product appears once per branch — a lookup by product
            // alone would overwrite one branch's stock with another's, so the key is the
            // (product, branch) pair.
            var existing = new Dictionary<(long ProductId, long BranchId), ProductStock>();
            // Reads the whole stock table once, so each pulled row is matched in memory.
            foreach (var s in tx.Table<ProductStock>())
                existing[(s.ProductId, s.BranchId)] = s;

            var now = DateTime.UtcNow;
            foreach (var r in rows.EnumerateArray())
            {
                if (Lng(r, "product_id") is not long pid) continue;
                // A row lacking either id has no key and is skipped.
                if (Lng(r, "branch_id") is not long bid) continue;
                var key = (pid, bid);
                var qty = Dec(r, "quantity");
                // Unchanged rows are skipped entirely: rewriting them would bump the table's
                // update token and re-fire every reactive query for nothing.
                if (existing.TryGetValue(key, out var s))
                {
                    // Only a changed quantity updates the row and its UpdatedAt.
                    if (s.Quantity != qty)
                    {
                        s.Quantity = qty;
                        s.UpdatedAt = now;
                        tx.Update(s);
                    }
                }
                else
                {
                    s = new ProductStock { ProductId = pid, BranchId = bid, Quantity = qty, UpdatedAt = now };
                    tx.Insert(s);
                    // Recording the new row means that a repeated (product, branch) later in the
                    // page updates it rather than inserting a second one.
                    existing[key] = s;
                }
            }
        });
    }

    private static async Task UpsertCompanySettingsAsync(SQLiteAsyncConnection conn, JsonElement? row)
    {
        if (row is not JsonElement r || r.ValueKind != JsonValueKind.Object) return;

        // Company settings live in a single row with Id 1.
        var found = await conn.FindAsync<CompanySettingsEntity>(1);
        var existing = found ?? new CompanySettingsEntity { Id = 1 };

        // NameAr keeps its previous value when the key is absent. The other text fields are
        // overwritten, becoming null when their keys are absent.
        existing.NameAr = Str(r, "name_ar") ?? existing.NameAr;
        existing.NameEn = Str(r, "name_en");
        existing.CommercialNo = Str(r, "commercial_no");
        existing.TaxNo = Str(r, "tax_no");
        existing.Phone = Str(r, "phone");
        existing.Email = Str(r, "email");
        existing.Address = Str(r, "address");
        existing.LogoPath = Str(r, "logo_path");
        // Currency and locale fall back to fixed defaults, so neither column is ever null.
        existing.Currency = Str(r, "currency") ?? "EGP";
        existing.VatRate = Dec(r, "vat_rate");
        existing.DefaultLocale = Str(r, "default_locale") ?? "ar";
        existing.DrawerEnabled = Bool(r, "drawer_enabled");
        existing.EInvoiceEnabled = Bool(r, "e_invoice_enabled");
        existing.EInvoiceClientId = Str(r, "e_invoice_client_id");

        if (found is null)
            await conn.InsertAsync(existing);
        else
            await conn.UpdateAsync(existing);
    }

    // ---------------------------------------------------------------
    //  Device id
    //
    //  A stable per-install id, sent with every pull.
    // ---------------------------------------------------------------
    internal static async Task<string> GetDeviceIdAsync()
    {
        // Once resolved, the id is reused for the rest of the process without touching storage
        // again.
        if (_deviceId is { Length: > 0 }) return _deviceId;
        try
        {
            var stored = await SecureStorage.Default.GetAsync("zw_device_id");
            if (!string.IsNullOrEmpty(stored)) return _deviceId = stored;
            // Format "N" gives 32 hex digits with no hyphens.
            stored = Guid.NewGuid().ToString("N");
            await SecureStorage.Default.SetAsync("zw_device_id", stored);
            return _deviceId = stored;
        }
        catch (Exception)
        {
            // SecureStorage unavailable — fall back to Preferences.
            try
            {
                // Uses the same key as secure storage. This path is also taken when a
                // secure-storage write fails after its read succeeded.
                var stored = Preferences.Default.Get("zw_device_id", string.Empty);
                if (!string.IsNullOrEmpty(stored)) return _deviceId = stored;
                stored = Guid.NewGuid().ToString("N");
                Preferences.Default.Set("zw_device_id", stored);
                return _deviceId = stored;
            }
            catch (Exception)
            {
                // The last-resort id is kept only in memory, so a later launch that reaches this
                // point gets a different one.
                return _deviceId = Guid.NewGuid().ToString("N");
            }
        }
    }
}
