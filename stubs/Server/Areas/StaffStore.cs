// Records of the staff area: follow-up (escalation) tasks, membership plans, and which users the
// employees screen switched off. Employees themselves are the users of users.json (Store.Users).
namespace Welnovik.StubServer;

public sealed class EscalationTaskRow : Row
{
    public string Tenant { get; set; } = ""; public string TaskType { get; set; } = "manual"; public string Status { get; set; } = "open";
    public string? CustomerName { get; set; } public string? CustomerRef { get; set; } public string Channel { get; set; } = "whatsapp";
    public string? TriggerMessage { get; set; } public long? StaffId { get; set; } public string? StaffName { get; set; } public string? AccountName { get; set; }
    public int DailySeq { get; set; } public bool Notify { get; set; } public long CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; } public DateTime? DoneAt { get; set; }
}

public sealed class MembershipPlan : Row
{
    public string Code { get; set; } = ""; public string NameAr { get; set; } = ""; public string Kind { get; set; } = "duration";
    public decimal Price { get; set; } public int? DurationMonths { get; set; } public int? SessionCount { get; set; } public int? ValidityDays { get; set; }
    public bool IsActive { get; set; } = true;
}

public sealed partial class Store
{
    public readonly List<EscalationTaskRow> EscalationTasks = new();
    public readonly List<MembershipPlan> Plans = new();
    /// <summary>Membership terms for the gym endpoints, from the plan records.</summary>
    partial void FindPlan(string code, ref PlanTerms? terms)
    {
        if (Plans.FirstOrDefault(p => p.Code == code) is { } p)
            terms = new PlanTerms(p.Code, p.Kind, p.DurationMonths, p.SessionCount, p.ValidityDays, p.Price, p.Id);
    }

    /// <summary>Ids of users deactivated from the employees screen.</summary>
    public readonly HashSet<long> InactiveUsers = new();

    /// <summary>Adds a staff-area row with the next id and version.</summary>
    public T StaffAdd<T>(List<T> list, T row) where T : Row => Add(list, row);

    /// <summary>The four built-in plan codes (MembershipPlan.Legacy in the app) with prices, and one sessions plan.</summary>
    public void SeedPlans()
    {
        StaffAdd(Plans, new MembershipPlan { Code = "monthly", NameAr = "شهري", DurationMonths = 1, Price = 350 });
        StaffAdd(Plans, new MembershipPlan { Code = "quarterly", NameAr = "ربع سنوي", DurationMonths = 3, Price = 950 });
        StaffAdd(Plans, new MembershipPlan { Code = "semiannual", NameAr = "نصف سنوي", DurationMonths = 6, Price = 1800 });
        StaffAdd(Plans, new MembershipPlan { Code = "yearly", NameAr = "سنوي", DurationMonths = 12, Price = 3300 });
        StaffAdd(Plans, new MembershipPlan { Code = "sessions-8", NameAr = "٨ حصص", Kind = "sessions", SessionCount = 8, ValidityDays = 30, Price = 400 });
    }
}
