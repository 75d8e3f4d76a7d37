// Gym endpoints: members (list, file, register, edit, renew, freeze, photo, card), trainers
// (list, add, edit, commission payouts), training groups and the day's attendance. Pull buckets:
// members, trainers, training_groups (attendance is Store.cs's).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    static partial void MapGym(RouteGroupBuilder api, Store store)
    {
        store.Buckets["members"] = store.Members;
        store.Buckets["trainers"] = store.Trainers;
        store.Buckets["training_groups"] = store.Groups;

        static IResult Invalid(string message) => Wire.Fail(422, "validation_error", message);
        static IResult Missing(string what) => Wire.Fail(404, "not_found", what);
        static string? Text(JsonElement b, string key) => JsonRead.String(b, key) is { } s && s.Trim() is { Length: > 0 } t ? t : null;
        static bool Has(JsonElement b, string key) => b.TryGetProperty(key, out _);

        // Notes the caller's name for "recorded by" and answers with the signed-in user's id.
        long Seen(HttpContext ctx)
        {
            var u = User(ctx);
            store.UserNames[u.Id] = u.FullName;
            return u.Id;
        }

        JsonNode Detail(GymMember m)
        {
            store.DeriveGym();
            var node = JsonSerializer.SerializeToNode(m, Wire.Json)!;
            node["recent_attendance"] = JsonSerializer.SerializeToNode(store.Attendance.Where(a => a.MemberId == m.Id)
                .OrderByDescending(a => a.EnteredAt).Take(20)
                .Select(a => new { id = a.Id, entered_at = a.EnteredAt, notes = a.Notes, recorded_by_name = a.RecordedBy is long u && store.UserNames.TryGetValue(u, out var n) ? n : null }), Wire.Json);
            node["invoices"] = JsonSerializer.SerializeToNode(store.GymInvoices.Where(i => i.MemberId == m.Id).OrderByDescending(i => i.Id)
                .Select(i => new { id = i.Id, invoice_no = i.InvoiceNo, issued_at = i.IssuedAt, status = i.Status, grand_total = i.GrandTotal, paid_amount = i.PaidAmount }), Wire.Json);
            return node;
        }

        // A group a member may join: known, and with room (a member already in it keeps the place).
        string? GroupProblem(long? groupId, GymMember? m)
        {
            if (groupId is null) return null;
            var g = store.Groups.FirstOrDefault(x => x.Id == groupId);
            if (g is null) return "المجموعة غير موجودة";
            store.DeriveGym();
            return g.Capacity > 0 && m?.GroupId != g.Id && g.Enrolled >= g.Capacity ? $"المجموعة «{g.Name}» مكتملة" : null;
        }

        // ------------------------------------------------------------ members

        api.MapGet("/members", (HttpContext ctx, string? q, string? status, long? group_id, int? page, int? per_page, int? include_inactive, int? expiring_within) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                store.DeriveGym();
                var rows = store.Members.Where(m => include_inactive == 1 || m.IsActive != 0);
                if (!string.IsNullOrWhiteSpace(q))
                {
                    var term = q.Trim();
                    rows = rows.Where(m => m.Name.Contains(term, StringComparison.OrdinalIgnoreCase) || m.Code.Contains(term, StringComparison.OrdinalIgnoreCase) || (m.Phone?.Contains(term) ?? false));
                }
                if (group_id is long gid) rows = rows.Where(m => m.GroupId == gid);
                if (expiring_within is int days) rows = rows.Where(m => m.Status == "active" && m.DaysLeft is int d && d <= days);
                var matching = rows.ToList();
                var summary = new
                {
                    total = matching.Count, active = matching.Count(m => m.Status == "active"), expired = matching.Count(m => m.Status == "expired"),
                    frozen = matching.Count(m => m.Status == "frozen"), expiring_soon = matching.Count(m => m.Status == "active" && m.DaysLeft is >= 0 and <= 7),
                };
                if (!string.IsNullOrWhiteSpace(status)) matching = matching.Where(m => m.Status == status).ToList();
                var size = per_page is > 0 ? per_page.Value : 50;
                var number = page is > 0 ? page.Value : 1;
                var list = matching.OrderByDescending(m => m.Id).Skip((number - 1) * size).Take(size).ToList();
                return Wire.Ok(list, new { page = number, per_page = size, total = matching.Count, summary });
            }
        });

        api.MapGet("/members/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                return m is null ? Missing("العضو غير موجود") : Wire.Ok(Detail(m));
            }
        });

        api.MapPost("/members", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                Seen(ctx);
                if (Text(b, "name") is not { } name) return Invalid("اسم العضو مطلوب");
                var code = Text(b, "plan") ?? "monthly";
                if (store.Plan(code) is not { } plan) return Invalid($"خطة الاشتراك «{code}» غير معروفة");
                var groupId = JsonRead.PositiveId(b, "group_id");
                if (GroupProblem(groupId, null) is { } problem) return Invalid(problem);
                var m = new GymMember
                {
                    Name = name, Phone = Text(b, "phone"), Email = Text(b, "email"), Gender = JsonRead.String(b, "gender") == "f" ? "f" : "m",
                    GroupId = groupId, Notes = Text(b, "notes"), BirthDate = JsonRead.Date(b, "birth_date"), CreatedAt = DateTime.UtcNow,
                };
                store.StartPeriod(m, plan, null);
                store.AddMember(m);
                m.CardUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/api/members/{m.Id}/card";
                if (b.TryGetProperty("initial_payment", out var pay) && pay.ValueKind == JsonValueKind.Object)
                    store.Charge(m, plan, JsonRead.String(pay, "method") ?? "cash", JsonRead.DecimalOrNull(pay, "amount"));
                return Wire.Ok(Detail(m));
            }
        });

        api.MapPatch("/members/{id:long}", async (HttpContext ctx, long id) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                if (Has(b, "name") && Text(b, "name") is null) return Invalid("اسم العضو مطلوب");
                if (Has(b, "group_id") && GroupProblem(JsonRead.PositiveId(b, "group_id"), m) is { } problem) return Invalid(problem);
                var planCode = Text(b, "plan");
                var plan = planCode is null ? null : store.Plan(planCode);
                if (planCode is not null && plan is null) return Invalid($"خطة الاشتراك «{planCode}» غير معروفة");
                if (Text(b, "name") is { } name) m.Name = name;
                // A plan change takes effect without a charge; the next renewal bills it.
                if (plan is not null) { m.Plan = plan.Code; m.PlanId = plan.Id; }
                if (Has(b, "phone")) m.Phone = Text(b, "phone");
                if (Has(b, "email")) m.Email = Text(b, "email");
                if (Has(b, "gender")) m.Gender = JsonRead.String(b, "gender") == "f" ? "f" : "m";
                if (Has(b, "group_id")) m.GroupId = JsonRead.PositiveId(b, "group_id");
                if (Has(b, "notes")) m.Notes = Text(b, "notes");
                if (Has(b, "is_active")) m.IsActive = JsonRead.Bool(b, "is_active") ? 1 : 0;
                store.Touch(m);
                return Wire.Ok(Detail(m));
            }
        });

        api.MapPost("/members/{id:long}/renew", async (HttpContext ctx, long id) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                if (m.IsActive == 0) return Invalid("العضو غير مفعّل");
                if (m.Status == "frozen") return Invalid("الاشتراك مجمّد — فك التجميد أولاً");
                var code = Text(b, "plan") ?? m.Plan;
                if (store.Plan(code) is not { } plan) return Invalid($"خطة الاشتراك «{code}» غير معروفة");
                var months = JsonRead.Long(b, "months") is long mo ? (int?)mo : null;
                if (months is <= 0) return Invalid("عدد الشهور غير صحيح");
                store.StartPeriod(m, plan, months);
                store.Touch(m);
                store.Charge(m, plan, JsonRead.String(b, "method") ?? "cash", JsonRead.DecimalOrNull(b, "amount"));
                return Wire.Ok(Detail(m));
            }
        });

        api.MapPost("/members/{id:long}/freeze", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                if (m.IsActive == 0 || m.Status != "active") return Invalid("التجميد متاح للاشتراك النشط فقط");
                m.FrozenAt = DateTime.Today;
                store.Touch(m);
                return Wire.Ok(Detail(m));
            }
        });

        // The frozen days are added to the end of the period.
        api.MapPost("/members/{id:long}/unfreeze", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                if (m.FrozenAt is not { } since) return Invalid("الاشتراك غير مجمّد");
                if (m.ExpiresAt is { } e) m.ExpiresAt = e.AddDays((DateTime.Today - since.Date).Days);
                m.FrozenAt = null;
                store.Touch(m);
                return Wire.Ok(Detail(m));
            }
        });

        api.MapPost("/members/{id:long}/photo", async (HttpContext ctx, long id) =>
        {
            var file = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync()).Files.GetFile("file") : null;
            if (file is null || file.Length == 0) return Invalid("الصورة مطلوبة (الحقل file)");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                m.PhotoBytes = bytes.ToArray();
                m.PhotoType = string.IsNullOrEmpty(file.ContentType) ? "image/jpeg" : file.ContentType;
                store.Touch(m);
                m.PhotoUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/api/members/{m.Id}/photo?v={m.Version}";
                return Wire.Ok(new { photo_url = m.PhotoUrl });
            }
        });

        api.MapGet("/members/{id:long}/photo", (long id) =>
        {
            lock (store.Gate)
            {
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                return m?.PhotoBytes is { } bytes ? Results.Bytes(bytes, m.PhotoType) : Missing("لا توجد صورة");
            }
        });

        api.MapDelete("/members/{id:long}/photo", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                if (m is null) return Missing("العضو غير موجود");
                m.PhotoBytes = null; m.PhotoType = null; m.PhotoUrl = null;
                store.Touch(m);
                return Wire.Ok(new { photo_url = (string?)null });
            }
        });

        // What the member card shows (the card_url the app opens or shares).
        api.MapGet("/members/{id:long}/card", (long id) =>
        {
            lock (store.Gate)
            {
                var m = store.Members.FirstOrDefault(x => x.Id == id);
                return m is null ? Missing("العضو غير موجود")
                    : Wire.Ok(new { code = m.Code, name = m.Name, plan = m.Plan, status = m.Status, expires_at = m.ExpiresAt, photo_url = m.PhotoUrl });
            }
        });

        // ------------------------------------------------------------ trainers

        api.MapGet("/trainers", (HttpContext ctx) =>
        {
            lock (store.Gate) { Seen(ctx); store.DeriveGym(); return Wire.Ok(store.Trainers.OrderBy(t => t.Name).ToList()); }
        });

        api.MapGet("/trainers/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                store.DeriveGym();
                var t = store.Trainers.FirstOrDefault(x => x.Id == id);
                return t is null ? Missing("المدرب غير موجود") : Wire.Ok(t);
            }
        });

        IResult SaveTrainer(HttpContext ctx, JsonElement b, GymTrainer? t)
        {
            Seen(ctx);
            if ((t is null || Has(b, "name")) && Text(b, "name") is null) return Invalid("اسم المدرب مطلوب");
            var pct = JsonRead.DecimalOrNull(b, "commission_pct");
            if (pct is < 0 or > 100) return Invalid("نسبة العمولة بين 0 و 100");
            t ??= store.AddGym(store.Trainers, new GymTrainer());
            if (Text(b, "name") is { } name) t.Name = name;
            if (Has(b, "specialty")) t.Specialty = Text(b, "specialty");
            if (Has(b, "phone")) t.Phone = Text(b, "phone");
            if (Has(b, "email")) t.Email = Text(b, "email");
            if (pct is decimal p) t.CommissionPct = p;
            if (Has(b, "is_active")) t.IsActive = JsonRead.Bool(b, "is_active") ? 1 : 0;
            store.Touch(t);
            store.DeriveGym();
            return Wire.Ok(t);
        }

        api.MapPost("/trainers", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate) return SaveTrainer(ctx, b, null);
        });

        api.MapPatch("/trainers/{id:long}", async (HttpContext ctx, long id) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var t = store.Trainers.FirstOrDefault(x => x.Id == id);
                return t is null ? Missing("المدرب غير موجود") : SaveTrainer(ctx, b, t);
            }
        });

        // Pays out the whole balance the trainer has earned and not yet received.
        api.MapPost("/trainers/{id:long}/payouts", async (HttpContext ctx, long id) =>
        {
            var b = await Wire.Body(ctx.Request);
            lock (store.Gate)
            {
                var who = Seen(ctx);
                if (!User(ctx).RolePerms.Any(p => p is "*" or "accounts.*" or "accounts.write")) return Wire.Fail(403, "forbidden", "صرف العمولات يحتاج صلاحية الحسابات");
                store.DeriveGym();
                var t = store.Trainers.FirstOrDefault(x => x.Id == id);
                if (t is null) return Missing("المدرب غير موجود");
                if (t.CommissionOutstanding <= 0) return Invalid("لا توجد عمولة مستحقة لهذا المدرب");
                var method = b is JsonElement body ? JsonRead.String(body, "method") ?? "cash" : "cash";
                var payout = store.AddGym(store.TrainerPayouts, new TrainerPayout { TrainerId = t.Id, Amount = t.CommissionOutstanding, Method = method, PaidBy = who, PaidAt = DateTime.UtcNow });
                store.DeriveGym();
                return Wire.Ok(new { id = payout.Id, trainer_id = t.Id, amount = payout.Amount, method, commission_outstanding = t.CommissionOutstanding });
            }
        });

        // ------------------------------------------------------------ groups

        api.MapGet("/groups", (HttpContext ctx) =>
        {
            lock (store.Gate) { Seen(ctx); store.DeriveGym(); return Wire.Ok(store.Groups.OrderBy(g => g.Name).ToList()); }
        });

        api.MapGet("/groups/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                store.DeriveGym();
                var g = store.Groups.FirstOrDefault(x => x.Id == id);
                return g is null ? Missing("المجموعة غير موجودة") : Wire.Ok(g);
            }
        });

        IResult SaveGroup(HttpContext ctx, JsonElement b, GymGroup? g)
        {
            Seen(ctx);
            if ((g is null || Has(b, "name")) && Text(b, "name") is null) return Invalid("اسم المجموعة مطلوب");
            var trainerId = JsonRead.PositiveId(b, "trainer_id");
            if (trainerId is long tid && !store.Trainers.Any(t => t.Id == tid)) return Invalid("المدرب غير موجود");
            if (JsonRead.Long(b, "capacity") is < 0) return Invalid("السعة لا تكون سالبة");
            g ??= store.AddGym(store.Groups, new GymGroup());
            if (Text(b, "name") is { } name) g.Name = name;
            if (Has(b, "trainer_id")) g.TrainerId = trainerId;
            if (Has(b, "schedule")) g.Schedule = Text(b, "schedule");
            if (JsonRead.Long(b, "capacity") is long cap) g.Capacity = (int)cap;
            if (Has(b, "color_hex")) g.ColorHex = Text(b, "color_hex");
            if (Has(b, "is_active")) g.IsActive = JsonRead.Bool(b, "is_active") ? 1 : 0;
            store.Touch(g);
            store.DeriveGym();
            foreach (var m in store.Members.Where(m => m.GroupId == g.Id)) store.Touch(m); // their group name changes with it
            return Wire.Ok(g);
        }

        api.MapPost("/groups", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate) return SaveGroup(ctx, b, null);
        });

        api.MapPatch("/groups/{id:long}", async (HttpContext ctx, long id) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var g = store.Groups.FirstOrDefault(x => x.Id == id);
                return g is null ? Missing("المجموعة غير موجودة") : SaveGroup(ctx, b, g);
            }
        });

        // ------------------------------------------------------------ attendance

        api.MapGet("/attendance", (HttpContext ctx, string? date, long? group_id, long? member_id) =>
        {
            var day = DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.Today;
            lock (store.Gate)
            {
                Seen(ctx);
                var rows = store.Attendance.Where(a => a.EnteredAt.ToLocalTime().Date == day && (member_id is null || a.MemberId == member_id))
                    .Where(a => group_id is null || (store.AttendanceGroups.TryGetValue(a.Id, out var g) ? g : store.Members.FirstOrDefault(m => m.Id == a.MemberId)?.GroupId) == group_id)
                    .OrderByDescending(a => a.EnteredAt).ThenByDescending(a => a.Id).ToList();
                var genders = rows.Select(a => store.Members.FirstOrDefault(m => m.Id == a.MemberId)?.Gender).ToList();
                return Wire.Ok(new
                {
                    date = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    summary = new { total = rows.Count, male = genders.Count(g => g == "m"), female = genders.Count(g => g == "f") },
                    entries = rows.Select(store.AttendanceView).ToList(),
                });
            }
        });

        api.MapPost("/attendance", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var who = Seen(ctx);
                var m = store.Members.FirstOrDefault(x => x.Id == (JsonRead.Long(b, "member_id") ?? 0));
                if (m is null) return Missing("العضو غير موجود");
                if (m.IsActive == 0) return Invalid("العضو غير مفعّل");
                if (m.Status != "active") return Invalid(m.Status == "frozen" ? "الاشتراك مجمّد — فك التجميد أولاً" : "الاشتراك منتهي — يحتاج تجديد");
                if (m.SessionsTotal is > 0 && (m.SessionsRemaining ?? 0) <= 0) return Invalid("انتهت حصص الاشتراك — جدّد الباقة قبل الدخول");
                var groupId = JsonRead.PositiveId(b, "group_id");
                if (groupId is long gid && !store.Groups.Any(g => g.Id == gid)) return Invalid("المجموعة غير موجودة");
                var row = store.AddGym(store.Attendance, new AttendanceRow { MemberId = m.Id, EnteredAt = DateTime.UtcNow, RecordedBy = who, Notes = Text(b, "notes") });
                if (groupId is long g2) store.AttendanceGroups[row.Id] = g2;
                store.CountVisit(row);
                return Wire.Ok(store.AttendanceView(row));
            }
        });

        // Takes the visit back: the member's count and, on a sessions plan, the session.
        api.MapDelete("/attendance/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                Seen(ctx);
                var row = store.Attendance.FirstOrDefault(a => a.Id == id);
                if (row is null) return Missing("سجل الحضور غير موجود");
                store.Attendance.Remove(row);
                store.AttendanceGroups.Remove(id);
                store.CountVisit(row, -1);
                return Wire.Ok(new { id });
            }
        });
    }
}
