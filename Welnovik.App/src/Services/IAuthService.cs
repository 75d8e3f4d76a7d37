/*
 * Contract for authentication state: the current user, a change event, and async login, logout and
 * session restore that can yield null.
 */
using Welnovik.Core.Models;

namespace Welnovik.App.Services;

public interface IAuthService
{
    User? CurrentUser { get; }
    bool IsLoggedIn { get; }

    event Action CurrentUserChanged;

    Task<User?> LoginAsync(string username, string password, CancellationToken ct = default);
    Task LogoutAsync(CancellationToken ct = default);
    Task<User?> RestoreSessionAsync(CancellationToken ct = default);
}
