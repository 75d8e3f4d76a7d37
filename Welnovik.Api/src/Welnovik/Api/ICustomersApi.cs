/*
 * Refit contract for customer records: paged search, lookup, create, a PATCH update, payments and
 * a statement, with the id filled into each route that has {id}.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>العملاء — billing-account list/search feeding POS and dashboards.</summary>
public interface ICustomersApi
{
    /// <summary>
    /// Every filter is optional; nulls are omitted, so ListAsync() requests
    /// /customers?page=1&amp;per_page=50.
    /// </summary>
    [Get("/customers")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? q = null, [Query] string? tier = null,
        [Query] int page = 1, [Query] int per_page = 50,
        CancellationToken ct = default);

    [Get("/customers/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/customers")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/customers/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/customers/{id}/payments")]
    Task<ApiEnvelope<object>> PayAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// id fills the route while from and to become query values, so StatementAsync(7) requests
    /// /customers/7/statement with no query string.
    /// </summary>
    [Get("/customers/{id}/statement")]
    Task<ApiEnvelope<object>> StatementAsync(
        long id, [Query] string? from = null, [Query] string? to = null,
        CancellationToken ct = default);
}
