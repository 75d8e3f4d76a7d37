/*
 * Implements the reports interface over HTTP with Refit. Each method packs its arguments into an
 * object array in parameter order, then asks requestBuilder for a delegate chosen by method name
 * and a static array of parameter types. It runs that delegate against Client, casts the returned
 * object to the interface's task type and awaits it. Several reports appear twice: a public method
 * serves callers holding the concrete class, and an explicit interface implementation serves
 * callers holding IReportsApi. The verb, path and parameter mapping come from the attributes on
 * IReportsApi, not from this class.
 */
namespace Refit.Implementation;

#pragma warning disable

/// <inheritdoc />
internal static partial class Generated
{
    partial class WelnovikApiIReportsApi : global::Welnovik.Api.IReportsApi
    {
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(string), typeof(int?), typeof(global::System.Threading.CancellationToken) };
    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };

    /// <summary>
    /// Lookup key for the public SalesDailyAsync. Refit uses these types with the name to pick the
    /// interface method, so int? must stay nullable and the order must match the declaration, or
    /// the lookup fails or lands on another overload.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(string), typeof(string), typeof(int?), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.DailySalesRow>>> SalesDailyAsync(string from, string to, int? branch_id, global::System.Threading.CancellationToken ct)
        {
            // Slots follow the signature (from, to, branch_id, ct) because the delegate reads them
            // by position. A null branch_id boxes to a null element rather than being removed, so
            // the array always has four entries.
            var ______arguments = new object[] { from, to, branch_id, ct };
            // Returns a delegate over the HttpClient and the argument array that builds and sends
            // the request described by IReportsApi.SalesDailyAsync; this line does no network work
            // itself.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SalesDailyAsync", ______typeParameters1);
            // Invoking the delegate starts the send and yields an object. The cast must name the
            // interface's exact return type, and a mismatch throws InvalidCastException here at
            // run time rather than failing at compile time.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.DailySalesRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context. Failures of the request, and cancellation through ct, surface from this
            // await.
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for MembershipAsync: two strings and a token. from and to travel as plain strings, so no
    /// date parsing or range check happens on this side, and an inverted range reaches the server
    /// unchanged.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MembershipReport>> MembershipAsync(string from, string to, global::System.Threading.CancellationToken ct)
        {
            // Three slots in declaration order, one per type in the key above.
            var ______arguments = new object[] { from, to, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("MembershipAsync", ______typeParameters2);
            // The task completes once Refit has turned the response into
            // ApiEnvelope<MembershipReport>, a single report object rather than a list.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MembershipReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// A key holding only CancellationToken. Refit treats the token as a cancellation signal for
    /// the send, not as request data, so this report is requested with no caller-supplied values.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.InventoryValueReport>> InventoryValueAsync(global::System.Threading.CancellationToken ct)
        {
            // ct still takes a slot here; it is the only path by which the caller's cancellation
            // reaches the HTTP send.
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("InventoryValueAsync", ______typeParameters3);
            // Cast to the inventory value envelope, a single object as named in the interface.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.InventoryValueReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Same single-token key as inventory value, kept as a separate array per method. The arrays
    /// are never written after initialization in this class, so the separate copies behave
    /// identically.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CustomerDebtRow>>> CustomerDebtsAsync(global::System.Threading.CancellationToken ct)
        {
            // Only ct is forwarded, so which customers appear is left entirely to the server's
            // handling of this request.
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CustomerDebtsAsync", ______typeParameters4);
            // The envelope wraps a List<CustomerDebtRow>, and the cast requires that exact generic
            // shape; changing the interface to another collection type means changing this cast
            // too.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CustomerDebtRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.LoyaltyRow>>> LoyaltyAsync(global::System.Threading.CancellationToken ct)
        {
            // Like customer debts, the loyalty request carries no caller data beyond the
            // cancellation token.
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("LoyaltyAsync", ______typeParameters5);
            // Cast to an envelope of List<LoyaltyRow>; the rows are returned as deserialized, with
            // no filtering here.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.LoyaltyRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// This key equals the membership key (string, string, token), so the method name is what tells
    /// the two apart in the builder.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerCommissionsReport>> TrainerCommissionsAsync(string from, string to, global::System.Threading.CancellationToken ct)
        {
            // from and to are forwarded as received, null included; a null string becomes a null
            // slot and Refit decides how to render it.
            var ______arguments = new object[] { from, to, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("TrainerCommissionsAsync", ______typeParameters6);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerCommissionsReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key with a plain int for limit, unlike the nullable branch_id in the sales keys. typeof(int)
    /// and typeof(int?) are different types, so the two must not be swapped.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TopProductRow>>> TopProductsAsync(string from, string to, int limit, global::System.Threading.CancellationToken ct)
        {
            // Example: a limit of 10 gives { from, to, 10, ct } with 10 boxed as Int32. Since
            // limit is not nullable, the third slot is never null.
            var ______arguments = new object[] { from, to, limit, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("TopProductsAsync", ______typeParameters7);
            // Cast to an envelope of List<TopProductRow>; no ranking or trimming to limit rows is
            // applied in this class.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TopProductRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for the explicit ProfitAndLossAsync: the same four-type layout as sales daily, optional
    /// branch included.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(string), typeof(string), typeof(int?), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit implementation, reachable only through an IReportsApi reference; it sends the
        /// request the interface declares for ProfitAndLossAsync.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PnlReport>> global::Welnovik.Api.IReportsApi.ProfitAndLossAsync(string from, string to, int? branch_id, global::System.Threading.CancellationToken ct)
        {
            // Same positional layout as sales daily: from, to, optional branch_id, ct.
            var ______arguments = new object[] { from, to, branch_id, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ProfitAndLossAsync", ______typeParameters8);
            // Cast to the profit-and-loss envelope, a single report object rather than a list.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PnlReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key with one string before the token, for the single month argument.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.VatReport>> global::Welnovik.Api.IReportsApi.VatAsync(string month, global::System.Threading.CancellationToken ct)
        {
            // month is passed as received; its format is not checked here.
            var ______arguments = new object[] { month, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("VatAsync", ______typeParameters9);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.VatReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for the explicit SalesDailyAsync. It lists the same types as the public version's key,
    /// so both paths resolve to the same interface method.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(string), typeof(string), typeof(int?), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Interface callers land here, while concrete-class callers land on the public
        /// SalesDailyAsync. With equal keys and equal argument layouts, both send the same request
        /// for the same inputs.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.DailySalesRow>>> global::Welnovik.Api.IReportsApi.SalesDailyAsync(string from, string to, int? branch_id, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { from, to, branch_id, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("SalesDailyAsync", ______typeParameters10);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.DailySalesRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit MembershipAsync, the interface-side twin of the public method. It repeats the
        /// same three-slot layout, so an edit to one should be mirrored in the other.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MembershipReport>> global::Welnovik.Api.IReportsApi.MembershipAsync(string from, string to, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { from, to, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("MembershipAsync", ______typeParameters11);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MembershipReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit InventoryValueAsync; as with its public twin, only the token is forwarded.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.InventoryValueReport>> global::Welnovik.Api.IReportsApi.InventoryValueAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("InventoryValueAsync", ______typeParameters12);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.InventoryValueReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters13 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit CustomerDebtsAsync with the same single-token key and list cast as the public
        /// method.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CustomerDebtRow>>> global::Welnovik.Api.IReportsApi.CustomerDebtsAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CustomerDebtsAsync", ______typeParameters13);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CustomerDebtRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters14 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit LoyaltyAsync. A change to LoyaltyRow or to the envelope's list type must be
        /// reflected in both this cast and the public one.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.LoyaltyRow>>> global::Welnovik.Api.IReportsApi.LoyaltyAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("LoyaltyAsync", ______typeParameters14);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.LoyaltyRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters15 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit TrainerCommissionsAsync; the string range is forwarded unchanged, as in the
        /// public version.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerCommissionsReport>> global::Welnovik.Api.IReportsApi.TrainerCommissionsAsync(string from, string to, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { from, to, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("TrainerCommissionsAsync", ______typeParameters15);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerCommissionsReport>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters16 = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit TopProductsAsync; limit keeps its plain int type in both the key and the boxed
        /// argument.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TopProductRow>>> global::Welnovik.Api.IReportsApi.TopProductsAsync(string from, string to, int limit, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { from, to, limit, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("TopProductsAsync", ______typeParameters16);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TopProductRow>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            // Like every method in this class, this returns the awaited envelope without
            // inspecting its contents.
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }
    }
}
