/*
 * Base for locally stored rows: a generated Guid primary key, an optional indexed server id,
 * timestamps and an indexed sync status.
 */
using SQLite;

namespace Welnovik.Data;

public abstract class SyncEntity
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public long? ServerId { get; set; }
    public DateTime LocalUpdatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? ServerUpdatedAt { get; set; }
    [Indexed]
    public SyncStatus SyncStatus { get; set; }
}
