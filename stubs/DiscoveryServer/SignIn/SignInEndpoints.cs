// Stand-in for the sign-in service: OpenID Connect, authorization code + PKCE, on the server's origin.
using System.Net;
using System.Security.Claims;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace DiscoveryServer.SignIn;

/// <summary>
/// Discovery document, jwks, authorize (a plain e-mail and password form), token, userinfo and
/// end_session. No consent screen, no refresh tokens, no MFA.
/// </summary>
public static class SignInEndpoints
{
    /// <summary>Audience of the access tokens, checked by the API.</summary>
    public const string ApiAudience = "discovery_server";

    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(8);

    /// <summary>The authorize request's parameters that the form carries through the POST.</summary>
    private static readonly string[] AuthorizeParameters =
        { "client_id", "redirect_uri", "response_type", "scope", "state", "nonce", "code_challenge", "code_challenge_method", "response_mode" };

    public static void MapSignIn(this IEndpointRouteBuilder app)
    {
        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var issuer = Issuer(request);
            return Results.Json(new Dictionary<string, object>
            {
                ["issuer"] = issuer,
                ["authorization_endpoint"] = $"{issuer}/connect/authorize",
                ["token_endpoint"] = $"{issuer}/connect/token",
                ["userinfo_endpoint"] = $"{issuer}/connect/userinfo",
                ["end_session_endpoint"] = $"{issuer}/connect/endsession",
                ["jwks_uri"] = $"{issuer}/.well-known/openid-configuration/jwks",
                ["response_types_supported"] = new[] { "code" },
                ["response_modes_supported"] = new[] { "query" },
                ["grant_types_supported"] = new[] { "authorization_code" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["code_challenge_methods_supported"] = new[] { "S256" },
                ["token_endpoint_auth_methods_supported"] = new[] { "none" },
                ["scopes_supported"] = new[] { "openid", "profile", "email", "phone", "roles" },
                ["claims_supported"] = new[] { "sub", "email", "given_name", "family_name", "name", "role", "pcfCode", "contactId", "tierType", "saasTierType", "hasHubbixAccess", "hasHorizonAccess", "hasBackupService", "phone_number", "deskPhoneNumber" },
            });
        });

        app.MapGet("/.well-known/openid-configuration/jwks", (SigningKey key)
            => Results.Json(new { keys = new[] { key.Jwk } }));

        app.MapGet("/connect/authorize", Authorize);
        app.MapPost("/connect/authorize", AuthorizeForm).DisableAntiforgery();
        app.MapPost("/connect/token", Token).DisableAntiforgery();
        app.MapMethods("/connect/userinfo", new[] { "GET", "POST" }, UserInfo)
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser());
        app.MapGet("/connect/endsession", EndSession);
    }

    public static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}";

    private static IResult Authorize(HttpContext context, DataStore store, SignInState state)
    {
        var query = context.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
        if (RequestError(context.Request, query) is { } error)
        {
            return Results.BadRequest(error);
        }

        var prompt = query.GetValueOrDefault("prompt");
        var sessionUser = state.SessionUser(context.Request.Cookies[SignInState.SessionCookie]);
        var user = prompt == "login" ? null : store.FindUserById(sessionUser);
        if (user is not null)
        {
            return RedirectWithCode(query, user, state);
        }

        if (prompt == "none")
        {
            return Results.Redirect(AddQuery(query["redirect_uri"], ("error", "login_required"), ("state", query.GetValueOrDefault("state"))));
        }

        return Form(query, null, null);
    }

    private static async Task<IResult> AuthorizeForm(HttpContext context, DataStore store, SignInState state)
    {
        var form = await context.Request.ReadFormAsync();
        var query = AuthorizeParameters.Where(p => form.ContainsKey(p)).ToDictionary(p => p, p => form[p].ToString());
        if (RequestError(context.Request, query) is { } error)
        {
            return Results.BadRequest(error);
        }

        var email = form["email"].ToString();
        StoredUser? user;
        lock (store.Sync)
        {
            user = store.FindUserByEmail(email);
            if (user is not null && user.Password != form["password"].ToString())
            {
                user = null;
            }
        }

        if (user is null)
        {
            return Form(query, email, "Unknown e-mail or wrong password.");
        }

        context.Response.Cookies.Append(SignInState.SessionCookie, state.StartSession(user.User.Id!),
            new CookieOptions { HttpOnly = true, SameSite = SameSiteMode.Lax, Path = "/" });
        return RedirectWithCode(query, user, state);
    }

    private static async Task<IResult> Token(HttpContext context, DataStore store, SignInState state, SigningKey key)
    {
        var form = await context.Request.ReadFormAsync();
        if (form["grant_type"] != "authorization_code")
        {
            return TokenError("unsupported_grant_type");
        }

        var pending = state.RedeemCode(form["code"]);
        // client_id is compared only when the token request sends one, whereas OAuth 2.0 requires
        // a client that does not authenticate, as every client here does with
        // token_endpoint_auth_methods "none", to send client_id with the code.
        if (pending is null
            || pending.RedirectUri != form["redirect_uri"]
            || (!string.IsNullOrEmpty(form["client_id"]) && pending.ClientId != form["client_id"])
            || !SignInState.VerifierMatches(form["code_verifier"], pending.CodeChallenge))
        {
            return TokenError("invalid_grant");
        }

        var user = store.FindUserById(pending.UserId);
        if (user is null)
        {
            return TokenError("invalid_grant");
        }

        var issuer = Issuer(context.Request);
        var claims = UserClaims.For(store, user);
        var now = DateTime.UtcNow;
        var handler = new JsonWebTokenHandler();

        var idClaims = new Dictionary<string, object>(claims) { ["auth_time"] = EpochTime.GetIntDate(now) };
        if (pending.Nonce is not null)
        {
            idClaims["nonce"] = pending.Nonce;
        }
        var idToken = handler.CreateToken(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Audience = pending.ClientId,
            IssuedAt = now,
            NotBefore = now,
            Expires = now + TokenLifetime,
            Claims = idClaims,
            SigningCredentials = key.Credentials,
        });

        var accessToken = handler.CreateToken(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Audience = ApiAudience,
            IssuedAt = now,
            NotBefore = now,
            Expires = now + TokenLifetime,
            Claims = new Dictionary<string, object>
            {
                ["sub"] = claims["sub"],
                ["client_id"] = pending.ClientId,
                ["scope"] = pending.Scope,
                ["email"] = claims["email"],
                ["pcfCode"] = claims["pcfCode"],
                ["role"] = claims["role"],
            },
            SigningCredentials = key.Credentials,
        });

        context.Response.Headers.CacheControl = "no-store";
        return Results.Json(new Dictionary<string, object>
        {
            ["access_token"] = accessToken,
            ["id_token"] = idToken,
            ["token_type"] = "Bearer",
            ["expires_in"] = (int)TokenLifetime.TotalSeconds,
            ["scope"] = pending.Scope,
        });
    }

    private static IResult UserInfo(ClaimsPrincipal principal, DataStore store)
    {
        var user = store.FindUserById(principal.FindFirst("sub")?.Value);
        return user is null ? Results.Unauthorized() : Results.Json(UserClaims.For(store, user));
    }

    private static IResult EndSession(HttpContext context, SignInState state)
    {
        state.EndSession(context.Request.Cookies[SignInState.SessionCookie]);
        context.Response.Cookies.Delete(SignInState.SessionCookie);

        // post_logout_redirect_uri is checked only against this host and loopback, with no
        // id_token_hint, unlike an OpenID Connect provider, which accepts only a logout URI
        // registered for the client.
        var redirect = context.Request.Query["post_logout_redirect_uri"].ToString();
        if (!string.IsNullOrEmpty(redirect) && IsAllowedRedirect(context.Request, redirect))
        {
            return Results.Redirect(AddQuery(redirect, ("state", context.Request.Query["state"].ToString())));
        }

        return Results.Content("<!DOCTYPE html><html><body><p>You are signed out.</p></body></html>", "text/html");
    }

    /// <summary>
    /// A code flow with PKCE S256 and a redirect back to this origin (or to localhost) is
    /// required; the text says what is wrong otherwise.
    /// </summary>
    private static string? RequestError(HttpRequest request, Dictionary<string, string> query)
    {
        if (string.IsNullOrEmpty(query.GetValueOrDefault("client_id"))) return "client_id is required.";
        if (query.GetValueOrDefault("response_type") != "code") return "Only response_type=code is supported.";
        if (string.IsNullOrEmpty(query.GetValueOrDefault("code_challenge"))) return "PKCE (code_challenge) is required.";
        if (query.GetValueOrDefault("code_challenge_method") is { Length: > 0 } method && method != "S256") return "Only code_challenge_method=S256 is supported.";
        if (!IsAllowedRedirect(request, query.GetValueOrDefault("redirect_uri"))) return "redirect_uri must be on this origin or on localhost.";
        return null;
    }

    /// <summary>
    /// Any absolute URI on this server's host or on a loopback address passes for any client_id,
    /// whereas an OpenID Connect provider matches redirect_uri against the URIs registered for that
    /// client.
    /// </summary>
    private static bool IsAllowedRedirect(HttpRequest request, string? uri)
        => Uri.TryCreate(uri, UriKind.Absolute, out var parsed)
           && (parsed.IsLoopback || parsed.Authority.Equals(request.Host.Value, StringComparison.OrdinalIgnoreCase));

    private static IResult RedirectWithCode(Dictionary<string, string> query, StoredUser user, SignInState state)
    {
        var code = state.IssueCode(new PendingCode(
            user.User.Id!,
            query["client_id"],
            query["redirect_uri"],
            query["code_challenge"],
            query.GetValueOrDefault("nonce"),
            query.GetValueOrDefault("scope") ?? "openid",
            DateTimeOffset.UtcNow.AddMinutes(5)));
        return Results.Redirect(AddQuery(query["redirect_uri"], ("code", code), ("state", query.GetValueOrDefault("state"))));
    }

    private static string AddQuery(string uri, params (string Name, string? Value)[] parameters)
    {
        var added = string.Join("&", parameters
            .Where(p => !string.IsNullOrEmpty(p.Value))
            .Select(p => $"{p.Name}={Uri.EscapeDataString(p.Value!)}"));
        return added.Length == 0 ? uri : uri + (uri.Contains('?') ? "&" : "?") + added;
    }

    private static IResult TokenError(string error) => Results.Json(new { error }, statusCode: StatusCodes.Status400BadRequest);

    /// <summary>The sign-in page: e-mail and password, the request's parameters as hidden fields.</summary>
    private static IResult Form(Dictionary<string, string> query, string? email, string? error)
    {
        static string E(string? value) => WebUtility.HtmlEncode(value ?? "");
        var hidden = string.Concat(AuthorizeParameters
            .Where(query.ContainsKey)
            .Select(p => $"""<input type="hidden" name="{p}" value="{E(query[p])}" />"""));
        var message = error is null ? "" : $"""<p class="error" role="alert">{E(error)}</p>""";
        var html = $$"""
            <!DOCTYPE html>
            <html lang="en">
            <head>
              <meta charset="utf-8" />
              <title>Sign in</title>
              <style>
                body { font-family: sans-serif; background: #f3f4f6; display: flex; justify-content: center; padding-top: 10vh; }
                form { background: #fff; padding: 2rem; border-radius: 8px; width: 20rem; box-shadow: 0 1px 4px rgba(0,0,0,.15); }
                label { display: block; margin-top: 1rem; }
                input[type=email], input[type=password] { width: 100%; box-sizing: border-box; padding: .5rem; }
                button { margin-top: 1.5rem; width: 100%; padding: .6rem; }
                .error { color: #b00020; }
              </style>
            </head>
            <body>
              <form method="post" action="/connect/authorize">
                <h1>Sign in</h1>
                {{message}}
                {{hidden}}
                <label for="email">E-mail</label>
                <input id="email" name="email" type="email" value="{{E(email)}}" autocomplete="username" required autofocus />
                <label for="password">Password</label>
                <input id="password" name="password" type="password" autocomplete="current-password" required />
                <button type="submit">Sign in</button>
              </form>
            </body>
            </html>
            """;
        return Results.Content(html, "text/html; charset=utf-8");
    }
}
