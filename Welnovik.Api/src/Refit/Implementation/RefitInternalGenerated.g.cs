using Refit;

namespace Refit.Implementation
{
    static partial class Generated
    {
        partial class WelnovikApiICustomersApi : global::Welnovik.Api.ICustomersApi
        {
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.ICustomersApi.ListAsync(string q, string tier, int page, int per_page, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { q, tier, page, per_page, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters5))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ICustomersApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters6))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ICustomersApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters7))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ICustomersApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters8))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ICustomersApi.PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters9))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long), typeof(string), typeof(string), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.ICustomersApi.StatementAsync(long id, string from, string to, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, from, to, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("StatementAsync", ______typeParameters10))(Client, ______arguments)).ConfigureAwait(false);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.PreserveAttribute]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        class WelnovikApiIDashboardApi : global::Welnovik.Api.IDashboardApi
        {
            readonly global::Refit.IRequestBuilder requestBuilder;
            public global::System.Net.Http.HttpClient Client { get; }
            public WelnovikApiIDashboardApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(long?), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DashboardSummary>> SummaryAsync(long? branch_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { branch_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DashboardSummary>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SummaryAsync", ______typeParameters))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long?), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DashboardSummary>> global::Welnovik.Api.IDashboardApi.SummaryAsync(long? branch_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { branch_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DashboardSummary>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SummaryAsync", ______typeParameters0))(Client, ______arguments)).ConfigureAwait(false);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.PreserveAttribute]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        class WelnovikApiIDrawerApi : global::Welnovik.Api.IDrawerApi
        {
            readonly global::Refit.IRequestBuilder requestBuilder;
            public global::System.Net.Http.HttpClient Client { get; }
            public WelnovikApiIDrawerApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> CurrentAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CurrentAsync", ______typeParameters))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerOpenRequest), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> OpenAsync(global::Welnovik.Core.Models.DrawerOpenRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("OpenAsync", ______typeParameters0))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCloseRequest), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> CloseAsync(global::Welnovik.Core.Models.DrawerCloseRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CloseAsync", ______typeParameters1))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCashRequest), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CashInAsync(global::Welnovik.Core.Models.DrawerCashRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CashInAsync", ______typeParameters2))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCashRequest), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CashOutAsync(global::Welnovik.Core.Models.DrawerCashRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CashOutAsync", ______typeParameters3))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> global::Welnovik.Api.IDrawerApi.CurrentAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CurrentAsync", ______typeParameters4))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerOpenRequest), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> global::Welnovik.Api.IDrawerApi.OpenAsync(global::Welnovik.Core.Models.DrawerOpenRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("OpenAsync", ______typeParameters5))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCloseRequest), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>> global::Welnovik.Api.IDrawerApi.CloseAsync(global::Welnovik.Core.Models.DrawerCloseRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.DrawerState>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CloseAsync", ______typeParameters6))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCashRequest), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IDrawerApi.CashInAsync(global::Welnovik.Core.Models.DrawerCashRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CashInAsync", ______typeParameters7))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.DrawerCashRequest), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IDrawerApi.CashOutAsync(global::Welnovik.Core.Models.DrawerCashRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CashOutAsync", ______typeParameters8))(Client, ______arguments)).ConfigureAwait(false);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.PreserveAttribute]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        class WelnovikApiIEInvoiceApi : global::Welnovik.Api.IEInvoiceApi
        {
            readonly global::Refit.IRequestBuilder requestBuilder;
            public global::System.Net.Http.HttpClient Client { get; }
            public WelnovikApiIEInvoiceApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>> SubmitAsync(long invoice_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { invoice_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitAsync", ______typeParameters))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>> StatusAsync(long invoice_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { invoice_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("StatusAsync", ______typeParameters0))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.EInvoiceBatchRequest), typeof(global::System.Threading.CancellationToken) };
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.EInvoiceResult>>> SubmitBatchAsync(global::Welnovik.Core.Models.EInvoiceBatchRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.EInvoiceResult>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitBatchAsync", ______typeParameters1))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>> global::Welnovik.Api.IEInvoiceApi.SubmitAsync(long invoice_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { invoice_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitAsync", ______typeParameters2))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>> global::Welnovik.Api.IEInvoiceApi.StatusAsync(long invoice_id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { invoice_id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.EInvoiceResult>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("StatusAsync", ______typeParameters3))(Client, ______arguments)).ConfigureAwait(false);
            }
            static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::Welnovik.Core.Models.EInvoiceBatchRequest), typeof(global::System.Threading.CancellationToken) };
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.EInvoiceResult>>> global::Welnovik.Api.IEInvoiceApi.SubmitBatchAsync(global::Welnovik.Core.Models.EInvoiceBatchRequest req, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { req, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<global::Welnovik.Core.Models.EInvoiceResult>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitBatchAsync", ______typeParameters4))(Client, ______arguments)).ConfigureAwait(false);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Welnovik.ApiRefitInternalGenerated.PreserveAttribute]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        partial class WelnovikApiIEmployeesApi : global::Welnovik.Api.IEmployeesApi
        {
            readonly global::Refit.IRequestBuilder requestBuilder;
            public global::System.Net.Http.HttpClient Client { get; }
            public WelnovikApiIEmployeesApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters))(Client, ______arguments)).ConfigureAwait(false);
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0))(Client, ______arguments)).ConfigureAwait(false);
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1))(Client, ______arguments)).ConfigureAwait(false);
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2))(Client, ______arguments)).ConfigureAwait(false);
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ResetPasswordAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ResetPasswordAsync", ______typeParameters3))(Client, ______arguments)).ConfigureAwait(false);
            }
            public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListRolesAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ListRolesAsync", ______typeParameters4))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IEmployeesApi.ListAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters5))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEmployeesApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters6))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEmployeesApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters7))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEmployeesApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters8))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IEmployeesApi.ResetPasswordAsync(long id, object payload, global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { id, payload, ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ResetPasswordAsync", ______typeParameters9))(Client, ______arguments)).ConfigureAwait(false);
            }
            async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IEmployeesApi.ListRolesAsync(global::System.Threading.CancellationToken ct)
            {
                object[] ______arguments = new object[] { ct };
                return await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)((global::System.Func<global::System.Net.Http.HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("ListRolesAsync", ______typeParameters10))(Client, ______arguments)).ConfigureAwait(false);
            }
        }
    }
}
