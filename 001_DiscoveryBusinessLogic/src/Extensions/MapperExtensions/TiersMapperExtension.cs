/*
 * Converts tiers data between DTOs from several sources and the business models TierModel,
 * ClientModel and ClientFoldersModel. Each single-item method returns null for a null input. The
 * collection methods wrap those methods in a deferred Select and return an empty sequence for a
 * null source. Nested contacts and licences are handed to the user and licence mappers. The
 * pcfCode given when going back to DTOs is passed down to the contact conversion.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Licences;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;
using Privivan.WebApi.Si.Dto.Tiers;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class TiersMapperExtension
{
    /// <summary>
    /// Convertir <see cref="DiscoveryTiersDto"/> en Modele <see cref="TierModel"/>
    /// </summary>
    /// <param name="dto">Qui doit etre convertit</param>
    /// <returns>Modele <see cref="TierModel"/></returns>
    public static TierModel? ConvertToTiersModel(this DiscoveryTiersDto? dto)
    {
        // Contacts and licences are converted and materialised with ToArray at once, and the
        // contact overload used here takes no pcfCode. IsGc becomes IsMajorAccount and IsVIP
        // becomes IsVip.
        return dto is null
            ? null
            : new TierModel
            {
                PcfCode = dto.PcfCode,
                RaisonSociale = dto.PcfRs,
                IsRetailer = dto.EstRevendeur,
                Contacts = dto.Contacts.ConvertToUserModels().ToArray(),
                Licences = dto.Licences.ConvertToLicenceModels().ToArray(),
                IsRvdG01 = dto.IsRvdG01,
                IsRvdG04 = dto.IsRvdG04,
                IsRvdG10 = dto.IsRvdG10,
                IsRvdG11 = dto.IsRvdG11,
                IsRvdF03 = dto.IsRvdF03,
                IsRvdF04 = dto.IsRvdF04,
                IsRvdF05 = dto.IsRvdF05,
                IsPrePI = dto.IsPrePI,
                IsPrePXX = dto.IsPrePXX,
                IsAccountant = dto.IsAccountant,
                PcfType = dto.PcfType,
                IsExpert = dto.IsExpert,
                IsEducation = dto.IsEducation,
                IsMajorAccount = dto.IsGc,
                IsPrescripteur = dto.IsPrescripteur,
                IsVip = dto.IsVIP
            };
    }

    /// <summary>
    /// Convertir <see cref="TierModel"/> en Dto <see cref="DiscoveryTiersDto"/>
    /// </summary>
    /// <param name="model">Qui doit etre convertit</param>
    /// <param name="pcfCode">ID du tiers</param>
    /// <returns>Dto <see cref="DiscoveryTiersDto"/></returns>
    public static DiscoveryTiersDto? ConvertToTiersDto(this TierModel? model, string pcfCode)
    {
        // pcfCode is used only for contacts whose PcfCode is null; the DTO's own PcfCode comes
        // from the model. IsVip is not copied to the DTO, and IsMajorAccount goes back as IsGc.
        return model is null
            ? null
            : new DiscoveryTiersDto
            {
                PcfCode = model.PcfCode,
                PcfRs = model.RaisonSociale,
                EstRevendeur = model.IsRetailer,
                Contacts = model.Contacts.ConvertToContactDtos(pcfCode).ToList(),
                Licences = model.Licences.ConvertToLicenceDtos().ToList(),
                IsRvdG01 = model.IsRvdG01,
                IsRvdG04 = model.IsRvdG04,
                IsRvdG10 = model.IsRvdG10,
                IsRvdG11 = model.IsRvdG11,
                IsRvdF03 = model.IsRvdF03,
                IsRvdF04 = model.IsRvdF04,
                IsRvdF05 = model.IsRvdF05,
                IsPrePI = model.IsPrePI,
                IsPrePXX = model.IsPrePXX,
                IsAccountant = model.IsAccountant,
                PcfType = model.PcfType,
                IsExpert = model.IsExpert,
                IsEducation = model.IsEducation,
                IsGc = model.IsMajorAccount,
                IsPrescripteur = model.IsPrescripteur
            };
    }

    /// <summary>
    /// Convertir <see cref="DiscoveryWwwLicenceDto"/> en Modele <see cref="ClientFoldersModel"/>
    /// </summary>
    /// <param name="dto">Qui doit etre convertit</param>
    /// <returns>Modele <see cref="ClientFoldersModel"/></returns>
    public static IEnumerable<ClientFoldersModel>? ConvertToClientFolderModel(
        this List<DiscoveryWwwLicenceDto>? dto)
    {
        List<ClientFoldersModel> result = new();

        // A null list gives null, while an empty list gives an empty result.
        if (dto == null) return null;

        // Flattens licences into one row per dossier and repeats the licence name and management
        // type on each row. Two licences with 3 and 1 dossiers give 4 rows, and a licence with no
        // dossiers adds none.
        foreach (DiscoveryWwwLicenceDto licence in dto)
            foreach (DiscoveryWwwDossierDto? dossier in licence.Dossiers)
                result.Add(new ClientFoldersModel
                {
                    DosId = dossier.Id,
                    DosLibelle = dossier.Label,
                    LicenceName = licence.LicenceName,
                    ManagementType = licence.ManagementType,
                    NbUsersAttached = dossier.UsersAttachedCount
                });

        // The list is fully built before it is returned, unlike the results of the deferred Select
        // helpers below.
        return result;
    }

    /// <summary>
    ///     Conversion des tiers SI
    /// </summary>
    /// <param name="dto">Dto</param>
    /// <returns>TierModel</returns>
    public static TierModel? ConvertSIToTiersModel(this DiscoveryWwwTiersDto? dto)
    {
        // Only the company name, code and licences are set from the SI tiers, and every flag on
        // TierModel is left unset.
        return dto is null
            ? null
            : new TierModel
            {
                RaisonSociale = dto.RaisonSociale,
                PcfCode = dto.PcfCode,
                Licences = dto.Licences.ConvertSIToLicenceModels().ToArray()
            };
    }

    /// <summary>
    ///     Convert siClient to model
    /// </summary>
    /// <param name="dto">siClient dto</param>
    /// <returns>ClientModel</returns>
    public static ClientModel? ConvertSIToClientModel(this DiscoverySaasClientDto? dto)
    {
        // A flat field-for-field copy; no nested collections are converted.
        return dto is null
            ? null
            : new ClientModel
            {
                CompanyName = dto.CompanyName,
                PcfCode = dto.PcfCode,
                ManagementType = dto.ManagementType,
                ExpertCompanyName = dto.ExpertCompanyName,
                ExpertPcfCode = dto.ExpertPcfCode,
                LicenceNumber = dto.LicenceNumber,
                HasClientRvdServiceExpired = dto.HasClientRvdServiceExpired
            };
    }

    /// <summary>
    /// The parameter is not marked nullable, yet a null model still returns null instead of
    /// throwing.
    /// </summary>
    public static CreateTiersDto? ToDto(this Models.Tier.CreateTiersModel model)
    {
        return model is null
            ? null
            : new CreateTiersDto
            {
                PcfCreator = model.PcfCreator,
                PcfOrigine = model.PcfOrigine,
                PcfPartOuSoc = model.PcfPartOuSoc,
                PcfRs = model.PcfRs,
                PcfType = model.PcfType
            };
    }

    /// <summary>
    /// Only code, type and company name are filled, and TypeTier becomes PcfType.
    /// </summary>
    public static TierModel? ToModel(this TiersDto? dto)
    {
        return dto is null
            ? null
            : new TierModel
            {
                PcfCode = dto.PcfCode,
                PcfType = dto.TypeTier,
                RaisonSociale = dto.RaisonSociale
            };
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{DiscoveryTiersDto}"/> en <see cref="IEnumerable{TierModel}"/>
    /// si dtos est null, <see cref="Enumerable.Empty{TierModel}"/>
    /// </summary>
    /// <param name="dtos"></param>
    /// <returns><see cref="IEnumerable{TierModel}"/></returns>
    public static IEnumerable<TierModel> ConvertToTiersModels(this IEnumerable<DiscoveryTiersDto>? dtos)
    {
        // The Select is deferred, so conversion happens on enumeration and again on each
        // enumeration. A null element becomes a null entry: [dtoA, null] gives [modelA, null].
        return dtos?.Select(s => s.ConvertToTiersModel()) ?? Enumerable.Empty<TierModel>();
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{TierModel}"/> en <see cref="IEnumerable{DiscoveryTiersDto}"/>
    /// </summary>
    /// <param name="models"></param>
    /// <param name="pcfCode"></param>
    /// <returns><see cref="IEnumerable{DiscoveryTiersDto}"/></returns>
    public static IEnumerable<DiscoveryTiersDto> ConvertToTiersDtos(this IEnumerable<TierModel>? models,
        string pcfCode)
    {
        // Every DTO gets the same pcfCode as the fallback for its contacts.
        return models?.Select(s => s.ConvertToTiersDto(pcfCode)) ?? Enumerable.Empty<DiscoveryTiersDto>();
    }

    /// <summary>
    /// Same pattern for SI tiers, through ConvertSIToTiersModel.
    /// </summary>
    public static IEnumerable<TierModel> ConvertSIToTiersModels(this List<DiscoveryWwwTiersDto>? dtos)
    {
        return dtos?.Select(s => s.ConvertSIToTiersModel()) ?? Enumerable.Empty<TierModel>();
    }

    public static IEnumerable<ClientModel> ConvertSIToClientModels(this IEnumerable<DiscoverySaasClientDto>? dtos)
    {
        // Each client DTO is copied by ConvertSIToClientModel, so a null element gives a null
        // entry.
        return dtos?.Select(s => s.ConvertSIToClientModel()) ?? Enumerable.Empty<ClientModel>();
    }
}
