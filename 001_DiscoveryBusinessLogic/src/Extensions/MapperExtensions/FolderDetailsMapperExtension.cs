/*
 * Copies a DiscoverySaasFolderDetailsDto field by field into a new FolderDetailsModel.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class FolderDetailsMapperExtension
{
    public static FolderDetailsModel? ConvertToFolderDetails(this DiscoverySaasFolderDetailsDto dto)
    {
        // ManagementType is the only field given a default: a null value becomes string.Empty.
        // Every other field, null or not, is copied unchanged.
        return new FolderDetailsModel()
        {
            ArticleLabel = dto.ArticleLabel,
            CompanyName = dto.CompanyName,
            ExpirationDate = dto.ExpirationDate,
            FolderId = dto.FolderId,
            FolderLabel = dto.FolderLabel,
            FolderType = dto.FolderType,
            License = dto.License,
            LicFolderNumber = dto.LicFolderNumber,
            LicUserNumber = dto.LicUserNumber,
            ManagementType = dto.ManagementType ?? string.Empty,
            PcfCode = dto.PcfCode,
            HasExpertOnFolder = dto.HasExpertOnFolder
        };
    }
}
