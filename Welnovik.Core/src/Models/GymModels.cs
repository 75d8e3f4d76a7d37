/*
 * Defines the JSON shapes for gym members, trainers, groups and daily attendance, each pairing
 * JsonPropertyName fields with JsonIgnore properties that format values for templates.
 * MemberDetail derives from MemberRow, so a full member record inherits every list field and
 * derived label and adds only dates, notes, recent visits and invoices. Plan, status and days-left
 * wording comes from GymLabels, which member and attendance rows share. Active flags arrive as
 * integers and read as true when nonzero; missing keys keep the initialiser defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models
{
    // ── أعضاء الجيم (gym_members) ───────────────────────────────

    /// <summary>عضو — من <c>/gym/members</c> أو <c>/gym/members/{id}</c>.</summary>
    public partial class MemberRow
    {
        [JsonPropertyName("id")]                public long Id { get; set; }
        [JsonPropertyName("code")]              public string Code { get; set; } = "";
        [JsonPropertyName("name")]              public string Name { get; set; } = "";
        /// <summary>
        /// Initialisers act as defaults when the response omits a key: gender m, plan monthly,
        /// status active, active flag 1.
        /// </summary>
        [JsonPropertyName("gender")]            public string Gender { get; set; } = "m";
        [JsonPropertyName("plan")]              public string Plan { get; set; } = "monthly";
        [JsonPropertyName("phone")]             public string? Phone { get; set; }
        [JsonPropertyName("email")]             public string? Email { get; set; }
        [JsonPropertyName("expires_at")]        public DateTime? ExpiresAt { get; set; }
        [JsonPropertyName("attendance_count")]  public int AttendanceCount { get; set; }
        [JsonPropertyName("last_visit_at")]     public DateTime? LastVisitAt { get; set; }
        [JsonPropertyName("group_id")]          public long? GroupId { get; set; }
        [JsonPropertyName("group_name")]        public string? GroupName { get; set; }
        [JsonPropertyName("status")]            public string Status { get; set; } = "active";
        [JsonPropertyName("is_active")]         public int IsActiveFlag { get; set; } = 1;
        [JsonPropertyName("customer_id")]       public long? CustomerId { get; set; }
        /// <summary>الأيام المتبقية (موجب) أو منقضية (سالب).</summary>
        [JsonPropertyName("days_left")]         public int? DaysLeft { get; set; }
        [JsonPropertyName("plan_id")]           public long? PlanId { get; set; }
        /// <summary>سقف الحصص و(المتبقي) من الباقة في الاشتراك الجاري.</summary>
        [JsonPropertyName("sessions_total")]     public int? SessionsTotal { get; set; }
        [JsonPropertyName("sessions_remaining")] public int? SessionsRemaining { get; set; }
        [JsonPropertyName("photo_url")]         public string? PhotoUrl { get; set; }
        /// <summary>تاريخ تجميد الاشتراك الجاري إن وُجد.</summary>
        [JsonPropertyName("frozen_at")]         public DateTime? FrozenAt { get; set; }

        // ── حقول مشتقّة للقوالب ──
        [JsonIgnore] public bool HasPhoto => !string.IsNullOrEmpty(PhotoUrl);
        /// <summary>
        /// A null remaining count prints as 0, while a null total interpolates as empty text.
        /// </summary>
        [JsonIgnore] public string SessionsText =>
            HasSessions ? $"متبقي {SessionsRemaining ?? 0} من {SessionsTotal} حصة" : "";
        [JsonIgnore] public bool IsActive => IsActiveFlag != 0;
        [JsonIgnore] public bool HasGroup => !string.IsNullOrEmpty(GroupName);
        /// <summary>
        /// The length pattern rejects both null and empty names, giving a dash.
        /// </summary>
        [JsonIgnore] public string GroupOrDash => GroupName is { Length: > 0 } g ? g : "—";
        /// <summary>
        /// Trims first, then takes the first character; a null, empty or all-whitespace name yields
        /// "?".
        /// </summary>
        [JsonIgnore] public string Initial => Name?.Trim() is { Length: > 0 } n ? n[..1] : "?";

        /// <summary>تسمية الباقة في القائمة (شهري/أسبوعي/…) — <see cref="GymLabels.Plan"/>.</summary>
        [JsonIgnore] public string PlanLabel => GymLabels.Plan(Plan);
        [JsonIgnore] public string StatusLabel => GymLabels.Status(Status);
        /// <summary>
        /// Formatted with the current culture, so that culture's calendar applies. The frozen date
        /// in DaysLeftText below uses the invariant culture instead, and a frozen member without
        /// FrozenAt falls through to GymLabels.DaysLeft.
        /// </summary>
        [JsonIgnore] public string ExpiresText => ExpiresAt?.ToString("yyyy-MM-dd") ?? "—";
        /// <summary>العدّاد وقت الاشتراك ("ينتهي بعد 28 يوماً" / "منتهي منذ 5 أيام")
        /// وللمجمّد يعرض تاريخ التجميد ("مجمّد منذ ...").</summary>
        [JsonIgnore] public string DaysLeftText =>
            Status == "frozen" && FrozenAt is { } frozenSince
                ? "مجمّد منذ " + frozenSince.ToString("yyyy-MM-dd",
                    System.Globalization.CultureInfo.InvariantCulture)
                : GymLabels.DaysLeft(DaysLeft, Status);
        /// <summary>
        /// Uses the 24-hour HH token, so an evening visit shows as 18:30, not 6:30.
        /// </summary>
        [JsonIgnore] public string LastVisitText => LastVisitAt?.ToString("yyyy-MM-dd HH:mm") ?? "—";
    }

    /// <summary>ملف العضو الكامل — <see cref="MemberRow"/> + البيانات المحسوبة.</summary>
    public sealed class MemberDetail : MemberRow
    {
        /// <summary>
        /// Deserialising a detail response fills these fields and every inherited MemberRow field
        /// from the same JSON object.
        /// </summary>
        [JsonPropertyName("birth_date")]         public DateTime? BirthDate { get; set; }
        [JsonPropertyName("starts_at")]          public DateTime? StartsAt { get; set; }
        [JsonPropertyName("notes")]              public string? Notes { get; set; }
        /// <summary>
        /// Defaults to empty lists so a response without these keys still gives lists to iterate.
        /// </summary>
        [JsonPropertyName("recent_attendance")]  public List<MemberVisit> RecentAttendance { get; set; } = new();
        [JsonPropertyName("invoices")]           public List<MemberInvoice> Invoices { get; set; } = new();
        [JsonPropertyName("created_at")]         public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("card_url")]           public string? CardUrl { get; set; }

        // ── حقول مشتقّة ──
        [JsonIgnore] public string StartsText => StartsAt?.ToString("yyyy-MM-dd") ?? "—";
    }

    /// <summary>
    /// One past entry in a member's recent attendance, nested inside MemberDetail.
    /// </summary>
    public sealed class MemberVisit
    {
        [JsonPropertyName("id")]                public long Id { get; set; }
        [JsonPropertyName("entered_at")]        public DateTime? EnteredAt { get; set; }
        [JsonPropertyName("notes")]             public string? Notes { get; set; }
        [JsonPropertyName("recorded_by_name")]  public string? RecordedByName { get; set; }
        /// <summary>
        /// Same date-time format as LastVisitText on the member row.
        /// </summary>
        [JsonIgnore] public string EnteredText => EnteredAt?.ToString("yyyy-MM-dd HH:mm") ?? "—";
    }

    public sealed class MemberInvoice
    {
        [JsonPropertyName("id")]          public long Id { get; set; }
        [JsonPropertyName("invoice_no")]  public string InvoiceNo { get; set; } = "";
        [JsonPropertyName("issued_at")]   public DateTime? IssuedAt { get; set; }
        [JsonPropertyName("status")]      public string Status { get; set; } = "";
        /// <summary>
        /// Amounts are decimal, so the parsed values keep their exact decimal digits.
        /// </summary>
        [JsonPropertyName("grand_total")] public decimal GrandTotal { get; set; }
        [JsonPropertyName("paid_amount")] public decimal PaidAmount { get; set; }

        [JsonIgnore] public string IssuedText => IssuedAt?.ToString("yyyy-MM-dd") ?? "—";
        /// <summary>
        /// Only the exact status "paid" counts; any other status reads as false regardless of
        /// PaidAmount.
        /// </summary>
        [JsonIgnore] public bool IsPaid => Status == "paid";
    }

    /// <summary>
    /// Plain non-nullable counters, so a missing key reads as 0.
    /// </summary>
    public sealed class MembersSummary
    {
        [JsonPropertyName("total")]           public int Total { get; set; }
        [JsonPropertyName("active")]          public int Active { get; set; }
        [JsonPropertyName("expired")]         public int Expired { get; set; }
        [JsonPropertyName("frozen")]          public int Frozen { get; set; }
        [JsonPropertyName("expiring_soon")]   public int ExpiringSoon { get; set; }
    }

    // ── المدرّبون (gym_trainers) ────────────────────────────────

    public sealed class TrainerRow
    {
        [JsonPropertyName("id")]                     public long Id { get; set; }
        [JsonPropertyName("name")]                   public string Name { get; set; } = "";
        [JsonPropertyName("specialty")]              public string? Specialty { get; set; }
        [JsonPropertyName("phone")]                  public string? Phone { get; set; }
        [JsonPropertyName("email")]                  public string? Email { get; set; }
        /// <summary>
        /// Integer flag: a missing key means active (1), and IsActive treats any nonzero value as
        /// true.
        /// </summary>
        [JsonPropertyName("is_active")]              public int IsActiveFlag { get; set; } = 1;
        [JsonPropertyName("groups_count")]           public int GroupsCount { get; set; }
        /// <summary>عدد الأعضاء عبر مجموعات المدرّب.</summary>
        [JsonPropertyName("members_count")]          public int MembersCount { get; set; }
        /// <summary>
        /// A percentage value. CommissionText prints it with up to two decimals and no trailing
        /// zeros, so 12.5 shows as 12.5 and 10 as 10.
        /// </summary>
        [JsonPropertyName("commission_pct")]         public decimal CommissionPct { get; set; }
        /// <summary>عمولة مستحقّة (مولَّدة − مدفوعة).</summary>
        [JsonPropertyName("commission_outstanding")] public decimal CommissionOutstanding { get; set; }

        [JsonIgnore] public bool IsActive => IsActiveFlag != 0;
        /// <summary>
        /// Same initial rule as the member row: the trimmed first character, or "?".
        /// </summary>
        [JsonIgnore] public string Initial => Name?.Trim() is { Length: > 0 } n ? n[..1] : "?";
        [JsonIgnore] public string SpecialtyOrDash => Specialty is { Length: > 0 } s ? s : "—";
        /// <summary>صحيح عندما > 0 (له مال علينا).</summary>
        [JsonIgnore] public bool HasOutstanding => CommissionOutstanding > 0;
        [JsonIgnore] public string CommissionText => $"عمولة {CommissionPct:0.##}٪";
        /// <summary>مثلاً «مستحق 170.00».</summary>
        [JsonIgnore] public string OutstandingText => $"مستحق {CommissionOutstanding:N2}";
        /// <summary>يتحكّم في ظهور زر «سداد» في الصفّ (صلاحية pay).</summary>
        [JsonIgnore] public bool CanPay { get; set; }
        /// <summary>
        /// CanPay is not read from JSON and defaults to false. The pay button stays hidden until
        /// the caller sets CanPay after loading, even when money is owed.
        /// </summary>
        [JsonIgnore] public bool ShowPay => HasOutstanding && CanPay;
    }

    // ── مجموعات الجيم (gym_groups) ──────────────────────────────

    public sealed class GroupRow
    {
        [JsonPropertyName("id")]              public long Id { get; set; }
        [JsonPropertyName("name")]            public string Name { get; set; } = "";
        [JsonPropertyName("trainer_id")]      public long? TrainerId { get; set; }
        [JsonPropertyName("trainer_name")]    public string? TrainerName { get; set; }
        [JsonPropertyName("schedule")]        public string? Schedule { get; set; }
        /// <summary>
        /// Zero or negative means no limit: CapacityText then shows ∞, FillRatio is 0 and IsFull is
        /// false.
        /// </summary>
        [JsonPropertyName("capacity")]        public int Capacity { get; set; }
        [JsonPropertyName("color_hex")]       public string? ColorHex { get; set; }
        [JsonPropertyName("is_active")]       public int IsActiveFlag { get; set; } = 1;
        /// <summary>
        /// With capacity 20, 15 enrolled gives "15 / 20" and a ratio of 0.75; 25 enrolled caps the
        /// ratio at 1 and sets IsFull.
        /// </summary>
        [JsonPropertyName("enrolled")]        public int Enrolled { get; set; }

        // ── حقول محسوبة للقوالب ──
        [JsonIgnore] public bool IsActive => IsActiveFlag != 0;
        /// <summary>
        /// An empty or null trainer name shows a fixed no-trainer label rather than a dash.
        /// </summary>
        [JsonIgnore] public string TrainerOrDash => TrainerName is { Length: > 0 } t ? t : "بدون مدرب";
        [JsonIgnore] public string ScheduleOrDash => Schedule is { Length: > 0 } s ? s : "—";
        /// <summary><c>"enrolled / capacity"</c>, أو <c>"enrolled / ∞"</c> إن كانت السعة 0.</summary>
        [JsonIgnore] public string CapacityText =>
            Capacity <= 0 ? $"{Enrolled} / ∞" : $"{Enrolled} / {Capacity}";
        /// <summary>نسبة التعبئة لشريط الأعضاء (0…1)؛ تُرجع 0 عند عدم معرفة السعة.</summary>
        [JsonIgnore] public double FillRatio =>
            Capacity <= 0 ? 0 : Math.Min(1.0, (double)Enrolled / Capacity);
        /// <summary>ممتلئة عند بلوغ السعة المحدّدة.</summary>
        [JsonIgnore] public bool IsFull => Capacity > 0 && Enrolled >= Capacity;
    }

    // ── سجل الحضور يوم فيوم (gym_attendance) ────────────────────

    /// <summary>يوم حضور كامل — التاريخ + ملخص + الصفوف.</summary>
    public sealed class AttendanceDay
    {
        /// <summary>
        /// Kept as the raw string from the response; it is not parsed into a date.
        /// </summary>
        [JsonPropertyName("date")]      public string? Date { get; set; }
        [JsonPropertyName("summary")]   public AttendanceSummary? Summary { get; set; }
        /// <summary>
        /// Defaults to an empty list when the key is missing.
        /// </summary>
        [JsonPropertyName("entries")]   public List<AttendanceRow> Entries { get; set; } = new();
    }

    public sealed class AttendanceSummary
    {
        [JsonPropertyName("total")]    public int Total { get; set; }
        [JsonPropertyName("male")]     public int Male { get; set; }
        /// <summary>
        /// Male and female are separate counts from the response; nothing here checks that they add
        /// up to Total.
        /// </summary>
        [JsonPropertyName("female")]   public int Female { get; set; }
    }

    /// <summary>صف حضور واحد.</summary>
    public sealed class AttendanceRow
    {
        [JsonPropertyName("id")]                 public long Id { get; set; }
        [JsonPropertyName("entered_at")]         public DateTime? EnteredAt { get; set; }
        [JsonPropertyName("notes")]              public string? Notes { get; set; }
        /// <summary>
        /// Non-nullable, so a missing key deserialises as 0.
        /// </summary>
        [JsonPropertyName("member_id")]          public long MemberId { get; set; }
        [JsonPropertyName("member_code")]        public string? MemberCode { get; set; }
        [JsonPropertyName("member_name")]        public string? MemberName { get; set; }
        [JsonPropertyName("gender")]             public string? Gender { get; set; }
        [JsonPropertyName("plan")]               public string? Plan { get; set; }
        [JsonPropertyName("status")]             public string? Status { get; set; }
        [JsonPropertyName("group_name")]         public string? GroupName { get; set; }
        [JsonPropertyName("recorded_by_name")]   public string? RecordedByName { get; set; }
        [JsonPropertyName("photo_url")]          public string? PhotoUrl { get; set; }

        // ── حقول مشتقّة ──
        [JsonIgnore] public bool HasPhoto => !string.IsNullOrEmpty(PhotoUrl);
        /// <summary>
        /// Shows only the 24-hour time of entry; the day itself is not included.
        /// </summary>
        [JsonIgnore] public string TimeText => EnteredAt?.ToString("HH:mm") ?? "—";
        /// <summary>
        /// Plan may be null here, unlike MemberRow.Plan, and is passed to GymLabels.Plan unchanged.
        /// </summary>
        [JsonIgnore] public string PlanLabel => GymLabels.Plan(Plan);
        [JsonIgnore] public string GroupOrDash => GroupName is { Length: > 0 } g ? g : "—";
        /// <summary>
        /// Same rule as MemberRow.Initial: the trimmed first character, or "?" when the name is
        /// missing or blank.
        /// </summary>
        [JsonIgnore] public string Initial => MemberName?.Trim() is { Length: > 0 } n ? n[..1] : "?";
    }
}
