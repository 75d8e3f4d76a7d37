/*
 * Checks the HTTP client layer against LocalApi, a local listener whose lambda chooses each
 * response's status and body and which records each request's path, body and Authorization header.
 * ApiErrorTests covers how ApiErrorReader turns a failed call into a code and a message, for JSON
 * error envelopes, bodies without one, no listener at all, and bare exceptions. ApiBaseTests
 * covers how ApiBaseResolver picks the base address and how BearerHandler adds the stored token.
 * Tests write to the shared TestEnv preference and secure stores and to the static
 * ApiBaseResolver.Startup, and put them back in finally blocks so later tests start clean.
 */
using System.Net.Http.Headers;
using Welnovik.Api;
using Welnovik.Core.Models;

namespace Welnovik.Tests;

public class ApiErrorTests
{
    const string NoServer = "لا يوجد اتصال بالخادم";

    /// <summary>
    /// Accepts any exception type so each test can check the type itself; the username "u" lets a
    /// test find it in the recorded body.
    /// </summary>
    static async Task<Exception> LoginFails(LocalApi api) =>
        await Assert.ThrowsAnyAsync<Exception>(() => api.Client<IAuthApi>().LoginAsync(new LoginRequest { Username = "u" }));

    [Fact]
    public async Task Server_error_envelope_text_reaches_the_screen()
    {
        // A 422 answer with a full error envelope: its code and message must come through
        // unchanged, and since the server did answer, the call is not reported as unreachable.
        using var api = new LocalApi((_, _) => (422, """{"ok":false,"error":{"code":"bad_login","message":"كلمة المرور غير صحيحة"}}"""));
        var ex = await LoginFails(api);
        Assert.IsType<Refit.ApiException>(ex);
        Assert.Equal("bad_login", ApiErrorReader.Read(ex)!.Code);
        Assert.Equal("كلمة المرور غير صحيحة", ApiErrorReader.Message(ex, "fallback"));
        Assert.False(ApiErrorReader.IsUnreachable(ex));
        // The request body uses the lower-case wire name for the username.
        Assert.Contains("\"username\":\"u\"", api.Requests.Single().Body);
    }

    [Theory]
    [InlineData(502, "<html>Bad gateway</html>", "502")]
    [InlineData(404, """{"ok":false}""", "404")]
    [InlineData(500, "", "500")]
    public async Task Body_without_envelope_gives_status_code_message(int status, string body, string code)
    {
        // When the body has no usable error envelope (HTML, an envelope without an error, or
        // nothing), Read falls back to the status code: 502 gives code "502" and a message built
        // around that number.
        using var api = new LocalApi((_, _) => (status, body));
        var err = ApiErrorReader.Read(await LoginFails(api))!;
        Assert.Equal((code, $"خطأ من الخادم ({code})"), (err.Code, err.Message));
    }

    [Fact]
    public async Task No_server_at_all_is_unreachable()
    {
        // FreePort gives a port with nothing listening, so the call fails before any HTTP
        // response; with no response Read returns null and Message returns the NoServer text.
        var ex = await Assert.ThrowsAnyAsync<Exception>(() =>
            LocalApi.For<IAuthApi>($"http://127.0.0.1:{LocalApi.FreePort()}/api").MeAsync());
        // The exception's type name is passed as the failure message so an unexpected exception
        // type is visible.
        Assert.True(ApiErrorReader.IsUnreachable(ex), ex.GetType().FullName);
        Assert.Null(ApiErrorReader.Read(ex));
        Assert.Equal(NoServer, ApiErrorReader.Message(ex, "fallback"));
    }

    [Theory]
    [InlineData("http", NoServer)] [InlineData("cancel", NoServer)] [InlineData("timeout", NoServer)]
    [InlineData("other", "fallback")]
    public void Message_without_server_text(string kind, string expected)
    {
        // HttpRequestException, TaskCanceledException and TimeoutException all map to the NoServer
        // text; any other exception gives the caller's fallback, so its own message "internal
        // detail" never appears.
        Exception ex = kind switch
        {
            "http" => new HttpRequestException("x"),
            "cancel" => new TaskCanceledException(),
            "timeout" => new TimeoutException(),
            _ => new InvalidOperationException("internal detail"),
        };
        Assert.Equal(expected, ApiErrorReader.Message(ex, "fallback"));
    }
}

public class ApiBaseTests
{
    [Fact]
    public async Task Requests_go_to_the_saved_base_with_the_stored_token()
    {
        using var api = new LocalApi((_, _) => (200, """{"ok":true,"data":{"id":"5","username":"u","role_perms":["*"]}}"""));
        // The saved preference points at the local listener while the client is built with another
        // base and Startup is set to that same base; the request must still reach the listener,
        // which shows Current() prefers the preference and requests are moved onto it.
        TestEnv.Prefs.Set("zw_api_base", api.Base);
        TestEnv.Secure.Values["zw_token"] = "tok";
        ApiBaseResolver.Startup = new Uri("https://welnovik.com/api");
        try
        {
            Assert.Equal(api.Base, ApiBaseResolver.Current().AbsoluteUri);
            var me = await api.Client<IAuthApi>("https://welnovik.com/api").MeAsync();
            // The id sent as the string "5" is read as the number 5, and the "*" permission grants
            // any check such as "x.y".
            Assert.Equal((5, true), (me.Data!.Id, me.Data.Can("x.y")));
            // The /api prefix is kept in the path, and the token from the secure store is sent as
            // a Bearer header.
            Assert.Equal(("/api/auth/me", "Bearer tok"), (api.Requests.Single().Path, api.Requests.Single().Auth));
        }
        finally
        {
            ApiBaseResolver.Startup = null;
            TestEnv.Prefs.Remove("zw_api_base");
            TestEnv.Secure.Remove("zw_token");
        }
    }

    [Theory]
    [InlineData("http://env.test/api", "http://pref.test/api", "http://env.test/api")]
    [InlineData("not a url", "http://pref.test/api", "http://pref.test/api")]
    [InlineData(null, "::bad::", "https://welnovik.com/api")]
    [InlineData(null, null, "https://welnovik.com/api")]
    public void Base_is_env_then_preference_then_default(string? env, string? pref, string expected)
    {
        // The environment variable wins when it parses as an absolute URL, otherwise the
        // preference when valid, otherwise the built-in default; in the third row both values are
        // invalid, so the default is used.
        Environment.SetEnvironmentVariable(ApiBaseResolver.EnvVar, env);
        if (pref is not null) TestEnv.Prefs.Set("zw_api_base", pref);
        try { Assert.Equal(expected, ApiBaseResolver.Current().AbsoluteUri); }
        finally
        {
            Environment.SetEnvironmentVariable(ApiBaseResolver.EnvVar, null);
            TestEnv.Prefs.Remove("zw_api_base");
        }
    }

    [Theory]
    [InlineData(null, null, null)]
    [InlineData("tok", "Basic abc", "Basic abc")]
    public async Task Bearer_is_added_only_with_a_token_and_no_header(string? token, string? header, string? expected)
    {
        // The first row has no token and no header, so nothing is added; in the second, a header
        // already on the request is kept instead of the token.
        using var api = new LocalApi((_, _) => (200, "{}"));
        if (token is not null) TestEnv.Secure.Values["zw_token"] = token;
        try
        {
            // UseProxy is off so the request goes straight to the local listener.
            using var http = new HttpClient(new BearerHandler { InnerHandler = new HttpClientHandler { UseProxy = false } });
            var req = new HttpRequestMessage(HttpMethod.Get, api.Base + "/x");
            if (header is not null) req.Headers.Authorization = AuthenticationHeaderValue.Parse(header);
            (await http.SendAsync(req)).Dispose();
            Assert.Equal(expected, api.Requests.Single().Auth);
        }
        finally { TestEnv.Secure.Remove("zw_token"); }
    }
}
