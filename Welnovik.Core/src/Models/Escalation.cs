/*
 * Describes the response of the escalation-task listing: EscalationTasksData wraps optional stats,
 * the task list and per-staff rows. EscalationTask adds read-only display properties computed from
 * status, channel, customer reference and daily sequence. These properties have no JsonIgnore, so
 * serializing a task writes them too. Deserialization skips them because they have no setters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models
{
    /// <summary>مهمة تحويل بشري من /gym/escalation-tasks.</summary>
    public sealed class EscalationTask
    {
        [JsonPropertyName("id")]              public long Id { get; set; }
        [JsonPropertyName("task_type")]       public string? TaskType { get; set; }
        /// <summary>open · in_progress · done · cancelled.</summary>
        [JsonPropertyName("status")]          public string Status { get; set; } = "open";
        [JsonPropertyName("customer_name")]   public string? CustomerName { get; set; }
        [JsonPropertyName("customer_ref")]    public string? CustomerRef { get; set; }
        /// <summary>whatsapp · facebook.</summary>
        [JsonPropertyName("channel")]         public string? Channel { get; set; }
        [JsonPropertyName("trigger_message")] public string? TriggerMessage { get; set; }
        [JsonPropertyName("staff_name")]      public string? StaffName { get; set; }
        /// <summary>الجهاز (حساب فيسبوك/واتساب) الذي ورد منه الطلب.</summary>
        [JsonPropertyName("account_name")]    public string? AccountName { get; set; }
        [JsonPropertyName("daily_seq")]       public int? DailySeq { get; set; }
        /// <summary>
        /// Kept as the raw string from the response; no date parsing happens here.
        /// </summary>
        [JsonPropertyName("created_at")]      public string? CreatedAt { get; set; }

        // ── محسوبات للعرض ──
        public bool IsWhatsapp => Channel == "whatsapp";
        public bool IsOpen => Status == "open";
        /// <summary>
        /// True for cancelled and for any unrecognised status, as well as for open and in_progress.
        /// </summary>
        public bool NotDone => Status != "done";
        /// <summary>
        /// Any channel other than facebook, including null, gets the phone icon.
        /// </summary>
        public string ChannelIcon => Channel == "facebook" ? "📘" : "📱";

        /// <summary>
        /// Comparisons are exact and case-sensitive; an unrecognised status is shown as its raw
        /// value.
        /// </summary>
        public string StatusArabic => Status switch
        {
            "open"        => "🔴 مفتوحة",
            "in_progress" => "🔵 قيد التنفيذ",
            "done"        => "🟢 تمّت",
            "cancelled"   => "⚪ ملغاة",
            _             => Status,
        };

        /// <summary>الأرقام فقط من المرجع.</summary>
        public string Digits => new(
            (CustomerRef ?? "").Where(char.IsDigit).ToArray());

        /// <summary>للواتساب: الرقم مسبوقاً بـ"+".</summary>
        public string PhoneDisplay =>
            IsWhatsapp && Digits.Length > 0 ? "+" + Digits : "";

        /// <summary>
        /// With DailySeq 7 and a blank name, the result is the sequence prefix followed by
        /// CustomerRef. If CustomerRef is also null, the fixed fallback label is used instead.
        /// </summary>
        public string Title =>
            (DailySeq.HasValue ? $"عميل #{DailySeq} · " : "")
            + (!string.IsNullOrWhiteSpace(CustomerName) ? CustomerName : (CustomerRef ?? "عميل"));
    }

    public sealed class EscalationStats
    {
        /// <summary>
        /// Each count is nullable, so a missing key stays null rather than reading as zero.
        /// </summary>
        [JsonPropertyName("open_count")]        public int? OpenCount { get; set; }
        [JsonPropertyName("in_progress_count")] public int? InProgressCount { get; set; }
        [JsonPropertyName("done_count")]        public int? DoneCount { get; set; }
        [JsonPropertyName("done_today")]        public int? DoneToday { get; set; }
        [JsonPropertyName("customers_today")]   public int? CustomersToday { get; set; }
    }

    public sealed class EscalationStaffRow
    {
        [JsonPropertyName("staff_id")]   public long StaffId { get; set; }
        [JsonPropertyName("staff_name")] public string? StaffName { get; set; }
    }

    public sealed class EscalationTasksData
    {
        [JsonPropertyName("stats")]    public EscalationStats? Stats { get; set; }
        /// <summary>
        /// Defaults to an empty list so a response that omits the key still yields a list to
        /// iterate.
        /// </summary>
        [JsonPropertyName("tasks")]    public List<EscalationTask> Tasks { get; set; } = new();
        [JsonPropertyName("by_staff")] public List<EscalationStaffRow> ByStaff { get; set; } = new();
    }
}
