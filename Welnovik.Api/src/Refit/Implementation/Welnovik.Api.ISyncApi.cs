/*
 * Implements ISyncApi by forwarding push and pull calls to Refit's request builder over the
 * injected HttpClient. The constructor stores both collaborators. Each method then boxes its
 * parameters in declaration order, looks up the request function by method name and parameter-type
 * array, and awaits the typed envelope it returns. The public and explicit forms of PushAsync and
 * PullAsync send identical requests; they differ only in whether the caller holds the class or the
 * interface.
 */
namespace Refit.Implementation;

#pragma warning disable
/// <inheritdoc />
static partial class Generated
{
    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Welnovik.ApiRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class WelnovikApiISyncApi : global::Welnovik.Api.ISyncApi
    {
        /// <inheritdoc />
        public global::System.Net.Http.HttpClient Client { get; }

        /// <summary>
        /// Set once in the constructor; readonly keeps it from being swapped between calls.
        /// </summary>
        readonly global::Refit.IRequestBuilder requestBuilder;

        /// <summary>
        /// Takes the HttpClient whose base address and handlers every request uses, together with
        /// the builder that turns ISyncApi method calls into HTTP requests.
        /// </summary>
        public WelnovikApiISyncApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPushResponse>> PushAsync(global::Welnovik.Core.Models.SyncPushRequest req, global::System.Threading.CancellationToken ct)
        {
        // req becomes the body of POST /sync/push; ct cancels the send and is never serialized.
        var arguments = new object[] { req, ct };
        // The name plus ______typeParameters selects the interface method; the cast turns the
        // builder's untyped result into the envelope task.
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPushResponse>>)requestBuilder.BuildRestResultFuncForMethod("PushAsync", ______typeParameters)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPullResponse>> PullAsync(string? since, long? branch_id, string? entities, string? device_id, global::System.Threading.CancellationToken ct)
        {
        // object?[] since all four filters may be null. Example: PullAsync(null, 3, null, "tab-1",
        // ct) boxes 3 as a long and yields /sync/pull?branch_id=3&device_id=tab-1, with the null
        // since and entities dropped.
        var arguments = new object?[] { since, branch_id, entities, device_id, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPullResponse>>)requestBuilder.BuildRestResultFuncForMethod("PullAsync", ______typeParameters0)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPushResponse>> global::Welnovik.Api.ISyncApi.PushAsync(global::Welnovik.Core.Models.SyncPushRequest req, global::System.Threading.CancellationToken ct)
        {
        // Explicit form used through an ISyncApi reference; it resolves to the same request as the
        // public PushAsync.
        var arguments = new object[] { req, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPushResponse>>)requestBuilder.BuildRestResultFuncForMethod("PushAsync", ______typeParameters1)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPullResponse>> global::Welnovik.Api.ISyncApi.PullAsync(string? since, long? branch_id, string? entities, string? device_id, global::System.Threading.CancellationToken ct)
        {
        // Identical argument packing to the public PullAsync, so both forms send the same query
        // string.
        var arguments = new object?[] { since, branch_id, entities, device_id, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.SyncPullResponse>>)requestBuilder.BuildRestResultFuncForMethod("PullAsync", ______typeParameters2)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Welnovik.Core.Models.SyncPushRequest), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// typeof(Nullable&lt;long&gt;) is needed for branch_id, because typeof(long) would not
        /// match the interface signature during lookup.
        /// </summary>
        static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(string), typeof(global::System.Nullable<long>), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.SyncPushRequest), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(string), typeof(global::System.Nullable<long>), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
    }
}
#pragma warning restore
