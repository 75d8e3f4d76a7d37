namespace Welnovik.Data;

/// <summary>
/// Where a row stands against the server. Stored as an integer and only compared; Local is 0 so a
/// row inserted directly, without a status, counts as a local change.
/// </summary>
public enum SyncStatus
{
    Local = 0,
    Pending,
    Queued,
    Synced,
    Conflict
}

/// <summary>How a server change meets a row that still has unsent local edits.</summary>
public enum ConflictStrategy
{
    LastWriteWins,
    ServerWins,
    ClientWins,
    Manual
}

/// <summary>The outcome ConflictResolver picks for one row.</summary>
public enum ConflictResolution
{
    AcceptServer,
    KeepLocal,
    FlagConflict
}
