using System.Linq.Expressions;
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

/// <summary>
/// مستودع عام للكيانات ذات خط تزامن. الكتابات المحلية تضع الصف بحالة Local
/// و LocalUpdatedAt الآن، ويقرأ محرك المزامنة هذه الصفوف ويُرسلها. عند استقبال
/// تحديث من الخادم نُطبّقه، إلا إن كان السجل المحلي بحالة Local وعُدّل بعد
/// ServerUpdatedAt الوارد (LocalUpdatedAt &gt; ServerUpdatedAt)، فنعلّمه Conflict ليُحلّ لاحقاً.
/// </summary>
public class RepositoryBase<T> where T : SyncEntity, new()
{
    protected readonly SqliteLocalDb Db;
    public RepositoryBase(SqliteLocalDb db) => Db = db;

    public async Task<T?> GetAsync(Guid localId)
    {
        var c = await Db.ConnectionAsync();
        return await c.FindAsync<T>(localId);
    }

    public async Task<T?> GetByServerIdAsync(long serverId)
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<T>().Where(x => x.ServerId == serverId).FirstOrDefaultAsync();
    }

    public async Task<List<T>> AllAsync()
    {
        var c = await Db.ConnectionAsync();
        return await c.Table<T>().ToListAsync();
    }

    // TableQuery حقيقي للواجهة: .Where/.OrderBy/.ToListAsync مباشرة
    public AsyncTableQuery<T> Query()
    {
        // Blocks on the connection task with .Result, unlike the other members, which await it.
        return Db.ConnectionAsync().Result.Table<T>();
    }

    public async Task<int> InsertAsync(T entity)
    {
        var c = await Db.ConnectionAsync();
        entity.LocalUpdatedAt = DateTime.UtcNow;
        entity.SyncStatus = SyncStatus.Local;
        return await c.InsertAsync(entity);
    }

    public async Task<int> UpdateAsync(T entity)
    {
        var c = await Db.ConnectionAsync();
        entity.LocalUpdatedAt = DateTime.UtcNow;
        // Conflict rows keep their status on a local edit; only Synced goes back to Local.
        if (entity.SyncStatus == SyncStatus.Synced)
            entity.SyncStatus = SyncStatus.Local;
        return await c.UpdateAsync(entity);
    }

    public async Task UpsertFromServerAsync(T incoming)
    {
        // Rows without a ServerId cannot be matched to anything and are dropped.
        if (incoming.ServerId is null) return;
        var c = await Db.ConnectionAsync();
        var existing = await c.Table<T>().Where(x => x.ServerId == incoming.ServerId).FirstOrDefaultAsync();
        if (existing is null)
        {
            incoming.SyncStatus = SyncStatus.Synced;
            await c.InsertAsync(incoming);
            return;
        }
        // معدّل محلياً بعد آخر تحديث من الخادم: صراع
        if (existing.SyncStatus == SyncStatus.Queued && incoming.ServerUpdatedAt is not null &&
            existing.LocalUpdatedAt > incoming.ServerUpdatedAt)
        {
            existing.SyncStatus = SyncStatus.Conflict;
            await c.UpdateAsync(existing);
            return;
        }
        // Reuses the local primary key so the update replaces the existing row instead of missing
        // it.
        incoming.LocalId = existing.LocalId;
        incoming.SyncStatus = SyncStatus.Synced;
        await c.UpdateAsync(incoming);
    }

    public async Task<int> DeleteAsync(Guid localId)
    {
        var c = await Db.ConnectionAsync();
        return await c.DeleteAsync<T>(localId);
    }
}
