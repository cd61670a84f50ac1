namespace Discovery.Dto;

/// <summary>
/// What is sent to open a JeDeclare account: the company (SIREN + NIC make its SIRET), its
/// address, and the contact who will use the account.
/// </summary>
public class JeDeclareCreateAccountDto
{
    public string? AddressCity { get; set; }
    public string? AddressComplementary { get; set; }
    public string? AddressCountry { get; set; }
    public string? AddressStreet { get; set; }
    public string? AddressZipCode { get; set; }
    public string? Civility { get; set; }
    public string? CompanyName { get; set; }
    public string? ContactEmail { get; set; }
    public string? FirstName { get; set; }
    public string? JdcLogin { get; set; }
    public string? LastName { get; set; }
    public string? Nic { get; set; }
    public string? Phone { get; set; }
    public string? Siren { get; set; }
}
