using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الحضور — record-on-save attendance (no roster table; sheets key group + day).</summary>
public interface IAttendanceApi
{
    /// <summary>Sheet for a date (optionally one group): meta + marked members,
    /// each with a derived status (absent/present/late/excused).</summary>
    [Get("/attendance")]
    Task<ApiEnvelope<AttendanceDay>> ListAsync(
        [Query] string? date = null, [Query] long? group_id = null, [Query] long? member_id = null,
        CancellationToken ct = default);

    /// <summary>Mark one member (idempotent per member+group+day): {group_id, member_id, status?, notes?}.</summary>
    [Post("/attendance")]
    Task<ApiEnvelope<AttendanceRow>> CheckInAsync([Body] object payload, CancellationToken ct = default);

    /// <summary>Write the attendance row back to prepaid (undoes consumption).</summary>
    [Delete("/attendance/{id}")]
    Task<ApiEnvelope<object>> DeleteAsync(long id, CancellationToken ct = default);
}
