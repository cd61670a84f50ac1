// Replaces SendPasswordEmailDto of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>Asks the sign-in service to mail a user a link to choose a password.</summary>
public class SendPasswordEmailDto
{
    public string? Culture { get; set; }
    public string? EmailAddress { get; set; }
    public EmailType EmailType { get; set; }
    public string? ReturnUrl { get; set; }
}
