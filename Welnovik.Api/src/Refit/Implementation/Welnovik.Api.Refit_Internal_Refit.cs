/*
 * Implements the Welnovik auth, customers, checks and accounts HTTP API interfaces by handing
 * every call to Refit's request builder. Each nested class receives an HttpClient and an
 * IRequestBuilder in its constructor and keeps both for its lifetime. A method packs its arguments
 * into an object array and asks the builder for the request function of the interface method named
 * by a string and a static parameter-type array. It then invokes that function with the client and
 * the arguments, and awaits the returned task after casting it to the declared envelope type.
 * Instances share only the static type arrays, which the methods only read.
 */
namespace Refit.Implementation
{
    using global::System;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Runtime.CompilerServices;

    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [global::Welnovik.ApiRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class Generated
    {
        /// <summary>
        /// Runs automatically once when the module is loaded, before any other code in the module
        /// uses it. The body is empty, so the attributes do the work. DynamicDependency with All
        /// tells the trimmer to keep every member of Generated, including the private nested
        /// classes below. Without it, trimming could remove them when nothing in the module
        /// references them statically.
        /// </summary>
        [ModuleInitializer]
        [DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(global::Refit.Implementation.Generated))]
        public static void Initialize() {
        }

        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class WelnovikApiIAuthApi : global::Welnovik.Api.IAuthApi
        {
            /// <summary>
            /// Resolves each interface method name plus parameter types to a callable request
            /// function. It is set once in the constructor and read by every method of the
            /// instance, so all calls go through the same builder.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <inheritdoc />
            public WelnovikApiIAuthApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Stores both dependencies without checking for null. A null client or builder is
                // not caught here and only surfaces when a method first uses it. The same
                // HttpClient instance is passed to every request function, so its base address and
                // default headers apply to all calls made through this object.
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.LoginResponse>> LoginAsync(global::Welnovik.Core.Models.LoginRequest req, global::System.Threading.CancellationToken ct)
            {
                // Packs the arguments in exactly the interface's parameter order. The request
                // function reads them by position, so this array, the type array and the signature
                // must stay in the same order or values bind to the wrong parameters. The
                // CancellationToken is a struct and is boxed into the array.
                var ______arguments = new object?[] { req, ct };
                // Looks up the method named LoginAsync whose parameter types equal
                // ______typeParameters, here LoginRequest then CancellationToken. The result is a
                // delegate taking the client and the argument array. The type list tells apart
                // overloads that share a name, so it must match the signature exactly.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LoginAsync", ______typeParameters);
                // The cast to the declared task type throws InvalidCastException if the delegate
                // yields a task of another result type. The ! only silences the nullable warning,
                // so a null result would throw NullReferenceException at the await.
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context, so a caller that blocks on the result from a UI or
                // single-threaded context does not deadlock here.
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.LoginResponse>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.User>> MeAsync(global::System.Threading.CancellationToken ct)
            {
                // Only the token is passed, so the argument array has one element and the type
                // list one entry. The token governs cancellation of this call and is not sent as
                // request data.
                var ______arguments = new object?[] { ct };
                // Resolves MeAsync with ______typeParameters0, a one-entry list holding
                // CancellationToken. The awaited task's result is an ApiEnvelope<User>.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("MeAsync", ______typeParameters0);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.User>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> LogoutAsync(global::System.Threading.CancellationToken ct)
            {
                // Has the same single-token shape as MeAsync but is resolved against LogoutAsync
                // with ______typeParameters1. The envelope's payload type is object, so the result
                // is returned without a specific model type.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LogoutAsync", ______typeParameters1);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.LoginResponse>> global::Welnovik.Api.IAuthApi.LoginAsync(global::Welnovik.Core.Models.LoginRequest req, global::System.Threading.CancellationToken ct)
            {
                // Explicit implementation of IAuthApi.LoginAsync. When a class declares a public
                // method and also explicitly implements the same interface member, calls through
                // an IAuthApi reference bind to the explicit version. The public LoginAsync above
                // is reached only through a reference typed as this private class. Both resolve
                // the same method name; this one passes ______typeParameters2, whose entries match
                // ______typeParameters.
                var ______arguments = new object?[] { req, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LoginAsync", ______typeParameters2);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.LoginResponse>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.User>> global::Welnovik.Api.IAuthApi.MeAsync(global::System.Threading.CancellationToken ct)
            {
                // Handles IAuthApi.MeAsync calls made through the interface, resolving with
                // ______typeParameters3, which holds only CancellationToken.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("MeAsync", ______typeParameters3);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.User>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IAuthApi.LogoutAsync(global::System.Threading.CancellationToken ct)
            {
                // Handles IAuthApi.LogoutAsync through the interface with ______typeParameters4.
                // The cast below succeeds only if the delegate returns a task of
                // ApiEnvelope<object>.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LogoutAsync", ______typeParameters4);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <summary>
            /// Static and readonly, so each array is built once when the class is initialized and
            /// shared by every instance. Each array here is passed by exactly one method. This one
            /// lists LoginRequest then CancellationToken for the public LoginAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::Welnovik.Core.Models.LoginRequest), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Parameter list for the public MeAsync: a single CancellationToken.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Parameter list for the public LogoutAsync. It holds the same entries as
            /// ______typeParameters0 but is a separate array, so the name string alone tells the
            /// two lookups apart.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Used by the explicit IAuthApi.LoginAsync; it holds the same entries in the same
            /// order as ______typeParameters.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.LoginRequest), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Used by the explicit IAuthApi.MeAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Used by the explicit IAuthApi.LogoutAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
        }
        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private partial class WelnovikApiICustomersApi : global::Welnovik.Api.ICustomersApi
        {
            /// <summary>
            /// Plays the same role as in the auth class: the builder that turns each ICustomersApi
            /// method name plus parameter types into a request function.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <inheritdoc />
            public WelnovikApiICustomersApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Keeps the supplied HttpClient for every call. The object holds no other mutable
                // state, so concurrent calls share only the client and the builder.
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string q, string tier, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                // Example: ListAsync("abc", "gold", 2, 25, ct) yields { "abc", "gold", 2, 25, ct
                // }, with the two ints boxed at indices 2 and 3. A null q or tier is stored as a
                // null element, not converted to an empty string.
                var ______arguments = new object?[] { q, tier, page, per_page, ct };
                // The type list passed here must read string, string, int, int, CancellationToken
                // in that order, because the lookup matches on name and parameter types together.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
                // The payload is a List<object>, so list items come back untyped and callers must
                // cast or inspect each element.
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                // The id is a long boxed into the array; for example, 42 becomes a boxed Int64 42.
                // The type list for this lookup must be long then CancellationToken.
                var ______arguments = new object?[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                // The payload is typed only as object, so any object, including an anonymous type,
                // can be passed. Its serialization happens inside the request function, not here.
                var ______arguments = new object?[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // The order is id, payload, token, in both this array and the type list long,
                // object, CancellationToken.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // PayAsync has the same parameter shape as UpdateAsync (long, object,
                // CancellationToken), so only the method name string separates the two lookups.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters3);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> StatementAsync(long id, string from, string to, global::System.Threading.CancellationToken ct)
            {
                // from and to are forwarded as plain strings with no parsing or range check here.
                // A from later than to, or a malformed value, reaches the request function
                // unchanged.
                var ______arguments = new object?[] { id, from, to, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StatementAsync", ______typeParameters4);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
        }
        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class WelnovikApiIChecksApi : global::Welnovik.Api.IChecksApi
        {
            /// <summary>
            /// Shared by all the checks methods. Each call asks it again for the request function
            /// of the method it implements.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <inheritdoc />
            public WelnovikApiIChecksApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Holds the HttpClient that is passed to every request function of this object.
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string direction, string status, long? customer_id, long? supplier_id, string q, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                // Eight arguments in signature order. Each nullable id boxes to either null or a
                // plain long: a customer_id of 7 becomes a boxed 7L, while a null supplier_id
                // becomes a null element at index 3. page and per_page sit at indices 5 and 6.
                var ______arguments = new object?[] { direction, status, customer_id, supplier_id, q, page, per_page, ct };
                // Resolves ListAsync with ______typeParameters, whose eight entries mirror the
                // signature. The two ids are listed as long? rather than long; using long there
                // would not match this signature.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                // Looks up a single record by id, resolved with ______typeParameters0 (long,
                // CancellationToken).
                var ______arguments = new object?[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> DepositAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // DepositAsync, EndorseAsync, ClearAsync, BounceAsync and CancelAsync all take
                // (long id, object payload, CancellationToken), so their type lists are identical.
                // Only the name string picks the interface method the request function is built
                // for. Copying a body without changing the name would resolve a different
                // operation.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DepositAsync", ______typeParameters1);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> EndorseAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // Resolves EndorseAsync with ______typeParameters2; the id and payload are
                // forwarded unchanged.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("EndorseAsync", ______typeParameters2);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ClearAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // Resolves ClearAsync with ______typeParameters3; the id and payload are passed in
                // the same positions as in DepositAsync.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ClearAsync", ______typeParameters3);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> BounceAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // Resolves BounceAsync with ______typeParameters4.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("BounceAsync", ______typeParameters4);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CancelAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // Resolves CancelAsync with ______typeParameters5. The ct argument only stops this
                // call and is separate from the payload.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelAsync", ______typeParameters5);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IChecksApi.ListAsync(string direction, string status, long? customer_id, long? supplier_id, string q, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                // Explicit IChecksApi.ListAsync. Calls through an IChecksApi reference land here
                // rather than on the public method above, because an explicit implementation takes
                // precedence in interface mapping. It uses ______typeParameters6, a separate array
                // with the same eight entries.
                var ______arguments = new object?[] { direction, status, customer_id, supplier_id, q, page, per_page, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters6);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                // ShowAsync dispatched through the interface, resolved with ______typeParameters7
                // (long, CancellationToken).
                var ______arguments = new object?[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters7);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.DepositAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // DepositAsync dispatched through the interface, resolved with
                // ______typeParameters8.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DepositAsync", ______typeParameters8);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.EndorseAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // EndorseAsync dispatched through the interface, resolved with
                // ______typeParameters9.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("EndorseAsync", ______typeParameters9);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.ClearAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // ClearAsync dispatched through the interface, resolved with
                // ______typeParameters10.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ClearAsync", ______typeParameters10);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.BounceAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // BounceAsync dispatched through the interface, resolved with
                // ______typeParameters11.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("BounceAsync", ______typeParameters11);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IChecksApi.CancelAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                // CancelAsync dispatched through the interface, resolved with
                // ______typeParameters12. Like the other explicit methods, it must keep the same
                // argument order as its public counterpart.
                var ______arguments = new object?[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelAsync", ______typeParameters12);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <summary>
            /// Built once per class and read only. The unsuffixed array and 0 to 5 serve the public
            /// methods in declaration order, and 6 to 12 serve the explicit ones in the same order,
            /// so each array has exactly one user. This one is the eight-entry ListAsync list.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(string), typeof(long?), typeof(long?), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// ShowAsync list: the long id, then the token.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Shared shape (long, object, CancellationToken) for DepositAsync. The arrays 1 to 5
            /// and 8 to 12 all hold these three entries.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit ListAsync list, identical to the unsuffixed array.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(string), typeof(string), typeof(long?), typeof(long?), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit ShowAsync list, identical to ______typeParameters0.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
        }
        /// <inheritdoc />
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class WelnovikApiIAccountsApi : global::Welnovik.Api.IAccountsApi
        {
            /// <summary>
            /// The builder that resolves IAccountsApi methods. It is used on every call, not cached
            /// per method in this class.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            /// <inheritdoc />
            public WelnovikApiIAccountsApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Keeps the client used for every accounts request made through this object.
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ChartAsync(global::System.Threading.CancellationToken ct)
            {
                // ChartAsync and BalancesAsync both take only a token, so their type lists are
                // identical and the name string alone separates them. Both return an untyped
                // List<object> payload.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ChartAsync", ______typeParameters);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> BalancesAsync(global::System.Threading.CancellationToken ct)
            {
                // Resolves BalancesAsync with ______typeParameters0.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("BalancesAsync", ______typeParameters0);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrialBalanceReport>> TrialBalanceAsync(string from, string to, global::System.Threading.CancellationToken ct)
            {
                // TrialBalanceAsync is the one accounts call with a specific model type,
                // TrialBalanceReport. from and to are forwarded as strings without validation.
                var ______arguments = new object?[] { from, to, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("TrialBalanceAsync", ______typeParameters1);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrialBalanceReport>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> JournalAsync(string from, string to, string status, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                // Six arguments: from, to and status, then page and per_page at indices 3 and 4,
                // then the token. Example: page 1 and per_page 50 give { from, to, status, 1, 50,
                // ct }.
                var ______arguments = new object?[] { from, to, status, page, per_page, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("JournalAsync", ______typeParameters2);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateJournalAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                // Forwards an untyped payload with the token. The type list must be object then
                // CancellationToken.
                var ______arguments = new object?[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateJournalAsync", ______typeParameters3);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> PostJournalAsync(long id, global::System.Threading.CancellationToken ct)
            {
                // PostJournalAsync needs only the id. The type list is long then
                // CancellationToken.
                var ______arguments = new object?[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PostJournalAsync", ______typeParameters4);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IAccountsApi.ChartAsync(global::System.Threading.CancellationToken ct)
            {
                // Explicit IAccountsApi.ChartAsync, the version chosen for calls through the
                // interface, resolved with ______typeParameters5.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ChartAsync", ______typeParameters5);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IAccountsApi.BalancesAsync(global::System.Threading.CancellationToken ct)
            {
                // BalancesAsync through the interface, resolved with ______typeParameters6.
                var ______arguments = new object?[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("BalancesAsync", ______typeParameters6);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrialBalanceReport>> global::Welnovik.Api.IAccountsApi.TrialBalanceAsync(string from, string to, global::System.Threading.CancellationToken ct)
            {
                // TrialBalanceAsync through the interface, resolved with ______typeParameters7
                // (string, string, CancellationToken).
                var ______arguments = new object?[] { from, to, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("TrialBalanceAsync", ______typeParameters7);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrialBalanceReport>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IAccountsApi.JournalAsync(string from, string to, string status, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                // JournalAsync through the interface, resolved with ______typeParameters8, the
                // six-entry list.
                var ______arguments = new object?[] { from, to, status, page, per_page, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("JournalAsync", ______typeParameters8);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IAccountsApi.CreateJournalAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                // CreateJournalAsync through the interface, resolved with ______typeParameters9.
                var ______arguments = new object?[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateJournalAsync", ______typeParameters9);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IAccountsApi.PostJournalAsync(long id, global::System.Threading.CancellationToken ct)
            {
                // PostJournalAsync through the interface, resolved with ______typeParameters10.
                var ______arguments = new object?[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PostJournalAsync", ______typeParameters10);
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)!).ConfigureAwait(false);
            }
            /// <summary>
            /// Built once when the class initializes and read by one method each. The unsuffixed
            /// array and 0 to 4 serve the public methods, and 5 to 10 serve the explicit ones in
            /// the same order. This one is the ChartAsync list.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// TrialBalanceAsync list: two strings then the token.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// JournalAsync list: three strings, two ints, then the token, matching the six-element
            /// argument array.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// CreateJournalAsync list: object then the token.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// PostJournalAsync list: long then the token.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit TrialBalanceAsync list, identical to ______typeParameters1.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit JournalAsync list, identical to ______typeParameters2.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            private static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit PostJournalAsync list, identical to ______typeParameters4.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
        }
    }
}
