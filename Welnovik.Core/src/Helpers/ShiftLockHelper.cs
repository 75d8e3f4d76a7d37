using System;

namespace Welnovik.Core.Helpers;

/// <summary>
/// سماحية الحركة النقدية (بيع/مرتجع/تحصيل عميل/دفع لمورد) عند تفعيل درج النقدية:
/// الحركة النقدية تحتاج جلسة درج مفتوحة، مع إظهار رسالة تساوي <see cref="NoOpenShiftForCash"/>.
///
/// الحركة النقدية العامة تحتاج جلسة مفتوحة <b>فقط</b> عند كون المستخدم ممن
/// <c>HoldsDrawer()</c> (صلاحية <c>pos.sell</c>).
/// </summary>
public static class ShiftLockHelper
{
    /// <summary>
    /// The three messages carry the same text, so editing one without the others makes the prompts
    /// diverge.
    /// </summary>
    public const string NoOpenShiftForCash = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";
    public const string NoOpenShiftForSale = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";
    public const string NoOpenShiftForRefund = "يجب فتح شيفت (جلسة درج) أولاً قبل أي حركة نقدية · اذهب لشاشة الدرج واضغط \"فتح شيفت\"";

    /// <summary>
    /// Amounts up to 0.004, which round to zero cents, do not require an open session.
    /// </summary>
    private const decimal CashEpsilon = 0.004m;

    /// <summary>الطريقة نقدية فعلياً (<c>"cash"</c>) — كل طريقة دفع أخرى سماحيتها مستقلة عن الدرج.</summary>
    public static bool IsCash(string? method) =>
        string.Equals(method?.Trim(), "cash", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// الصلاحية المسؤولة عن حبس الدرج (<c>pos.sell</c>). لو لم يملكها المستخدم،
    /// لا حاجة لجلسة درج.
    /// </summary>
    public static bool HoldsDrawer(Models.User? user) => user?.Can("pos.sell") ?? false;

    /// <summary>النقد المحتفظ به في الدرج من بيعة — <c>round(paid-change,2)</c> مقيداً بحد أدنى صفر.</summary>
    public static decimal SaleCashKept(decimal cashTendered, decimal change) =>
        Math.Max(0m, Math.Round(cashTendered - change, 2));

    /// <summary>
    /// سماحية أي حركة نقدية: مسموحة إن كان الدرج معطلاً، أو المستخدم لا يحمل الدرج،
    /// أو المبلغ صفري تقريباً، أو توجد جلسة مفتوحة.
    /// </summary>
    public static bool CashMovementCanProceed(bool drawerEnabled, decimal cashAmount, bool hasOpenSession, bool holdsDrawer = true) =>
        !drawerEnabled || !holdsDrawer || cashAmount <= CashEpsilon || hasOpenSession;

    /// <summary>
    /// البيع مسموح إن كان الدرج معطلاً أو توجد جلسة مفتوحة، بغض النظر عن طريقة الدفع.
    /// </summary>
    public static bool SaleCanProceed(bool drawerEnabled, bool hasOpenSession) =>
        !drawerEnabled || hasOpenSession;

    /// <summary>
    /// القيد ينطبق فقط على الدفع النقدي (<see cref="IsCash(string?)"/>)؛ أي طريقة دفع
    /// أخرى (شيك/بطاقة/تحويل/محفظة) لا تتطلب جلسة.
    /// </summary>
    public static bool SaleCanProceed(bool drawerEnabled, string? paymentMethod, bool hasOpenSession) =>
        !drawerEnabled || !IsCash(paymentMethod) || hasOpenSession;

    /// <summary>
    /// نفس القاعدة — رد نقدي على مرتجع.
    /// </summary>
    public static bool RefundCanProceed(bool drawerEnabled, string? refundMethod, bool hasOpenSession) =>
        !drawerEnabled || !IsCash(refundMethod) || hasOpenSession;

    /// <summary>نفس القاعدة — تحصيل عميل بطريقة دفع نقدية.</summary>
    public static bool CollectionCanProceed(bool drawerEnabled, string? method, bool hasOpenSession) =>
        !drawerEnabled || !IsCash(method) || hasOpenSession;

    /// <summary>نفس القاعدة — دفع لمورد بطريقة دفع نقدية.</summary>
    public static bool SupplierPaymentCanProceed(bool drawerEnabled, string? method, bool hasOpenSession) =>
        !drawerEnabled || !IsCash(method) || hasOpenSession;
}
