using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Company name change request: the company type and the supporting documents (the old and the
/// newest registration extract), keyed by file name. From customer management the request is about
/// a customer, described by ContactUpdateModel.
/// </summary>
public class CompanyNameModel
{
    public CompanyType CompanyType { get; set; }
    public Dictionary<string, (IBrowserFile file, Downloader downloader)> OldFiles { get; set; } = new();
    public Dictionary<string, (IBrowserFile file, Downloader downloader)> NewestFiles { get; set; } = new();
    public bool IsCustomerManagement { get; set; }
    public ContactUpdateModel? ContactUpdateModel { get; set; }
}
