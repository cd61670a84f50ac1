using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// Signs a seeded user in on the server stand-in (stubs/DiscoveryServer) as the browser client
/// does: authorize form with PKCE, token, userinfo. Pages' tests use the access token for their
/// HttpClient and the userinfo claims for their test authorization.
/// </summary>
public static class ServerSignIn
{
    public const string SeedPassword = "demo1234";
    public const string RedirectUri = "http://localhost/authentication/login-callback";

    public static async Task<(string AccessToken, JsonElement UserInfo)> SignInAsync(WebApplicationFactory<Program> factory, string email, string password = SeedPassword)
    {
        var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var verifier = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var request = new Dictionary<string, string>
        {
            ["client_id"] = "discovery_client",
            ["redirect_uri"] = RedirectUri,
            ["response_type"] = "code",
            ["scope"] = "openid profile",
            ["state"] = "state-1",
            ["nonce"] = "nonce-1",
            ["code_challenge"] = challenge,
            ["code_challenge_method"] = "S256",
        };

        var form = await client.GetAsync("/connect/authorize?" + string.Join("&", request.Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value)}")));
        Assert.Contains("name=\"password\"", await form.Content.ReadAsStringAsync());

        var signIn = await client.PostAsync("/connect/authorize",
            new FormUrlEncodedContent(request.Append(new("email", email)).Append(new("password", password))));
        Assert.Equal(HttpStatusCode.Redirect, signIn.StatusCode);
        var back = signIn.Headers.Location!;
        Assert.StartsWith(RedirectUri + "?", back.ToString());
        var query = back.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
        Assert.Equal("state-1", query["state"]);

        var token = await client.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = query["code"],
            ["redirect_uri"] = RedirectUri,
            ["code_verifier"] = verifier,
            ["client_id"] = "discovery_client",
        }));
        token.EnsureSuccessStatusCode();
        var tokens = JsonDocument.Parse(await token.Content.ReadAsStringAsync()).RootElement;
        var idToken = Payload(tokens.GetProperty("id_token").GetString()!);
        Assert.Equal("nonce-1", idToken.GetProperty("nonce").GetString());
        Assert.Equal("discovery_client", idToken.GetProperty("aud").GetString());

        var accessToken = tokens.GetProperty("access_token").GetString()!;
        var userInfo = await ApiClient(factory, accessToken).GetAsync("/connect/userinfo");
        userInfo.EnsureSuccessStatusCode();
        return (accessToken, JsonDocument.Parse(await userInfo.Content.ReadAsStringAsync()).RootElement);
    }

    /// <summary>
    /// A client of the server that sends the access token as bearer. As the browser's fetch, it
    /// reads each whole response before handing it on, so code reading a stream without awaiting
    /// doesn't wait on the in-memory server from the renderer's thread.
    /// </summary>
    public static HttpClient ApiClient(WebApplicationFactory<Program> factory, string accessToken)
    {
        var client = factory.CreateDefaultClient(new RedirectHandler(), new CookieContainerHandler(), new BufferedResponseHandler());
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        return client;
    }

    /// <summary>The userinfo claims as the browser client holds them: one role claim per role.</summary>
    public static ClaimsPrincipal Principal(JsonElement userInfo)
        => new(new ClaimsIdentity(
            userInfo.EnumerateObject().SelectMany(c => c.Value.ValueKind == JsonValueKind.Array
                ? c.Value.EnumerateArray().Select(v => new Claim(c.Name, v.GetString()!))
                : new[] { new Claim(c.Name, c.Value.ToString()) }),
            "oidc", "name", "role"));

    private static JsonElement Payload(string jwt)
    {
        var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
        return JsonDocument.Parse(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '='))).RootElement;
    }

    private sealed class BufferedResponseHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            await response.Content.LoadIntoBufferAsync(cancellationToken);
            return response;
        }
    }
}
