using Discovery.Dto;
using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Services.Saas;

/// <summary>
/// The SaaS articles (software) that folders can be created for.
/// </summary>
public interface ISaasArticleService
{
    Task<IEnumerable<DiscoverySaasArticleLibelleDto>> GetArticlesAsync();
}
