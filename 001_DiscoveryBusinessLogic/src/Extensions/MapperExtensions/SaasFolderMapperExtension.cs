using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Builds SaaS folder models from the rows of a paginated folder list.
/// </summary>
public static class SaasFolderMapperExtension
{
    /// <summary>
    /// Full mapping, for the signed-in user's own folders: the login, favourite flag and last
    /// opening date are kept, as opening a folder and the favourites need them.
    /// </summary>
    public static SaasFolderModel? ConvertSaasFolder(this DiscoveryFilteredSaasDossierDto? dto)
    {
        var model = dto.ConvertSaasFolderReduced();
        if (model is null) return null;

        model.Login = dto!.Login;
        model.Favorite = dto.Favorite;
        model.LastOpenedFolderDate = dto.LastOpenedFolderDate;
        return model;
    }

    /// <summary>
    /// Mapping for the lists of other tiers' or contacts' folders: the user's login, favourite
    /// flag and last opening date are left at their defaults.
    /// </summary>
    public static SaasFolderModel? ConvertSaasFolderReduced(this DiscoveryFilteredSaasDossierDto? dto)
    {
        return dto is null
            ? null
            : new SaasFolderModel
            {
                FolderId = dto.FolderId,
                FolderName = dto.FolderLabel,
                ApplicationName = dto.ArticleLabel,
                ArtCode = dto.ArticleCode,
                ArtShortName = dto.ArticleShortname,
                LicenceNumber = dto.LicenceNumber,
                LicUse = dto.LicUse,
                LicenceStatus = dto.LicenceStatus,
                ExpirationDate = dto.ExpirationDate,
                NbCollabsAttached = dto.NbCollabsAttached,
                PcfCode = dto.PcfCode,
                CompanyName = dto.CompanyName,
                IsDemo = dto.IsDemo,
                IsInAssociationProcess = dto.IsInAssociationProcess,
                IsInDissociationProcess = dto.IsInDissociationProcess
            };
    }

    /// <summary>
    /// Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<SaasFolderModel> ConvertSaasFolders(this IEnumerable<DiscoveryFilteredSaasDossierDto?>? dtos)
    {
        return dtos?.Select(s => s.ConvertSaasFolder()) ?? Enumerable.Empty<SaasFolderModel>();
    }

    /// <summary>
    /// Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<SaasFolderModel> ConvertSaasFoldersReduced(this IEnumerable<DiscoveryFilteredSaasDossierDto?>? dtos)
    {
        return dtos?.Select(s => s.ConvertSaasFolderReduced()) ?? Enumerable.Empty<SaasFolderModel>();
    }
}
