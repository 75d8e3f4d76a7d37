using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welnovik.Core.Models;

/// <summary>يطابق جسم POST /api/sync/push.</summary>
public sealed class SyncPushRequest
{
    /// <summary>
    /// Key names follow the server's snake_case wire format; renaming a JsonPropertyName silently
    /// drops the field on push.
    /// </summary>
    [JsonPropertyName("device_id")]
    public string DeviceId { get; set; } = "";

    /// <summary>
    /// Defaults to an empty list so a request built without ops still serializes as an empty array
    /// rather than null.
    /// </summary>
    [JsonPropertyName("ops")]
    public List<SyncOp> Ops { get; set; } = new();
}

/// <summary>نتيجة دفعة واحدة داخل رد POST /api/sync/push.</summary>
public sealed class SyncPushResponse
{
    /// <summary>
    /// Initialized empty so a response missing "results" deserializes to an empty list instead of
    /// null.
    /// </summary>
    [JsonPropertyName("results")]
    public List<SyncOpResult> Results { get; set; } = new();

    /// <summary>
    /// Kept as the raw server string; no parsing or time-zone conversion happens here.
    /// </summary>
    [JsonPropertyName("server_ts")]
    public string ServerTs { get; set; } = "";
}

/// <summary>
/// يطابق رد GET /api/sync/pull بالجداول المدعومة على السيرفر.
/// كل جدول نحتفظ به كـ <see cref="JsonElement"/> خام بدلاً من الـ deserialization
/// الفوري — <see cref="JsonElement"/> يعطي المرونة للوصول لحقول إضافية بدون فقدان
/// القدرة على التحويل لاحقاً.
/// </summary>
public sealed class SyncPullResponse
{
    /// <summary>
    /// Every table is nullable: a key absent from the response stays null, which is distinct from a
    /// present but empty array.
    /// </summary>
    [JsonPropertyName("branches")]
    public JsonElement? Branches { get; set; }

    [JsonPropertyName("categories")]
    public JsonElement? Categories { get; set; }

    [JsonPropertyName("units")]
    public JsonElement? Units { get; set; }

    [JsonPropertyName("accounts")]
    public JsonElement? Accounts { get; set; }

    [JsonPropertyName("roles")]
    public JsonElement? Roles { get; set; }

    [JsonPropertyName("company_settings")]
    public JsonElement? CompanySettings { get; set; }

    [JsonPropertyName("products")]
    public JsonElement? Products { get; set; }

    [JsonPropertyName("customers")]
    public JsonElement? Customers { get; set; }

    [JsonPropertyName("suppliers")]
    public JsonElement? Suppliers { get; set; }

    [JsonPropertyName("invoices")]
    public JsonElement? Invoices { get; set; }

    [JsonPropertyName("purchase_orders")]
    public JsonElement? PurchaseOrders { get; set; }

    [JsonPropertyName("stock")]
    public JsonElement? Stock { get; set; }

    /// <summary>
    /// Gym tables sit beside the retail ones in the same response; each one is independent and may
    /// be null on its own.
    /// </summary>
    [JsonPropertyName("members")]
    public JsonElement? Members { get; set; }

    [JsonPropertyName("trainers")]
    public JsonElement? Trainers { get; set; }

    [JsonPropertyName("training_groups")]
    public JsonElement? TrainingGroups { get; set; }

    [JsonPropertyName("attendance")]
    public JsonElement? Attendance { get; set; }

    [JsonPropertyName("invoice_refunds")]
    public JsonElement? InvoiceRefunds { get; set; }

    [JsonPropertyName("drawer_sessions")]
    public JsonElement? DrawerSessions { get; set; }

    [JsonPropertyName("held_carts")]
    public JsonElement? HeldCarts { get; set; }

    /// <summary>توقيت الخادم لهذا الرد.</summary>
    [JsonPropertyName("server_ts")]
    public string ServerTs { get; set; } = "";

    /// <summary>
    /// <c>true</c> لو ترك الخادم جداول بعدها صفوف أكثر من الحد الأقصى لكل
    /// دفعة — يجب متابعة السحب حتى يصبح <c>false</c> وإلا تُحفظ دفعة جزئية على
    /// أنها الصورة الكاملة.
    /// </summary>
    [JsonPropertyName("has_more")]
    public bool HasMore { get; set; }
}
