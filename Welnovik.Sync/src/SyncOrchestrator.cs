using System;
using System.Threading;
using System.Threading.Tasks;
using Welnovik.Core;
using Microsoft.Maui.Networking;

namespace Welnovik.Sync;

/// <summary>
/// Coordinates both directions of sync: <see cref="OutboxProcessor"/> (push) and
/// <see cref="DeltaPullWorker"/> (pull), started/stopped together so the app only has to think
/// about one thing ("sync on, sync off") rather than two. Also wires connectivity changes so a
/// regained connection triggers a flush + pull immediately instead of waiting for the next
/// background tick.
/// </summary>
public sealed class SyncOrchestrator
{
    private readonly IOutboxProcessor _outbox;
    private readonly IDeltaPullWorker _delta;
    private bool _started;

    public SyncOrchestrator(IOutboxProcessor outbox, IDeltaPullWorker delta)
    {
        _outbox = outbox;
        _delta = delta;
    }

    public bool IsRunning => _started;

    public async Task StartAsync(CancellationToken ct = default)
    {
        if (_started)
            return;

        // The flag is set before starting the workers, so a concurrent call returns early instead
        // of starting twice.
        _started = true;
        try
        {
            await _outbox.StartAsync(ct);
            await _delta.StartAsync(ct);
            // Subscribed last, so a connectivity event cannot trigger a flush before both workers have
            // started.
            Connectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }
        catch
        {
            _started = false;
            throw;
        }
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        if (!_started)
            return;

        _started = false;
        // Unsubscribed first, so no reconnect flush starts while the workers are shutting down.
        Connectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        await _outbox.StopAsync(ct);
        await _delta.StopAsync(ct);
    }

    /// <summary>
    /// Flush + pull right now, if started and online.
    /// </summary>
    public async Task FlushNowAsync(CancellationToken ct = default)
    {
        if (!_started)
            return;
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            return;

        // Push comes before pull, so pulled data already reflects the changes just sent.
        await _outbox.FlushOnceAsync(ct);
        try { await _delta.PullUntilCaughtUpAsync(ct); }
        catch (Exception) { /* server unreachable: as in the pull loop, the next round picks it up */ }
    }

    public int PendingOutboxCount => _outbox.PendingCount;
    public int NeedsAttentionOutboxCount => _outbox.NeedsAttentionCount;
    public DateTime? LastPulledAt => _delta.LastPulledAt;

    private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        if (e.NetworkAccess == NetworkAccess.Internet)
            _ = Task.Run(() => FlushNowAsync());
    }
}
