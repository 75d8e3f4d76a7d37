/*
 * Refit contract for login, current-user lookup and logout under /auth.
 */
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

public interface IAuthApi
{
    /// <summary>
    /// req is serialized as the POST body.
    /// </summary>
    [Post("/auth/login")]
    Task<ApiEnvelope<LoginResponse>> LoginAsync([Body] LoginRequest req, CancellationToken ct = default);

    [Get("/auth/me")]
    Task<ApiEnvelope<User>> MeAsync(CancellationToken ct = default);

    [Post("/auth/logout")]
    Task<ApiEnvelope<object>> LogoutAsync(CancellationToken ct = default);
}
