using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>
/// One queued change waiting to be sent. ClientOpId is set here and doubles as the
/// idempotency key on the server; entries leave in CreatedAt order.
/// </summary>
[Table("outbox")]
public class OutboxEntry
{
    [PrimaryKey]
    public Guid ClientOpId { get; set; } = Guid.NewGuid();
    public string Entity { get; set; } = "";
    public string Op { get; set; } = "";
    public string PayloadJson { get; set; } = "";
    public Guid? LocalEntityId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? SyncedAt { get; set; }
    public long? ServerId { get; set; }
    public int AttemptCount { get; set; }
    public DateTime? LastAttemptAt { get; set; }
    public string? LastError { get; set; }
    public bool NeedsAttention { get; set; }
}

/// <summary>
/// A pull cursor keyed by name: "_all" holds the last server_ts, and "_payload_version" holds the
/// payload version as text in ServerTs.
/// </summary>
[Table("sync_cursors")]
public class SyncCursor
{
    [PrimaryKey]
    public string Entity { get; set; } = "";
    public string ServerTs { get; set; } = "";
    public DateTime? LastPulledAt { get; set; }
}
