using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models
{
    // ── خطط الاشتراك (membership_plans) ─────────────────────────

    /// <summary>خطة اشتراك — من <c>/membership-plans</c>.</summary>
    public sealed class MembershipPlan
    {
        [JsonPropertyName("id")]               public long Id { get; set; }
        [JsonPropertyName("code")]             public string Code { get; set; } = "";
        [JsonPropertyName("name_ar")]          public string NameAr { get; set; } = "";
        /// <summary>"duration" (بالشهور) أو "sessions" (بعدد الحصص).</summary>
        [JsonPropertyName("kind")]             public string Kind { get; set; } = "duration";
        [JsonPropertyName("price")]            public decimal Price { get; set; }
        [JsonPropertyName("duration_months")]  public int? DurationMonths { get; set; }
        [JsonPropertyName("session_count")]    public int? SessionCount { get; set; }
        [JsonPropertyName("validity_days")]    public int? ValidityDays { get; set; }
        [JsonPropertyName("is_active")]        public bool IsActive { get; set; } = true;

        // ── حقول محسوبة للقوالب ──
        [JsonIgnore] public bool IsSessions => Kind == "sessions";
        /// <summary>
        /// Picker text: the Arabic name (or the code when it is blank), plus the price when one is
        /// set, e.g. "شهري — 300.00".
        /// </summary>
        [JsonIgnore] public string Label =>
            (NameAr is { Length: > 0 } n ? n : Code) + (Price > 0 ? $" — {Price:N2}" : "");

        /// <summary>
        /// الخطط المدمجة حين يتعذّر جلبها من الخادم — الشهري أولاً. All are duration plans with no
        /// price and no server id.
        /// </summary>
        public static List<MembershipPlan> Legacy() => new()
        {
            new() { Code = "monthly",    NameAr = "شهري",     Kind = "duration", DurationMonths = 1 },
            new() { Code = "quarterly",  NameAr = "ربع سنوي", Kind = "duration", DurationMonths = 3 },
            new() { Code = "semiannual", NameAr = "نصف سنوي", Kind = "duration", DurationMonths = 6 },
            new() { Code = "yearly",     NameAr = "سنوي",     Kind = "duration", DurationMonths = 12 },
        };
    }

    /// <summary>
    /// نصوص العرض لأعضاء الجيم: اسم الباقة من الكتالوج، حالة الاشتراك، والعدّاد.
    /// </summary>
    public static class GymLabels
    {
        /// <summary>
        /// Keyed by plan code. Starts with the built-in plans so rows read offline still get Arabic
        /// names; the reference is swapped whole, so readers never see a half-built map.
        /// </summary>
        private static volatile Dictionary<string, MembershipPlan> _catalog = Index(MembershipPlan.Legacy());

        /// <summary>يستبدل الكتالوج بخطط الخادم؛ <c>null</c> يُبقي الكتالوج السابق.</summary>
        public static void SetCatalog(IEnumerable<MembershipPlan>? plans)
        {
            if (plans is null) return;
            _catalog = Index(plans);
        }

        /// <summary>اسم الباقة من الكتالوج، وإلا الكود نفسه؛ "—" إن لم يوجد كود.</summary>
        public static string Plan(string? code)
        {
            if (string.IsNullOrWhiteSpace(code)) return "—";
            return _catalog.TryGetValue(code, out var p) && p.NameAr is { Length: > 0 } n ? n : code;
        }

        /// <summary>تسمية الحالة؛ الحالات غير المعروفة تظهر كما هي.</summary>
        public static string Status(string? status) => status switch
        {
            "active" => "نشط",
            "expired" => "منتهي",
            "frozen" => "مجمّد",
            null or "" => "—",
            _ => status,
        };

        /// <summary>
        /// "ينتهي بعد 28 يوماً" / "منتهي منذ 5 أيام"؛ صفر = "ينتهي اليوم"؛ المجمّد بلا أيام = "مجمّد".
        /// </summary>
        public static string DaysLeft(int? daysLeft, string status)
        {
            if (daysLeft is null) return status == "frozen" ? "مجمّد" : "—";
            var d = daysLeft.Value;
            if (d > 0) return $"ينتهي بعد {d} يوماً";
            if (d < 0) return $"منتهي منذ {-d} أيام";
            return "ينتهي اليوم";
        }

        private static Dictionary<string, MembershipPlan> Index(IEnumerable<MembershipPlan> plans)
        {
            var map = new Dictionary<string, MembershipPlan>(StringComparer.Ordinal);
            // A repeated code keeps the last plan; plans without a code cannot be looked up.
            foreach (var p in plans)
                if (p is not null && !string.IsNullOrEmpty(p.Code)) map[p.Code] = p;
            return map;
        }
    }

    public partial class MemberRow
    {
        /// <summary>
        /// A null or zero total means a time-based plan, so the sessions text stays hidden.
        /// </summary>
        [JsonIgnore] public bool HasSessions => SessionsTotal is > 0;
    }

    /// <summary>Reply of the member photo upload/delete; no code reads its fields yet.</summary>
    public sealed class PhotoResult
    {
    }
}
