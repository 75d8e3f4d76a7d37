/*
 * Declares HTTP bindings that Refit turns into working clients at runtime. Each method maps one
 * verb and relative route to a request: an {id} placeholder is filled from the id argument,
 * [Query] arguments become query-string keys spelled exactly as the parameter names, and a [Body]
 * argument is serialized as the request body. The interfaces hold no state and do not depend on
 * one another, so each can be created and used on its own. Many calls take or return plain object,
 * which leaves building the payload and reading the response to the caller.
 */
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>
/// Refit interfaces for every Welnovik REST endpoint. These are mechanical bindings —
/// business logic lives elsewhere. Each method returns the ApiEnvelope&lt;T&gt; shape
/// the server emits, so callers can decide how to surface `status` to the UI.
/// </summary>
public interface IMembershipPlansApi
{
    /// <summary>
    /// A null all is left out of the query, while any value such as 1 is sent as all=1.
    /// </summary>
    [Get("/membership-plans")]
    Task<ApiEnvelope<List<MembershipPlan>>> ListAsync([Query] int? all = null, CancellationToken ct = default);

    /// <summary>
    /// The payload is serialized as given, so an anonymous object works and its property names
    /// become the JSON field names under the serializer settings in use.
    /// </summary>
    [Post("/membership-plans")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// The id goes only into the path, and the payload is sent unchanged as the PATCH body.
    /// </summary>
    [Patch("/membership-plans/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Delete("/membership-plans/{id}")]
    Task<ApiEnvelope<object>> DeleteAsync(long id, CancellationToken ct = default);
}

/// <summary>
/// Company settings are typed in both directions, but the branch and unit writes take untyped
/// payloads and return untyped data.
/// </summary>
public interface ISettingsApi
{
    [Get("/settings")]
    Task<ApiEnvelope<CompanySettings>> GetCompanyAsync(CancellationToken ct = default);

    /// <summary>
    /// The whole CompanySettings object is serialized, so every property it carries is sent,
    /// including ones the caller did not change.
    /// </summary>
    [Patch("/settings")]
    Task<ApiEnvelope<CompanySettings>> UpdateCompanyAsync([Body] CompanySettings settings, CancellationToken ct = default);

    [Get("/settings/branches")]
    Task<ApiEnvelope<List<BranchDto>>> ListBranchesAsync(CancellationToken ct = default);

    [Post("/settings/branches")]
    Task<ApiEnvelope<object>> CreateBranchAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/settings/branches/{id}")]
    Task<ApiEnvelope<object>> UpdateBranchAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Units can be created, updated and listed here, but no delete route is declared.
    /// </summary>
    [Post("/settings/units")]
    Task<ApiEnvelope<object>> CreateUnitAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/settings/units/{id}")]
    Task<ApiEnvelope<object>> UpdateUnitAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Get("/settings/categories")]
    Task<ApiEnvelope<List<CategoryDto>>> ListCategoriesAsync(CancellationToken ct = default);

    [Get("/settings/units")]
    Task<ApiEnvelope<List<UnitDto>>> ListUnitsAsync(CancellationToken ct = default);
}

public interface IProductsApi
{
    /// <summary>
    /// Because page and per_page are not nullable they are always sent, so calling ListAsync() with
    /// no arguments requests /products?page=1&amp;per_page=50.
    /// </summary>
    [Get("/products")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? q = null,
        [Query] long? category_id = null,
        [Query] long? branch_id = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        CancellationToken ct = default);

    [Get("/products/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/products")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/products/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface ISuppliersApi
{
    /// <summary>
    /// has_debt is a string, so the caller supplies whatever literal value the server expects.
    /// </summary>
    [Get("/suppliers")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? q = null,
        [Query] string? has_debt = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        CancellationToken ct = default);

    [Get("/suppliers/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    /// <summary>
    /// from and to are passed through as plain strings, so the caller formats any dates, and a null
    /// bound is dropped from the query.
    /// </summary>
    [Get("/suppliers/{id}/statement")]
    Task<ApiEnvelope<object>> StatementAsync(long id, [Query] string? from = null, [Query] string? to = null, CancellationToken ct = default);

    [Post("/suppliers")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/suppliers/{id}")]
    Task<ApiEnvelope<object>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// This records a payment against the supplier itself, while IPurchasesApi.PayAsync records one
    /// against a single purchase.
    /// </summary>
    [Post("/suppliers/{id}/payments")]
    Task<ApiEnvelope<object>> PayAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface IPurchasesApi
{
    /// <summary>
    /// The default page size here is 25, not the 50 used by the other list calls.
    /// </summary>
    [Get("/purchases")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? status = null,
        [Query] long? supplier_id = null,
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] int page = 1,
        [Query] int per_page = 25,
        CancellationToken ct = default);

    [Get("/purchases/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/purchases")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Receive, pay and return are separate POST actions on one purchase, and each one takes its
    /// own caller-built body.
    /// </summary>
    [Post("/purchases/{id}/receive")]
    Task<ApiEnvelope<object>> ReceiveAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/purchases/{id}/pay")]
    Task<ApiEnvelope<object>> PayAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/purchases/{id}/return")]
    Task<ApiEnvelope<object>> ReturnAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface ISyncApi
{
    /// <summary>
    /// Both the request and the response are typed, unlike most write calls in this file.
    /// </summary>
    [Post("/sync/push")]
    Task<ApiEnvelope<SyncPushResponse>> PushAsync([Body] SyncPushRequest req, CancellationToken ct = default);

    /// <summary>
    /// No argument has a default, so every caller must pass all four explicitly; any that are null
    /// are left out, and for example a pull with since set to null carries no since key at all.
    /// </summary>
    [Get("/sync/pull")]
    Task<ApiEnvelope<SyncPullResponse>> PullAsync(
        [Query] string? since,
        [Query] long? branch_id,
        [Query] string? entities,
        [Query] string? device_id,
        CancellationToken ct = default);
}

public interface IInvoicesApi
{
    /// <summary>
    /// Every filter is optional and dropped when null; only page and per_page are always present.
    /// </summary>
    [Get("/invoices")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] long? branch_id = null,
        [Query] long? customer_id = null,
        [Query] string? status = null,
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] string? q = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        CancellationToken ct = default);

    [Get("/invoices/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/invoices")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Post("/invoices/{id}/refund")]
    Task<ApiEnvelope<object>> RefundAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Cancel sends no body, whereas RefundAsync posts a caller-built payload.
    /// </summary>
    [Post("/invoices/{id}/cancel")]
    Task<ApiEnvelope<object>> CancelAsync(long id, CancellationToken ct = default);
}

public interface IMembersApi
{
    /// <summary>
    /// The two optional flags are ints, so include_inactive: 1 with expiring_within: 7 adds
    /// include_inactive=1&amp;expiring_within=7 alongside page=1&amp;per_page=50.
    /// </summary>
    [Get("/members")]
    Task<ApiEnvelope<List<MemberRow>>> ListAsync(
        [Query] string? q = null,
        [Query] string? status = null,
        [Query] long? group_id = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        [Query] int? include_inactive = null,
        [Query] int? expiring_within = null,
        CancellationToken ct = default);

    /// <summary>
    /// Every member read and write is deserialized as MemberDetail, so callers get a typed record
    /// back rather than raw data.
    /// </summary>
    [Get("/members/{id}")]
    Task<ApiEnvelope<MemberDetail>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/members")]
    Task<ApiEnvelope<MemberDetail>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/members/{id}")]
    Task<ApiEnvelope<MemberDetail>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/members/{id}/renew")]
    Task<ApiEnvelope<MemberDetail>> RenewAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Freeze takes a body, while UnfreezeAsync posts with none.
    /// </summary>
    [Post("/members/{id}/freeze")]
    Task<ApiEnvelope<MemberDetail>> FreezeAsync(long id, [Body] object payload, CancellationToken ct = default);

    [Post("/members/{id}/unfreeze")]
    Task<ApiEnvelope<MemberDetail>> UnfreezeAsync(long id, CancellationToken ct = default);

    /// <summary>
    /// The request goes out as multipart/form-data, with the StreamPart supplying the stream, file
    /// name and content type under the form field name file. The caller owns that stream, and it
    /// must stay readable until the returned task completes.
    /// </summary>
    [Multipart]
    [Post("/members/{id}/photo")]
    Task<ApiEnvelope<PhotoResult>> UploadPhotoAsync(long id, [AliasAs("file")] StreamPart file, CancellationToken ct = default);

    /// <summary>
    /// The delete call returns the same PhotoResult shape as the upload.
    /// </summary>
    [Delete("/members/{id}/photo")]
    Task<ApiEnvelope<PhotoResult>> DeletePhotoAsync(long id, CancellationToken ct = default);
}

public interface ITrainersApi
{
    [Get("/trainers")]
    Task<ApiEnvelope<List<TrainerRow>>> ListAsync(CancellationToken ct = default);

    [Get("/trainers/{id}")]
    Task<ApiEnvelope<TrainerRow>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/trainers")]
    Task<ApiEnvelope<TrainerRow>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/trainers/{id}")]
    Task<ApiEnvelope<TrainerRow>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Payouts post an untyped payload against one trainer and return untyped data.
    /// </summary>
    [Post("/trainers/{id}/payouts")]
    Task<ApiEnvelope<object>> PayCommissionsAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface IReportsApi
{
    /// <summary>
    /// from, to and branch_id are each left out when null, so a call with no arguments asks for the
    /// report with no filters.
    /// </summary>
    [Get("/reports/pnl")]
    Task<ApiEnvelope<PnlReport>> ProfitAndLossAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] int? branch_id = null,
        CancellationToken ct = default);

    /// <summary>
    /// month is sent as the caller's string, unchanged.
    /// </summary>
    [Get("/reports/vat")]
    Task<ApiEnvelope<VatReport>> VatAsync([Query] string? month = null, CancellationToken ct = default);

    [Get("/reports/sales-daily")]
    Task<ApiEnvelope<List<DailySalesRow>>> SalesDailyAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] int? branch_id = null,
        CancellationToken ct = default);

    [Get("/reports/membership")]
    Task<ApiEnvelope<MembershipReport>> MembershipAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        CancellationToken ct = default);

    [Get("/reports/inventory-value")]
    Task<ApiEnvelope<InventoryValueReport>> InventoryValueAsync(CancellationToken ct = default);

    [Get("/reports/customer-debts")]
    Task<ApiEnvelope<List<CustomerDebtRow>>> CustomerDebtsAsync(CancellationToken ct = default);

    [Get("/reports/loyalty")]
    Task<ApiEnvelope<List<LoyaltyRow>>> LoyaltyAsync(CancellationToken ct = default);

    [Get("/reports/trainer-commissions")]
    Task<ApiEnvelope<TrainerCommissionsReport>> TrainerCommissionsAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        CancellationToken ct = default);

    /// <summary>
    /// limit is not nullable, so limit=20 is sent even when the caller omits it.
    /// </summary>
    [Get("/reports/top-products")]
    Task<ApiEnvelope<List<TopProductRow>>> TopProductsAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] int limit = 20,
        CancellationToken ct = default);
}

public interface IGroupsApi
{
    /// <summary>
    /// Groups follow the same typed list, show, create and update pattern as trainers, with no
    /// delete route.
    /// </summary>
    [Get("/groups")]
    Task<ApiEnvelope<List<GroupRow>>> ListAsync(CancellationToken ct = default);

    [Get("/groups/{id}")]
    Task<ApiEnvelope<GroupRow>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/groups")]
    Task<ApiEnvelope<GroupRow>> CreateAsync([Body] object payload, CancellationToken ct = default);

    [Patch("/groups/{id}")]
    Task<ApiEnvelope<GroupRow>> UpdateAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface IExpensesApi
{
    [Get("/expenses")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? from = null,
        [Query] string? to = null,
        [Query] long? category_account_id = null,
        [Query] string? method = null,
        [Query] string? status = null,
        [Query] string? q = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        CancellationToken ct = default);

    /// <summary>
    /// This literal route takes no parameter; ShowAsync binds its segment to a long id.
    /// </summary>
    [Get("/expenses/categories")]
    Task<ApiEnvelope<List<object>>> CategoriesAsync(CancellationToken ct = default);

    [Get("/expenses/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);

    [Post("/expenses")]
    Task<ApiEnvelope<object>> CreateAsync([Body] object payload, CancellationToken ct = default);

    /// <summary>
    /// Voiding an expense posts a caller-built body, unlike cancelling an invoice, which sends
    /// none.
    /// </summary>
    [Post("/expenses/{id}/void")]
    Task<ApiEnvelope<object>> VoidAsync(long id, [Body] object payload, CancellationToken ct = default);
}

public interface IInstallmentsApi
{
    /// <summary>
    /// The text filter is named search here, so the query key is search=, not the q= used by the
    /// other list calls.
    /// </summary>
    [Get("/installments")]
    Task<ApiEnvelope<List<object>>> ListAsync(
        [Query] string? filter = null,
        [Query] string? search = null,
        [Query] int page = 1,
        [Query] int per_page = 50,
        CancellationToken ct = default);

    /// <summary>
    /// Only list and show are declared, so this client can read installments but not create or
    /// change them.
    /// </summary>
    [Get("/installments/{id}")]
    Task<ApiEnvelope<object>> ShowAsync(long id, CancellationToken ct = default);
}
