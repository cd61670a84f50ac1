using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the news excerpts shown from the back office.
/// </summary>
public interface INewsService
{
    /// <summary>
    /// Récupère un nombre de cellules "extraits d'actualité" depuis le Back Office
    /// </summary>
    /// <param name="count"></param>
    /// <returns>une collection de NewsModel</returns>
    Task<NewsModel[]> GetLatestNewsExcerptAsync(int count);
}
