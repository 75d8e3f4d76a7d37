#pragma warning disable 1591

namespace Refit.Implementation {
    using global::System;
    using global::System.Net.Http;
    using global::System.Collections.Generic;
    using global::System.Text.Json;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::Refit;

    static partial class Generated
    {
        partial class WelnovikApiIMembersApi : global::Welnovik.Api.IMembersApi
        {
            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(string), typeof(string), typeof(long?), typeof(int), typeof(int), typeof(int?), typeof(int?), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters5 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters6 = new System.Type[] { typeof(long), typeof(global::Refit.StreamPart), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters7 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters8 = new System.Type[] { typeof(string), typeof(string), typeof(long?), typeof(int), typeof(int), typeof(int?), typeof(int?), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters9 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters10 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters11 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters12 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters13 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters14 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters15 = new System.Type[] { typeof(long), typeof(global::Refit.StreamPart), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters16 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class WelnovikApiITrainersApi : global::Welnovik.Api.ITrainersApi
        {
            
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public WelnovikApiITrainersApi(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            
            public HttpClient Client { get; }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TrainerRow>>> ListAsync(global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TrainerRow>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> PayCommissionsAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PayCommissionsAsync", ______typeParameters3);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TrainerRow>>> global::Welnovik.Api.ITrainersApi.ListAsync(global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters4);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.TrainerRow>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters5 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> global::Welnovik.Api.ITrainersApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters5);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters6 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> global::Welnovik.Api.ITrainersApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters6);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters7 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>> global::Welnovik.Api.ITrainersApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters7);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.TrainerRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters8 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ITrainersApi.PayCommissionsAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PayCommissionsAsync", ______typeParameters8);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class WelnovikApiIGroupsApi : global::Welnovik.Api.IGroupsApi
        {
            
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public WelnovikApiIGroupsApi(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            
            public HttpClient Client { get; }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.GroupRow>>> ListAsync(global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.GroupRow>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.GroupRow>>> global::Welnovik.Api.IGroupsApi.ListAsync(global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters3);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.GroupRow>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> global::Welnovik.Api.IGroupsApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters4);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters5 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> global::Welnovik.Api.IGroupsApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters5);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters6 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>> global::Welnovik.Api.IGroupsApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters6);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.GroupRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class WelnovikApiIAttendanceApi : global::Welnovik.Api.IAttendanceApi
        {
            
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public WelnovikApiIAttendanceApi(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            
            public HttpClient Client { get; }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(string), typeof(long?), typeof(long?), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceDay>> ListAsync(string date, long? group_id, long? member_id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { date, group_id, member_id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceDay>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceRow>> CheckInAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CheckInAsync", ______typeParameters0);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> DeleteAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteAsync", ______typeParameters1);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(string), typeof(long?), typeof(long?), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceDay>> global::Welnovik.Api.IAttendanceApi.ListAsync(string date, long? group_id, long? member_id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { date, group_id, member_id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters2);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceDay>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceRow>> global::Welnovik.Api.IAttendanceApi.CheckInAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CheckInAsync", ______typeParameters3);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.AttendanceRow>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IAttendanceApi.DeleteAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteAsync", ______typeParameters4);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

        }

        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class WelnovikApiIMembershipPlansApi : global::Welnovik.Api.IMembershipPlansApi
        {
            
            private readonly global::Refit.IRequestBuilder requestBuilder;
            
            public WelnovikApiIMembershipPlansApi(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            
            public HttpClient Client { get; }

            static readonly System.Type[] ______typeParameters = new System.Type[] { typeof(int?), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters0 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters1 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            static readonly System.Type[] ______typeParameters2 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MembershipPlan>>> ListAsync(int? all, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { all, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MembershipPlan>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters0);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters1);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            /// <inheritdoc />
            public async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> DeleteAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteAsync", ______typeParameters2);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters3 = new System.Type[] { typeof(int?), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MembershipPlan>>> global::Welnovik.Api.IMembershipPlansApi.ListAsync(int? all, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { all, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters3);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.MembershipPlan>>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters4 = new System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IMembershipPlansApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters4);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters5 = new System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IMembershipPlansApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, payload, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters5);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

            static readonly System.Type[] ______typeParameters6 = new System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            async Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IMembershipPlansApi.DeleteAsync(long id, global::System.Threading.CancellationToken ct)
            {
                var ______arguments = new object[] { id, ct };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteAsync", ______typeParameters6);

                return await ((Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)______func(Client, ______arguments)).ConfigureAwait(false);
            }

        }
    }
}
#pragma warning restore 1591
