/*
 * Builds LicenceModel from two kinds of licence source and converts whole sequences of each.
 * DiscoveryLicencesDto is mapped in both directions, and DiscoveryWwwLicenceDto is mapped one way.
 * Nested article, service and folder data go through the matching mappers in the other extension
 * classes. Their results are materialised with ToList, so each model holds concrete lists.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Licences;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class LicenceMapperExtension
{
    /// <summary>
    /// Services comes from LicenceServiceMapperExtension; if LicencesServices is null, that
    /// converter yields an empty sequence, so Services is an empty list rather than null. EndDate,
    /// ArtLib and the counts are left unset.
    /// </summary>
    public static LicenceModel? ConvertToLicenceModel(this DiscoveryLicencesDto? dto)
    {
        return dto == null
            ? null
            : new LicenceModel
            {
                Artcode = dto.ArtCode,
                LicNumero = dto.LicNumero,
                PcfCode = dto.PcfCode,
                LicUse = dto.LicUse,
                Article = dto.Article.ConvertToArticleModel(),
                Services = dto.LicencesServices
                    .ConvertToLicenceServiceModels().ToList(),
            };
    }

    public static DiscoveryLicencesDto? ConvertToLicenceDto(this LicenceModel? model)
    {
        return model == null
            ? null
            : new DiscoveryLicencesDto
            {
                ArtCode = model.Artcode,
                LicNumero = model.LicNumero,
                PcfCode = model.PcfCode,
                Article = model.Article.ConvertToArticleDto(),
                LicencesServices = model.Services.ConvertToLicenceServiceDtos().ToList(),
                LicUse = model.LicUse,
            };
    }

    /// <summary>
    /// Reads the Www shape, whose field names differ (ArticleCode, LicenceNumero, ArticleLabel). A
    /// missing ExpireDateLocal becomes DateTime.MinValue, and Dossiers become Folders through
    /// FolderMapperExtension. LicUse, Article and Services are left unset.
    /// </summary>
    public static LicenceModel? ConvertSIToLicenceModel(this DiscoveryWwwLicenceDto? dto)
    {
        if (dto is null) return null;

        return new LicenceModel
        {
            Artcode = dto.ArticleCode,
            PcfCode = dto.PcfCode,
            LicNumero = dto.LicenceNumero,
            EndDate = dto.ExpireDateLocal ?? DateTime.MinValue,
            ArtLib = dto.ArticleLabel,
            NbrsFolders = dto.LicenceFoldersCount,
            NbrsUsers = dto.LicenceUsersCount,
            Folders = dto.Dossiers.ConvertSIToFolderModels().ToList()
        };
    }
    public static IEnumerable<LicenceModel> ConvertToLicenceModels(this IEnumerable<DiscoveryLicencesDto?>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertToLicenceModel())
               ??
               Enumerable.Empty<LicenceModel>();
    }

    public static IEnumerable<DiscoveryLicencesDto> ConvertToLicenceDtos(this IEnumerable<LicenceModel?>? models)
    {
        return models?
                   .Select(s => s.ConvertToLicenceDto())
               ??
               Enumerable.Empty<DiscoveryLicencesDto>();
    }

    public static IEnumerable<LicenceModel> ConvertSIToLicenceModels(this IEnumerable<DiscoveryWwwLicenceDto?>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertSIToLicenceModel())
               ??
               Enumerable.Empty<LicenceModel>();
    }
}
