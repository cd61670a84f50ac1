/*
 * A settable holder for a customer's PcfCode, company name, licence flag and download-link data,
 * with no logic of its own.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public class CustomerManagementDetailPageCache : ICustomerManagementDetailPageCache
{
    public string PcfCode { get; set; }
    public string CompanyName { get; set; }
    public bool IsWithoutLicence { get; set; }
    public CustomerManagementSendDownloadLinkModel SendDownloadLinkData { get; set; }
}
