using System.Threading;
using System.Threading.Tasks;
using Welnovik.Data.Repos;

namespace Welnovik.Sync;

public interface IOutboxProcessor
{
    /// <summary>True once the processor has been started (it flushes while online).</summary>
    bool IsRunning { get; }

    /// <summary>Pending (not-yet-synced) outbox rows.</summary>
    int PendingCount { get; }

    /// <summary>
    /// Outbox rows that need attention before they can go out. Defaults to none.
    /// </summary>
    int NeedsAttentionCount => 0;

    /// <summary>Start the background flush loop. Safe to call multiple times.</summary>
    Task StartAsync(CancellationToken ct = default);

    /// <summary>Stop the background loop. Safe to call even if never started.</summary>
    Task StopAsync(CancellationToken ct = default);

    /// <summary>
    /// Flush one batch immediately, outside the normal cadence (cashier action, or connectivity
    /// restored). No-op when there are no pending rows.
    /// </summary>
    Task FlushOnceAsync(CancellationToken ct = default);
}
