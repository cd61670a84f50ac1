/*
 * Fetches the SaaS article list from a relative endpoint through the injected HTTP service,
 * wrapped in the base class's RunAsync, then unwraps the response envelope's Retour payload.
 */
using Discovery.Dto;
using Discovery.Dto.Saas;
using System.Text.Json;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services.Saas
{
    public class SaasArticleService : DiscoveryServiceBase, ISaasArticleService
    {
        private readonly IHttpService _httpService;

        public SaasArticleService(IHttpService httpService,
            ILoggerService loggerService,
            IErrorsService errorsService) : base(loggerService, errorsService)
        {
            _httpService = httpService;
        }

        #region Implementations ISaasArticleService
        public async Task<IEnumerable<DiscoverySaasArticleLibelleDto>> GetArticlesAsync()
        {
            string url = "api/v1/articles/getArticles";
            // Case-insensitive matching lets JSON property names differ in casing from the DTO
            // property names.
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var result = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<DiscoveryReturnDto<IEnumerable<DiscoverySaasArticleLibelleDto>>>(url, serializerOptions);
            });
            if (result.IsSuccess)
            {
                return result.Content.Retour;
            }
            // An unsuccessful result yields an empty sequence, not null, so callers can enumerate
            // without checks.
            return Enumerable.Empty<DiscoverySaasArticleLibelleDto>();
        }
        #endregion
    }
}
