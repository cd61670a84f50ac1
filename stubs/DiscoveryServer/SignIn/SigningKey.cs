// Stand-in for the sign-in service: the RS256 key that signs its tokens, made anew at each start.
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace DiscoveryServer.SignIn;

/// <summary>
/// One RSA key for the run: it signs the id and access tokens, the jwks document publishes its
/// public half, and the API checks bearer tokens against it.
/// </summary>
public sealed class SigningKey
{
    public SigningKey()
    {
        var rsa = RSA.Create(2048);
        Key = new RsaSecurityKey(rsa) { KeyId = Guid.NewGuid().ToString("N") };
        Credentials = new SigningCredentials(Key, SecurityAlgorithms.RsaSha256);

        var parameters = rsa.ExportParameters(false);
        Jwk = new Dictionary<string, string>
        {
            ["kty"] = "RSA",
            ["use"] = "sig",
            ["alg"] = "RS256",
            ["kid"] = Key.KeyId,
            ["n"] = Base64UrlEncoder.Encode(parameters.Modulus),
            ["e"] = Base64UrlEncoder.Encode(parameters.Exponent),
        };
    }

    public RsaSecurityKey Key { get; }
    public SigningCredentials Credentials { get; }

    /// <summary>The public key as one entry of the jwks document.</summary>
    public IReadOnlyDictionary<string, string> Jwk { get; }
}
