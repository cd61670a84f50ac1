using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Models.CustomerManagement;

/// <summary>
/// A customer, with or without licences: its primary contact, the expert (EC) who administers it
/// and its licences with the reseller on each.
/// </summary>
public class CustomerWithSoftwareLicenseInformationsModel
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PhoneNumber { get; set; }
    public string? ClientEmail { get; set; }
    public TierType TierType { get; set; }
    public string? EcEmail { get; set; }
    public string? EcPcfCode { get; set; }
    public string? EcCompanyName { get; set; }
    public List<SoftwareLicenseDetailModel> Licenses { get; set; } = new();
}
