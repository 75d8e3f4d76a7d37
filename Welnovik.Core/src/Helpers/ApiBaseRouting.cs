using System;

namespace Welnovik.Core.Helpers;

/// <summary>
/// تطبيع base URL لكل سطح التطبيق (الدخول + ماسح QR + المزامنة).
///
/// السيرفر متعدد المستأجرين: كل شركة على
/// <c>https://{slug}.welnovik.com</c> وكل واجهة API تحته تحت المسار <c>/api</c>
/// (مثال: <c>https://acme.welnovik.com/api/auth/login</c>).
/// هذا الملف نقي بدون IO.
/// </summary>
public static class ApiBaseRouting
{
    /// <summary>نطاق المستأجرين في بيئة الإنتاج.</summary>
    public const string TenantDomain = "welnovik.com";

    /// <summary>
    /// يحوّل قيمة إدخال (رابط كامل أو slug وحده) إلى base مُطبَّع بنهاية <c>/api</c>.
    /// يعيد <c>null</c> عند رفض الإدخال (رابط كامل بغير http/https، أو slug لا
    /// يطابق قاعدة <see cref="IsValidSlug"/>).
    /// </summary>
    public static string? ForTenantInput(string? input)
    {
        // Null and whitespace-only input both collapse to empty here and are rejected just below.
        string d = (input ?? "").Trim();
        if (d.Length == 0)
            return null;
        // Any "://" means a full address; everything else goes down the slug path.
        if (d.Contains("://", StringComparison.Ordinal))
        {
            if (!Uri.TryCreate(d, UriKind.Absolute, out var u))
                return null;
            // Other schemes such as ftp or file parse as absolute URIs, so they have to be
            // rejected explicitly.
            if (u.Scheme is not "http" and not "https")
                return null;
            // كل رابط base مقبول:
            //   http?://{host[:port]}[/api]
            // يُطبَّع دائماً إلى نهاية "/api" (مثال: http://10.0.2.2:5100 →
            // http://10.0.2.2:5100/api؛ http://10.0.2.2:5100/api يبقى كما هو).
            string s = u.AbsoluteUri.TrimEnd('/');
            // The check ignores case, so "/API" is kept as typed and not doubled to "/API/api".
            if (!s.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
                s += "/api";
            return s;
        }
        // Lowercased before the suffix check and validation, so "ACME" becomes the slug "acme".
        d = d.ToLowerInvariant();
        // Example: "acme.welnovik.com" loses 12 characters (the domain plus its dot) and leaves
        // "acme".
        if (d.EndsWith("." + TenantDomain, StringComparison.Ordinal))
            // المستخدم ربما كتب النطاق كاملاً (acme.welnovik.com) بدلاً من slug وحده؛
            // نوحّده قبل التحقق حتى لا نرفض هذا الإدخال بشكل غير مستحق.
            d = d[..(d.Length - (TenantDomain.Length + 1))];
        // A dotted host that is not under the tenant domain, such as "acme.example.com", fails
        // here because '.' is not a slug character.
        if (!IsValidSlug(d))
            return null;
        return $"https://{d}.{TenantDomain}/api";
    }

    /// <summary>2–40 حرف، a-z0-9 أو شرطة داخلية، لا تبدأ/تنتهي بشرطة.</summary>
    public static bool IsValidSlug(string? slug)
    {
        // A single character is rejected, and so is anything over 40 characters.
        if (string.IsNullOrEmpty(slug) || slug.Length < 2 || slug.Length > 40)
            return false;
        if (slug[0] == '-' || slug[^1] == '-')
            return false;
        foreach (char c in slug)
        {
            // Only lowercase ASCII letters pass; uppercase is rejected here even though
            // ForTenantInput lowercases before calling.
            bool ok = c is >= 'a' and <= 'z' or >= '0' and <= '9' or '-';
            if (!ok) return false;
        }
        return true;
    }

    /// <summary>
    /// عند تحويل الجلسة لمسار مستأجر مختلف، يعيد تركيب رابط الطلب على base
    /// الحالي بدلاً من base البدء. الطلبات خارج base البدء تبقى كما هي.
    /// </summary>
    public static Uri Rebase(Uri startupBase, Uri currentBase, Uri request)
    {
        // Both bases get a trailing slash so the prefix match below cannot cut through a segment,
        // and so the relative combine keeps the last segment.
        Uri sb = WithSlash(startupBase);
        Uri cb = WithSlash(currentBase);
        // If the base has not changed, the request is returned untouched, even when it is
        // relative.
        if (sb == cb)
            return request;
        if (!request.IsAbsoluteUri)
            return request;
        string req = request.AbsoluteUri;
        string oldP = sb.AbsoluteUri;
        if (!req.StartsWith(oldP, StringComparison.OrdinalIgnoreCase))
        {
            // A request that is exactly the old base without its slash maps to the new base, also
            // without a slash.
            if (string.Equals(req, oldP.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                return new Uri(cb.AbsoluteUri.TrimEnd('/'));
            return request;
        }
        // Example: old base ".../api/" and request ".../api/sync/pull" give the remainder
        // "sync/pull", which is appended to the new base.
        string after = req[oldP.Length..];
        return new Uri(cb, after);
    }

    private static Uri WithSlash(Uri u)
    {
        string s = u.AbsoluteUri;
        return s.EndsWith('/') ? u : new Uri(s + "/");
    }
}
