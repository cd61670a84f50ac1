namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A trial version to open for a customer or a prospect. IsSaas is null until the kind is
/// chosen; ArtCode/ArtLabel name the SaaS demo article and FicheTechniqueId the desktop trial
/// sheet. The Retailer* fields and IsExpert are filled from the signed-in partner when saving.
/// </summary>
public class CustomerManagementDetailCreateTrialVersionModel
{
    public bool? IsSaas { get; set; }
    public string? CustomerEmail { get; set; }
    public string? ProspectCompanyName { get; set; }
    public string? ArtCode { get; set; }
    public string? ArtLabel { get; set; }
    public int FicheTechniqueId { get; set; }
    public string? SaasRedirectionUrl { get; set; }
    public string? RetailerPcfCode { get; set; }
    public string? RetailerPhone { get; set; }
    public string? RetailerEmail { get; set; }
    public string? RetailerCompanyName { get; set; }
    public bool IsExpert { get; set; }
}
