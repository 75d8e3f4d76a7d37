// Staff area: follow-up tasks (/escalation/tasks), employees and roles (/employees), company
// settings, branches and units (/settings), and membership plans (/membership-plans). Adding a
// task or changing its status answers a refusal as 200 with {ok:false, error} (Refuse): that
// screen reads the envelope; the other screens read a 4xx refusal from Refit's error.
using System.Security.Cryptography;
using System.Text.Json;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    static partial void MapStaff(RouteGroupBuilder api, Store store)
    {
        lock (store.Gate) store.SeedPlans();
        static bool Has(JsonElement b, string key) => b.TryGetProperty(key, out _);
        static bool IsObject(JsonElement? body) => body is { ValueKind: JsonValueKind.Object };

        // ------------------------------------------------------------ follow-up tasks

        api.MapGet("/escalation/tasks", (HttpContext ctx, string? status, long? staff_id, string? channel, string? date_filter) =>
        {
            var user = User(ctx);
            var today = DateTime.UtcNow.Date;
            lock (store.Gate)
            {
                var mine = store.EscalationTasks.Where(t => t.Tenant == user.Tenant).ToList();
                var rows = mine.Where(t => (string.IsNullOrEmpty(status) || t.Status == status)
                                        && (staff_id is null || t.StaffId == staff_id)
                                        && (string.IsNullOrEmpty(channel) || t.Channel == channel)
                                        && (date_filter != "today" || t.CreatedAt.Date == today))
                               .OrderByDescending(t => t.CreatedAt).ThenByDescending(t => t.Id).ToList();
                var stats = new
                {
                    open_count = mine.Count(t => t.Status == "open"),
                    in_progress_count = mine.Count(t => t.Status == "in_progress"),
                    done_count = mine.Count(t => t.Status == "done"),
                    done_today = mine.Count(t => t.DoneAt?.Date == today),
                    customers_today = mine.Where(t => t.CreatedAt.Date == today).Select(t => t.CustomerRef ?? t.CustomerName).Distinct().Count(),
                };
                var byStaff = mine.Where(t => t.StaffId is not null).GroupBy(t => (t.StaffId, t.StaffName))
                                  .Select(g => new { staff_id = g.Key.StaffId, staff_name = g.Key.StaffName, count = g.Count() }).ToList();
                return Wire.Ok(new { stats, tasks = rows, by_staff = byStaff });
            }
        });

        api.MapGet("/escalation/tasks/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
                return store.EscalationTasks.FirstOrDefault(t => t.Id == id && t.Tenant == User(ctx).Tenant) is { } t
                    ? Wire.Ok(t) : Wire.Fail(404, "not_found", "المهمة غير موجودة");
        });

        api.MapPost("/escalation/tasks", async (HttpContext ctx) =>
        {
            var body = await Wire.Body(ctx.Request);
            if (!IsObject(body)) return Refuse("bad_request", "الطلب ليس JSON صالحًا");
            var b = body!.Value;
            var name = JsonRead.String(b, "customer_name")?.Trim(); var cref = JsonRead.String(b, "customer_ref")?.Trim(); var note = JsonRead.String(b, "note")?.Trim();
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(cref) && string.IsNullOrEmpty(note))
                return Refuse("validation_error", "اكتب اسم العميل أو رقمه أو وصف المهمة");
            var channel = JsonRead.String(b, "channel") ?? "whatsapp";
            if (channel is not ("whatsapp" or "facebook")) return Refuse("validation_error", "القناة يجب أن تكون whatsapp أو facebook");
            var user = User(ctx);
            var now = DateTime.UtcNow;
            lock (store.Gate)
            {
                var task = store.StaffAdd(store.EscalationTasks, new EscalationTaskRow
                {
                    Tenant = user.Tenant, TaskType = JsonRead.String(b, "source") ?? "manual", Channel = channel,
                    CustomerName = string.IsNullOrEmpty(name) ? null : name, CustomerRef = string.IsNullOrEmpty(cref) ? null : cref,
                    TriggerMessage = string.IsNullOrEmpty(note) ? null : note, Notify = JsonRead.Bool(b, "notify"), CreatedBy = user.Id, CreatedAt = now,
                    DailySeq = store.EscalationTasks.Count(t => t.Tenant == user.Tenant && t.CreatedAt.Date == now.Date) + 1,
                });
                return Wire.Ok(task);
            }
        });

        api.MapPatch("/escalation/tasks/{id:long}", async (HttpContext ctx, long id) =>
        {
            var body = await Wire.Body(ctx.Request);
            if (!IsObject(body)) return Refuse("bad_request", "الطلب ليس JSON صالحًا");
            var status = JsonRead.String(body!.Value, "status");
            if (status is not ("open" or "in_progress" or "done" or "cancelled"))
                return Refuse("validation_error", "حالة غير معروفة: " + status);
            var user = User(ctx);
            lock (store.Gate)
            {
                var task = store.EscalationTasks.FirstOrDefault(t => t.Id == id && t.Tenant == user.Tenant);
                if (task is null) return Refuse("not_found", "المهمة غير موجودة");
                task.Status = status;
                if (status is "in_progress" or "done" && task.StaffId is null) { task.StaffId = user.Id; task.StaffName = user.FullName; }
                task.DoneAt = status == "done" ? DateTime.UtcNow : null;
                store.Touch(task);
                return Wire.Ok(task);
            }
        });

        // ------------------------------------------------------------ employees and roles

        object Employee(UserCfg u)
        {
            var role = store.Roles.FirstOrDefault(r => r.Id == u.RoleId);
            return new
            {
                id = u.Id, username = u.Username, full_name = u.FullName, email = u.Email, phone = u.Phone,
                is_active = !store.InactiveUsers.Contains(u.Id), last_login_at = u.LastLoginAt,
                role_id = u.RoleId, role_code = u.RoleCode, role_name = role?.NameAr, role_perms = u.RolePerms,
                branch_id = u.BranchId, branch_name = store.Branches.FirstOrDefault(x => x.Id == u.BranchId)?.NameAr,
            };
        }

        // Applies the employee fields present in the body; answers an error message or null.
        string? ApplyEmployee(UserCfg u, JsonElement b)
        {
            if (Has(b, "full_name")) u.FullName = JsonRead.String(b, "full_name")?.Trim() ?? "";
            if (Has(b, "username")) u.Username = JsonRead.String(b, "username")?.Trim() ?? "";
            if (u.FullName == "") return "الاسم مطلوب";
            if (u.Username == "") return "اسم المستخدم مطلوب";
            if (store.Users.Any(x => x.Id != u.Id && string.Equals(x.Username, u.Username, StringComparison.OrdinalIgnoreCase)))
                return "اسم المستخدم مستخدم من قبل";
            if (Has(b, "role_id"))
            {
                var role = store.Roles.FirstOrDefault(r => r.Id == JsonRead.Long(b, "role_id"));
                if (role is null) return "الدور الوظيفي غير موجود";
                u.RoleId = role.Id; u.RoleCode = role.Code; u.RolePerms = role.Permissions.ToList();
            }
            if (Has(b, "branch_id"))
            {
                var branchId = JsonRead.PositiveId(b, "branch_id");
                if (branchId is not null && !store.Branches.Any(x => x.Id == branchId)) return "الفرع غير موجود";
                u.BranchId = branchId;
            }
            if (Has(b, "email")) u.Email = JsonRead.String(b, "email");
            if (Has(b, "phone")) u.Phone = JsonRead.String(b, "phone");
            if (JsonRead.String(b, "password") is { Length: > 0 } pwd) u.Password = pwd;
            if (Has(b, "is_active")) { if (JsonRead.Bool(b, "is_active")) store.InactiveUsers.Remove(u.Id); else store.InactiveUsers.Add(u.Id); }
            return null;
        }

        api.MapGet("/employees", (HttpContext ctx) =>
        {
            var tenant = User(ctx).Tenant;
            lock (store.Gate) return Wire.Ok(store.Users.Where(u => u.Tenant == tenant).OrderBy(u => u.Id).Select(Employee).ToList());
        });

        api.MapGet("/employees/roles", (HttpContext ctx) =>
        {
            var tenant = User(ctx).Tenant;
            lock (store.Gate)
                return Wire.Ok(store.Roles.Select(r => new
                {
                    id = r.Id, code = r.Code, name_ar = r.NameAr, permissions = r.Permissions, is_system = r.IsSystem,
                    user_count = store.Users.Count(u => u.Tenant == tenant && u.RoleId == r.Id),
                }).ToList());
        });

        api.MapGet("/employees/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
                return store.Users.FirstOrDefault(u => u.Id == id && u.Tenant == User(ctx).Tenant) is { } u
                    ? Wire.Ok(Employee(u)) : Wire.Fail(404, "not_found", "الموظف غير موجود");
        });

        api.MapPost("/employees", async (HttpContext ctx) =>
        {
            var body = await Wire.Body(ctx.Request);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            var b = body!.Value;
            if (string.IsNullOrWhiteSpace(JsonRead.String(b, "password"))) return Wire.Fail(422, "validation_error", "كلمة السر مطلوبة للموظف الجديد");
            if (!Has(b, "role_id")) return Wire.Fail(422, "validation_error", "اختر الدور الوظيفي");
            lock (store.Gate)
            {
                if (store.Users is not List<UserCfg> users) return Wire.Fail(500, "server_error", "users list is read-only");
                var u = new UserCfg { Id = users.Max(x => x.Id) + 1, Tenant = User(ctx).Tenant };
                if (ApplyEmployee(u, b) is { } error) return Wire.Fail(422, "validation_error", error);
                users.Add(u);
                return Wire.Ok(Employee(u));
            }
        });

        api.MapPatch("/employees/{id:long}", async (HttpContext ctx, long id) =>
        {
            var body = await Wire.Body(ctx.Request);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var u = store.Users.FirstOrDefault(x => x.Id == id && x.Tenant == User(ctx).Tenant);
                if (u is null) return Wire.Fail(404, "not_found", "الموظف غير موجود");
                // Checked on a copy first, so a rejected change leaves the employee as it was.
                if (ApplyEmployee(JsonSerializer.Deserialize<UserCfg>(JsonSerializer.Serialize(u))!, body!.Value) is { } error)
                    return Wire.Fail(422, "validation_error", error);
                ApplyEmployee(u, body.Value);
                return Wire.Ok(Employee(u));
            }
        });

        api.MapPost("/employees/{id:long}/reset-password", (HttpContext ctx, long id) =>
        {
            lock (store.Gate)
            {
                var u = store.Users.FirstOrDefault(x => x.Id == id && x.Tenant == User(ctx).Tenant);
                if (u is null) return Wire.Fail(404, "not_found", "الموظف غير موجود");
                u.Password = "Tmp-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
                return Wire.Ok(new { id = u.Id, password = u.Password });
            }
        });

        // ------------------------------------------------------------ company settings, branches, units

        api.MapGet("/settings", () => { lock (store.Gate) return Wire.Ok(store.Settings); });

        api.MapPatch("/settings", async (HttpRequest req) =>
        {
            var body = await Wire.Body(req);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            if (Has(body!.Value, "name_ar") && string.IsNullOrWhiteSpace(JsonRead.String(body.Value, "name_ar")))
                return Wire.Fail(422, "validation_error", "اسم المنشأة مطلوب");
            lock (store.Gate) return Wire.Ok(store.AdminPatch("company_settings", 1, body.Value).Row);
        });

        api.MapGet("/settings/branches", () => { lock (store.Gate) return Wire.Ok(store.Branches.Where(x => x.IsActive).ToList()); });

        api.MapPost("/settings/branches", async (HttpRequest req) =>
        {
            var body = await Wire.Body(req);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            var name = JsonRead.String(body!.Value, "name_ar")?.Trim();
            if (string.IsNullOrEmpty(name)) return Wire.Fail(422, "validation_error", "اسم الفرع مطلوب");
            lock (store.Gate)
            {
                if (store.Branches.Any(x => x.NameAr == name)) return Wire.Fail(422, "validation_error", "يوجد فرع بهذا الاسم");
                var branch = store.StaffAdd(store.Branches, new Branch { NameAr = name, NameEn = JsonRead.String(body.Value, "name_en") });
                branch.Code = $"BR-{branch.Id:D2}";
                return Wire.Ok(branch);
            }
        });

        api.MapGet("/settings/units", () => { lock (store.Gate) return Wire.Ok(store.Units.ToList()); });

        api.MapPost("/settings/units", async (HttpRequest req) =>
        {
            var body = await Wire.Body(req);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            var name = JsonRead.String(body!.Value, "name_ar")?.Trim();
            var code = JsonRead.String(body.Value, "code")?.Trim() ?? "";
            if (string.IsNullOrEmpty(name)) return Wire.Fail(422, "validation_error", "اسم الوحدة مطلوب");
            lock (store.Gate)
            {
                if (code != "" && store.Units.Any(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase)))
                    return Wire.Fail(422, "validation_error", $"الرمز {code} مستخدم لوحدة أخرى");
                return Wire.Ok(store.StaffAdd(store.Units, new Unit { NameAr = name, Code = code, Symbol = name }));
            }
        });

        // ------------------------------------------------------------ membership plans

        // Applies the plan fields present in the body; answers an error message or null.
        string? ApplyPlan(MembershipPlan p, JsonElement b)
        {
            if (Has(b, "name_ar")) p.NameAr = JsonRead.String(b, "name_ar")?.Trim() ?? "";
            if (Has(b, "kind")) p.Kind = JsonRead.String(b, "kind") ?? "";
            if (Has(b, "price")) p.Price = JsonRead.Decimal(b, "price");
            if (Has(b, "duration_months")) p.DurationMonths = (int?)JsonRead.Long(b, "duration_months");
            if (Has(b, "session_count")) p.SessionCount = (int?)JsonRead.Long(b, "session_count");
            if (Has(b, "validity_days")) p.ValidityDays = (int?)JsonRead.Long(b, "validity_days");
            if (Has(b, "is_active")) p.IsActive = JsonRead.Bool(b, "is_active");
            if (p.NameAr == "") return "اسم الخطة مطلوب";
            if (p.Price < 0) return "السعر غير صحيح";
            if (p.Kind == "sessions")
            {
                if (p.SessionCount is not > 0) return "عدد الحصص غير صحيح";
                p.DurationMonths = null;
            }
            else if (p.Kind == "duration")
            {
                if (p.DurationMonths is not > 0) return "عدد الشهور غير صحيح";
                p.SessionCount = p.ValidityDays = null;
            }
            else return "نوع الخطة يجب أن يكون duration أو sessions";
            return null;
        }

        api.MapGet("/membership-plans", (int? all) =>
        {
            lock (store.Gate) return Wire.Ok(store.Plans.Where(p => all is > 0 || p.IsActive).OrderBy(p => p.Id).ToList());
        });

        api.MapPost("/membership-plans", async (HttpRequest req) =>
        {
            var body = await Wire.Body(req);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            var plan = new MembershipPlan();
            if (ApplyPlan(plan, body!.Value) is { } error) return Wire.Fail(422, "validation_error", error);
            var code = JsonRead.String(body.Value, "code")?.Trim() ?? "";
            lock (store.Gate)
            {
                if (code != "" && store.Plans.Any(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase)))
                    return Wire.Fail(422, "validation_error", $"الكود {code} مستخدم لخطة أخرى");
                store.StaffAdd(store.Plans, plan);
                plan.Code = code != "" ? code : $"plan-{plan.Id}";
                return Wire.Ok(plan);
            }
        });

        api.MapPatch("/membership-plans/{id:long}", async (HttpRequest req, long id) =>
        {
            var body = await Wire.Body(req);
            if (!IsObject(body)) return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var index = store.Plans.FindIndex(p => p.Id == id);
                if (index < 0) return Wire.Fail(404, "not_found", "الخطة غير موجودة");
                // Changed on a copy, so a rejected change leaves the plan as it was.
                var plan = JsonSerializer.Deserialize<MembershipPlan>(JsonSerializer.Serialize(store.Plans[index], Wire.Json), Wire.Json)!;
                if (ApplyPlan(plan, body!.Value) is { } error) return Wire.Fail(422, "validation_error", error);
                store.Plans[index] = plan;
                store.Touch(plan);
                return Wire.Ok(plan);
            }
        });

        api.MapDelete("/membership-plans/{id:long}", (long id) =>
        {
            lock (store.Gate)
            {
                var plan = store.Plans.FirstOrDefault(p => p.Id == id);
                if (plan is null) return Wire.Fail(404, "not_found", "الخطة غير موجودة");
                plan.IsActive = false; // stopped, not removed: subscriptions keep their plan code
                store.Touch(plan);
                return Wire.Ok(plan);
            }
        });
    }
}
