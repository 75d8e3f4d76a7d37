/*
 * Keeps the user's language, country and business type and saves each change to device
 * preferences. It raises PropertyChanged for the changed value and for every value derived from
 * it, so bindings refresh. Currency and VAT rate follow the country, right-to-left layout follows
 * Arabic, and T picks the string table for the current language.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Storage;

namespace Welnovik.App.Services;

/// <summary>
/// LocalizationManager — drives ar/en flow direction, country (currency, VAT),
/// business type and the string table; persists each choice in preferences.
/// </summary>
public sealed class LocalizationManager : INotifyPropertyChanged
{
    public const string LangKey = "zw_lang";
    public const string CountryKey = "zw_country";
    public const string BusinessTypeKey = "zw_business_type";

    public static readonly IReadOnlySet<string> KnownBusinessTypes =
        new HashSet<string> { "retail", "gym", "club", "daycare", "education" };

    public LocalizationManager()
    {
        // Assigned straight to the properties without the Set methods, so no notifications fire
        // during construction; the defaults apply on first run.
        Language = Preferences.Default.Get(LangKey, "ar");
        Country = Preferences.Default.Get(CountryKey, "EG");
        BusinessType = Preferences.Default.Get(BusinessTypeKey, "retail");
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Language { get; private set; } = "ar";
    public string Country { get; private set; } = "EG";
    public string BusinessType { get; private set; } = "retail";
    public bool IsRtl => Language == "ar";
    public FlowDirection FlowDirection => IsRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

    public void SetLanguage(string lang)
    {
        // Only ar and en are accepted, and a repeat of the current language writes nothing and
        // raises nothing.
        if (lang is not ("ar" or "en") || lang == Language) return;
        Language = lang;
        Preferences.Default.Set(LangKey, lang);
        Notify(nameof(Language));
        Notify(nameof(IsRtl));
        Notify(nameof(FlowDirection));
    }

    public void SetCountry(string code)
    {
        if (code is not ("EG" or "SA" or "AE")) return;
        Country = code;
        Preferences.Default.Set(CountryKey, code);
        // There is no equality check here, so setting the current country again still writes and
        // notifies. Currency and VatRate are raised too because both derive from Country.
        Notify(nameof(Country));
        Notify(nameof(Currency));
        Notify(nameof(VatRate));
    }

    public void SetBusinessType(string type)
    {
        if (!KnownBusinessTypes.Contains(type)) return;
        BusinessType = type;
        Preferences.Default.Set(BusinessTypeKey, type);
        Notify(nameof(BusinessType));
    }

    /// <summary>Aligns the local business type to the server's value; a missing or
    /// unchanged value is ignored so no redundant write happens.</summary>
    public void AdoptFromServer(string? serverBusinessType)
    {
        if (string.IsNullOrEmpty(serverBusinessType) || serverBusinessType == BusinessType) return;
        SetBusinessType(serverBusinessType);
    }

    /// <summary>
    /// Anything other than SA or AE maps to EGP, including a stored code outside the three.
    /// </summary>
    public string Currency => Country switch { "SA" => "SAR", "AE" => "AED", _ => "EGP" };

    /// <summary>
    /// A percentage number, such as 15 for SA, not a fraction like 0.15.
    /// </summary>
    public decimal VatRate => Country switch { "SA" => 15m, "AE" => 5m, _ => 14m };

    /// <summary>
    /// A key missing from the chosen table comes back unchanged, so T("save") with no entry shows
    /// save.
    /// </summary>
    public string T(string key) => (Language == "ar" ? Strings.Ar : Strings.En)
        .TryGetValue(key, out var value) ? value : key;

    private void Notify(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
