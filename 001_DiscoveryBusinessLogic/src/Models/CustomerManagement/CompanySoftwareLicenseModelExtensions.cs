using Discovery.BusinessLogic.Services;

namespace Discovery.BusinessLogic.Models.CustomerManagement;

public static class CompanySoftwareLicenseModelExtensions
{
    /// <summary>
    /// Completes each company, before a request is filed for it, with its primary contact, its
    /// tier kind and expert (EC), and each of its licences with the reseller on it, as the
    /// customer-management API knows them. Returns false as soon as a company cannot be read (no
    /// code, or an empty answer); companies before it stay completed.
    /// </summary>
    public static async Task<bool> ExtendsCustomerInfos(this IEnumerable<CompanySoftwareLicenseModel> companies, ICustomerManagementService customerManagementService)
    {
        foreach (var company in companies)
        {
            if (string.IsNullOrEmpty(company.PcfCode))
            {
                return false;
            }

            var informations = await customerManagementService.GetCustomerWithSoftwareLicenseInformations(company.PcfCode);
            if (informations is null || string.IsNullOrEmpty(informations.PcfCode))
            {
                return false;
            }

            company.CompanyName ??= informations.CompanyName;
            company.FirstName = informations.FirstName;
            company.LastName = informations.LastName;
            company.PhoneNumber = informations.PhoneNumber;
            company.ClientEmail = informations.ClientEmail;
            company.TierType = informations.TierType;
            company.EcEmail = informations.EcEmail;
            company.EcPcfCode = informations.EcPcfCode;
            company.EcCompanyName = informations.EcCompanyName;

            foreach (var license in company.SoftwareLicenses)
            {
                var licenseInformations = informations.Licenses.FirstOrDefault(l => l.LicenseNumber == license.LicenseNumber);
                if (licenseInformations is null)
                {
                    continue;
                }

                license.SoftwareName ??= licenseInformations.SoftwareName;
                license.SoftwareCountryCode ??= licenseInformations.SoftwareCountryCode;
                license.RvdEmail = licenseInformations.RvdEmail;
                license.RvdPcfCode = licenseInformations.RvdPcfCode;
                license.RvdCompanyName = licenseInformations.RvdCompanyName;
            }
        }

        return true;
    }
}
