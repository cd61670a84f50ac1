// Replaces UpdateMobilePhoneDto of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

public class UpdateMobilePhoneDto
{
    public string? MobilePhone { get; set; }
}
