/*
 * Maps customer-management data between API DTOs and business models: customer rows with their
 * software details, quick-access counters, detail pages, licence information and trial versions,
 * plus the download-link and trial-creation requests sent back. ToContractState is the one shared
 * rule, and both a customer row and each of its details derive their state through it from a
 * has-service flag and the next schedule date. Every conversion turns null into null, each
 * sequence form is a deferred projection, and null lists become empty lists. The customer row
 * conversion also prebuilds string fields and the download-link data.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.Dto.CustomerManagement;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class CustomerManagementMapperExtensions
{
    /// <summary>
    /// No service gives None; a service whose next instalment is due later (or not scheduled)
    /// is Active; one whose next instalment is past is Expired.
    /// </summary>
    public static ContractState ToContractState(bool hasService, DateTime? nextScheduleUtc)
    {
        // Without a service the date is ignored, even when one is set.
        if (!hasService) return ContractState.None;

        // Compared with the clock at each call, so the same DTO can give Active today and Expired
        // later, and a date equal to now still counts as Active. Example: a next schedule
        // yesterday gives Expired, tomorrow gives Active, none gives Active. DateTime comparison
        // ignores Kind, so the value is compared as if it were UTC.
        return nextScheduleUtc is null || nextScheduleUtc >= DateTime.UtcNow ? ContractState.Active : ContractState.Expired;
    }

    /// <summary>
    /// The detail's state comes from its own flag and date, not from the parent customer's.
    /// </summary>
    public static CustomerManagementDetailModel? ToModel(this CustomerManagementDetailDto? dto)
    {
        if (dto is null) return null;

        return new CustomerManagementDetailModel
        {
            Software = dto.Software,
            SoftwareCountryCode = dto.SoftwareCountryCode,
            LicenceNumber = dto.LicenceNumber,
            MajorVersion = dto.MajorVersion,
            MinorVersion = dto.MinorVersion,
            ContractState = ToContractState(dto.HasService, dto.NextScheduleUtc)
        };
    }

    /// <summary>
    /// Deferred; a null element becomes a null entry.
    /// </summary>
    public static IEnumerable<CustomerManagementDetailModel> ToModels(this IEnumerable<CustomerManagementDetailDto?>? dtos)
    {
        return dtos?.Select(ToModel) ?? Enumerable.Empty<CustomerManagementDetailModel>();
    }

    /// <summary>
    /// Also fills the text forms the grid filters on (software names joined with ", ", licence
    /// number, contract state) and the data for sending a download link to the primary contact.
    /// </summary>
    public static CustomerManagementModel? ToModel(this CustomerManagementDto? dto)
    {
        if (dto is null) return null;

        // Materialised once because the list is used twice, for Detail and for the joined software
        // names. A null Detail gives an empty list.
        var detail = dto.Detail.ToModels().ToList();
        // Computed once so the enum and its text form always agree.
        var contractState = ToContractState(dto.HasService, dto.NextScheduleUtc);

        // Software joins the detail names with ", " and skips null or empty ones: details named A,
        // null and B give "A, B". The download-link data gets only the customer code and primary
        // e-mail; its other fields keep their defaults.
        return new CustomerManagementModel
        {
            PcfCode = dto.PcfCode,
            CompanyName = dto.CompanyName,
            CityName = dto.CityName,
            CityZipCode = dto.CityZipCode,
            SirenNo = dto.SirenNo,
            ContractStarAt = dto.ContractStarAt,
            ContractEndAt = dto.ContractEndAt,
            ContractNumbers = dto.ContractNumbers?.ToList() ?? new List<string>(),
            Subscriptions = dto.Subscriptions?.ToList() ?? new List<string>(),
            LicenseCount = dto.LicenseCount,
            CustomerSelectedItem = dto.CustomerSelectedItem,
            AssignedPartnerName = dto.AssignedPartnerName,
            LeadUserEmail = dto.LeadUserEmail,
            LicenceNumber = dto.LicenceNumber,
            LicenceNumberAsString = dto.LicenceNumber.ToString(),
            HasService = dto.HasService,
            NextScheduleUtc = dto.NextScheduleUtc,
            ContractState = contractState,
            ContractStateAsString = contractState.ToString(),
            Software = string.Join(", ", detail.Select(d => d.Software).Where(s => !string.IsNullOrEmpty(s))),
            Detail = detail,
            SendDownloadLinkData = new CustomerManagementSendDownloadLinkModel
            {
                CustomerPcfCode = dto.PcfCode,
                PrimaryContactEmail = dto.PrimaryContactEmail
            }
        };
    }

    /// <summary>
    /// Deferred; each customer is converted when enumerated, and a null element becomes a null
    /// entry.
    /// </summary>
    public static IEnumerable<CustomerManagementModel> ToModels(this IEnumerable<CustomerManagementDto?>? dtos)
    {
        return dtos?.Select(ToModel) ?? Enumerable.Empty<CustomerManagementModel>();
    }

    /// <summary>
    /// Null lists of codes become empty lists.
    /// </summary>
    public static CustomerManagementQuickAccessCardModel? ToModel(this CustomerManagementQuickAccessCardDto? dto)
    {
        if (dto is null) return null;

        // The three counts are taken from the DTO, not from the lengths of the code lists, so the
        // two are not forced to agree.
        return new CustomerManagementQuickAccessCardModel
        {
            CustomerToUpdate = dto.CustomerToUpdate,
            CustomerWithoutServices = dto.CustomerWithoutServices,
            CustomerAlert = dto.CustomerAlert,
            CustomerToUpdatePcfCodes = dto.CustomerToUpdatePcfCodes?.ToList() ?? new List<string>(),
            CustomerWithoutServicesPcfCodes = dto.CustomerWithoutServicesPcfCodes?.ToList() ?? new List<string>(),
            EndOfServicePcfCodes = dto.EndOfServicePcfCodes?.ToList() ?? new List<string>(),
            EndOfTaciteServicePcfCodes = dto.EndOfTaciteServicePcfCodes?.ToList() ?? new List<string>()
        };
    }

    /// <summary>
    /// Copies the address and primary contact fields one to one.
    /// </summary>
    public static CustomerManagementDetailInformationsModel? ToModel(this CustomerManagementDetailInformationsDto? dto)
    {
        if (dto is null) return null;

        return new CustomerManagementDetailInformationsModel
        {
            CompanyName = dto.CompanyName,
            AddressBuildingName = dto.AddressBuildingName,
            AddressAddition = dto.AddressAddition,
            Address = dto.Address,
            AddressPostalCode = dto.AddressPostalCode,
            AddressCity = dto.AddressCity,
            AddressCountry = dto.AddressCountry,
            PrimaryContactCivility = dto.PrimaryContactCivility,
            PrimaryContactFirstName = dto.PrimaryContactFirstName,
            PrimaryContactLastName = dto.PrimaryContactLastName,
            PrimaryContactEmail = dto.PrimaryContactEmail,
            PrimaryContactOfficePhone = dto.PrimaryContactOfficePhone,
            PrimaryContactMobilePhone = dto.PrimaryContactMobilePhone
        };
    }

    /// <summary>
    /// The customer-with-licences conversion uses this for each licence.
    /// </summary>
    public static SoftwareLicenseDetailModel? ToModel(this CustomerLicenseInformationsDto? dto)
    {
        if (dto is null) return null;

        return new SoftwareLicenseDetailModel
        {
            LicenseNumber = dto.LicenseNumber,
            SoftwareName = dto.SoftwareName,
            SoftwareCountryCode = dto.SoftwareCountryCode,
            RvdEmail = dto.RvdEmail,
            RvdPcfCode = dto.RvdPcfCode,
            RvdCompanyName = dto.RvdCompanyName
        };
    }

    /// <summary>
    /// The tier kind arrives as its number.
    /// </summary>
    public static CustomerWithSoftwareLicenseInformationsModel? ToModel(this CustomerWithSoftwareLicenseInformationsDto? dto)
    {
        if (dto is null) return null;

        // The TierType cast does not check the number, so a value with no matching member is kept
        // as that raw number. A null licence list gives an empty one, while a null licence inside
        // the list becomes a null entry.
        return new CustomerWithSoftwareLicenseInformationsModel
        {
            PcfCode = dto.PcfCode,
            CompanyName = dto.CompanyName,
            FirstName = dto.FirstName,
            LastName = dto.LastName,
            PhoneNumber = dto.PhoneNumber,
            ClientEmail = dto.ClientEmail,
            TierType = (TierType)dto.TierType,
            EcEmail = dto.EcEmail,
            EcPcfCode = dto.EcPcfCode,
            EcCompanyName = dto.EcCompanyName,
            Licenses = dto.Licenses?.Select(ToModel).ToList() ?? new List<SoftwareLicenseDetailModel>()
        };
    }

    /// <summary>
    /// Copies the trial dates and setup flag as they are, with no time-zone conversion.
    /// </summary>
    public static CustomerManagementDetailTrialVersionModel? ToModel(this CustomerManagementDetailTrialVersionDto? dto)
    {
        if (dto is null) return null;

        return new CustomerManagementDetailTrialVersionModel
        {
            CreationDateUtc = dto.CreationDateUtc,
            TestStartDateUtc = dto.TestStartDateUtc,
            TestEndDateUtc = dto.TestEndDateUtc,
            ProspectCompanyName = dto.ProspectCompanyName,
            CustomerEmail = dto.CustomerEmail,
            SoftwareLabel = dto.SoftwareLabel,
            IsSetup = dto.IsSetup
        };
    }

    /// <summary>
    /// Deferred; a null element becomes a null entry.
    /// </summary>
    public static IEnumerable<CustomerManagementDetailTrialVersionModel> ToModels(this IEnumerable<CustomerManagementDetailTrialVersionDto?>? dtos)
    {
        return dtos?.Select(ToModel) ?? Enumerable.Empty<CustomerManagementDetailTrialVersionModel>();
    }

    /// <summary>
    /// Sends every field of the model, including those the customer row conversion never sets,
    /// which stay at their defaults.
    /// </summary>
    public static CustomerManagementSendDownloadLinkDto? ToDto(this CustomerManagementSendDownloadLinkModel? model)
    {
        if (model is null) return null;

        return new CustomerManagementSendDownloadLinkDto
        {
            CustomerPcfCode = model.CustomerPcfCode,
            PrimaryContactEmail = model.PrimaryContactEmail,
            ArticleLabel = model.ArticleLabel,
            FicheTechniqueMaitreId = model.FicheTechniqueMaitreId,
            DownloadLatest = model.DownloadLatest,
            RetailerCompanyName = model.RetailerCompanyName,
            RetailerPhoneNumber = model.RetailerPhoneNumber,
            RetailerMessage = model.RetailerMessage
        };
    }

    /// <summary>
    /// Copies the trial-creation request field by field, with no validation here.
    /// </summary>
    public static CustomerManagementDetailCreateTrialVersionDto? ToDto(this CustomerManagementDetailCreateTrialVersionModel? model)
    {
        if (model is null) return null;

        return new CustomerManagementDetailCreateTrialVersionDto
        {
            IsSaas = model.IsSaas,
            CustomerEmail = model.CustomerEmail,
            ProspectCompanyName = model.ProspectCompanyName,
            ArtCode = model.ArtCode,
            ArtLabel = model.ArtLabel,
            FicheTechniqueId = model.FicheTechniqueId,
            SaasRedirectionUrl = model.SaasRedirectionUrl,
            RetailerPcfCode = model.RetailerPcfCode,
            RetailerPhone = model.RetailerPhone,
            RetailerEmail = model.RetailerEmail,
            RetailerCompanyName = model.RetailerCompanyName,
            IsExpert = model.IsExpert
        };
    }
}
