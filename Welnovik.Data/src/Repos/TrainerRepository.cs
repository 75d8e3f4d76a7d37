/*
 * Declares repositories for trainers and training groups that add nothing to RepositoryBase beyond
 * passing the database through.
 */
using SQLite;
using Welnovik.Data.Entities;

namespace Welnovik.Data.Repos;

public sealed class TrainerRepository : RepositoryBase<Trainer>
{
    public TrainerRepository(SqliteLocalDb db) : base(db) { }
}

public sealed class GroupRepository : RepositoryBase<TrainingGroup>
{
    public GroupRepository(SqliteLocalDb db) : base(db) { }
}
