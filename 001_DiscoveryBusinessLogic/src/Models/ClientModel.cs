namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A client of the current expert or reseller, as listed in the SaaS console.
/// </summary>
public class ClientModel
{
    public string? CompanyName { get; set; }
    public string? PcfCode { get; set; }

    /// <summary>
    /// Who manages the client's folders: "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? ManagementType { get; set; }

    public string? ExpertCompanyName { get; set; }
    public string? ExpertPcfCode { get; set; }
    public int LicenceNumber { get; set; }
    /// <summary>The licence number as text; the reseller's client list filter writes what is typed here.</summary>
    public string LicenceNumberString { get => LicenceNumber.ToString(); set => LicenceNumber = int.TryParse(value, out var number) ? number : 0; }

    /// <summary>The licence number typed in the reseller's client list filter.</summary>
    public string? FilterLicenceNumber { get; set; }
    public bool HasClientRvdServiceExpired { get; set; }

    /// <summary>
    /// Contact, software and licence number typed by an expert or reseller who asks to associate
    /// this client with its account.
    /// </summary>
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string? Software { get; set; }
    public string? ClientLicenceNumber { get; set; }
}
