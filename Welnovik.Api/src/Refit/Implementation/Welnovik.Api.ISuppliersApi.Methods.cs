/*
 * Carries out the ISuppliersApi calls by handing each one to Refit's request builder. Every method
 * packs its parameters into an object array in declaration order. It then asks
 * requestBuilder.BuildRestResultFuncForMethod for the request function that matches the method
 * name and a static array of parameter types, runs that function against Client, and casts the
 * result to the interface's return task. The builder reads the route and the [Query] and [Body]
 * attributes from ISuppliersApi, so URL shape is decided there and not here. Public methods serve
 * callers holding the concrete class; explicitly implemented ones serve callers holding the
 * interface.
 */
namespace Refit.Implementation;

#pragma warning disable
/// <inheritdoc />
static partial class Generated
{
    /// <inheritdoc />
    partial class WelnovikApiISuppliersApi : global::Welnovik.Api.ISuppliersApi
    {
        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> StatementAsync(long id, string? from, string? to, global::System.Threading.CancellationToken ct)
        {
        // Order must match the parameter list because the builder binds values by position: id
        // fills the {id} route segment, from and to become query values, and ct is recognised by
        // its type and used only for cancellation.
        var arguments = new object[] { id, from, to, ct };
        // The lookup key is the name plus ______typeParameters1, which must list the interface
        // method's types in the same order; the delegate returns object, so the cast to the typed
        // task throws InvalidCastException if the return types ever diverge.
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("StatementAsync", ______typeParameters1)(Client, arguments)).ConfigureAwait(false);
        // ConfigureAwait(false) above lets the continuation run on any pool thread rather than the
        // captured UI context.
        return ______result;
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
        {
        // payload becomes the body of POST /suppliers; ct is not serialized.
        var arguments = new object[] { payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters2)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
        // id fills the route and payload becomes the PATCH body, so swapping them in this array
        // would misroute the request.
        var arguments = new object[] { id, payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters3)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
        // Same shape as UpdateAsync but resolves to POST /suppliers/{id}/payments.
        var arguments = new object[] { id, payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters4)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.ISuppliersApi.ListAsync(string? q, string? has_debt, int page, int per_page, global::System.Threading.CancellationToken ct)
        {
        // object?[] because q and has_debt may be null. Example: ListAsync("acme", null, 2, 50,
        // ct) gives {"acme", null, 2, 50, ct}, which the builder turns into
        // /suppliers?q=acme&page=2&per_page=50, leaving out the null has_debt.
        var arguments = new object?[] { q, has_debt, page, per_page, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters5)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISuppliersApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {
        // Explicit implementation: callable only through an ISuppliersApi reference.
        var arguments = new object[] { id, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters6)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISuppliersApi.StatementAsync(long id, string? from, string? to, global::System.Threading.CancellationToken ct)
        {
        // Same request as the public StatementAsync; ______typeParameters7 lists the same types as
        // ______typeParameters1, so both resolve to one interface method.
        var arguments = new object?[] { id, from, to, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("StatementAsync", ______typeParameters7)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISuppliersApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
        {
        var arguments = new object[] { payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters8)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISuppliersApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
        var arguments = new object[] { id, payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters9)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ISuppliersApi.PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {
        var arguments = new object[] { id, payload, ct };
        var ______result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters10)(Client, arguments)).ConfigureAwait(false);
        return ______result;
        }

        /// <summary>
        /// Each array lists one method's parameter types in declaration order for the builder's
        /// overload lookup; changing an interface signature means changing the matching array and
        /// argument array together.
        /// </summary>
        static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        /// <summary>
        /// Nullable string parameters appear as plain string here, since reference-type nullability
        /// has no separate runtime Type.
        /// </summary>
        static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
    }
}
#pragma warning restore
