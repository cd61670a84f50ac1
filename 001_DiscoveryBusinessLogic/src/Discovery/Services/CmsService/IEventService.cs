using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.Services.CmsService
{
    /// <summary>
    /// Event articles of a CMS category, past or upcoming, one page at a time.
    /// </summary>
    public interface IEventService
    {
        Task<PaginatedResponse<ArticleCmsModel>> GetEventAsync(string categorieName, int skip, int take, bool PasteEvent);
    }
}
