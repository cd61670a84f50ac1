namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// A download link to mail to a customer's primary contact: the version sheet to download
/// (the latest one or the installed one) and the partner's message and contact details.
/// </summary>
public class CustomerManagementSendDownloadLinkDto
{
    public string? CustomerPcfCode { get; set; }
    public string? PrimaryContactEmail { get; set; }
    public string? ArticleLabel { get; set; }
    public int FicheTechniqueMaitreId { get; set; }
    public bool DownloadLatest { get; set; }
    public string? RetailerCompanyName { get; set; }
    public string? RetailerPhoneNumber { get; set; }
    public string? RetailerMessage { get; set; }
}
