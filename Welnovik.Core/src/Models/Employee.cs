/*
 * Holds the JSON shapes for employee and role records read with System.Text.Json. Each type also
 * has JsonIgnore properties that exist only for display and are never read from or written to
 * JSON. Those display properties call the static EmployeeDisplay helpers, so the role colour, the
 * permission summary and the last-login wording are computed in one place. The time-based values
 * compare against the local DateTime.Now on every read, so they change as time passes without a
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models
{
    /// <summary>موظّف من /employees (أو /employees/{id}).</summary>
    public sealed class EmployeeRow
    {
        [JsonPropertyName("id")]                         public long Id { get; set; }
        [JsonPropertyName("username")]                   public string Username { get; set; } = "";
        [JsonPropertyName("full_name")]                  public string FullName { get; set; } = "";
        [JsonPropertyName("email")]                      public string? Email { get; set; }
        [JsonPropertyName("phone")]                      public string? Phone { get; set; }
        [JsonPropertyName("is_active")]                  public bool IsActive { get; set; }
        /// <summary>
        /// Null means the employee has never logged in; both IsOnline and LastLoginText branch on
        /// this.
        /// </summary>
        [JsonPropertyName("last_login_at")]              public DateTime? LastLoginAt { get; set; }
        [JsonPropertyName("role_code")]                  public string? RoleCode { get; set; }
        [JsonPropertyName("role_name")]                  public string? RoleName { get; set; }
        [JsonPropertyName("role_perms")]                 public List<string>? RolePerms { get; set; }
        [JsonPropertyName("branch_id")]                  public long? BranchId { get; set; }
        [JsonPropertyName("branch_name")]                public string? BranchName { get; set; }

        // ── حقول محسوبة للقوالب ──
        [JsonIgnore] public string Handle      => "@" + Username;
        [JsonIgnore] public string StatusLabel => IsActive ? "نشط" : "معطّل";
        /// <summary>آخر نشاط أقل من 5 دقائق ⇒ متّصل الآن.</summary>
        [JsonIgnore] public bool IsOnline =>
            LastLoginAt is { } at && (DateTime.Now - at).TotalMinutes is >= 0 and < 5;
        /// <summary>
        /// For a timestamp ahead of the local clock this gives the online label, while IsOnline
        /// returns false because it needs a difference of 0 to under 5 minutes.
        /// </summary>
        [JsonIgnore] public string LastLoginText => EmployeeDisplay.LastLoginText(LastLoginAt);
        [JsonIgnore] public string ToggleActiveLabel => IsActive ? "تعطيل" : "تفعيل";
    }

    /// <summary>دور من /roles.</summary>
    public sealed class RoleRow
    {
        [JsonPropertyName("id")]          public long Id { get; set; }
        [JsonPropertyName("code")]        public string Code { get; set; } = "";
        [JsonPropertyName("name_ar")]     public string NameAr { get; set; } = "";
        /// <summary>قد يكون null في الردّ.</summary>
        [JsonPropertyName("permissions")] public List<string>? Permissions { get; set; }
        [JsonPropertyName("is_system")]   public bool IsSystem { get; set; }
        [JsonPropertyName("user_count")]  public int UserCount { get; set; }

        // ── حقول محسوبة للقوالب ──
        [JsonIgnore] public string ColorHex     => EmployeeDisplay.RoleColor(Code);
        /// <summary>ملخّص المناطق: أول ثلاث مجموعات ثم "+العدد" للباقي.</summary>
        [JsonIgnore] public string PermsSummary => EmployeeDisplay.PermsSummary(Permissions);
    }

    /// <summary>تنسيق مشترك: لون/ملخّص الدور + تسمية وقت الدخول.</summary>
    public static class EmployeeDisplay
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so a role code must match exactly to get
        /// its colour.
        /// </summary>
        private static readonly Dictionary<string, string> RoleColors = new()
        {
            ["admin"] = "#f97316", ["manager"] = "#38bdf8", ["accountant"] = "#a78bfa",
            ["stock"] = "#14b466", ["cashier"] = "#facc15",
        };

        /// <summary>
        /// A null code is looked up as the empty string, which avoids TryGetValue's null-key
        /// exception and falls through to the default colour like any unlisted code.
        /// </summary>
        public static string RoleColor(string? code) =>
            RoleColors.TryGetValue(code ?? "", out var c) ? c : "#2fbf71";

        /// <summary>تصنيف كل صلاحية إلى مجموعة (بادئة حتى أول نقطة) وعرضها كملخّص.</summary>
        public static string PermsSummary(IReadOnlyList<string>? perms)
        {
            if (perms is null || perms.Count == 0) return "بدون صلاحيات";
            // A single "*" entry anywhere in the list outranks every other permission.
            if (perms.Contains("*")) return "كل الصلاحيات";

            // Maps the part of a permission before its first dot to an area label; prefixes not
            // listed here are dropped from the summary.
            var areas = new Dictionary<string, string>
            {
                ["pos"] = "نقطة البيع", ["sales"] = "المبيعات", ["invoices"] = "الفواتير",
                ["inventory"] = "المخزون", ["customers"] = "العملاء", ["suppliers"] = "الموردين",
                ["purchases"] = "المشتريات", ["accounts"] = "الحسابات", ["reports"] = "التقارير",
                ["employees"] = "الموظفين", ["settings"] = "الإعدادات", ["drawer"] = "الدرج",
                ["messaging"] = "المراسلة",
            };
            // Example: ["pos.sell", "pos.refund", "reports.view", "misc"] yields prefixes pos,
            // pos, reports, misc; misc is dropped, and Distinct keeps two labels in first-seen
            // order. A permission without a dot uses its whole text as the prefix.
            var groups = perms.Select(p => p.Split('.')[0])
                              .Where(areas.ContainsKey)
                              .Select(k => areas[k])
                              .Distinct()
                              .ToList();
            // When no prefix is a known area the raw count is shown, duplicates included.
            if (groups.Count == 0) return $"{perms.Count} صلاحية";
            // Five groups give the first three joined by " · " followed by " +2"; three or fewer
            // get no suffix.
            return string.Join(" · ", groups.Take(3)) + (groups.Count > 3 ? $" +{groups.Count - 3}" : "");
        }

        /// <summary>نسبي: متّصل/دقائق/ساعات/أيام/التاريخ. null ⇒ لم يسجّل دخول.</summary>
        public static string LastLoginText(DateTime? at)
        {
            if (at is not { } d) return "لم يسجّل دخول";
            var mins = (DateTime.Now - d).TotalMinutes;
            if (mins < 0)  return "متصل الآن";   // فرق توقيت طفيف
            if (mins < 5)  return "متصل الآن";
            if (mins < 60) return $"منذ {(int)mins} دقيقة";
            // Whole units are truncated: 150 minutes gives 2 hours and 3000 minutes gives 2 days;
            // 1440 is one day and 43200 is thirty days.
            if (mins < 1440) return $"منذ {(int)(mins / 60)} ساعة";
            if (mins < 43200) return $"منذ {(int)(mins / 1440)} يوم";
            // In this custom format "/" is replaced by the current culture's date separator.
            return d.ToString("dd/MM/yyyy");
        }
    }
}
