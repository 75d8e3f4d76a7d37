/*
 * Refit contract for accounting endpoints. Each method maps to one route relative to the client's
 * base address, and null query arguments are left out of the URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الحسابات والقيود — chart of accounts, balances, trial balance, journals.</summary>
public interface IAccountsApi
{
    [Get("/accounts/chart")]
    Task<ApiEnvelope<List<object>>> ChartAsync(CancellationToken ct = default);

    [Get("/accounts/balances")]
    Task<ApiEnvelope<List<object>>> BalancesAsync(CancellationToken ct = default);

    [Get("/accounts/trial-balance")]
    Task<ApiEnvelope<TrialBalanceReport>> TrialBalanceAsync(
        [Query] string? from = null, [Query] string? to = null,
        CancellationToken ct = default);

    /// <summary>
    /// Defaults to page 1 with 50 rows; from, to and status are sent only when non-null.
    /// </summary>
    [Get("/accounts/journal")]
    Task<ApiEnvelope<List<object>>> JournalAsync(
        [Query] string? from = null, [Query] string? to = null, [Query] string? status = null,
        [Query] int page = 1, [Query] int per_page = 50,
        CancellationToken ct = default);

    [Post("/accounts/journal")]
    Task<ApiEnvelope<object>> CreateJournalAsync([Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// The id argument fills the {id} segment; this POST carries no body.
    /// </summary>
    [Post("/accounts/journal/{id}/post")]
    Task<ApiEnvelope<object>> PostJournalAsync(long id, CancellationToken ct = default);
}
