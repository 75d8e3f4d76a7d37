using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Welnovik.Api;
using Welnovik.Core;
using Welnovik.Core.Models;
using Welnovik.Data.Entities;
using Welnovik.Data.Repos;
using Microsoft.Maui.Networking;

namespace Welnovik.Sync;

/// <summary>
/// The push side of the sync engine. Every locally-captured mutation is already sitting in
/// <see cref="OutboxRepository"/>, unsent; this processor is what actually gets it to the server,
/// either when a flush is requested directly or on a slow background cadence while online.
/// Offline, the loop simply skips cycles until connectivity returns and the same rows flush
/// then — nothing is lost, only delayed.
/// </summary>
public sealed class OutboxProcessor : IOutboxProcessor
{
    private readonly OutboxRepository _outbox;
    private readonly ISyncApi _sync;

    private CancellationTokenSource? _cts;
    private Task? _loop;
    private int _pending;
    private int _needsAttention;

    /// <summary>
    /// Running means a token source exists and is not cancelled; a cancelled caller token stops the
    /// loop and also reads as not running.
    /// </summary>
    public bool IsRunning => _cts is { IsCancellationRequested: false };
    public int PendingCount => _pending;
    public int NeedsAttentionCount => _needsAttention;

    public OutboxProcessor(OutboxRepository outbox, ISyncApi sync)
    {
        _outbox = outbox;
        _sync = sync;
    }

    public Task StartAsync(CancellationToken ct = default)
    {
        if (IsRunning)
            return Task.CompletedTask;

        _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        _loop = Task.Run(() => LoopAsync(_cts.Token));
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        _cts?.Cancel();
        if (_loop is not null)
        {
            // Awaiting the loop ensures no flush is still in progress when Stop returns.
            try { await _loop; }
            catch { /* cancelled */ }
        }

        _cts = null;
        _loop = null;
    }

    private async Task LoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // Offline ticks are skipped, not counted as failures; rows stay pending.
                if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                    await FlushOnceAsync(ct);
            }
            catch
            {
                // Never let a transient error kill the background loop; the next tick retries.
            }

            // The delay is cancelled on stop, so shutdown does not wait out the full interval.
            try { await Task.Delay(AppConfig.OutboxPushInterval, ct); }
            catch { /* cancelled */ }
        }
    }

    public async Task FlushOnceAsync(CancellationToken ct = default)
    {
        // Takes at most 50 pending rows per flush; anything beyond that goes out on later flushes.
        var batch = await _outbox.PendingBatchAsync(50);
        // Counts are refreshed before the empty check so an idle flush still publishes current
        // numbers.
        await RefreshCountsAsync();
        if (batch.Count == 0)
            return;

        // A row's payload can reference another LOCAL row's id, which the server can't resolve.
        // Only rows whose referenced ids have already been server-assigned are sent; anything
        // else waits for a later flush — nothing is lost, just not pushed yet.
        var sendable = new List<(OutboxEntry Entry, JsonElement Payload)>();
        foreach (var entry in batch)
        {
            var payload = await ResolveLocalRefsAsync(entry);
            if (payload is not null)
                sendable.Add((entry, payload.Value));
        }

        if (sendable.Count == 0)
            return;

        var deviceId = await GetDeviceIdAsync();
        var request = new SyncPushRequest
        {
            DeviceId = deviceId,
            Ops = sendable.Select(s => new SyncOp
            {
                ClientOpId = s.Entry.ClientOpId,
                Entity = s.Entry.Entity,
                Op = s.Entry.Op,
                Payload = s.Payload,
                ClientTs = s.Entry.CreatedAt,
            }).ToList(),
        };

        ApiEnvelope<SyncPushResponse>? response;
        try
        {
            response = await _sync.PushAsync(request, ct);
        }
        catch (Exception ex)
        {
            // Rows stay pending for the next flush rather than being marked failed.
            foreach (var (entry, _) in sendable)
                await _outbox.MarkAttemptedAsync(entry.ClientOpId, ex.Message);
            return;
        }

        // A failed envelope is handled like a thrown push: every sent row is marked attempted and
        // retried later.
        if (!response.Ok || response.Data is null)
        {
            var reason = response.Error?.Message ?? "unknown push failure";
            foreach (var (entry, _) in sendable)
                await _outbox.MarkAttemptedAsync(entry.ClientOpId, reason);
            return;
        }

        // ToDictionary throws on a repeated ClientOpId, so the batch must hold each op id only
        // once.
        var byOpId = sendable.ToDictionary(s => s.Entry.ClientOpId, s => s.Entry);

        foreach (var result in response.Data.Results)
        {
            if (IsAppliedOutcome(result))
            {
                await _outbox.MarkSyncedAsync(result.ClientOpId, result.ServerId);

                // Map the row's local id to the server's id so references from rows still
                // queued behind this one resolve correctly.
                if (result.ServerId is > 0
                    && byOpId.TryGetValue(result.ClientOpId, out var applied)
                    && applied.LocalEntityId is not null)
                {
                    await _outbox.BackmapServerIdAsync(applied.Entity, applied.LocalEntityId.Value, result.ServerId.Value);
                }
            }
            else
            {
                await _outbox.MarkRejectedAsync(result.ClientOpId, RejectionReason(result));
            }
        }

        await RefreshCountsAsync();
    }

    // `applied` is a success. `duplicate` counts as success only when the original outcome
    // is unknown or also was `applied`.
    internal static bool IsAppliedOutcome(SyncOpResult r) => r.Status switch
    {
        "applied" => true,
        "duplicate" => r.OriginalStatus is null || string.Equals(r.OriginalStatus, "applied", StringComparison.OrdinalIgnoreCase),
        _ => false,
    };

    /// <summary>
    /// Prefers the server's error text; a blank or whitespace error falls back to a message
    /// carrying the original status, or to the status itself.
    /// </summary>
    private static string RejectionReason(SyncOpResult r)
    {
        var error = string.IsNullOrWhiteSpace(r.Error) ? null : r.Error;
        if (r.Status == "duplicate")
            return error ?? $"رفض الخادم هذه العملية سابقًا ({r.OriginalStatus})";

        return error ?? r.Status;
    }

    private async Task RefreshCountsAsync()
    {
        _pending = await _outbox.CountPendingAsync();
        _needsAttention = await _outbox.CountNeedsAttentionAsync();
    }

    /// <summary>
    /// Resolves the payload's <c>_local_refs</c> hint: each entry names a field, the entity and
    /// the local id it refers to. Each field is set to the server id that row was assigned once
    /// synced, and the hint is removed. Returns null while any referenced row is not synced yet,
    /// so the row waits for a later flush. A payload without a usable hint is sent as is.
    /// </summary>
    private async Task<JsonElement?> ResolveLocalRefsAsync(OutboxEntry entry)
    {
        // Cheap text check first: a payload that never mentions the hint skips the full parse.
        if (!entry.PayloadJson.Contains("_local_refs", StringComparison.Ordinal))
            return JsonSerializer.Deserialize<JsonElement>(entry.PayloadJson);

        var root = JsonNode.Parse(entry.PayloadJson) as JsonObject;
        if (root?["_local_refs"] is not JsonObject refs)
            return JsonSerializer.Deserialize<JsonElement>(entry.PayloadJson);

        // Iterates over a copy because the root is written to inside the loop, and refs is a child
        // of root.
        foreach (var (key, node) in refs.ToList())
        {
            var entityType = node?["entity"]?.GetValue<string>();
            var localIdString = node?["local_id"]?.GetValue<string>();
            // A malformed hint entry sends the untouched payload, hint included, rather than
            // holding the row back forever.
            if (entityType is null || !Guid.TryParse(localIdString, out var localId))
                return JsonSerializer.Deserialize<JsonElement>(entry.PayloadJson);

            var serverId = await _outbox.ResolveServerIdAsync(entityType, localId);
            // One unresolved reference is enough to hold the whole row, even if earlier fields
            // were already rewritten on this copy.
            if (serverId is null or <= 0)
                return null; // not synced yet — try again on a later flush

            root[key] = serverId.Value;
        }

        // The hint is stripped only after every field resolves, so the server never sees it.
        root.Remove("_local_refs");
        return JsonSerializer.Deserialize<JsonElement>(root.ToJsonString());
    }

    private static Task<string> GetDeviceIdAsync() => DeltaPullWorker.GetDeviceIdAsync();
}
