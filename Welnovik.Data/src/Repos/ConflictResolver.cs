using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// قرار النزاع عند وصول تغيير من السحابة لسجل له تغيرات محلية غير مرفوعة.
/// الاستراتيجية الافتراضية: LastWriteWins بناءً على الطابع الزمني القادم من السحابة.
/// </summary>
public static class ConflictResolver
{
    public static ConflictResolution Resolve(
        SyncStatus localStatus,
        DateTime localUpdatedAt,
        DateTime? serverUpdatedAt,
        ConflictStrategy strategy = ConflictStrategy.LastWriteWins)
    {
        // لا نزاع: السجل لم يتغير محلياً بعد
        if (localStatus == SyncStatus.Synced) return ConflictResolution.AcceptServer;

        return strategy switch
        {
            ConflictStrategy.ServerWins => ConflictResolution.AcceptServer,
            ConflictStrategy.ClientWins => ConflictResolution.KeepLocal,
            ConflictStrategy.Manual     => ConflictResolution.FlagConflict,

            ConflictStrategy.LastWriteWins or _ => DecideByTimestamp(
                localUpdatedAt, serverUpdatedAt),
        };
    }

    private static ConflictResolution DecideByTimestamp(DateTime localTs, DateTime? serverTs)
    {
        // Without a server timestamp the local change is kept.
        if (serverTs is null) return ConflictResolution.KeepLocal; // لا يوجد طابع من السحابة

        // هامش تجاور (1ث) لمنع flapping عند تطابق التواقيت
        var skew = TimeSpan.FromSeconds(1);
        // Only a lead of more than one second counts; local 10:00:01.5 against server 10:00:00
        // keeps local.
        if (localTs > serverTs.Value + skew) return ConflictResolution.KeepLocal;
        if (serverTs.Value > localTs + skew) return ConflictResolution.AcceptServer;

        // Within the one-second window the server wins, so both sides settle on the same copy.
        return ConflictResolution.AcceptServer;
    }
}
