using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services.CmsServices;

/// <summary>
/// Contract for reading a CMS article from its category URL and article URL; the integer is a
/// status code.
/// </summary>
public interface ICmsService
{
    /// <summary>
    /// Retourne les informations d'un article Cms à partir de son url
    /// </summary>
    /// <param name="catUrl"></param>
    /// <param name="artUrl"></param>
    /// <returns></returns>
    Task<(int StatusCode, ArticleCmsModel Article)> GeArticleByUrlAsync(string catUrl, string artUrl);
}
