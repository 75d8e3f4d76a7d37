/*
 * Implements the settings interface over HTTP with Refit, covering company settings, branches,
 * units and categories. The constructor stores the HttpClient and the request builder. Every
 * method then packs its arguments into an object array in declaration order and asks the builder
 * for a delegate picked by method name and a static parameter-type array. It runs that delegate
 * against Client, casts the result to the interface's task type and awaits it. Each operation
 * exists twice, once public and once as an explicit ISettingsApi implementation, with equal keys,
 * so both forms send the same request.
 */
namespace Refit.Implementation;

#pragma warning disable

/// <inheritdoc />
internal static partial class Generated
{
    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Welnovik.ApiRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class WelnovikApiISettingsApi : global::Welnovik.Api.ISettingsApi
    {
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }
    /// <summary>
    /// Builds the per-method delegates from the attributes on ISettingsApi; it is set once in the
    /// constructor and shared by all methods.
    /// </summary>
    readonly global::Refit.IRequestBuilder requestBuilder;

    /// <summary>
    /// Takes both collaborators from the caller and creates neither, so the HttpClient's base
    /// address, handlers and lifetime are whatever the caller configured.
    /// </summary>
    public WelnovikApiISettingsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        // Exposed through Client, so the HttpClient behind every request can be reached from
        // outside.
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <summary>
    /// Key for GetCompanyAsync: a lone token, so the read sends no caller data.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>> GetCompanyAsync(global::System.Threading.CancellationToken ct)
        {
            // The token is the only value passed; it governs cancellation of the send rather than
            // becoming part of the request.
            var ______arguments = new object[] { ct };
            // Builds the delegate for the interface's GetCompanyAsync; no request is sent until
            // the delegate is invoked on the next line.
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCompanyAsync", ______typeParameters);
            // Invoking the delegate starts the request. The cast fixes the result to
            // ApiEnvelope<CompanySettings>, and a different declared return type on the interface
            // would throw InvalidCastException here.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            // The awaited envelope is returned unchanged; errors from the send or from reading the
            // response propagate from this await.
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for UpdateCompanyAsync, listing CompanySettings by its declared type; the run-time type
    /// of the settings object plays no part in choosing the interface method.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.CompanySettings), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>> UpdateCompanyAsync(global::Welnovik.Core.Models.CompanySettings settings, global::System.Threading.CancellationToken ct)
        {
            // settings comes first and ct second, matching the signature. A null settings is
            // stored as a null slot and handed to Refit unchanged.
            var ______arguments = new object[] { settings, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateCompanyAsync", ______typeParameters0);
            // The update returns the same model type it sends, so callers receive a
            // CompanySettings taken from the server's response.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for ListBranchesAsync. Single-token keys recur for each list method in this class, one
    /// array per method.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.BranchDto>>> ListBranchesAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListBranchesAsync", ______typeParameters1);
            // Cast to an envelope of List<BranchDto>, the typed form of branches; the branch
            // writes below return untyped envelopes instead.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.BranchDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for CreateBranchAsync uses typeof(object), matching the declared payload type, so any
    /// payload object goes through this same key.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateBranchAsync(object payload, global::System.Threading.CancellationToken ct)
        {
            // payload can be any object, such as an anonymous type; its shape is not checked here
            // and it is handed to Refit as is.
            var ______arguments = new object[] { payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateBranchAsync", ______typeParameters2);
            // The response is cast to ApiEnvelope<object>, so the created branch comes back
            // untyped and callers must read its contents themselves.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for UpdateBranchAsync: the id, typed long, comes before the payload, mirroring the
    /// signature order.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateBranchAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
            // Example: updating branch 7 gives { 7L, payload, ct }. The 7 is boxed as Int64, and
            // the builder maps it to whatever part of the request the interface assigns to id.
            var ______arguments = new object[] { id, payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateBranchAsync", ______typeParameters3);
            // As with branch creation, the result stays an untyped ApiEnvelope<object>.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// CreateUnitAsync shares CreateBranchAsync's key shape (object, token); the method name alone
    /// separates them in the builder.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateUnitAsync(object payload, global::System.Threading.CancellationToken ct)
        {
            // Same two-slot layout as branch creation: payload, then ct.
            var ______arguments = new object[] { payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUnitAsync", ______typeParameters4);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for UpdateUnitAsync, with the same long, object, token shape as the branch update.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateUnitAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
            // id, payload and ct go in declaration order; swapping id and payload would put a
            // boxed long in the payload position.
            var ______arguments = new object[] { id, payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUnitAsync", ______typeParameters5);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    /// <summary>
    /// Key for ListCategoriesAsync, token only.
    /// </summary>
    static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CategoryDto>>> ListCategoriesAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListCategoriesAsync", ______typeParameters6);
            // Cast to an envelope of List<CategoryDto>; the list is returned as deserialized.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CategoryDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.UnitDto>>> ListUnitsAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListUnitsAsync", ______typeParameters7);
            // Reads units as List<UnitDto>, the typed counterpart to the untyped unit writes
            // above.
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.UnitDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit GetCompanyAsync for ISettingsApi callers. Its key equals the public one, so
        /// both resolve to the same interface method.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>> global::Welnovik.Api.ISettingsApi.GetCompanyAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCompanyAsync", ______typeParameters8);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.CompanySettings), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit UpdateCompanyAsync with the same settings-then-token layout as the public
        /// method; edits to either should be mirrored in the other.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>> global::Welnovik.Api.ISettingsApi.UpdateCompanyAsync(global::Welnovik.Core.Models.CompanySettings settings, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { settings, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateCompanyAsync", ______typeParameters9);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.CompanySettings>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit ListBranchesAsync, casting to the same List&lt;BranchDto&gt; envelope as its
        /// public twin.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.BranchDto>>> global::Welnovik.Api.ISettingsApi.ListBranchesAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListBranchesAsync", ______typeParameters10);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.BranchDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit CreateBranchAsync; the payload stays an untyped object here as well.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISettingsApi.CreateBranchAsync(object payload, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateBranchAsync", ______typeParameters11);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISettingsApi.UpdateBranchAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
            // As in the public update, an id of 7 becomes a boxed Int64 in the first slot, ahead
            // of payload and ct.
            var ______arguments = new object[] { id, payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateBranchAsync", ______typeParameters12);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters13 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit CreateUnitAsync with the object-then-token key.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISettingsApi.CreateUnitAsync(object payload, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUnitAsync", ______typeParameters13);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters14 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit UpdateUnitAsync; id, payload and ct keep the same order as in the public
        /// method.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISettingsApi.UpdateUnitAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { id, payload, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUnitAsync", ______typeParameters14);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters15 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit ListCategoriesAsync; its List&lt;CategoryDto&gt; cast must match the public
        /// twin's.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CategoryDto>>> global::Welnovik.Api.ISettingsApi.ListCategoriesAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListCategoriesAsync", ______typeParameters15);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.CategoryDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

    static readonly global::System.Type[] ______typeParameters16 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Explicit ListUnitsAsync. Like the rest, it forwards only ct and returns the envelope as
        /// received.
        /// </summary>
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.UnitDto>>> global::Welnovik.Api.ISettingsApi.ListUnitsAsync(global::System.Threading.CancellationToken ct)
        {
            var ______arguments = new object[] { ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListUnitsAsync", ______typeParameters16);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.UnitDto>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }
    }
}
