/*
 * Builds the app's navigation menu from three static tables: the screens with their label keys,
 * icons and permissions, the named groups, and an ordered screen list for each business type.
 * ForBusinessType picks the list for a business type, falling back to retail for unknown types. It
 * keeps only the screens the caller's permission predicate allows, then sorts them into groups in
 * group order. Any visible screen that no group lists goes into a trailing "other" group.
 */
namespace Welnovik.App.Services;

/// <summary>
/// Perm is null for dashboard and settings, and ForBusinessType passes that null unchanged to the
/// permission predicate, so the predicate alone decides whether those screens show.
/// </summary>
public sealed record ScreenCatalogEntry(string Id, string LabelKey, string Icon, string? Perm);

public sealed record ScreenGroup(string Key, string LabelKey, IReadOnlyList<string> ScreenIds);

public static class ScreenCatalog
{
    /// <summary>
    /// Ids must be unique because ForBusinessType indexes this list with ToDictionary, which throws
    /// on a duplicate key. The order of this list has no effect on the menu.
    /// </summary>
    public static readonly IReadOnlyList<ScreenCatalogEntry> Screens = new List<ScreenCatalogEntry>
    {
        new("dashboard",        "nav.dashboard",        "dashboard", null),
        new("pos",              "nav.pos",              "pos",        "pos.sell"),
        new("sales",            "nav.sales",            "invoice",    "sales.read"),
        new("inventory",        "nav.inventory",        "box",        "inventory.read"),
        new("purchases",        "nav.purchases",        "truck",      "purchases.read"),
        new("customers",        "nav.customers",        "users",      "customers.read"),
        new("installments-list","nav.installments",      "invoice",    "installments.read"),
        new("checks-list",      "nav.checks",           "ledger",     "accounts.read"),
        new("expenses-list",    "nav.expenses",         "ledger",     "accounts.read"),
        new("accounts",         "nav.accounts",         "ledger",     "accounts.read"),
        new("reports",          "nav.reports",          "chart",      "reports.read"),
        new("escalation-tasks", "nav.followup",         "bell",       "settings.write"),
        new("employees",        "nav.employees",        "shield",     "employees.read"),
        new("settings",         "nav.settings",         "settings",   null),
        new("members",          "nav.members",          "users",      "customers.read"),
        new("trainers",         "nav.trainers",         "star",       "customers.read"),
        new("groups",           "nav.groups",           "layers",     "customers.read"),
        new("attendance",       "nav.attendance",       "login",      "customers.read"),
    };

    /// <summary>
    /// Group order sets menu section order, and each ScreenIds array sets the entry order inside
    /// its section. With the current tables, every id in NavByBusinessType appears in some group.
    /// </summary>
    public static readonly IReadOnlyList<ScreenGroup> Groups = new List<ScreenGroup>
    {
        new("daily",  "nav.group.daily",  new[] { "dashboard","pos","sales","members","attendance" }),
        new("manage", "nav.group.manage", new[] { "inventory","purchases","customers","trainers","groups" }),
        new("money",  "nav.group.money",  new[] { "accounts","installments-list","checks-list","expenses-list","reports" }),
        new("comms",  "nav.group.comms",  new[] { "escalation-tasks" }),
        new("system", "nav.group.system", new[] { "employees","settings" }),
    };

    /// <summary>
    /// Lookup uses the default case-sensitive string comparer, so "Gym" misses and falls back to
    /// retail. An id listed here but absent from Screens is dropped without error.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, IReadOnlyList<string>> NavByBusinessType =
        new Dictionary<string, IReadOnlyList<string>>
        {
            ["retail"] = new[]
            {
                "dashboard","pos","sales","inventory","purchases","customers",
                "installments-list","checks-list","expenses-list","accounts",
                "reports","escalation-tasks","employees","settings",
            },
            ["gym"] = new[]
            {
                "dashboard","members","attendance","trainers","groups",
                "pos","sales","inventory","purchases","customers",
                "installments-list","checks-list","expenses-list","accounts",
                "reports","escalation-tasks","employees","settings",
            },
            ["club"] = new[]
            {
                "dashboard","members","groups","attendance","trainers",
                "pos","sales","inventory","customers",
                "installments-list","checks-list","expenses-list","accounts",
                "reports","escalation-tasks","employees","settings",
            },
            ["daycare"]   = new[] { "dashboard","members","groups","attendance","trainers","sales","customers","installments-list","checks-list","expenses-list","accounts","reports","escalation-tasks","employees","settings" },
            ["education"] = new[] { "dashboard","members","groups","attendance","trainers","sales","customers","installments-list","checks-list","expenses-list","accounts","reports","escalation-tasks","employees","settings" },
        };

    public static IReadOnlyList<(ScreenGroup Group, IReadOnlyList<ScreenCatalogEntry> Entries)> ForBusinessType(
        string businessType, Func<string, bool> can)
    {
        // For example, "spa" gets the fourteen retail screens.
        var ids = NavByBusinessType.TryGetValue(businessType, out var v) ? v : NavByBusinessType["retail"];
        // Built again on each call.
        var byId = Screens.ToDictionary(s => s.Id);
        // The ContainsKey test runs first, so an unknown id is filtered out before byId[id] could
        // throw.
        var visibleIds = ids.Where(id => byId.ContainsKey(id) && can(byId[id].Perm!)).ToList();

        var result = new List<(ScreenGroup, IReadOnlyList<ScreenCatalogEntry>)>();
        var grouped = new HashSet<string>();

        foreach (var g in Groups)
        {
            // Entries follow the group's order, not the business type's. For gym, members precedes
            // pos in the type list, yet the daily section shows pos before members.
            var entries = g.ScreenIds
                .Where(visibleIds.Contains)
                .Select(id => byId[id])
                .ToList();
            // A group with no permitted screens is omitted; a user whose predicate rejects
            // settings.write gets no comms section.
            if (entries.Count == 0) continue;
            // All of the group's ids are marked, but orphans are drawn only from visibleIds, so
            // marking invisible ones changes nothing.
            foreach (var id in g.ScreenIds) grouped.Add(id);
            result.Add((g, entries));
        }

        var orphans = visibleIds.Where(id => !grouped.Contains(id)).Select(id => byId[id]).ToList();
        if (orphans.Count > 0)
        {
            // The label key is empty, so the caller must handle this group's label itself.
            var other = new ScreenGroup("other", "", orphans.Select(e => e.Id).ToList());
            result.Add((other, orphans));
        }

        return result;
    }
}
