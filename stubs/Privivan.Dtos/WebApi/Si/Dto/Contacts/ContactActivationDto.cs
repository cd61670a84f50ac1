// Replaces ContactActivationDto of the maker's Privivan.WebApi.Si.Dto.Contacts contract library.
namespace Privivan.WebApi.Si.Dto.Contacts;

/// <summary>A company contact as the activation wizard reads it by e-mail and creates it.</summary>
public class ContactActivationDto
{
    public int ContactId { get; set; }
    public string? PcfCode { get; set; }
    public string? Civilite { get; set; }
    public string? Prenom { get; set; }
    public string? Nom { get; set; }
    public string? Email { get; set; }
    public string? TelB { get; set; }
    public string? TelM { get; set; }
    /// <summary>Contact kind; the wizard sets "PRI" (primary contact) before creating it.</summary>
    public string? CctType { get; set; }
    public string? RaisonSociale { get; set; }
    public string? Rue { get; set; }
    public string? Complement { get; set; }
    public string? Batiment { get; set; }
    public string? CodePostal { get; set; }
    public string? Ville { get; set; }
    public string? CodePays { get; set; }
    public string? Pays { get; set; }
    public string? NomCabinet { get; set; }
    public string? TelephoneCabinet { get; set; }
    public string? CodePostalCabinet { get; set; }
}
