/*
 * Outgoing-request handler: re-bases the URI from the startup base to the current one, then
 * attaches the stored bearer token unless Authorization is already set.
 */
using Microsoft.Maui.Storage;
using Welnovik.Core.Helpers;

namespace Welnovik.Api;

public sealed class BearerHandler : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var startup = ApiBaseResolver.Startup;
        if (startup is not null && request.RequestUri is not null)
            request.RequestUri = ApiBaseRouting.Rebase(startup, ApiBaseResolver.Current(), request.RequestUri);

        string? token = null;
        // A storage failure leaves token null, so the request is sent without auth instead of
        // throwing.
        try { token = await SecureStorage.Default.GetAsync("zw_token"); } catch { }
        if (!string.IsNullOrEmpty(token) && request.Headers.Authorization is null)
            request.Headers.Authorization = new("Bearer", token);
        return await base.SendAsync(request, ct);
    }
}
