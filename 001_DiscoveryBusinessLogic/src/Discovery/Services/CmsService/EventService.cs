/*
 * Fetches a page of CMS articles for a category from an HTTP endpoint and converts them into
 * business models. GetEventAsync builds the filter, sort and paging query, sends it through the
 * injected HTTP service inside the base class's RunAsync wrapper, and maps the returned DTO page.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Cms;
using System.Text.Json;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;

namespace Discovery.Services.CmsService
{
    public class EventService : DiscoveryServiceBase, IEventService
    {
        private readonly IHttpService _httpService;

        public EventService(ILoggerService loggerService, IErrorsService errorsService, IHttpService httpService)
            : base(loggerService, errorsService)
        {
            _httpService = httpService;
        }

        public async Task<PaginatedResponse<ArticleCmsModel>> GetEventAsync
            (string categorieName, int skip, int take, bool PasteEvent)
        {
            const string downloadPath = "api/v1/cms/GetArticlesByUrlCategorie/";
            var url = downloadPath + categorieName;

            List<Field>? fields = new List<Field>();
            // Splits events at the current UTC time on ReferenceEndDate. When PasteEvent is true,
            // only articles that ended at or before now are requested; otherwise only those ending
            // after now.
            if(PasteEvent)
            {
                fields.Add(new Field(nameof(DiscoveryArticleCmsDto.ReferenceEndDate), Condition.LowerOrEqual, DateTime.UtcNow, Operator.None));

            }
            else
            {
                fields.Add(new Field(nameof(DiscoveryArticleCmsDto.ReferenceEndDate), Condition.GreaterThan, DateTime.UtcNow, Operator.None));

            }
            List<SortParameter>? sorting = new List<SortParameter>()
            {
                new SortParameter(nameof(DiscoveryArticleCmsDto.ReferenceStartDate), System.ComponentModel.ListSortDirection.Ascending),
            };
            // Results are ordered by ReferenceStartDate, ascending. Skip and take pass through
            // unchanged and are appended to the URL as query parameters.
            PaginateQuery paginateQuery = new PaginateQuery(skip, take, sorting, fields);
            url = url.AppendQueryToUrl(paginateQuery);
            var options = new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true,
            };
            var paginatedCmsArticles = (await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryArticleCmsDto>>(url, options);
            })).Content;
            // TotalItems is copied as returned, and only the page's Datas go through
            // ConvertToModel.
            return new PaginatedResponse<ArticleCmsModel>(paginatedCmsArticles.Datas.ConvertToModel(), paginatedCmsArticles.TotalItems);
        }
    }
}
