namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// A trial version to open for a customer or a prospect: the article chosen (SaaS demo or
/// desktop trial sheet), the customer's e-mail, and the partner who asks for it.
/// </summary>
public class CustomerManagementDetailCreateTrialVersionDto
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
