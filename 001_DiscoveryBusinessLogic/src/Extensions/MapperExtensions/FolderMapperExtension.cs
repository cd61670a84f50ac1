/*
 * Turns DiscoveryWwwDossierDto records into FolderModel objects, one at a time or as a sequence.
 * LicenceMapperExtension uses the sequence form to fill a licence's Folders list.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class FolderMapperExtension
{
    public static FolderModel? ConvertSIToFolderModel(this DiscoveryWwwDossierDto? dto)
    {
        if (dto is null) return null;

        // DossierType is stored in Type, and the other five fields keep their names; a null dto
        // has already returned null above.
        return new FolderModel
        {
            ArticleCode = dto.ArticleCode,
            DateExpireLocal = dto.DateExpireLocal,
            Id = dto.Id,
            Label = dto.Label,
            PcfCode = dto.PcfCode,
            Type = dto.DossierType
        };
    }

    /// <summary>
    /// Null elements become null entries, and a null sequence becomes an empty one.
    /// </summary>
    public static IEnumerable<FolderModel> ConvertSIToFolderModels(this IEnumerable<DiscoveryWwwDossierDto?>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertSIToFolderModel())
               ??
               Enumerable.Empty<FolderModel>();
    }
}
