// Replaces EmailType of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>Which mail <see cref="SendPasswordEmailDto"/> asks for.</summary>
public enum EmailType
{
    /// <summary>Welcome mail for a user whose account is already usable.</summary>
    Welcome,
    /// <summary>Mail to set the password of a user still in Created status.</summary>
    Password
}
