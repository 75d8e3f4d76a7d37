using System.Collections.Generic;

namespace Welnovik.Core.Helpers;

/// <summary>
/// دورة حالة الشيك — هذا الملف يمثّل فقط خطوات الانتقال المسموحة لإظهار/إخفاء
/// الأزرار في الواجهة.
/// اتجاه الشيك (<c>direction</c> = in/out) يحدد أي زر قابل للظهور عند كل حالة:
/// شيكات واردة (عملاء) تُودَع/تُظهَّر/ترتد/تُلغى، والمودَع منها يُصرف أو يرتد أو يُلغى،
/// شيكات صادرة (موردون) تُصرف أو ترتد/تُلغى بدون إيداع/تظهير.
/// </summary>
public static class ChecksLifecycle
{
    /// <summary>
    /// These strings are the action keys the UI checks for; the sets below are built from them.
    /// </summary>
    public const string ActionDeposit = "deposit";
    public const string ActionEndorse = "endorse";
    public const string ActionClear = "clear";
    public const string ActionBounce = "bounce";
    public const string ActionCancel = "cancel";

    /// <summary>الأزرار المسموح ظهورها لشيك بهذا الاتجاه/الحالة.</summary>
    public static IReadOnlySet<string> AllowedActions(string direction, string status)
    {
        // Matching is exact and case-sensitive. Any direction or status that is not listed,
        // including unknown values, allows no actions.
        return (direction, status) switch
        {
            ("in", "pending") => new HashSet<string> { ActionDeposit, ActionEndorse, ActionBounce, ActionCancel },
            ("in", "deposited") => new HashSet<string> { ActionClear, ActionBounce, ActionCancel },
            ("out", "pending") => new HashSet<string> { ActionClear, ActionBounce, ActionCancel },
            _ => new HashSet<string>() /* endorsed/cleared/bounced/cancelled: نهائية */,
        };
    }

    /// <summary>
    /// Each Can* method builds a new set on every call; none of them cache.
    /// </summary>
    public static bool CanDeposit(string direction, string status) =>
        AllowedActions(direction, status).Contains(ActionDeposit);

    public static bool CanEndorse(string direction, string status) =>
        AllowedActions(direction, status).Contains(ActionEndorse);

    public static bool CanClear(string direction, string status) =>
        AllowedActions(direction, status).Contains(ActionClear);

    public static bool CanBounce(string direction, string status) =>
        AllowedActions(direction, status).Contains(ActionBounce);

    public static bool CanCancel(string direction, string status) =>
        AllowedActions(direction, status).Contains(ActionCancel);

    /// <summary>تسمية عربية للحالة.</summary>
    public static string StatusLabel(string status) => status switch
    {
        "pending" => "معلّق",
        "deposited" => "مودَع",
        "endorsed" => "مظهَّر",
        "cleared" => "مصروف",
        "bounced" => "مرتد",
        "cancelled" => "ملغى",
        _ => status,
    };

    /// <summary>تسمية عربية لاتجاه الشيك.</summary>
    public static string DirectionLabel(string direction) => direction switch
    {
        "in" => "وارد (من عميل)",
        "out" => "صادر (لمورد)",
        _ => direction,
    };
}
