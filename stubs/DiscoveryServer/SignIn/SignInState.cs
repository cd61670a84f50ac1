// Stand-in for the sign-in service: its pending authorization codes and its browser sessions.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace DiscoveryServer.SignIn;

/// <summary>What an authorization code was given for; it is used once, within five minutes.</summary>
public record PendingCode(string UserId, string ClientId, string RedirectUri, string CodeChallenge, string? Nonce, string Scope, DateTimeOffset Expires);

/// <summary>
/// Codes waiting for the token request, and the sessions behind the sign-in cookie (so that a
/// silent sign-in, prompt=none, finds the user already signed in).
/// </summary>
public sealed class SignInState
{
    public const string SessionCookie = "signin_session";

    private readonly ConcurrentDictionary<string, PendingCode> _codes = new();
    private readonly ConcurrentDictionary<string, string> _sessions = new();

    public string IssueCode(PendingCode pending)
    {
        var code = NewId();
        _codes[code] = pending;
        return code;
    }

    public PendingCode? RedeemCode(string? code)
        => code is not null && _codes.TryRemove(code, out var pending) && pending.Expires > DateTimeOffset.UtcNow ? pending : null;

    public string StartSession(string userId)
    {
        var session = NewId();
        _sessions[session] = userId;
        return session;
    }

    public string? SessionUser(string? session)
        => session is not null && _sessions.TryGetValue(session, out var userId) ? userId : null;

    public void EndSession(string? session)
    {
        if (session is not null)
        {
            _sessions.TryRemove(session, out _);
        }
    }

    /// <summary>PKCE S256: the challenge is the base64url SHA-256 of the verifier.</summary>
    public static bool VerifierMatches(string? verifier, string challenge)
        => !string.IsNullOrEmpty(verifier)
           && Base64UrlEncoder.Encode(SHA256.HashData(System.Text.Encoding.ASCII.GetBytes(verifier))) == challenge;

    private static string NewId() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
}
