// Endpoints of the customers, instalments and cheques screens (records and rules in
// CustomersStore.cs):
//   GET  /customers/{id}                 stats + recent invoices of the profile
//   GET  /customers/{id}/statement       ?from&to (yyyy-MM-dd)
//   POST /customers/{id}/payments        {amount, method, invoice_id?, notes?, check_no?, check_bank?, check_due?}
//   POST /suppliers/{id}/payments        {amount, method, po_id?, notes?, check_no?, check_bank?, check_due?}
//   POST /invoices                       {branch_id, customer_id, items[], installment{...}}: instalment sale
//   GET  /installments                   ?filter&search&page&per_page;  GET /installments/{id}
//   GET  /checks                         ?direction&status&customer_id&supplier_id&q&page&per_page
//   GET  /checks/{id};  POST /checks/{id}/deposit|clear|bounce|cancel|endorse
// A refusal answers 200 with {ok:false, error} (Refuse in AreaEndpoints.cs): these screens read
// the envelope's ok and error.message.
using System.Text.Json;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    static partial void MapCustomers(RouteGroupBuilder api, Store store)
    {
        static IResult Page(List<Dictionary<string, object?>> rows, int page, int perPage)
        {
            page = Math.Max(1, page);
            perPage = perPage is > 0 and <= 500 ? perPage : 50;
            return Wire.Ok(rows.Skip((page - 1) * perPage).Take(perPage).ToList(), new { total = rows.Count, page, per_page = perPage });
        }

        api.MapGet("/customers/{id:long}", (long id) =>
        {
            lock (store.Gate)
                return store.CustomerProfile(id) is { } data ? Wire.Ok(data) : Refuse("not_found", "العميل غير موجود");
        });

        api.MapGet("/customers/{id:long}/statement", (long id, string? from, string? to) =>
        {
            if ((from is { Length: > 0 } && Day(from) is null) || (to is { Length: > 0 } && Day(to) is null))
                return Refuse("validation_error", "التاريخ يجب أن يكون بصيغة yyyy-MM-dd");
            lock (store.Gate)
                return store.CustomerStatement(id, Day(from), Day(to)) is { } data ? Wire.Ok(data) : Refuse("not_found", "العميل غير موجود");
        });

        async Task<IResult> Pay(string party, long id, HttpContext ctx)
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object)
                return Refuse("bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var known = party == "customer" ? store.Customers.Any(c => c.Id == id) : store.Suppliers.Any(s => s.Id == id);
                if (!known) return Refuse("not_found", party == "customer" ? "العميل غير موجود" : "المورد غير موجود");
                var (data, error) = store.PartyPayment(party, id, b, User(ctx));
                return error is null ? Wire.Ok(data) : Refuse("validation_error", error);
            }
        }
        api.MapPost("/customers/{id:long}/payments", (long id, HttpContext ctx) => Pay("customer", id, ctx));
        api.MapPost("/suppliers/{id:long}/payments", (long id, HttpContext ctx) => Pay("supplier", id, ctx));

        api.MapPost("/invoices", async (HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object)
                return Refuse("bad_request", "الطلب ليس JSON صالحًا");
            if (!b.TryGetProperty("installment", out var terms) || terms.ValueKind != JsonValueKind.Object)
                return Refuse("validation_error", "هذا المسار يُنشئ فواتير التقسيط فقط (installment مطلوب)");
            lock (store.Gate)
            {
                var (data, error) = store.InstallmentSale(b, User(ctx));
                return error is null ? Wire.Ok(data) : Refuse("validation_error", error);
            }
        });

        api.MapGet("/installments", (string? filter, string? search, int? page, int? per_page) =>
        {
            lock (store.Gate)
                return Page(store.InstallmentPlans.Where(p => store.PlanMatches(p, filter, search)).OrderByDescending(p => p.Id)
                    .Select(p => store.PlanView(p, false)).ToList(), page ?? 1, per_page ?? 50);
        });

        api.MapGet("/installments/{id:long}", (long id) =>
        {
            lock (store.Gate)
                return store.InstallmentPlans.FirstOrDefault(p => p.Id == id) is { } plan
                    ? Wire.Ok(store.PlanView(plan, true)) : Refuse("not_found", "خطة التقسيط غير موجودة");
        });

        api.MapGet("/checks", (string? direction, string? status, long? customer_id, long? supplier_id, string? q, int? page, int? per_page) =>
        {
            lock (store.Gate)
            {
                var rows = store.Cheques
                    .Where(c => string.IsNullOrEmpty(direction) || c.Direction == direction)
                    .Where(c => string.IsNullOrEmpty(status) || c.Status == status)
                    .Where(c => customer_id is null || c.CustomerId == customer_id)
                    .Where(c => supplier_id is null || c.SupplierId == supplier_id)
                    .OrderByDescending(c => c.Id)
                    .Select(c => store.ChequeView(c, false))
                    .Where(v => string.IsNullOrWhiteSpace(q) || new[] { "check_number", "bank_name", "customer_name", "supplier_name" }
                        .Any(k => ((string?)v[k] ?? "").Contains(q.Trim(), StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                return Page(rows, page ?? 1, per_page ?? 50);
            }
        });

        api.MapGet("/checks/{id:long}", (long id) =>
        {
            lock (store.Gate)
                return store.Cheques.FirstOrDefault(c => c.Id == id) is { } c
                    ? Wire.Ok(store.ChequeView(c, true)) : Refuse("not_found", "الشيك غير موجود");
        });

        api.MapPost("/checks/{id:long}/{action}", async (long id, string action, HttpContext ctx) =>
        {
            var b = await Wire.Body(ctx.Request) ?? default;
            lock (store.Gate)
            {
                if (store.Cheques.FirstOrDefault(c => c.Id == id) is not { } c) return Refuse("not_found", "الشيك غير موجود");
                var error = store.ChequeAction(c, action, b, User(ctx));
                return error is null ? Wire.Ok(store.ChequeView(c, true)) : Refuse("invalid_transition", error);
            }
        });
    }
}
