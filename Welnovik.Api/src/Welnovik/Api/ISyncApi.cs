/*
 * Refit contract for sync: push posts a SyncPushRequest, and pull reads a SyncPullResponse
 * filtered by query values.
 */
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

public interface ISyncApi
{
    [Post("/sync/push")]
    Task<ApiEnvelope<SyncPushResponse>> PushAsync([Body] SyncPushRequest req, CancellationToken ct = default);

    /// <summary>
    /// The filters have no defaults, so callers must pass all four, using null to omit one.
    /// </summary>
    [Get("/sync/pull")]
    Task<ApiEnvelope<SyncPullResponse>> PullAsync(
        [Query] string? since, [Query] long? branch_id, [Query] string? entities, [Query] string? device_id,
        CancellationToken ct = default);
}
