using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>Body of POST /auth/login.</summary>
public sealed class LoginRequest
{
    [JsonPropertyName("username")] public string Username { get; set; } = "";
    [JsonPropertyName("password")] public string Password { get; set; } = "";
}

/// <summary>Data of a successful login: the bearer token, the user and the tenant block.</summary>
public sealed class LoginResponse
{
    [JsonPropertyName("token")] public string Token { get; set; } = "";
    [JsonPropertyName("user")] public User User { get; set; } = new();
    [JsonPropertyName("tenant")] public TenantBlock? Tenant { get; set; }
}
