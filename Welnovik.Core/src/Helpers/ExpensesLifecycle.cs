using System.Collections.Generic;
using System.Linq;

namespace Welnovik.Core.Helpers;

/// <summary>
/// يحسب ماذا تفعل الواجهة للمصروف الحالي: إظهار زر "إلغاء المصروف" (مصروف منشور
/// + شيك لم يُصرف بعد) ومعنى حقل رقم الشيك عند اختيار طريقة الدفع (إجباري عند
/// الشيك فقط).
/// </summary>
public static class ExpensesLifecycle
{
    /// <summary>طرق الدفع الخمس المقبولة.</summary>
    public static readonly IReadOnlyList<string> ValidMethods =
        new[] { MethodCash, MethodCard, MethodBankTransfer, MethodWallet, MethodCheque };

    /// <summary>
    /// These strings must match the method values stored and sent over the wire.
    /// </summary>
    public const string MethodCash = "cash";
    public const string MethodCard = "card";
    public const string MethodBankTransfer = "bank_transfer";
    public const string MethodWallet = "wallet";
    public const string MethodCheque = "cheque";

    /// <summary>
    /// هل الطريقة واحدة من <see cref="ValidMethods"/>.
    /// </summary>
    public static bool IsValidMethod(string method) => ValidMethods.Contains(method);

    /// <summary>
    /// حقل رقم الشيك إجباري فقط عندما تكون الطريقة = "شيك".
    /// </summary>
    public static bool RequiresCheckNumber(string method) => method == MethodCheque;

    /// <summary>
    /// المبلغ يجب أن يكون موجباً (>0).
    /// </summary>
    public static bool IsValidAmount(decimal amount) => amount > 0m;

    /// <summary>إلغاء المصروف مسموح لمصروف مرحّل بلا شيك أو بشيك معلّق.</summary>
    public static bool CanVoid(string status, string checkStatus) =>
        status == "posted"
        && (checkStatus == null || checkStatus == "pending");

    /// <summary>تسمية عربية لحالة المصروف.</summary>
    public static string StatusLabel(string status) => status switch
    {
        "posted" => "مرحّل",
        "void" => "ملغى",
        _ => status,
    };

    /// <summary>تسمية عربية لطريقة الدفع.</summary>
    public static string MethodLabel(string method) => method switch
    {
        MethodCash => "نقدي",
        MethodCard => "بطاقة",
        MethodBankTransfer => "تحويل بنكي",
        MethodWallet => "محفظة",
        MethodCheque => "شيك",
        _ => method,
    };
}
