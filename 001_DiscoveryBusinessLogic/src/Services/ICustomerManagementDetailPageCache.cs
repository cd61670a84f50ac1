/*
 * Holds read-write values for the customer detail page: the customer's pcf code, company name, a
 * licence-less flag and the send-download-link data.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public interface ICustomerManagementDetailPageCache
{
    string PcfCode { get; set; }
    string CompanyName { get; set; }
    bool IsWithoutLicence { get; set; }
    CustomerManagementSendDownloadLinkModel SendDownloadLinkData { get; set; }
}
