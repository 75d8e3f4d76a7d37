/*
 * Turns calls on the escalation, expenses and members client interfaces into HTTP requests through
 * Refit. Each method packs its parameters into an object array in declaration order. It then asks
 * the shared IRequestBuilder for the request function that matches its method name and
 * parameter-type list, calls that function with the HttpClient and the array, and casts the task
 * it returns to the interface's envelope type. The static Type arrays are the keys for that
 * lookup, so each must list the same types, in the same order, as the method that uses it.
 * Warnings and nullable annotations are off for the whole file, so reference parameters may be
 * null.
 */
#pragma warning disable
namespace Refit.Implementation
{
    using System;

    #nullable disable

    internal static partial class Generated
    {
        partial class WelnovikApiIEmployeesApi : global::Welnovik.Api.IEmployeesApi
        {
            /// <summary>
            /// Holds one client method's parameter types in declaration order. The request builder
            /// finds a method by its name together with a list like this, so a lone
            /// CancellationToken entry fits a method whose only parameter is the token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };

            /// <summary>
            /// Fits a method that takes a long and then the token. The long comes first because it
            /// is declared first; swapping the entries would make the lookup miss.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <summary>
            /// Fits a method whose first parameter is an object, typically a request body, followed
            /// by the token.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <summary>
            /// This list and the next one have equal contents but are separate array instances. A
            /// method may use either one, as long as the contents match its signature.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };

            /// <summary>
            /// Same shape as the earlier long-plus-token list. When two methods share a name and
            /// signature, a different field with equal contents still resolves to the same
            /// interface method.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <summary>
            /// The last list again holds only the token, for a method whose single parameter is the
            /// CancellationToken.
            /// </summary>
            static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        partial class WelnovikApiIEscalationApi : global::Welnovik.Api.IEscalationApi
        {
            /// <summary>
            /// The one request builder used by every method of this client. It maps a method name
            /// plus a type list to a function that builds the HttpRequestMessage, sends it through
            /// the client and deserializes the response.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Takes both dependencies from whoever creates the client. Neither is checked here, so
            /// a missing one surfaces only when a method runs.
            /// </summary>
            public WelnovikApiIEscalationApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Every request from this instance goes through this client, so its base address,
                // default headers and message handlers apply to all of them.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }



/// <summary>
/// Lookup key for ListAsync: status, staff_id, channel, date_filter and the token, in that order.
/// staff_id is listed as int? rather than int, and typeof(int?) is a different type from
/// typeof(int), so the entry has to keep the nullable form.
/// </summary>
static readonly global::System.Type[]  ______typeParameters = new global::System.Type[]{ typeof(string), typeof(int?), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EscalationTasksData>> ListAsync(string status, int? staff_id, string channel, string date_filter, global::System.Threading.CancellationToken ct)
        {

            // The request function reads arguments by position, so this order must match the type
            // list above. For status "open" with every other filter null, the array is {"open",
            // null, null, null, ct}. The null int? boxes to a plain null element.
            var arguments = new object[] { status, staff_id, channel, date_filter, ct };
            // Looks the method up by name plus type list rather than by name alone, which keeps
            // the lookup unambiguous if the interface ever overloads ListAsync.
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
            // The returned function is typed as object, so this cast must name exactly the
            // interface's return type or it throws InvalidCastException. ConfigureAwait(false)
            // resumes without the caller's synchronization context. A cancelled token or a failed
            // request surfaces as an exception from this await.
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EscalationTasksData>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// ShowAsync is keyed by a long id and the token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters0 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            // The id is boxed into the array; the builder reads it back by position and places it
            // where the interface method's request template expects it.
            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// UpdateAsync is keyed by long, object and token, where the object slot is the request body.
/// </summary>
static readonly global::System.Type[]  ______typeParameters1 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, [global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Because payload carries Body with the Serialized method, Refit turns it into request
            // content with the client's configured content serializer rather than form-encoding
            // its fields.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters1);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// CreateAsync is keyed by the body object and the token, with no id.
/// </summary>
static readonly global::System.Type[]  ______typeParameters2 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync([global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Create passes only the body and token, so nothing in the arguments names an existing
            // record.
            var arguments = new object[] { payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters2);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// Has the same contents as the list used by the public ListAsync, so the explicit implementation
/// below resolves to the very same interface method.
/// </summary>
static readonly global::System.Type[]  ______typeParameters3 = new global::System.Type[]{ typeof(string), typeof(int?), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EscalationTasksData>> global::Welnovik.Api.IEscalationApi.ListAsync(string status, int? staff_id, string channel, string date_filter, global::System.Threading.CancellationToken ct)
        {

            // Calls made through an IEscalationApi reference land on this explicit implementation.
            // Calls made through the concrete class type reach the public method above. Both build
            // identical arrays, so the outgoing request is the same either way.
            var arguments = new object[] { status, staff_id, channel, date_filter, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters3);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EscalationTasksData>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// Lookup key for the interface-only ShowAsync, equal in content to ______typeParameters0.
/// </summary>
static readonly global::System.Type[]  ______typeParameters4 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEscalationApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            // Same id-plus-token array as the public ShowAsync.
            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters4);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// Lookup key for the explicit UpdateAsync: long id, body object, token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters5 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEscalationApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {

            // This signature has no Body attribute on payload. The builder takes parameter
            // attributes from the interface method it resolves by name and types, so payload is
            // still treated the way the interface declares it.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters5);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// Lookup key for the explicit CreateAsync.
/// </summary>
static readonly global::System.Type[]  ______typeParameters6 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEscalationApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
        {

            // Same body-plus-token array as the public CreateAsync, resolved under the same name.
            var arguments = new object[] { payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters6);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }
    }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        partial class WelnovikApiIExpensesApi : global::Welnovik.Api.IExpensesApi
        {
            /// <summary>
            /// Request builder shared by all expense calls on this instance.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and builder; no request is made until a method is called.
            /// </summary>
            public WelnovikApiIExpensesApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // All expense requests use this client's base address and handlers.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }



/// <summary>
/// ListAsync key with nine entries: from, to, category_account_id as long?, method, status, q, page
/// and per_page as plain int, then the token. Since page and per_page are not nullable, every call
/// supplies a value for both.
/// </summary>
static readonly global::System.Type[]  ______typeParameters = new global::System.Type[]{ typeof(string), typeof(string), typeof(long?), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string from, string to, long? category_account_id, string method, string status, string q, int page, int per_page, global::System.Threading.CancellationToken ct)
        {

            // For category 7, page 2 and 25 per page, the array is {from, to, 7L, method, status,
            // q, 2, 25, ct}. Index 2 holds a boxed long (or null when no category is given), and
            // indexes 6 and 7 hold boxed ints.
            var arguments = new object[] { from, to, category_account_id, method, status, q, page, per_page, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
            // The data is a List<object>, so each row comes back as an untyped object whose shape
            // depends on the configured serializer, not as a model class.
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// CategoriesAsync takes only the token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters0 = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> CategoriesAsync(global::System.Threading.CancellationToken ct)
        {

            // The only argument is the token. Refit treats a CancellationToken parameter as the
            // send's cancellation signal rather than as request data.
            var arguments = new object[] { ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CategoriesAsync", ______typeParameters0);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// ShowAsync key for expenses: long id and token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters1 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters1);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// CreateAsync key for expenses: body object and token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters2 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync([global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters2);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// VoidAsync key: long id, body object, token.
/// </summary>
static readonly global::System.Type[]  ______typeParameters3 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> VoidAsync(long id, [global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // VoidAsync has the same argument shape as an update, an id plus a serialized body.
            // The builder tells them apart only by the method name passed next.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("VoidAsync", ______typeParameters3);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

/// <summary>
/// Same nine-entry list as the public ListAsync. If the interface's ListAsync parameters change,
/// both lists have to change with them, or one of the two entry points stops resolving.
/// </summary>
static readonly global::System.Type[]  ______typeParameters4 = new global::System.Type[]{ typeof(string), typeof(string), typeof(long?), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IExpensesApi.ListAsync(string from, string to, long? category_account_id, string method, string status, string q, int page, int per_page, global::System.Threading.CancellationToken ct)
        {

            // Explicit interface copy of ListAsync; it builds the same nine-element array in the
            // same order.
            var arguments = new object[] { from, to, category_account_id, method, status, q, page, per_page, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters4);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments)).ConfigureAwait(false);
        }

static readonly global::System.Type[]  ______typeParameters5 = new global::System.Type[]{ typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IExpensesApi.CategoriesAsync(global::System.Threading.CancellationToken ct)
        {

            // Token-only array, matching ______typeParameters5.
            var arguments = new object[] { ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CategoriesAsync", ______typeParameters5);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments)).ConfigureAwait(false);
        }

static readonly global::System.Type[]  ______typeParameters6 = new global::System.Type[]{ typeof(long), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IExpensesApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            // Explicit ShowAsync, resolved with the id-plus-token list.
            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters6);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

static readonly global::System.Type[]  ______typeParameters7 = new global::System.Type[]{ typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IExpensesApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
        {

            // Explicit CreateAsync, resolved with the body-plus-token list.
            var arguments = new object[] { payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters7);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }

static readonly global::System.Type[]  ______typeParameters8 = new global::System.Type[]{ typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IExpensesApi.VoidAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {

            // Explicit VoidAsync, resolved with the long, object, token list
            // ______typeParameters8.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("VoidAsync", ______typeParameters8);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments)).ConfigureAwait(false);
        }
    }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        partial class WelnovikApiIMembersApi : global::Welnovik.Api.IMembersApi
        {
            /// <summary>
            /// Request builder shared by all member calls on this instance.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;

            /// <summary>
            /// Stores the client and builder for the member calls below.
            /// </summary>
            public WelnovikApiIMembersApi(
                global::System.Net.Http.HttpClient client,
                global::Refit.IRequestBuilder requestBuilder)
            {
                // Photo uploads and JSON calls alike go out through this client.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }



        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MemberRow>>> ListAsync(string q, string status, long? group_id, int page, int per_page, int? include_inactive, int? expiring_within, global::System.Threading.CancellationToken ct)
        {

            // Eight elements: q, status, group_id, page, per_page, include_inactive,
            // expiring_within, ct. include_inactive is an int? rather than a bool, so for page 1,
            // 20 per page and include_inactive null the array is {q, status, group_id, 1, 20,
            // null, expiring_within, ct}.
            var arguments = new object[] { q, status, group_id, page, per_page, include_inactive, expiring_within, ct };
            // For this lookup to find the method, ______typeParameters must list string, string,
            // long?, int, int, int?, int?, CancellationToken.
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
            // Unlike the expenses list, the rows here come back as typed MemberRow values.
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MemberRow>>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, ct };
            // ______typeParameters0 must hold long then CancellationToken for this ShowAsync to
            // resolve.
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> CreateAsync([global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Create returns the stored member as a MemberDetail, the same envelope type as show
            // and update.
            var arguments = new object[] { payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> UpdateAsync(long id, [global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Update sends the id and a body serialized by the client's content serializer.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> RenewAsync(long id, [global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Renew has the same argument shape as Update but is looked up under RenewAsync, so it
            // gets that method's route and verb.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("RenewAsync", ______typeParameters3);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> FreezeAsync(long id, [global::Refit.Body(serializationMethod: global::Refit.BodySerializationMethod.Serialized)] object payload, global::System.Threading.CancellationToken ct)
        {

            // Freeze also sends an id plus a serialized body.
            var arguments = new object[] { id, payload, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("FreezeAsync", ______typeParameters4);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> UnfreezeAsync(long id, global::System.Threading.CancellationToken ct)
        {

            // Unfreeze sends only the id, with no body.
            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("UnfreezeAsync", ______typeParameters5);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>> UploadPhotoAsync(long id, global::Refit.StreamPart file, global::System.Threading.CancellationToken ct)
        {

            // file is a Refit StreamPart, which wraps a stream as one multipart section. The
            // stream is read while the request is sent, so it must stay readable until the awaited
            // task finishes.
            var arguments = new object[] { id, file, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("UploadPhotoAsync", ______typeParameters6);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>> DeletePhotoAsync(long id, global::System.Threading.CancellationToken ct)
        {

            // DeletePhotoAsync takes only the id and returns a PhotoResult envelope.
            var arguments = new object[] { id, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeletePhotoAsync", ______typeParameters7);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MemberRow>>> global::Welnovik.Api.IMembersApi.ListAsync(string q, string status, long? group_id, int page, int per_page, int? include_inactive, int? expiring_within, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { q, status, group_id, page, per_page, include_inactive, expiring_within, ct };
            // Interface callers reach this copy, which uses ______typeParameters8. That list must
            // match the same eight types as the public ListAsync.
            var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters8);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MemberRow>>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, ct };
            // Explicit ShowAsync, keyed by ______typeParameters9.
            var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters9);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { payload, ct };
            // Explicit CreateAsync, keyed by ______typeParameters10.
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters10);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, payload, ct };
            // Explicit UpdateAsync, keyed by ______typeParameters11.
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters11);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.RenewAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, payload, ct };
            // Explicit RenewAsync, keyed by ______typeParameters12.
            var func = requestBuilder.BuildRestResultFuncForMethod("RenewAsync", ______typeParameters12);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.FreezeAsync(long id, object payload, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, payload, ct };
            // Explicit FreezeAsync, keyed by ______typeParameters13.
            var func = requestBuilder.BuildRestResultFuncForMethod("FreezeAsync", ______typeParameters13);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>> global::Welnovik.Api.IMembersApi.UnfreezeAsync(long id, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, ct };
            // Explicit UnfreezeAsync, keyed by ______typeParameters14.
            var func = requestBuilder.BuildRestResultFuncForMethod("UnfreezeAsync", ______typeParameters14);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.MemberDetail>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>> global::Welnovik.Api.IMembersApi.UploadPhotoAsync(long id, global::Refit.StreamPart file, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, file, ct };
            // Passes the caller's StreamPart through unchanged. Uploading the same instance a
            // second time would read from wherever the first send left the stream.
            var func = requestBuilder.BuildRestResultFuncForMethod("UploadPhotoAsync", ______typeParameters15);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>>)func(Client, arguments)).ConfigureAwait(false);
        }

        /// <inheritdoc />
        async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>> global::Welnovik.Api.IMembersApi.DeletePhotoAsync(long id, global::System.Threading.CancellationToken ct)
        {

            var arguments = new object[] { id, ct };
            // Explicit DeletePhotoAsync, keyed by ______typeParameters16.
            var func = requestBuilder.BuildRestResultFuncForMethod("DeletePhotoAsync", ______typeParameters16);
            return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PhotoResult>>)func(Client, arguments)).ConfigureAwait(false);
        }
    }
    }
}
