// Endpoints of the purchases screens (records and rules in StockStore.cs). Orders are made and
// received through /sync/push (Store.cs); these read them back and take returns:
//   GET  /purchases              ?status&supplier_id&from&to (yyyy-MM-dd)&page&per_page
//   GET  /purchases/{id}         header + lines with received_qty and returned_qty
//   POST /purchases/{id}/return  {lines:[{purchase_order_item_id, quantity}], notes}
// The list and the order answer a refusal as 200 with {ok:false, error} (Refuse): their screens
// read the envelope; a refused return answers 4xx, which the return form reads from Refit's error.
using System.Text.Json;

namespace Welnovik.StubServer;

public static partial class AreaEndpoints
{
    static partial void MapStock(RouteGroupBuilder api, Store store)
    {

        api.MapGet("/purchases", (string? status, long? supplier_id, string? from, string? to, int? page, int? per_page) =>
        {
            if ((from is { Length: > 0 } && Day(from) is null) || (to is { Length: > 0 } && Day(to) is null))
                return Refuse("validation_error", "التاريخ يجب أن يكون بصيغة yyyy-MM-dd");
            var p = Math.Max(1, page ?? 1);
            var size = per_page is > 0 and <= 500 ? per_page.Value : 25;
            lock (store.Gate)
            {
                var rows = store.PurchaseRows(status, supplier_id, Day(from), Day(to));
                return Wire.Ok(rows.Skip((p - 1) * size).Take(size).ToList(), new { total = rows.Count, page = p, per_page = size });
            }
        });

        api.MapGet("/purchases/{id:long}", (long id) =>
        {
            lock (store.Gate)
                return store.PurchaseDetail(id) is { } data ? Wire.Ok(data) : Refuse("not_found", "أمر الشراء غير موجود");
        });

        api.MapPost("/purchases/{id:long}/return", async (long id, HttpContext ctx) =>
        {
            if (await Wire.Body(ctx.Request) is not JsonElement b || b.ValueKind != JsonValueKind.Object)
                return Wire.Fail(400, "bad_request", "الطلب ليس JSON صالحًا");
            lock (store.Gate)
            {
                var (data, status, error) = store.PurchaseReturnCreate(id, b, User(ctx));
                return error is null ? Wire.Ok(data) : Wire.Fail(status, status == 404 ? "not_found" : "validation_error", error);
            }
        });
    }
}
