using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>لوحة التحكم — owner dashboard KPI / leaderboard summary (read-only).</summary>
public interface IDashboardApi
{
    /// <summary>
    /// When branch_id is null it is omitted from the query.
    /// </summary>
    [Get("/dashboard")]
    Task<ApiEnvelope<DashboardSummary>> SummaryAsync([Query] long? branch_id = null,
        CancellationToken ct = default);
}
