/*
 * Repository for Unit entities with no queries beyond those of RepositoryBase.
 */
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class UnitRepository : RepositoryBase<Unit>
{
    public UnitRepository(SqliteLocalDb db) : base(db) { }
}
