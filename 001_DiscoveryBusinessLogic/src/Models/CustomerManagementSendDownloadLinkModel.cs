using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A download link to mail to a customer's primary contact: the version sheet to download (the
/// latest one when DownloadLatest, else the installed one) and the partner's message and contact
/// details.
/// </summary>
public class CustomerManagementSendDownloadLinkModel
{
    private const string ClientResourceQualifiedName = "Components.CustomerManagement.DetailSoftwaresTab.Softwares";

    public string? CustomerPcfCode { get; set; }
    public string? PrimaryContactEmail { get; set; }
    public string? ArticleLabel { get; set; }
    public int FicheTechniqueMaitreId { get; set; }
    public bool DownloadLatest { get; set; }
    public string? RetailerCompanyName { get; set; }
    public string? RetailerPhoneNumber { get; set; }
    [LocalizedRequired("SendDownloadLinkModalMessageMandatory", ClientResourceQualifiedName)]
    public string? RetailerMessage { get; set; }
}
