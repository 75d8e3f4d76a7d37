using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الشيكات — cheque portfolio (inbound from customers / outbound to suppliers)
/// and the state-machine transitions.</summary>
public interface IChecksApi
{
    /// <summary>
    /// Every filter is optional, and null filters are left out of the query string. Paging defaults
    /// are page 1 with 50 per page.
    /// </summary>
    [Get("/checks")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? direction = null, [Query] string? status = null,
        [Query] long? customer_id = null, [Query] long? supplier_id = null,
        [Query] string? q = null, [Query] int page = 1, [Query] int per_page = 50,
        CancellationToken ct = default);

    /// <summary>
    /// This returns one cheque as an untyped object. Transition calls below fail on the server when
    /// the cheque's current state does not allow them.
    /// </summary>
    [Get("/checks/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    /// <summary>received → deposited: {account_id, date?, print_voucher?}.</summary>
    [Post("/checks/{id}/deposit")]
    Task<ApiEnvelope<object>> DepositAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>received-only → endorsed: {person_id, card_id?, date?, print_voucher?}.</summary>
    [Post("/checks/{id}/endorse")]
    Task<ApiEnvelope<object>> EndorseAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>deposited → cleared: {account_id?, date?, print_voucher?}.</summary>
    [Post("/checks/{id}/clear")]
    Task<ApiEnvelope<object>> ClearAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>deposited → bounced: {date?, reason?, fee?, fee_account_id?, card_id?, print_voucher?}.</summary>
    [Post("/checks/{id}/bounce")]
    Task<ApiEnvelope<object>> BounceAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>received/endorsed/deposited → cancelled(void): {date?, reason?}.</summary>
    [Post("/checks/{id}/cancel")]
    Task<ApiEnvelope<object>> CancelAsync(long id, [Body] object payload, CancellationToken ct = default);
}
