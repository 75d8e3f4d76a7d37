using System.Globalization;
using System.Text;

namespace Welnovik.Core.Helpers;

/// <summary>
/// تحليل نصّ مبلغ مكتوب بأرقام عربية أو فارسية أو لاتينية، مع الفاصلة العشرية
/// العربية (٫) وفواصل الآلاف والمسافات.
/// </summary>
public static class NumberInput
{
    /// <summary>يعيد <c>false</c> عند نصّ غير رقمي؛ يقبل فواصل الألف والنقطة العشرية بالنسق اللاتيني أو العربي.</summary>
    public static bool TryParseDecimal(string? text, out decimal value)
    {
        value = 0m;
        if (string.IsNullOrWhiteSpace(text))
            return false;
        // نحوّل الأرقام العربية/الفارسية إلى أرقام لاتينية ونحذف المسافات وفاصل الآلاف العربي
        var sb = new StringBuilder(text.Length);
        string trimmed = text.Trim();
        for (int i = 0; i < trimmed.Length; i++)
        {
            char c = trimmed[i];
            // Arabic-Indic digits map by their offset from Arabic zero, and Persian digits below
            // do the same from Persian zero.
            if (c >= '٠' && c <= '٩')
                sb.Append((char)('0' + (c - '٠')));
            else if (c >= '۰' && c <= '۹')
                sb.Append((char)('0' + (c - '۰')));
            else if (c == '٫')
                sb.Append('.');
            else if (c == ' ' || c == '\u00A0' || c == '٬' || c == '\u202F')
                continue;
            else
                sb.Append(c);
        }
        string normalized = sb.ToString();
        // فاصلة واحدة بلا نقطة ولا يتبعها ثلاثة أرقام تماماً تُعامل كفاصلة عشرية
        int comma = normalized.IndexOf(',');
        // Example: "12,5" becomes 12.5, while "1,234" stays a thousands separator and parses as
        // 1234. Repeated commas are also left as separators.
        if (comma >= 0 && normalized.IndexOf('.') < 0 && comma == normalized.LastIndexOf(',') && normalized.Length - comma - 1 != 3)
            normalized = normalized.Replace(',', '.');
        // NumberStyles.Number allows a leading sign, thousands separators and a decimal point, but
        // not exponents or currency symbols.
        return decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>عرض مبلغ بحد أقصى منزلتين عشريتين.</summary>
    public static string Format(decimal value) => value.ToString("0.##", CultureInfo.InvariantCulture);
}
