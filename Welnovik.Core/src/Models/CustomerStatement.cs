/*
 * Models a customer account statement from the API: opening and closing balances, debit and credit
 * totals, and entry lines that each carry the running balance after that entry.
 */
using System.Collections.Generic;

namespace Welnovik.Core.Models;

using System;
using System.Text.Json.Serialization;

public sealed class CustomerStatement
{
    [JsonPropertyName("opening_balance")] public decimal OpeningBalance { get; set; }
    [JsonPropertyName("closing_balance")] public decimal ClosingBalance { get; set; }
    [JsonPropertyName("total_debit")] public decimal TotalDebit { get; set; }
    [JsonPropertyName("total_credit")] public decimal TotalCredit { get; set; }
    [JsonPropertyName("entries")] public List<StatementEntry> Entries { get; set; } = new();

    /// <summary>
    /// Shows the closing balance as its absolute value with two decimals and culture-dependent
    /// separators, then adds a suffix chosen by sign: the first label when positive, the second
    /// when negative, none when zero. For example, -1500 gives "1,500.00 (له)". JsonIgnore keeps
    /// this display text out of serialization.
    /// </summary>
    [JsonIgnore]
    public string ClosingText =>
        Math.Abs(ClosingBalance).ToString("N2") + (ClosingBalance > 0 ? " (عليه)" : ClosingBalance < 0 ? " (له)" : "");
}

public sealed class StatementEntry
{
    [JsonPropertyName("entry_at")] public DateTime? EntryAt { get; set; }
    [JsonPropertyName("kind")] public string? Kind { get; set; }
    [JsonPropertyName("ref")] public string? Ref { get; set; }
    [JsonPropertyName("description")] public string? Description { get; set; }
    [JsonPropertyName("debit")] public decimal Debit { get; set; }
    [JsonPropertyName("credit")] public decimal Credit { get; set; }
    [JsonPropertyName("balance_after")] public decimal BalanceAfter { get; set; }

    /// <summary>
    /// Shows the entry date as year-month-day, or a dash when the API sent no date.
    /// </summary>
    [JsonIgnore] public string DateText => EntryAt?.ToString("yyyy-MM-dd") ?? "—";
}
