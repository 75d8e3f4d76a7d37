using System.Globalization;

namespace Welnovik.StubServer;

/// <summary>The screens' endpoints; each app area adds its own Map* part in a file beside this one.</summary>
public static partial class AreaEndpoints
{
    public static void MapAll(RouteGroupBuilder api, Store store)
    {
        MapPos(api, store);
        MapStock(api, store);
        MapCustomers(api, store);
        MapExpenses(api, store);
        MapStaff(api, store);
        MapGym(api, store);
    }

    static partial void MapPos(RouteGroupBuilder api, Store store);
    static partial void MapStock(RouteGroupBuilder api, Store store);
    static partial void MapCustomers(RouteGroupBuilder api, Store store);
    static partial void MapExpenses(RouteGroupBuilder api, Store store);
    static partial void MapStaff(RouteGroupBuilder api, Store store);
    static partial void MapGym(RouteGroupBuilder api, Store store);

    /// <summary>The signed-in user of the request (set by the token check in Program.cs).</summary>
    public static UserCfg User(HttpContext ctx) => (UserCfg)ctx.Items["user"]!;

    /// <summary>
    /// A refusal as 200 with {ok:false, error}, for screens that read the envelope's ok and
    /// error.message (Refit would throw on a 4xx status before they could show the message).
    /// </summary>
    private static IResult Refuse(string code, string message) => Wire.Fail(200, code, message);

    /// <summary>A yyyy-MM-dd query date as UTC midnight; null when absent or malformed.</summary>
    private static DateTime? Day(string? s) =>
        DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : null;
}
