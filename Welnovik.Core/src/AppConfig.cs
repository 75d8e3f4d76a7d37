/*
 * Holds fixed app settings: the default API base address, the names of the preference keys under
 * which values are stored, the local database file name, and the intervals for the outbox push and
 * delta pull timers.
 */
using System;

namespace Welnovik.Core;

public static class AppConfig
{
    public const string DefaultApiBase = "https://pos-backend.example/api";

    // Preference keys
    public const string ApiBaseKey = "zw_api_base";
    public const string TenantSlugKey = "zw_tenant_slug";
    public const string AuthTokenKey = "zw_token";
    public const string DbKeyKey = "zw_db_key";
    public const string DeviceIdKey = "zw_device_id";

    public const string LocalDbFilename = "welnovik.db";

    public static readonly TimeSpan OutboxPushInterval = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan DeltaPullInterval = TimeSpan.FromMinutes(2);
}
