/*
 * Converts software DTOs and their downloadable versions into models, for one software item or as
 * a deferred sequence. Each software item maps its versions through the version overload.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Softwares;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class SoftwareMapperExtensions
{
    /// <summary>
    /// Copies the version fields unchanged; null gives null.
    /// </summary>
    public static SoftwareVersionModel? ConvertToModel(this SoftwareVersionDto? dto)
    {
        if (dto is null) return null;

        return new SoftwareVersionModel
        {
            ArticleVersion = dto.ArticleVersion,
            ArticleReleaseDate = dto.ArticleReleaseDate,
            Millesim = dto.Millesim,
            InstallerUrl = dto.InstallerUrl,
            ReadmeUrl = dto.ReadmeUrl
        };
    }

    /// <summary>
    /// The versions are ordered newest release first, so the first one is the latest.
    /// </summary>
    public static SoftwareModel? ConvertToModel(this SoftwaresDto? dto)
    {
        if (dto is null) return null;

        // Unlike the other lists, null versions are dropped before mapping, which is why the
        // null-forgiving operator holds. OrderByDescending is stable, so versions sharing a
        // release date keep their incoming order. IsAddonAsString is the flag's text form, such as
        // "True".
        return new SoftwareModel
        {
            SoftwareLabel = dto.SoftwareLabel,
            Shortname = dto.Shortname,
            Technologie = dto.Technologie,
            IsAddon = dto.IsAddon,
            IsAddonAsString = dto.IsAddon.ToString(),
            ImageFile = dto.ImageFile,
            DownloadSoftware = dto.DownloadSoftware?
                .Where(version => version is not null)
                .Select(version => version.ConvertToModel()!)
                .OrderByDescending(version => version.ArticleReleaseDate)
                .ToList() ?? new List<SoftwareVersionModel>()
        };
    }

    public static IEnumerable<SoftwareModel> ConvertToModel(this IEnumerable<SoftwaresDto?>? dtos)
    {
        return dtos?.Select(ConvertToModel) ?? Enumerable.Empty<SoftwareModel>();
    }
}
