/*
 * Builds the app's object graph on demand through static properties that each create their
 * instance on first read and cache it in a private static field, so later reads share that
 * instance. Every repository takes the one Database, and reading AutoSyncService first builds the
 * sync service, the three repositories and the auth manager through their properties.
 * EnsureBootstrapped builds most of these up front by reading each property once, and the API runs
 * on an HttpClient with an auth handler and a 10-second timeout.
 */
using System.IO;
using Microsoft.Extensions.Http;
using Welnovik.Api;
using Welnovik.Api.Models;
using Welnovik.App.ViewModels;
using Welnovik.Core.Services;
using Welnovik.Data;
using Welnovik.Data.Repositories;
using Welnovik.Sync.Services;

#pragma warning disable CA2252, MVVMTK0045

namespace Welnovik.App.Services;

/// <summary>
/// Composition root: lazily constructs repositories, AutoSyncService, auth manager, API services, and ViewModels.
/// </summary>
public static class MauiHost
{
    /// <summary>
    /// Backing fields for the lazy properties; each stays null until its property is first read.
    /// </summary>
    private static WelnovikDatabase? _database;
    private static MemberRepository? _memberRepository;
    private static DebtRepository? _debtRepository;
    private static ChargeRepository? _chargeRepository;
    private static IWelnovikApi? _welnovikApi;
    private static ApiAuthHttpHandler? _apiAuthHttpHandler;
    private static SyncService? _syncService;
    private static AuthenticationManager? _authenticationManager;
    private static AutoSyncService? _autoSyncService;
    private static ApiKeyService? _apiKeyService;
    private static ReminderSenderService? _reminderSenderService;
    /// <summary>
    /// Set only at the end of EnsureBootstrapped, so repeat calls return at once.
    /// </summary>
    private static bool _bootstrapped;

    /// <summary>
    /// Returns a new view model on each call, each built on the same shared member repository.
    /// </summary>
    public static MembersViewModel CreateMembersViewModel() => new(MemberRepository);

    /// <summary>
    /// Used as the HttpClient timeout in CreateWelnovikApi.
    /// </summary>
    private static readonly TimeSpan ApiTimeout = TimeSpan.FromSeconds(10);

    public static TimeSpan DataRefreshInterval { get; } = TimeSpan.FromMinutes(15);

    /// <summary>
    /// The first access creates the SQLite database as welnovik.db3 in the app data directory. Every
    /// repository below goes through this property.
    /// </summary>
    public static WelnovikDatabase Database => _database ??= CreateDatabase();

    public static MemberRepository MemberRepository => _memberRepository ??= new MemberRepository(Database);

    public static DebtRepository DebtRepository => _debtRepository ??= new DebtRepository(Database);

    public static ChargeRepository ChargeRepository => _chargeRepository ??= new ChargeRepository(Database);

    public static IWelnovikApi WelnovikApi => _welnovikApi ??= CreateWelnovikApi();

    public static SyncService SyncService => _syncService ??= new SyncService();

    public static AuthenticationManager AuthenticationManager => _authenticationManager ??= new AuthenticationManager();

    public static AutoSyncService AutoSyncService => _autoSyncService ??= new AutoSyncService(SyncService, MemberRepository, DebtRepository, ChargeRepository, AuthenticationManager);

    public static ApiKeyService ApiKeyService => _apiKeyService ??= new ApiKeyService();

    public static ReminderSenderService ReminderSenderService => _reminderSenderService ??= new ReminderSenderService(ApiKeyService);

    /// <summary>
    /// Initializes database repositories, sync service, and auth manager on first call.
    /// </summary>
    public static void EnsureBootstrapped()
    {
        if (_bootstrapped)
        {
            return;
        }

        // These discarded reads run only for the side effect of the lazy initializers. Reading the
        // repositories also creates Database, while AutoSyncService is not read here and stays
        // unbuilt until first used.
        _ = WelnovikApi;
        _ = MemberRepository;
        _ = DebtRepository;
        _ = ChargeRepository;
        _ = SyncService;
        _ = AuthenticationManager;
        _ = ApiKeyService;
        _ = ReminderSenderService;
        _bootstrapped = true;
    }

    private static WelnovikDatabase CreateDatabase()
    {
        var dbPath = Path.Combine(FileSystem.AppDataDirectory, "welnovik.db3");
        return new WelnovikDatabase(dbPath);
    }

    private static IWelnovikApi CreateWelnovikApi()
    {
        // Requests pass through the auth handler before the inner HttpClientHandler sends them.
        // The handler gets ApiKeyService.Instance, not the ApiKeyService property, and is also
        // kept in _apiAuthHttpHandler.
        _apiAuthHttpHandler = new ApiAuthHttpHandler(ApiKeyService.Instance)
        {
            InnerHandler = new HttpClientHandler(),
        };

        var http = new HttpClient(_apiAuthHttpHandler)
        {
            Timeout = ApiTimeout,
        };

        return new WelnovikApi(http);
    }
}
