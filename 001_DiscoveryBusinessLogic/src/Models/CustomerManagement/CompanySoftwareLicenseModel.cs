using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Models.CustomerManagement;

/// <summary>
/// A customer company with its licences, its primary contact and the expert (EC) who administers
/// it, as needed to file a termination for it.
/// </summary>
public class CompanySoftwareLicenseModel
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
    public List<SoftwareLicenseDetailModel> SoftwareLicenses { get; set; } = new();
}
