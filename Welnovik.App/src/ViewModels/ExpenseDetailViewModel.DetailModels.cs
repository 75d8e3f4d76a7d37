/*
 * Typed shapes for one expense's detail as read from JSON through snake_case property names, with
 * an optional check and a list of journal entries nested inside. The computed, unserialized
 * properties turn raw status and method codes into labels through the lifecycle helpers and give
 * display strings and flags for binding.
 */
using System.Text.Json.Serialization;
using Welnovik.Core.Helpers;

namespace Welnovik.App.ViewModels;

public sealed class ExpenseDetail
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("expense_no")] public string ExpenseNo { get; set; } = "";
    [JsonPropertyName("expense_date")] public DateTime ExpenseDate { get; set; }
    [JsonPropertyName("amount")] public decimal Amount { get; set; }
    /// <summary>
    /// Defaults to "cash" when the JSON has no method field.
    /// </summary>
    [JsonPropertyName("method")] public string Method { get; set; } = "cash";
    /// <summary>
    /// Defaults to "posted" when the JSON has no status field.
    /// </summary>
    [JsonPropertyName("status")] public string Status { get; set; } = "posted";
    [JsonPropertyName("beneficiary")] public string? Beneficiary { get; set; }
    [JsonPropertyName("notes")] public string? Notes { get; set; }
    [JsonPropertyName("category_code")] public string? CategoryCode { get; set; }
    [JsonPropertyName("category_name")] public string? CategoryName { get; set; }
    [JsonPropertyName("branch_name")] public string? BranchName { get; set; }
    [JsonPropertyName("check_id")] public long? CheckId { get; set; }
    [JsonPropertyName("drawer_session_id")] public long? DrawerSessionId { get; set; }
    [JsonPropertyName("created_by_name")] public string? CreatedByName { get; set; }
    [JsonPropertyName("voided_by_name")] public string? VoidedByName { get; set; }
    [JsonPropertyName("void_reason")] public string? VoidReason { get; set; }
    [JsonPropertyName("check")] public ExpenseCheckInfo? Check { get; set; }

    [JsonPropertyName("journal_entries")]
    public List<ExpenseJournalEntry> JournalEntries { get; set; } = [];

    public string StatusLabel => ExpensesLifecycle.StatusLabel(Status);
    public string MethodLabel => ExpensesLifecycle.MethodLabel(Method);
    /// <summary>
    /// Exact, case-sensitive match against "void"; any other status string counts as not void.
    /// </summary>
    public bool IsVoid => Status == "void";
    /// <summary>
    /// Drops the time of day and always gives a four-digit year, then two-digit month and day,
    /// joined by dashes.
    /// </summary>
    public string DateLabel => ExpenseDate.ToString("yyyy-MM-dd");
    /// <summary>
    /// Name "Rent" with code "R1" gives "Rent (R1)"; with both missing the result is " ()".
    /// </summary>
    public string CategoryDisplay => $"{CategoryName} ({CategoryCode})";
    /// <summary>
    /// The pattern is false for a null session id as well as for zero or negative ids.
    /// </summary>
    public bool FromDrawer => DrawerSessionId is > 0;
}

public sealed class ExpenseJournalEntry
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("entry_no")] public string EntryNo { get; set; } = "";
    [JsonPropertyName("entry_date")] public DateTime EntryDate { get; set; }
    [JsonPropertyName("description")] public string Description { get; set; } = "";
    [JsonPropertyName("total_debit")] public decimal TotalDebit { get; set; }
    [JsonPropertyName("total_credit")] public decimal TotalCredit { get; set; }
}

public sealed class ExpenseCheckInfo
{
    [JsonPropertyName("id")] public long Id { get; set; }
    [JsonPropertyName("check_number")] public string CheckNumber { get; set; } = "";
    [JsonPropertyName("bank_name")] public string? BankName { get; set; }
    [JsonPropertyName("amount")] public decimal Amount { get; set; }
    /// <summary>
    /// Defaults to "pending" when the JSON has no status field.
    /// </summary>
    [JsonPropertyName("status")] public string Status { get; set; } = "pending";
    /// <summary>
    /// Labels come from ChecksLifecycle, not ExpensesLifecycle, because check statuses are a
    /// separate set of codes.
    /// </summary>
    public string StatusLabel => ChecksLifecycle.StatusLabel(Status);
}
