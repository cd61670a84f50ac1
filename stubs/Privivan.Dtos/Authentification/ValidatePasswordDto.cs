// Replaces ValidatePasswordDto of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>Checks a user's current password.</summary>
public class ValidatePasswordDto
{
    public string? UserId { get; set; }
    public string? Password { get; set; }
}
