// Stand-in for the Welnovik app's REST backend (the real one is not in this repo), for running the
// app here. Plain ASP.NET Core minimal API, all data in memory (lost on exit), listening on
// 127.0.0.1 only; the port comes from --urls (default http://127.0.0.1:5080). Routes live under
// /api and answer with the app's envelope {ok,data,meta} or {ok:false,error:{code,message}} + 4xx
// (+ 200 where a screen reads the refusal from the envelope: Refuse in Areas/AreaEndpoints.cs).
//
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
//
// Users: users.json beside this file (copied to the output), or the file named by the
// WELNOVIK_STUB_USERS environment variable. WELNOVIK_STUB_PAGE_SIZE sets the rows per pull page
// (default 500; GET /api/sync/pull?limit=N also works).
//
// Endpoints: POST /api/auth/login, GET /api/auth/me, POST /api/auth/logout,
//            POST /api/sync/push, GET /api/sync/pull, and the test hook /api/_stub (below).
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Welnovik.StubServer;

var builder = WebApplication.CreateBuilder(args);
var port = 5080;
var urls = builder.Configuration["urls"];
if (!string.IsNullOrWhiteSpace(urls) &&
    Uri.TryCreate(urls.Split(';')[0].Replace("://*", "://localhost").Replace("://+", "://localhost"), UriKind.Absolute, out var requested))
    port = requested.Port;
builder.WebHost.UseUrls($"http://127.0.0.1:{port}"); // loopback only, whatever host --urls named

var usersPath = Environment.GetEnvironmentVariable("WELNOVIK_STUB_USERS") is { Length: > 0 } envPath
    ? envPath : Path.Combine(AppContext.BaseDirectory, "users.json");
var config = JsonSerializer.Deserialize<UsersFile>(File.ReadAllText(usersPath), Wire.Json)
             ?? throw new InvalidOperationException($"cannot read {usersPath}");
var pageSize = int.TryParse(Environment.GetEnvironmentVariable("WELNOVIK_STUB_PAGE_SIZE"), out var ps) && ps > 0 ? ps : 500;
var store = new Store(config.Users);
// Tokens are signed with a key taken from the users file, so a session outlives a restart of the
// stand-in (as with the real backend); a logout revokes its token for the life of this process.
var tokenKey = SHA256.HashData(File.ReadAllBytes(usersPath));
var revoked = new HashSet<string>();
string Sign(string body) => body + "." + Convert.ToHexString(HMACSHA256.HashData(tokenKey, System.Text.Encoding.UTF8.GetBytes(body))).ToLowerInvariant();
UserCfg? FromToken(string token)
{
    var dot = token.LastIndexOf('.');
    if (dot < 0 || Sign(token[..dot]) != token) return null;
    lock (revoked) if (revoked.Contains(token)) return null;
    return long.TryParse(token.Split('.')[0], out var id) ? config.Users.FirstOrDefault(u => u.Id == id) : null;
}

var app = builder.Build();
app.Logger.LogInformation("stub server: {Count} users from {Path}", config.Users.Count, usersPath);

// Errors thrown anywhere still answer with the envelope.
app.Use(async (ctx, next) =>
{
    try { await next(); }
    catch (Exception ex) when (!ctx.Response.HasStarted)
    {
        app.Logger.LogError(ex, "request failed");
        await Wire.Fail(500, "server_error", ex.Message).ExecuteAsync(ctx);
    }
});

// Bearer token check for everything under /api except login, the test hook, and a member's photo
// and card, which are read by their address (an image, the browser) without the app's token.
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path;
    var byAddress = HttpMethods.IsGet(ctx.Request.Method) && path.Value?.Split('/') is ["", "api", "members", _, "photo" or "card"];
    if (path.StartsWithSegments("/api") && !path.StartsWithSegments("/api/auth/login") && !path.StartsWithSegments("/api/_stub") && !byAddress)
    {
        var header = ctx.Request.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
        UserCfg? user;
        user = FromToken(token);
        if (user is null)
        {
            await Wire.Fail(401, "unauthenticated", "الجلسة غير صالحة، سجّل الدخول مرة أخرى").ExecuteAsync(ctx);
            return;
        }
        ctx.Items["user"] = user;
        ctx.Items["token"] = token;
    }
    await next();
});

static UserCfg CurrentUser(HttpContext ctx) => (UserCfg)ctx.Items["user"]!;

object UserBlock(UserCfg u)
{
    string? branchName;
    lock (store.Gate) branchName = store.Branches.FirstOrDefault(b => b.Id == u.BranchId)?.NameAr;
    return new
    {
        id = u.Id, username = u.Username, email = u.Email, phone = u.Phone, full_name = u.FullName,
        role_id = u.RoleId, role_code = u.RoleCode, role_perms = u.RolePerms,
        branch_id = u.BranchId, branch_name = branchName, avatar_path = (string?)null,
        last_login_at = u.LastLoginAt, tenant = TenantBlock(u),
    };
}

object? TenantBlock(UserCfg u)
{
    var t = config.Tenants.FirstOrDefault(x => x.Slug == u.Tenant);
    if (t is null) return null;
    int? daysLeft = t.TrialEndsAt is DateTime end ? Math.Max(0, (int)Math.Ceiling((end - DateTime.UtcNow).TotalDays)) : null;
    return new { slug = t.Slug, status = t.Status, plan = t.Plan, plan_code = t.PlanCode, business_type = t.BusinessType, trial_ends_at = t.TrialEndsAt, days_left = daysLeft };
}

var api = app.MapGroup("/api");

// ---------------------------------------------------------------- auth

api.MapPost("/auth/login", async (HttpRequest req) =>
{
    var body = await Wire.Body(req);
    if (body is not JsonElement b) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
    var username = JsonRead.String(b, "username")?.Trim() ?? "";
    var password = JsonRead.String(b, "password") ?? "";
    if (username == "" || password == "") return Wire.Fail(422, "validation_error", "اسم المستخدم وكلمة المرور مطلوبان");
    var user = config.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Password == password);
    if (user is null) return Wire.Fail(401, "invalid_credentials", "اسم المستخدم أو كلمة المرور غير صحيحة");
    lock (store.Gate) if (store.InactiveUsers.Contains(user.Id)) return Wire.Fail(403, "inactive_user", "هذا الحساب معطّل، راجع مدير النظام");
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    token = Sign($"{user.Id}.{token}");
    user.LastLoginAt = DateTime.UtcNow;
    return Wire.Ok(new { token, user = UserBlock(user), tenant = TenantBlock(user) });
});

api.MapGet("/auth/me", (HttpContext ctx) => Wire.Ok(UserBlock(CurrentUser(ctx))));

api.MapPost("/auth/logout", (HttpContext ctx) =>
{
    lock (revoked) revoked.Add((string)ctx.Items["token"]!);
    return Wire.Ok(null);
});

// ---------------------------------------------------------------- sync

api.MapPost("/sync/push", async (HttpContext ctx) =>
{
    var body = await Wire.Body(ctx.Request);
    if (body is not JsonElement b || !b.TryGetProperty("ops", out var ops) || ops.ValueKind != JsonValueKind.Array)
        return Wire.Fail(400, "bad_request", "body must be {device_id, ops:[...]}");
    var user = CurrentUser(ctx);
    var results = new List<object>();
    string serverTs;
    lock (store.Gate)
    {
        foreach (var op in ops.EnumerateArray()) results.Add(store.Push(op, user));
        serverTs = store.Cursor;
    }
    app.Logger.LogInformation("push from {Device}: {Results}", JsonRead.String(b, "device_id"), JsonSerializer.Serialize(results, Wire.Json));
    return Wire.Ok(new { results, server_ts = serverTs });
});

api.MapGet("/sync/pull", (string? since, string? entities, int? limit) =>
{
    lock (store.Gate) return Wire.Ok(store.Pull(since, entities, limit is > 0 ? limit.Value : pageSize));
});

// ---------------------------------------------------------------- test hook
// Lets a tester make a server-side change that the app's next pull must bring. No token needed.
//   GET  /api/_stub/{bucket}              list a pull bucket (e.g. products, invoices, stock)
//   POST /api/_stub/{bucket}/{id}  {...}  merge fields into row {id}, or create it; the row
//        gets a new updated_at/version, so the next pull sends it. Buckets: products, customers,
//        suppliers, branches, categories, units, accounts, roles, company_settings (any id).
//        POST /api/_stub/stock/{product_id} {"branch_id":1,"quantity":40} sets a branch's stock.
//   e.g. curl -X POST http://127.0.0.1:5080/api/_stub/products/1 -H 'Content-Type: application/json' \
//             -d '{"sale_price":155,"name_ar":"أرز مصري فاخر ٥ كجم"}'

api.MapGet("/_stub/{bucket}", (string bucket) =>
{
    lock (store.Gate)
    {
        if (bucket == "company_settings") return Wire.Ok(store.Settings);
        if (bucket == "payments") return Wire.Ok(store.Payments);
        if (bucket == "stock_moves") return Wire.Ok(store.Moves);
        return store.Buckets.TryGetValue(bucket, out var list)
            ? Wire.Ok(list, new { total = list.Count })
            : Wire.Fail(404, "not_found", $"no bucket '{bucket}'");
    }
});

api.MapPost("/_stub/{bucket}/{id:long}", async (string bucket, long id, HttpRequest req) =>
{
    var body = await Wire.Body(req);
    if (body is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "body must be a JSON object");
    try
    {
        lock (store.Gate)
        {
            var (row, error) = store.AdminPatch(bucket, id, b);
            return error is null ? Wire.Ok(row) : Wire.Fail(404, "not_found", error);
        }
    }
    catch (JsonException ex) { return Wire.Fail(422, "validation_error", ex.Message); }
});

// Screen endpoints, one file per app area under Areas/.
AreaEndpoints.MapAll(api, store);

api.MapFallback(() => Wire.Fail(404, "not_found", "هذا المسار غير موجود في الخادم البديل"));

app.Run();

// ---------------------------------------------------------------- wire helpers and config types

namespace Welnovik.StubServer
{
    public static class Wire
    {
        /// <summary>snake_case names, numbers as numbers, dates as yyyy-MM-ddTHH:mm:ss, Arabic left unescaped.</summary>
        public static readonly JsonSerializerOptions Json = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new IsoDate() },
        };

        public static IResult Ok(object? data, object? meta = null) =>
            Results.Json(new { ok = true, data, meta }, Json);

        public static IResult Fail(int status, string code, string message) =>
            Results.Json(new { ok = false, error = new { code, message } }, Json, statusCode: status);

        public static async Task<JsonElement?> Body(HttpRequest req)
        {
            try
            {
                using var doc = await JsonDocument.ParseAsync(req.Body);
                return doc.RootElement.Clone();
            }
            catch (JsonException) { return null; }
        }
    }

    public sealed class IsoDate : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            DateTime.Parse(reader.GetString()!, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
            writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
    }

    public sealed class UsersFile
    {
        public List<TenantCfg> Tenants { get; set; } = new();
        public List<UserCfg> Users { get; set; } = new();
    }

    public sealed class TenantCfg
    {
        public string Slug { get; set; } = ""; public string Status { get; set; } = "active";
        public string? Plan { get; set; } public string? PlanCode { get; set; }
        public string BusinessType { get; set; } = "retail"; public DateTime? TrialEndsAt { get; set; }
    }

    public sealed class UserCfg
    {
        public long Id { get; set; } public string Username { get; set; } = ""; public string Password { get; set; } = "";
        public string Tenant { get; set; } = ""; public string FullName { get; set; } = ""; public string? Email { get; set; } public string? Phone { get; set; }
        public long RoleId { get; set; } public string RoleCode { get; set; } = ""; public List<string> RolePerms { get; set; } = new();
        public long? BranchId { get; set; }
        [JsonIgnore] public DateTime? LastLoginAt { get; set; }
    }
}
