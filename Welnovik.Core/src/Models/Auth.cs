/*
 * Models the signed-in user and their tenant as the API returns them, and answers permission
 * checks against the user's list of permission strings.
 */
using System.Collections.Generic;

namespace Welnovik.Core.Models;

using System;
using System.Text.Json.Serialization;

public sealed class TenantBlock
{
    [JsonPropertyName("slug")] public string? Slug { get; set; }
    [JsonPropertyName("status")] public string? Status { get; set; }
    [JsonPropertyName("plan")] public string? Plan { get; set; }
    [JsonPropertyName("plan_code")] public string? PlanCode { get; set; }
    [JsonPropertyName("business_type")] public string? BusinessType { get; set; }
    [JsonPropertyName("trial_ends_at")] public DateTime? TrialEndsAt { get; set; }
    [JsonPropertyName("days_left")] public int? DaysLeft { get; set; }
}

public sealed class User
{
    [JsonPropertyName("id")] public int Id { get; set; }
    [JsonPropertyName("username")] public string Username { get; set; } = "";
    [JsonPropertyName("email")] public string? Email { get; set; }
    [JsonPropertyName("phone")] public string? Phone { get; set; }
    [JsonPropertyName("full_name")] public string FullName { get; set; } = "";
    [JsonPropertyName("role_id")] public int RoleId { get; set; }
    [JsonPropertyName("role_code")] public string RoleCode { get; set; } = "";
    /// <summary>
    /// Starts as an empty list when the JSON omits the field, and Can relies on that.
    /// </summary>
    [JsonPropertyName("role_perms")] public List<string> RolePerms { get; set; } = new();
    [JsonPropertyName("branch_id")] public int? BranchId { get; set; }
    [JsonPropertyName("branch_name")] public string? BranchName { get; set; }
    [JsonPropertyName("avatar_path")] public string? AvatarPath { get; set; }
    [JsonPropertyName("last_login_at")] public DateTime? LastLoginAt { get; set; }
    [JsonPropertyName("tenant")] public TenantBlock? Tenant { get; set; }

    /// <summary>
    /// Grants a permission if the list holds "*", holds the permission exactly, or holds an entry
    /// ending in ".*" whose text up to and including the dot is a prefix of it. For example,
    /// "sales.*" matches "sales.refund" and "sales.", but not "sales" or "salesx". Matching is
    /// case-sensitive, and an empty list denies everything.
    /// </summary>
    public bool Can(string perm)
    {
        if (RolePerms.Contains("*")) return true;
        if (RolePerms.Contains(perm)) return true;
        foreach (var p in RolePerms) if (p.EndsWith(".*") && perm.StartsWith(p[..^1])) return true;
        return false;
    }
}
