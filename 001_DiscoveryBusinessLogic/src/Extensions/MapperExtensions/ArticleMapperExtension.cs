using Discovery.BusinessLogic.Models;
using Discovery.Dto.Licences;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the article (software) of a licence. Neither side carries fields yet, so only presence
/// is kept: null stays null.
/// </summary>
public static class ArticleMapperExtension
{
    public static ArticleModel? ConvertToArticleModel(this DiscoveryArticleDto? dto)
    {
        return dto is null ? null : new ArticleModel();
    }

    public static DiscoveryArticleDto? ConvertToArticleDto(this ArticleModel? model)
    {
        return model is null ? null : new DiscoveryArticleDto();
    }
}
