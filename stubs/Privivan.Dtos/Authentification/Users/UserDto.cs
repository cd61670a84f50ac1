// Replaces UserDto of the maker's Privivan.Authentification.Dtos.Users contract library.
namespace Privivan.Authentification.Dtos.Users;

/// <summary>A user account of the sign-in service.</summary>
public class UserDto
{
    public string? Id { get; set; }
    public string? PcfCode { get; set; }
    public int? ContactId { get; set; }
    public string? Civility { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string[] Roles { get; set; } = Array.Empty<string>();
    public bool PasswordSet { get; set; }
    public string? ProfessionalPhoneNumber { get; set; }
    public string? CellPhoneNumber { get; set; }
}
