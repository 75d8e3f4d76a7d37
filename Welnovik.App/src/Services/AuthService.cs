/*
 * Signs a user in against the server API and keeps the session token in platform secure storage,
 * falling back to built-in demo users when the server cannot be reached. LoginAsync and
 * RestoreSessionAsync share one success path: set the current user, clear offline mode, apply the
 * tenant's business type to localization, and switch the local database to the tenant, stopping a
 * running sync if the tenant switched. Sync is then started in the background without being
 * awaited. LogoutAsync reverses this in order: it stops sync, notifies the server only when
 * online, then deletes the token and clears the user.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Welnovik.Api;
using Welnovik.Core.Models;
using Welnovik.Data;
using Welnovik.Sync;

namespace Welnovik.App.Services
{
    /// <summary>
    /// Client layer over the auth endpoints (login, me, logout).
    /// The session bearer token is persisted in SecureStorage. When the server cannot be
    /// reached, login falls back to the local demo accounts and the app runs in offline mode.
    /// </summary>
    public sealed class AuthService : IAuthService
    {
        private readonly IAuthApi _api;
        private readonly SyncOrchestrator _sync;
        private readonly OfflineSeeder _seeder;
        private readonly LocalizationManager _l10n;
        private readonly SqliteLocalDb _db;

        private User? _currentUser;

        public User? CurrentUser
        {
            get => _currentUser;
            // Raises CurrentUserChanged on every assignment, including null on logout or the same
            // user again, so listeners must tolerate repeated notifications.
            private set
            {
                _currentUser = value;
                CurrentUserChanged?.Invoke();
            }
        }

        public bool IsLoggedIn => CurrentUser is not null;

        public event Action? CurrentUserChanged;

        /// <summary>
        /// True only after a demo fallback login. LogoutAsync reads it to skip the server logout
        /// call, and every successful server path resets it to false.
        /// </summary>
        public bool IsOfflineMode { get; private set; }

        public AuthService(IAuthApi api, SyncOrchestrator sync, OfflineSeeder seeder,
                           LocalizationManager l10n, SqliteLocalDb db)
        {
            _db = db;
            _api = api;
            _sync = sync;
            _seeder = seeder;
            _l10n = l10n;
        }

        /// <summary>
        /// Returns the signed-in user or throws ApiException. Transport failures (no network,
        /// timeout, socket or connection errors) are swallowed by the catch blocks, so control
        /// falls through to the offline fallback. Server replies carrying an error status become
        /// ApiException and never reach the fallback.
        /// </summary>
        public async Task<User> LoginAsync(string username, string password, CancellationToken ct = default)
        {
            try
            {
                var resp = await _api.LoginAsync(new LoginRequest { Username = username, Password = password }, ct);
                if (resp is not null && resp.Ok && resp.Data is not null)
                {
                    // The token is stored before CurrentUser is set, so handlers of
                    // CurrentUserChanged can already read it.
                    await SecureStorage.Default.SetAsync("zw_token", resp.Data.Token);

                    CurrentUser = resp.Data.User;
                    IsOfflineMode = false;
                    _l10n.AdoptFromServer(resp.Data.Tenant?.BusinessType);

                    // Switch the local database to the logged-in tenant if it changed.
                    if (await _db.SwitchTenantIfNeededAsync() && _sync.IsRunning)
                        await _sync.StopAsync(ct);

                    // Sync runs in the background and does not block the login.
                    _ = Task.Run(() => _sync.StartAsync(ct));
                    return CurrentUser;
                }

                // A reply without Ok or Data lands here. The catch (ApiException) clause below
                // rethrows it, so it does not trigger the offline fallback.
                throw new ApiException("server_error", "تعذّر تسجيل الدخول", 500);
            }
            catch (HttpRequestException) { /* no network → offline fallback below */ }
            catch (TaskCanceledException) { /* timeout → offline fallback below */ }
            catch (Refit.ApiRequestException) { /* Refit's wrapped transport failure → offline fallback below */ }
            catch (Refit.ApiException ex)
            {
                ApiError? err = null;
                try
                {
                    // Reads the error code and message from the response body using web JSON
                    // defaults. An empty or non-envelope body throws inside this try, which leaves
                    // err null. For example, a 401 whose body is plain text becomes
                    // ApiException("server_error", generic message, 401).
                    err = System.Text.Json.JsonSerializer.Deserialize<ApiEnvelope<object>>(
                        ex.Content ?? string.Empty, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web))?.Error;
                }
                catch { /* body is not a JSON envelope */ }
                throw new ApiException(err?.Code ?? "server_error", err?.Message ?? "تعذّر تسجيل الدخول", (int)ex.StatusCode);
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex) when (ex.GetType().Name.Contains("Socket") || ex.GetType().Name.Contains("Connect"))
            { /* no network → offline fallback below */ }

            // Offline fallback — trial demo credentials only.
            var offline = TryOfflineLogin(username, password);
            // Reached only after a transport failure. Credentials that match no demo user are
            // reported as invalid_credentials with status 401 rather than as a network error.
            if (offline is null)
                throw new ApiException("invalid_credentials", "تعذّر الاتصال بالسيرفر، والبيانات لا تطابق وضع تجريبي محلي", 401);

            // Seeding completes before CurrentUser is set, so screens reacting to
            // CurrentUserChanged see the seeded local data.
            await _seeder.SeedIfEmptyAsync();
            CurrentUser = offline;
            // Assigned after CurrentUser, so a CurrentUserChanged handler reading IsOfflineMode
            // still sees the previous value. The same ordering applies on the server paths.
            IsOfflineMode = true;
            return CurrentUser;
        }

        public async Task LogoutAsync(CancellationToken ct = default)
        {
            // Sync is stopped before the token is removed and the user cleared.
            await _sync.StopAsync(ct);
            if (!IsOfflineMode)
            {
                // Any exception from the server logout is ignored so the local sign-out still
                // completes.
                try { await _api.LogoutAsync(ct); } catch { /* tolerate no network on logout */ }
            }
            // The token is removed even if the server call failed, so RestoreSessionAsync will not
            // reuse it.
            SecureStorage.Default.Remove("zw_token");
            CurrentUser = null;
            IsOfflineMode = false;
        }

        /// <summary>
        /// Makes no server call when no token is stored, and otherwise validates the token through
        /// MeAsync. Any exception, or a reply without Ok or Data, deletes the stored token, so an
        /// app start without network ends the saved session. Offline mode is never entered here.
        /// </summary>
        public async Task<User?> RestoreSessionAsync(CancellationToken ct = default)
        {
            var token = await SecureStorage.Default.GetAsync("zw_token");
            // An empty stored value is treated the same as no token.
            if (string.IsNullOrEmpty(token)) return null;

            try
            {
                var resp = await _api.MeAsync(ct);
                if (resp.Ok && resp.Data is not null)
                {
                    CurrentUser = resp.Data;
                    IsOfflineMode = false;
                    _l10n.AdoptFromServer(resp.Data.Tenant?.BusinessType);
                    if (await _db.SwitchTenantIfNeededAsync() && _sync.IsRunning)
                        await _sync.StopAsync(ct);
                    _ = Task.Run(() => _sync.StartAsync(ct)); // don't block app startup
                    return CurrentUser;
                }
            }
            catch { /* server unreachable or session rejected → drop the stored token */ }

            SecureStorage.Default.Remove("zw_token");
            return null;
        }

        /// <summary>
        /// Checks the password against one fixed constant first, then matches the username against
        /// three hard-coded users. Any other combination returns null. All demo users are in branch
        /// 1, and their permission lists use wildcard patterns such as "pos.*", with admin given
        /// "*".
        /// </summary>
        private static User? TryOfflineLogin(string username, string password)
        {
            // Fixed demo credentials for the brief trial period only.
            if (password != "DEMO_PASSWORD_PLACEHOLDER") return null;
            return username switch
            {
                "khaled" => new User
                {
                    Id = 2, Username = "khaled", FullName = "خالد سليم (وضع تجريبي)",
                    RoleId = 2, RoleCode = "manager",
                    RolePerms = new System.Collections.Generic.List<string> { "pos.*", "sales.*", "inventory.*", "customers.*", "reports.read", "employees.read" },
                    BranchId = 1, BranchName = "الفرع الرئيسي"
                },
                "mona" => new User
                {
                    Id = 3, Username = "mona", FullName = "منى حسن (وضع تجريبي)",
                    RoleId = 5, RoleCode = "cashier_sr",
                    RolePerms = new System.Collections.Generic.List<string> { "pos.sell", "pos.refund", "customers.read", "customers.create" },
                    BranchId = 1, BranchName = "الفرع الرئيسي"
                },
                "admin" => new User
                {
                    Id = 1, Username = "admin", FullName = "مدير النظام (وضع تجريبي)",
                    RoleId = 1, RoleCode = "admin",
                    RolePerms = new System.Collections.Generic.List<string> { "*" },
                    BranchId = 1, BranchName = "الفرع الرئيسي"
                },
                _ => null
            };
        }
    }
}
