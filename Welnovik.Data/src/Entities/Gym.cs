using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>
/// A gym member. GroupId is a server id; GroupName and DaysLeft are derived after each pull.
/// </summary>
[Table("members")]
public class Member : SyncEntity
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string Gender { get; set; } = "m";
    public string Plan { get; set; } = "monthly";
    public long? PlanId { get; set; }
    public int? SessionsTotal { get; set; }
    public int? SessionsRemaining { get; set; }
    public DateTime? ExpiresAt { get; set; }
    public int DaysLeft { get; set; }
    public string Status { get; set; } = "active";
    public int AttendanceCount { get; set; }
    public DateTime? LastVisitAt { get; set; }
    public long? GroupId { get; set; }
    public string? GroupName { get; set; }
    public string? Notes { get; set; }
    public bool IsActive { get; set; } = true;
}

/// <summary>A trainer. GroupsCount and MembersCount are derived after each pull.</summary>
[Table("trainers")]
public class Trainer : SyncEntity
{
    public string Name { get; set; } = "";
    public string? Specialty { get; set; }
    public string? Phone { get; set; }
    public bool IsActive { get; set; } = true;
    public int GroupsCount { get; set; }
    public int MembersCount { get; set; }
}

/// <summary>
/// A training class. TrainerId is a server id; TrainerName and Enrolled are derived after each
/// pull. Color holds the server's color_hex.
/// </summary>
[Table("training_groups")]
public class TrainingGroup : SyncEntity
{
    public string Name { get; set; } = "";
    public long? TrainerId { get; set; }
    public string? TrainerName { get; set; }
    public string? Schedule { get; set; }
    public int Capacity { get; set; }
    public string? Color { get; set; }
    public int Enrolled { get; set; }
    public bool IsActive { get; set; } = true;
}

/// <summary>
/// One check-in. MemberId is the member's server id; the name, code, gender, plan and group are
/// copied from the member once it is stored.
/// </summary>
[Table("attendance_entries")]
public class AttendanceEntry
{
    [PrimaryKey]
    public Guid LocalId { get; set; } = Guid.NewGuid();
    [Indexed]
    public long? ServerId { get; set; }
    public long MemberId { get; set; }
    [Indexed]
    public DateTime EnteredAt { get; set; }
    public long? RecordedBy { get; set; }
    public string? MemberName { get; set; }
    public string? MemberCode { get; set; }
    public string? Gender { get; set; }
    public string? Plan { get; set; }
    public string? GroupName { get; set; }
}
