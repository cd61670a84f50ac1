// Replaces the password change DTO of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>Body of the password change; LoginService escapes both values before sending.</summary>
public class UpdatePasswordDto
{
    public string? ActualPassword { get; set; }
    public string? Password { get; set; }
}
