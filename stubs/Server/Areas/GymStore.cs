// Gym records of the stand-in server: members, trainers, training groups, the subscription
// invoices and commission payouts. Status, days left, group and trainer names, enrolment and the
// commission balance are derived from these records (and from the Attendance rows in Store.cs).
using System.Text.Json.Serialization;

namespace Welnovik.StubServer;

public sealed class GymMember : Row
{
    public string Code { get; set; } = ""; public string Name { get; set; } = "";
    public string Gender { get; set; } = "m"; public string Plan { get; set; } = "monthly"; public long? PlanId { get; set; }
    public string? Phone { get; set; } public string? Email { get; set; } public string? Notes { get; set; } public DateTime? BirthDate { get; set; }
    public DateTime? StartsAt { get; set; } public DateTime? ExpiresAt { get; set; } public DateTime? FrozenAt { get; set; }
    public int? SessionsTotal { get; set; } public int? SessionsRemaining { get; set; }
    public int AttendanceCount { get; set; } public DateTime? LastVisitAt { get; set; }
    public long? GroupId { get; set; } public string? GroupName { get; set; }
    public int IsActive { get; set; } = 1;
    public string? PhotoUrl { get; set; } public string? CardUrl { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>Frozen while a freeze date is set, expired once the paid period has ended, else active.</summary>
    public string Status => FrozenAt is not null ? "frozen" : ExpiresAt is { } e && e.Date < DateTime.Today ? "expired" : "active";
    public int? DaysLeft => ExpiresAt is { } e ? (e.Date - DateTime.Today).Days : null;
    [JsonIgnore] public byte[]? PhotoBytes { get; set; }
    [JsonIgnore] public string? PhotoType { get; set; }
}

public sealed class GymTrainer : Row
{
    public string Name { get; set; } = ""; public string? Specialty { get; set; } public string? Phone { get; set; } public string? Email { get; set; }
    public decimal CommissionPct { get; set; } public int IsActive { get; set; } = 1;
    // Derived on every read (Store.DeriveGym).
    public int GroupsCount { get; set; } public int MembersCount { get; set; } public decimal CommissionOutstanding { get; set; }
}

public sealed class GymGroup : Row
{
    public string Name { get; set; } = ""; public long? TrainerId { get; set; } public string? TrainerName { get; set; }
    public string? Schedule { get; set; } public int Capacity { get; set; } public string? ColorHex { get; set; } public int IsActive { get; set; } = 1;
    public int Enrolled { get; set; }
}

/// <summary>A subscription payment (registration or renewal); the trainer of the member's group earns their commission rate of it, as it stood then.</summary>
public sealed class GymInvoice : Row
{
    public string InvoiceNo { get; set; } = ""; public long MemberId { get; set; } public long? TrainerId { get; set; } public decimal Commission { get; set; }
    public string Plan { get; set; } = ""; public string Method { get; set; } = "cash"; public DateTime IssuedAt { get; set; }
    public decimal GrandTotal { get; set; } public decimal PaidAmount { get; set; } public string Status { get; set; } = "paid";
}

public sealed class TrainerPayout : Row { public long TrainerId { get; set; } public decimal Amount { get; set; } public string Method { get; set; } = "cash"; public long PaidBy { get; set; } public DateTime PaidAt { get; set; } }

/// <summary>What a plan code gives: months, or a number of sessions valid for some days, and its price.</summary>
public sealed record PlanTerms(string Code, string Kind, int? Months, int? Sessions, int? ValidityDays, decimal Price, long? Id);

public sealed partial class Store
{
    public readonly List<GymMember> Members = new();
    public readonly List<GymTrainer> Trainers = new();
    public readonly List<GymGroup> Groups = new();
    public readonly List<GymInvoice> GymInvoices = new();
    public readonly List<TrainerPayout> TrainerPayouts = new();
    /// <summary>Group named at check-in, by attendance row id (AttendanceRow has no field for it).</summary>
    public readonly Dictionary<long, long> AttendanceGroups = new();
    /// <summary>Names of the users seen by the gym endpoints, for "recorded by".</summary>
    public readonly Dictionary<long, string> UserNames = new();

    /// <summary>Plan records of another area (membership-plans) can answer here; otherwise the app's built-in codes apply.</summary>
    partial void FindPlan(string code, ref PlanTerms? terms);

    private static readonly Dictionary<string, int> LegacyMonths = new() { ["monthly"] = 1, ["quarterly"] = 3, ["semiannual"] = 6, ["yearly"] = 12 };

    public PlanTerms? Plan(string code)
    {
        PlanTerms? terms = null;
        FindPlan(code, ref terms);
        return terms ?? (LegacyMonths.TryGetValue(code, out var months) ? new PlanTerms(code, "duration", months, null, null, 0m, null) : null);
    }

    public GymMember AddMember(GymMember m)
    {
        Add(Members, m);
        m.Code = $"GM-{m.Id:D4}";
        return m;
    }

    public T AddGym<T>(List<T> list, T row) where T : Row => Add(list, row);

    /// <summary>Starts a new paid period on the plan: months from today (or from the current expiry when still running), or a fresh set of sessions.</summary>
    public void StartPeriod(GymMember m, PlanTerms plan, int? months)
    {
        m.Plan = plan.Code; m.PlanId = plan.Id;
        if (plan.Kind == "sessions")
        {
            m.SessionsTotal = m.SessionsRemaining = plan.Sessions ?? 0;
            m.ExpiresAt = plan.ValidityDays is > 0 ? DateTime.Today.AddDays(plan.ValidityDays.Value) : null;
        }
        else
        {
            var from = m.ExpiresAt is { } e && e.Date >= DateTime.Today ? e.Date : DateTime.Today;
            m.SessionsTotal = m.SessionsRemaining = null;
            m.ExpiresAt = from.AddMonths(months ?? plan.Months ?? 1);
        }
        m.StartsAt ??= DateTime.Today;
        m.FrozenAt = null;
    }

    /// <summary>The invoice of a subscription payment; "credit" is owed, the other methods are paid.</summary>
    public GymInvoice Charge(GymMember m, PlanTerms plan, string method, decimal? amount)
    {
        var total = amount ?? plan.Price;
        var trainer = Trainers.FirstOrDefault(t => t.Id == Groups.FirstOrDefault(g => g.Id == m.GroupId)?.TrainerId);
        var paid = method == "credit" ? 0 : total;
        var inv = Add(GymInvoices, new GymInvoice { MemberId = m.Id, TrainerId = trainer?.Id, Commission = Money.Round(paid * (trainer?.CommissionPct ?? 0) / 100m), Plan = plan.Code, Method = method, IssuedAt = DateTime.UtcNow, GrandTotal = total, PaidAmount = paid, Status = method == "credit" ? "pending" : "paid" });
        inv.InvoiceNo = $"GYM-{inv.Id:D6}";
        return inv;
    }

    /// <summary>A visit: counts it on the member and uses up one session of a sessions plan.</summary>
    public void CountVisit(AttendanceRow a, int direction = 1)
    {
        var m = Members.FirstOrDefault(x => x.Id == a.MemberId);
        if (m is null) return;
        m.AttendanceCount = Math.Max(0, m.AttendanceCount + direction);
        if (m.SessionsTotal is > 0) m.SessionsRemaining = Math.Max(0, (m.SessionsRemaining ?? 0) - direction);
        m.LastVisitAt = Attendance.Where(x => x.MemberId == m.Id).Select(x => (DateTime?)x.EnteredAt).Max();
        Touch(m);
    }

    /// <summary>Names, enrolment, counts and commission balances from the records as they stand.</summary>
    public void DeriveGym()
    {
        foreach (var g in Groups)
        {
            g.TrainerName = Trainers.FirstOrDefault(t => t.Id == g.TrainerId)?.Name;
            g.Enrolled = Members.Count(m => m.IsActive != 0 && m.GroupId == g.Id && m.Status != "expired");
        }
        foreach (var m in Members) m.GroupName = Groups.FirstOrDefault(g => g.Id == m.GroupId)?.Name;
        foreach (var t in Trainers)
        {
            var own = Groups.Where(g => g.TrainerId == t.Id).Select(g => g.Id).ToHashSet();
            t.GroupsCount = own.Count;
            t.MembersCount = Members.Count(m => m.IsActive != 0 && m.GroupId is long gid && own.Contains(gid));
            t.CommissionOutstanding = GymInvoices.Where(i => i.TrainerId == t.Id).Sum(i => i.Commission) - TrainerPayouts.Where(p => p.TrainerId == t.Id).Sum(p => p.Amount);
        }
    }

    public object AttendanceView(AttendanceRow a)
    {
        var m = Members.FirstOrDefault(x => x.Id == a.MemberId);
        var groupId = AttendanceGroups.TryGetValue(a.Id, out var gid) ? gid : m?.GroupId;
        return new
        {
            id = a.Id, entered_at = a.EnteredAt, notes = a.Notes, member_id = a.MemberId,
            member_code = m?.Code, member_name = m?.Name, gender = m?.Gender, plan = m?.Plan, status = m?.Status,
            group_name = Groups.FirstOrDefault(g => g.Id == groupId)?.Name,
            recorded_by_name = a.RecordedBy is long u && UserNames.TryGetValue(u, out var n) ? n : null,
            photo_url = m?.PhotoUrl,
        };
    }
}
