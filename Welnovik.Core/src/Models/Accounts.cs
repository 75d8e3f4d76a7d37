using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>ميزان المراجعة لفترة — /accounts/trial-balance.</summary>
public sealed class TrialBalanceReport
{
    [JsonPropertyName("accounts")] public List<TrialBalanceRow> Accounts { get; set; } = new();
    [JsonPropertyName("total_debit")] public decimal TotalDebit { get; set; }
    [JsonPropertyName("total_credit")] public decimal TotalCredit { get; set; }

    /// <summary>
    /// The same 0.01 tolerance as JournalRepository: a larger gap between the totals is "danger".
    /// </summary>
    [JsonIgnore] public string VerdictTone =>
        Math.Abs(TotalDebit - TotalCredit) > 0.01m ? "danger" : "success";
    [JsonIgnore] public string VerdictText => Math.Abs(TotalDebit - TotalCredit) <= 0.01m
        ? "متوازن"
        : $"غير متوازن — فرق {Math.Abs(TotalDebit - TotalCredit):N2}";
}

public sealed class TrialBalanceRow
{
    [JsonPropertyName("code")] public string Code { get; set; } = "";
    [JsonPropertyName("name_ar")] public string NameAr { get; set; } = "";
    [JsonPropertyName("period_debit")] public decimal PeriodDebit { get; set; }
    [JsonPropertyName("balance")] public decimal Balance { get; set; }

    /// <summary>
    /// A positive balance is a debit and a negative one a credit, shown as its absolute value.
    /// </summary>
    [JsonIgnore] public string BalanceText =>
        Balance > 0 ? $"مدين {Balance:N2}"
        : Balance < 0 ? $"دائن {Math.Abs(Balance):N2}"
        : $"{0m:N2}";
}

/// <summary>صف قيد يومية في قائمة /accounts/journal.</summary>
public sealed class JournalEntryRow
{
    [JsonPropertyName("entry_no")] public string EntryNo { get; set; } = "";
    [JsonPropertyName("entry_date")] public DateTime? EntryDate { get; set; }
    [JsonPropertyName("description")] public string? Description { get; set; }
    [JsonPropertyName("total_debit")] public decimal TotalDebit { get; set; }
    [JsonPropertyName("status")] public string Status { get; set; } = "";

    [JsonIgnore] public string DateText => EntryDate?.ToString("yyyy-MM-dd") ?? "—";
    /// <summary>Only a posted entry gets the success tone; every other status is "warn".</summary>
    [JsonIgnore] public string StatusTone => Status == "posted" ? "success" : "warn";
    /// <summary>Unknown statuses fall through as raw text.</summary>
    [JsonIgnore] public string StatusDisplay => Status switch
    {
        "posted" => "مرحّل",
        "draft" => "مسودة",
        "void" => "ملغى",
        _ => Status
    };
}
