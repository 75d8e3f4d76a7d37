/*
 * Refit contract for supplier records. It has the same shape as the customer contract but routes
 * under /suppliers and filters on has_debt.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الموردون — vendor list/search feeding purchasing and payments.</summary>
public interface ISuppliersApi
{
    /// <summary>
    /// has_debt is a string, not a bool, so its value goes into the query as given; null leaves it
    /// out.
    /// </summary>
    [Get("/suppliers")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? q = null, [Query] string? has_debt = null,
        [Query] int page = 1, [Query] int per_page = 50,
        CancellationToken ct = default);

    [Get("/suppliers/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/suppliers")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/suppliers/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/suppliers/{id}/payments")]
    Task<ApiEnvelope<object>> PayAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// StatementAsync(7) with no dates requests /suppliers/7/statement without a query string.
    /// </summary>
    [Get("/suppliers/{id}/statement")]
    Task<ApiEnvelope<object>> StatementAsync(
        long id, [Query] string? from = null, [Query] string? to = null,
        CancellationToken ct = default);
}
