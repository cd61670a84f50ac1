namespace Discovery.Dto.Saas;

/// <summary>
/// A client of an expert or reseller in the SaaS console, with the expert who manages it.
/// </summary>
public class DiscoverySaasClientDto
{
    public string? CompanyName { get; set; }
    public string? PcfCode { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? ManagementType { get; set; }
    public string? ExpertCompanyName { get; set; }
    public string? ExpertPcfCode { get; set; }
    public int LicenceNumber { get; set; }
    public bool HasClientRvdServiceExpired { get; set; }
}
