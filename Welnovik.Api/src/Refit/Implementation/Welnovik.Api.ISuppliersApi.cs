/*
 * Implements the suppliers interface over HTTP with Refit. The constructor stores the HttpClient
 * and request builder. Each method packs its arguments in declaration order, gets a delegate for
 * the named interface method, runs it against Client and awaits the typed envelope.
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
    partial class WelnovikApiISuppliersApi : global::Welnovik.Api.ISuppliersApi
    {
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }
    readonly global::Refit.IRequestBuilder requestBuilder;

    /// <summary>
    /// Creates neither collaborator; base address and handlers come from the caller's HttpClient.
    /// </summary>
    public WelnovikApiISuppliersApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string q, string has_debt, int page, int per_page, global::System.Threading.CancellationToken ct)
        {
            // Five slots in signature order: page and per_page are boxed ints, while q and
            // has_debt are strings passed as received, nulls included. Example: page 2 with
            // per_page 20 gives { q, has_debt, 2, 20, ct }.
            var ______arguments = new object[] { q, has_debt, page, per_page, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {
            // id is boxed as Int64, and the supplier record comes back as an untyped
            // ApiEnvelope<object>.
            var ______arguments = new object[] { id, ct };
            var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
            var ______task = (global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments);
        #pragma warning disable CA2007
            return await ______task.ConfigureAwait(false);
        #pragma warning restore CA2007
        }
    }
}
