namespace Welnovik.Core.Helpers;

/// <summary>
/// صلاحيات حالة الاشتراك:
/// check_in يتطلب active؛ renew من active أو expired فقط (لا frozen — يجب unfreeze أولاً)؛
/// freeze من active فقط؛ unfreeze من frozen؛ delete يتطلب فقط كون العضو نشطاً أصلاً.
/// هذه الفئة تمنع إظهار إجراء قد يفشل في الخادم (لا تمنع الخادم نفسه).
/// </summary>
public static class MembersLifecycle
{
    public const string Active = "active";
    public const string Expired = "expired";
    public const string Frozen = "frozen";

    /// <summary>تسجيل دخول مسموح فقط من active.</summary>
    public static bool CanCheckIn(string status, bool isActive) =>
        isActive && status == Active;

    /// <summary>تجديد من active أو expired فقط.</summary>
    public static bool CanRenew(string status, bool isActive) =>
        isActive && (status == Active || status == Expired);

    /// <summary>تجميد من active فقط.</summary>
    public static bool CanFreeze(string status, bool isActive) =>
        isActive && status == Active;

    /// <summary>فك التجميد من frozen فقط.</summary>
    public static bool CanUnfreeze(string status, bool isActive) =>
        isActive && status == Frozen;

    /// <summary>حذف/تعطيل مسموح لأي عضو نشط.</summary>
    public static bool CanDeactivate(bool isActive) => isActive;

    /// <summary>إعادة تفعيل فقط من عضو مُعطَّل (isActive=false).</summary>
    public static bool CanReactivate(bool isActive) => !isActive;

    /// <summary>رسالة سبب عدم السماح بتسجيل الدخول، أو <c>null</c> إن كان مسموحاً.</summary>
    public static string? CheckInBlockReason(string status, bool isActive)
    {
        // The order matters: a deactivated member gets this reason whatever the subscription
        // status is.
        if (!isActive) return "العضو غير مفعّل";
        if (status == Frozen) return "الاشتراك مجمّد — فك التجميد أولاً";
        if (status == Expired) return "الاشتراك منتهي — يحتاج تجديد";
        // active مسموح — أي حالة أخرى تظهر كتحذير عام
        if (status != Active) return "الاشتراك غير نشط";
        return null;
    }

    /// <summary>
    /// حصص متبقية (sessions_remaining) → null في إجمالي الحصص تعني اشتراك وقتي/لا حصص.
    /// 0 يمنع الدخول.
    /// </summary>
    public static string? SessionBlockReason(int? sessionsTotal, int? sessionsRemaining)
    {
        // A null total means a time-based plan, so sessions never block entry.
        if (sessionsTotal is null) return null;
        // A null remaining count with a non-null total counts as zero and blocks entry.
        if ((sessionsRemaining ?? 0) > 0) return null;
        return "انتهت حصص الاشتراك — جدّد الباقة قبل الدخول";
    }

    /// <summary>المجمّد أو بلا أيام: info؛ DaysLeft: ≤7 خطر، ≤14 تحذير، وإلا نجاح.</summary>
    public static string DaysLeftTone(int? daysLeft, string status)
    {
        if (status == Frozen) return "info";
        if (daysLeft is null) return "info";
        // Zero and negative days also fall in danger.
        if (daysLeft <= 7) return "danger";
        if (daysLeft <= 14) return "warning";
        return "success";
    }
}
