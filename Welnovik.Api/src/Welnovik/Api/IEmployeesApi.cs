using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الموظفون — staff accounts + roles (reads the core users table).</summary>
public interface IEmployeesApi
{
    /// <summary>
    /// The routes with an {id} segment expect a numeric id in the path.
    /// </summary>
    [Get("/employees")]
    Task<ApiEnvelope<List<object>>> ListAsync(CancellationToken ct = default);

    [Get("/employees/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/employees")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/employees/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// The new credentials are sent in the body, not in the route.
    /// </summary>
    [Post("/employees/{id}/reset-password")]
    Task<ApiEnvelope<object>> ResetPasswordAsync(long id, [Body] object payload,
        CancellationToken ct = default);

    // Literal route (registered before the {id} patterns); NOT under /auth so the handler
    // repoint still treats it as a default-host call. Distinct name avoids overload ambiguity.
    [Get("/employees/roles")]
    Task<ApiEnvelope<List<object>>> ListRolesAsync(CancellationToken ct = default);
}
