/*
 * Refit contract for the cashier drawer. Read, open and close return the resulting DrawerState,
 * while cash-in and cash-out share DrawerCashRequest and return an untyped envelope.
 */
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الدرج — per-cashier drawer sessions (POS financial safety).</summary>
public interface IDrawerApi
{
    [Get("/drawer/current")]
    Task<ApiEnvelope<DrawerState>> CurrentAsync(CancellationToken ct = default);

    [Post("/drawer/open")]
    Task<ApiEnvelope<DrawerState>> OpenAsync([Body] DrawerOpenRequest req, CancellationToken ct = default);

    /// <summary>
    /// Takes a typed DrawerCloseRequest body.
    /// </summary>
    [Post("/drawer/close")]
    Task<ApiEnvelope<DrawerState>> CloseAsync([Body] DrawerCloseRequest req, CancellationToken ct = default);

    [Post("/drawer/cash-in")]
    Task<ApiEnvelope<object>> CashInAsync([Body] DrawerCashRequest req, CancellationToken ct = default);

    [Post("/drawer/cash-out")]
    Task<ApiEnvelope<object>> CashOutAsync([Body] DrawerCashRequest req, CancellationToken ct = default);
}
