using Welnovik.Core.Models;

namespace Welnovik.Core.Helpers;

/// <summary>
/// صلاحيات جزئية فوق <c>User.Can()</c> التي ليست عملية CRUD واحدة بسيطة — منطقها
/// في دالة مستقلة لتسهيل الاختبارات وتمييزها عن فحوصات Can() العامة.
/// </summary>
public static class PermissionRules
{
    /// <summary>
    /// دفع عمولات المدربين — الحركة المحاسبية نفسها مسؤولية الخادم، الواجهة لا
    /// تكرر منطقها. مرتبط بصلاحية <c>PayCommissions</c> فقط.
    /// </summary>
    public const string PayCommissions = "accounts.write";

    /// <summary>
    /// A null user is always denied.
    /// </summary>
    public static bool CanPayCommissions(User? user) => user?.Can(PayCommissions) ?? false;
}
