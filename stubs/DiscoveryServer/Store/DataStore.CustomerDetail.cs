// Stand-in for the web API's database: a partner's customer in detail (its licences as the software
// cards show them, with their download block, and its informations) and the trial versions the
// partner opened for its customers and prospects.
using System.Net.Mail;
using Discovery.Dto.CustomerManagement;
using Discovery.Dto.SoftwareAndServices;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The partner's customer of that pcf code, null when it is none of its customers.</summary>
    public StoredCustomer? PartnerCustomer(string? partnerPcfCode, string? customerPcfCode)
        => PartnerCustomers(partnerPcfCode).FirstOrDefault(c => string.Equals(c.Customer.PcfCode, customerPcfCode, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// A customer's licence as its card shows it: an online software has no version; a desktop one has
    /// its installed version and, when another customer has a newer one of the same software, that one
    /// to download (unless the reseller stopped it). The service is the licence's contract.
    /// </summary>
    public SoftwaresAndServicesDto ToSoftware(StoredCustomer customer, StoredCustomerLicence licence)
    {
        var partner = FindTier(customer.PartnerPcfCode);
        var isExpert = partner?.TierType == Privivan.Authentification.Dtos.TierType.Expert;
        var download = SoftwareDownload(licence);
        var service = new SoftwareAddonsDto
        {
            Id = licence.ContractType,
            Label = Data.ContractTypes.FirstOrDefault(t => t.ContractTypeCode == licence.ContractType)?.ContractTypeLabel,
            ExpirationDate = licence.NextScheduleUtc,
            IsTacite = licence.ContractType == TaciteContractType,
            HasRetailerOnService = true,
        };
        return new SoftwaresAndServicesDto
        {
            License = licence.LicenceNumber,
            CustomerPcfCode = customer.Customer.PcfCode,
            ArticleLabel = licence.Software,
            ArticleCountryCode = licence.SoftwareCountryCode,
            BuyDate = customer.Customer.ContractStarAt,
            IsTacite = service.IsTacite,
            IsSaas = download is null,
            IsSilver = Data.SilverLicences.Contains(licence.LicenceNumber),
            HasNewVersionDownloadLock = licence.HasNewVersionDownloadLock,
            CanDownloadNewVersion = !licence.HasNewVersionDownloadLock && download?.LastAvailableFicheTechniqueMaitreId > 0,
            UserCount = 1,
            CompanyOrSirenCount = 1,
            StationCount = 1,
            HasExpert = isExpert,
            RvdPcfCode = isExpert ? null : customer.PartnerPcfCode,
            RvdCompanyName = isExpert ? null : partner?.Tier.PcfRs,
            EcPcfCode = isExpert ? customer.PartnerPcfCode : null,
            EcCompanyName = isExpert ? partner?.Tier.PcfRs : null,
            Services = licence.HasService ? [service] : [],
            SoftwareDownload = download,
        };
    }

    /// <summary>The download block of a desktop licence of the signed-in partner's customers, null for any other.</summary>
    public MySoftwareDownloadDto? PartnerCustomerDownload(HttpContext context, int licenceNumber)
        => PartnerCustomers(CurrentUser(context)?.User.PcfCode).SelectMany(c => c.Licences)
            .FirstOrDefault(l => l.LicenceNumber == licenceNumber) is { } licence ? SoftwareDownload(licence) : null;

    /// <summary>
    /// Version sheets are numbered major*100+minor (12.3 → 1203) and released on the first day of
    /// month minor+1 of year 2014+major; the latest is the newest one among all customers' licences.
    /// </summary>
    private MySoftwareDownloadDto? SoftwareDownload(StoredCustomerLicence licence)
    {
        if (licence.MajorVersion == 0)
        {
            return null;
        }

        var latest = Customers.SelectMany(c => c.Licences).Where(l => l.Software == licence.Software && l.MajorVersion > 0)
            .MaxBy(l => l.MajorVersion * 100 + l.MinorVersion)!;
        string Url(StoredCustomerLicence l, string file) => $"https://downloads.example.test/{l.LicenceNumber}/{l.MajorVersion}.{l.MinorVersion}/{file}";
        var newer = latest.MajorVersion * 100 + latest.MinorVersion > licence.MajorVersion * 100 + licence.MinorVersion;
        return new MySoftwareDownloadDto
        {
            LastInstalledFicheTechniqueMaitreId = licence.MajorVersion * 100 + licence.MinorVersion,
            LastInstalledVersion = $"{licence.MajorVersion}.{licence.MinorVersion}.0",
            LastInstalledReleaseDate = new DateTime(2014 + licence.MajorVersion, licence.MinorVersion + 1, 1, 0, 0, 0, DateTimeKind.Utc),
            LastInstalledInstallerUrl = Url(licence, "setup.exe"),
            LastInstalledReadmeUrl = Url(licence, "readme.pdf"),
            LastAvailableFicheTechniqueMaitreId = newer ? latest.MajorVersion * 100 + latest.MinorVersion : 0,
            LastAvailableArticleVersion = newer ? $"{latest.MajorVersion}.{latest.MinorVersion}.0" : null,
            LastAvailableArticleReleaseDate = newer ? new DateTime(2014 + latest.MajorVersion, latest.MinorVersion + 1, 1, 0, 0, 0, DateTimeKind.Utc) : null,
            LastAvailableInstallerUrl = newer ? Url(latest, "setup.exe") : null,
            LastAvailableReadmeUrl = newer ? Url(latest, "readme.pdf") : null,
            HasDownloadService = licence.HasService,
        };
    }

    /// <summary>The seeded informations of the customer, else what its row and its tier's first contact tell.</summary>
    public CustomerManagementDetailInformationsDto CustomerInformations(StoredCustomer customer)
    {
        if (Data.CustomerInformations.FirstOrDefault(i => i.PcfCode == customer.Customer.PcfCode) is { } stored)
        {
            return Copy(stored.Informations);
        }

        var contact = FindTier(customer.Customer.PcfCode)?.Tier.Contacts.FirstOrDefault();
        return new CustomerManagementDetailInformationsDto
        {
            CompanyName = customer.Customer.CompanyName,
            AddressPostalCode = customer.Customer.CityZipCode,
            AddressCity = customer.Customer.CityName,
            PrimaryContactCivility = contact?.Civilite,
            PrimaryContactFirstName = contact?.Prenom,
            PrimaryContactLastName = contact?.Nom,
            PrimaryContactEmail = customer.Customer.PrimaryContactEmail,
            PrimaryContactOfficePhone = contact?.TelB,
            PrimaryContactMobilePhone = contact?.TelM,
        };
    }

    /// <summary>
    /// Mails the link of one of the customer's version sheets (installed or latest) with the partner's
    /// message to its primary contact; false when the sheet is none of its licences'.
    /// </summary>
    public bool SendDownloadLink(StoredCustomer customer, CustomerManagementSendDownloadLinkDto request)
    {
        var download = customer.Licences.Select(SoftwareDownload).FirstOrDefault(d => d is not null && request.FicheTechniqueMaitreId
            == (request.DownloadLatest ? d.LastAvailableFicheTechniqueMaitreId : d.LastInstalledFicheTechniqueMaitreId));
        if (download is null || request.FicheTechniqueMaitreId == 0)
        {
            return false;
        }

        RecordMail(customer.Customer.PrimaryContactEmail ?? "", $"Téléchargement de {request.ArticleLabel}",
            $"{request.RetailerMessage}\n{(request.DownloadLatest ? download.LastAvailableInstallerUrl : download.LastInstalledInstallerUrl)}\n{request.RetailerCompanyName} {request.RetailerPhoneNumber}");
        return true;
    }

    /// <summary>The partner's trial versions for that customer: those sent to its primary contact.</summary>
    public IEnumerable<StoredPartnerTrial> CustomerTrials(StoredCustomer customer)
        => Data.PartnerTrials.Where(t => t.PartnerPcfCode == customer.PartnerPcfCode
            && string.Equals(t.Trial.CustomerEmail, customer.Customer.PrimaryContactEmail, StringComparison.OrdinalIgnoreCase));

    /// <summary>The trial versions any partner opened for the customer of that pcf code.</summary>
    public IEnumerable<StoredPartnerTrial> CustomerTrialsOf(string? pcfCode)
        => Customers.Where(c => string.Equals(c.Customer.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)).SelectMany(CustomerTrials);

    /// <summary>The partner's trial versions for prospects: those sent to none of its customers.</summary>
    public IEnumerable<StoredPartnerTrial> ProspectTrials(string partnerPcfCode)
        => Data.PartnerTrials.Where(t => t.PartnerPcfCode == partnerPcfCode).Except(PartnerCustomers(partnerPcfCode).SelectMany(CustomerTrials));

    /// <summary>
    /// Opens a trial version of a catalogue article and mails its link to the customer: null when a
    /// field is missing or invalid, a trial of that article for that e-mail already exists (false).
    /// </summary>
    public bool? AddPartnerTrial(CustomerManagementDetailCreateTrialVersionDto request)
    {
        var label = request.IsSaas switch
        {
            true => Data.SaasDemoArticles.FirstOrDefault(a => a.ArtCode == request.ArtCode)?.Label,
            false => Data.DesktopDemoArticles.FirstOrDefault(a => a.ArtCode == request.ArtCode && a.FicheTechniqueId == request.FicheTechniqueId)?.Label,
            null => null,
        };
        if (label is null || string.IsNullOrWhiteSpace(request.ProspectCompanyName) || !MailAddress.TryCreate(request.CustomerEmail, out _))
        {
            return null;
        }

        if (Data.PartnerTrials.Any(t => t.ArtCode == request.ArtCode && string.Equals(t.Trial.CustomerEmail, request.CustomerEmail, StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }

        Data.PartnerTrials.Add(new StoredPartnerTrial
        {
            PartnerPcfCode = request.RetailerPcfCode!,
            IsSaas = request.IsSaas!.Value,
            ArtCode = request.ArtCode,
            Trial = new CustomerManagementDetailTrialVersionDto
            {
                CreationDateUtc = DateTime.UtcNow,
                TestStartDateUtc = DateTime.MaxValue,
                TestEndDateUtc = DateTime.MaxValue,
                ProspectCompanyName = request.ProspectCompanyName.Trim(),
                CustomerEmail = request.CustomerEmail!.Trim(),
                SoftwareLabel = label,
            },
        });
        RecordMail(request.CustomerEmail!.Trim(), $"Votre version d'essai de {label}",
            $"{request.RetailerCompanyName} vous ouvre une version d'essai : {request.SaasRedirectionUrl?.Replace("{0}", request.FicheTechniqueId.ToString())}\n{request.RetailerEmail} {request.RetailerPhone}");
        return true;
    }
}
