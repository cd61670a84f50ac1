/*
 * Turns CMS article and section DTOs into business models, with one overload per shape: a section,
 * an article, and a sequence of articles. The article overload maps its sections through the
 * section overload, and the sequence overload calls the article overload. Null inputs give null or
 * an empty sequence rather than throwing.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Cms;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class CmsMapperExtensions
{
    public static SectionCmsModel? ConvertToModel(this DiscoverySectionCmsDto? dto)
    {
        if (dto is null) return null;

        return new SectionCmsModel
        {
            SecFileData = dto.SecFileData
        };
    }

    /// <summary>
    /// Sections keep their order; a null section list becomes an empty one.
    /// </summary>
    public static ArticleCmsModel? ConvertToModel(this DiscoveryArticleCmsDto? dto)
    {
        if (dto is null) return null;

        return new ArticleCmsModel
        {
            Title = dto.Title,
            ReferenceStartDate = dto.ReferenceStartDate,
            ReferenceEndDate = dto.ReferenceEndDate,
            Section = dto.Section?.Select(ConvertToModel).ToList() ?? new List<SectionCmsModel>()
        };
    }

    /// <summary>
    /// Projection is deferred, and a null article in the input becomes a null entry rather than
    /// being skipped.
    /// </summary>
    public static IEnumerable<ArticleCmsModel> ConvertToModel(this IEnumerable<DiscoveryArticleCmsDto?>? dtos)
    {
        return dtos?.Select(ConvertToModel) ?? Enumerable.Empty<ArticleCmsModel>();
    }
}
