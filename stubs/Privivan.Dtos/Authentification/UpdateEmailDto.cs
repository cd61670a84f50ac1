// Replaces UpdateEmailDto of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

public class UpdateEmailDto
{
    public string? NewEmail { get; set; }
}
