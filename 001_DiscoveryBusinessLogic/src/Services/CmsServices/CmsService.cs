/*
 * Fetches a CMS article by category and article URL segments and maps it to an ArticleCmsModel.
 * The request runs through the base RunAsync, with 404 and 403 registered as codes that raise no
 * error message. The caller always gets the HTTP status code, paired with either the mapped
 * article or an empty model.
 */
using System.Net;
using System.Text.Json;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Cms;

namespace Discovery.BusinessLogic.Services.CmsServices;

public class CmsService : DiscoveryServiceBase, ICmsService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public CmsService(ILoggerService loggerService,
        IErrorsService errorsService,
        IHttpService httpService,
        IUserService userService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
    }

    public async Task<(int StatusCode, ArticleCmsModel Article)> GeArticleByUrlAsync(string catUrl, string artUrl)
    {
        // Both segments are interpolated into the path as given, without escaping.
        var url = $"api/v1/cms/GetArticleByUrl/{catUrl}/{artUrl}";

        // Case-insensitive matching lets the DTO bind whatever the casing of the JSON property
        // names.
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        var response = await RunAsync(async () => await _httpService.GetAsync<DiscoveryArticleCmsDto>(url, options), new DiscoveryServiceBaseOptions(new StatusCodeHandler
        {
            StatusCode = (int)HttpStatusCode.NotFound,
            RaiseErrorMessage = false
        }, new StatusCodeHandler()
        {
            StatusCode = (int)HttpStatusCode.Forbidden,
            RaiseErrorMessage = false
        }));

        if (response.IsSuccess)
        {
            return ((int)response.StatusCode, response.Content.ConvertToModel());
        }

        // On failure the status code, for example 404, comes back with a new empty ArticleCmsModel
        // rather than null, so callers branch on the code.
        return ((int)response.StatusCode, new ArticleCmsModel());
    }
}
