#nullable enable

namespace Refit.Implementation
{

internal static partial class Generated
{

#region IInstallmentsApi
/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::Welnovik.ApiRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
private class WelnovikApiIInstallmentsApi : global::Welnovik.Api.IInstallmentsApi
{
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }

    readonly global::Refit.IRequestBuilder requestBuilder;
        
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public WelnovikApiIInstallmentsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string? filter, string? search, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { filter, search, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IInstallmentsApi.ListAsync(string? filter, string? search, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { filter, search, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters1);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IInstallmentsApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters2);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


}

#endregion

#region IInvoicesApi
/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::Welnovik.ApiRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
private class WelnovikApiIInvoicesApi : global::Welnovik.Api.IInvoicesApi
{
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }

    readonly global::Refit.IRequestBuilder requestBuilder;
        
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(long?), typeof(long?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public WelnovikApiIInvoicesApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(long? branch_id, long? customer_id, string? status, string? from, string? to, string? q, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { branch_id, customer_id, status, from, to, q, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> RefundAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("RefundAsync", ______typeParameters2);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CancelAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CancelAsync", ______typeParameters3);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long?), typeof(long?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IInvoicesApi.ListAsync(long? branch_id, long? customer_id, string? status, string? from, string? to, string? q, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { branch_id, customer_id, status, from, to, q, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters4);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IInvoicesApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters5);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IInvoicesApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters6);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IInvoicesApi.RefundAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("RefundAsync", ______typeParameters7);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IInvoicesApi.CancelAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CancelAsync", ______typeParameters8);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


}

#endregion

#region IProductsApi
/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::Welnovik.ApiRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
private class WelnovikApiIProductsApi : global::Welnovik.Api.IProductsApi
{
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }

    readonly global::Refit.IRequestBuilder requestBuilder;
        
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(long?), typeof(long?), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public WelnovikApiIProductsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string? q, long? category_id, long? branch_id, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { q!, category_id!, branch_id!, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters2);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(string), typeof(long?), typeof(long?), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IProductsApi.ListAsync(string? q, long? category_id, long? branch_id, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { q!, category_id!, branch_id!, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters3);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IProductsApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters4);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IProductsApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters5);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IProductsApi.UpdateAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAsync", ______typeParameters6);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


}

#endregion

#region IPurchasesApi
/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::Welnovik.ApiRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
private class WelnovikApiIPurchasesApi : global::Welnovik.Api.IPurchasesApi
{
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }

    readonly global::Refit.IRequestBuilder requestBuilder;
        
    static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(long?), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public WelnovikApiIPurchasesApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> ListAsync(string? status, long? supplier_id, string? from, string? to, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { status, supplier_id, from, to, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters0);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters1);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ReceiveAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ReceiveAsync", ______typeParameters2);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters3);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> ReturnAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ReturnAsync", ______typeParameters4);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(string), typeof(long?), typeof(string), typeof(string), typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>> global::Welnovik.Api.IPurchasesApi.ListAsync(string? status, long? supplier_id, string? from, string? to, int page, int per_page, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { status, supplier_id, from, to, page, per_page, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ListAsync", ______typeParameters5);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::System.Collections.Generic.List<object>>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(long), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IPurchasesApi.ShowAsync(long id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ShowAsync", ______typeParameters6);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IPurchasesApi.CreateAsync(object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("CreateAsync", ______typeParameters7);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IPurchasesApi.ReceiveAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ReceiveAsync", ______typeParameters8);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IPurchasesApi.PayAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("PayAsync", ______typeParameters9);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long), typeof(object), typeof(global::System.Threading.CancellationToken) };

    /// <inheritdoc />
    async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>> global::Welnovik.Api.IPurchasesApi.ReturnAsync(long id, object payload, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { id, payload, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ReturnAsync", ______typeParameters10);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<object>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


}

#endregion

#region IReportsApi
/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::Welnovik.ApiRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
private partial class WelnovikApiIReportsApi : global::Welnovik.Api.IReportsApi
{
    /// <inheritdoc />
    public global::System.Net.Http.HttpClient Client { get; }

    readonly global::Refit.IRequestBuilder requestBuilder;

    /// <inheritdoc />
    public WelnovikApiIReportsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
    {
        Client = client;
        this.requestBuilder = requestBuilder;
    }

    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PnlReport>> ProfitAndLossAsync(string from, string to, int? branch_id, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { from, to, branch_id!, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("ProfitAndLossAsync", ______typeParameters);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.PnlReport>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


    /// <inheritdoc />
    public async global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.VatReport>> VatAsync(string month, global::System.Threading.CancellationToken ct)
    {
        var arguments = new object[] { month, ct };
        var func = requestBuilder.BuildRestResultFuncForMethod("VatAsync", ______typeParameters0);
        var result = await ((global::System.Threading.Tasks.Task<global::Welnovik.Core.Models.ApiEnvelope<global::Welnovik.Core.Models.VatReport>>)func(Client, arguments))
                            .ConfigureAwait(false);
            
        return result;
    }


}

#endregion

}

}
