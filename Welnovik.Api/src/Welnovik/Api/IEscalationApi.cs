/*
 * Refit contract for escalation tasks: filtered listing, lookup, a PATCH update and creation.
 */
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>التصعيد — proactive outreach tasks for WhatsApp / call escalation.</summary>
public interface IEscalationApi
{
    /// <summary>
    /// Every filter is nullable and sent only when set, so ListAsync() asks for /escalation/tasks
    /// with no query string.
    /// </summary>
    [Get("/escalation/tasks")]
    Task<ApiEnvelope<EscalationTasksData>> ListAsync(
        [Query] string? status = null, [Query] int? staff_id = null, [Query] string? channel = null,
        [Query] string? date_filter = null, CancellationToken ct = default);

    [Get("/escalation/tasks/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Patch("/escalation/tasks/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/escalation/tasks")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);
}
