/*
 * Builds each trial-version request URL from BaseUrl and the arguments, runs the call through
 * IHttpService inside RunAsync, and turns the reply into models or a success flag. The paginated
 * read and each write first run their argument checks through PrepareAsync, and return the empty
 * or false result without calling the API when that reports false. The four demo-article reads
 * take no such check and share GetListAsync.
 */
using System.Net;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;
using Discovery.Dto.TrialVersions;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Online trial versions of an account and the demo articles they can be made of, through the web
/// API under api/v1/trialVersions. A failed read gives an empty list; a failed write gives false.
/// </summary>
public class TrialVersionsService : DiscoveryServiceBase, ITrialVersionsService
{
    private const string BaseUrl = "api/v1/trialVersions";

    private readonly IHttpService _httpService;

    public TrialVersionsService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
    }

    public async Task<PaginatedResponse<TrialVersionsOnLineModel>> GetTrialVersionsOnLineAsync(string pcfCode, PaginateQuery query)
    {
        if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(GetTrialVersionsOnLineAsync)))
        {
            return new PaginatedResponse<TrialVersionsOnLineModel>();
        }

        // A null query becomes a default PaginateQuery; pcfCode goes into the path as given,
        // whereas the e-mail in the delete call is URL-encoded.
        var url = $"{BaseUrl}/{pcfCode}/online".AppendQueryToUrl(query ?? new PaginateQuery(), true);
        var response = await RunAsync(() => _httpService.GetAsync<PaginatedResponse<TrialVersionsOnLineDto>>(url));

        if (response.StatusCode != HttpStatusCode.OK || response.Content is null)
        {
            return new PaginatedResponse<TrialVersionsOnLineModel>();
        }

        // Datas is mapped to models while TotalItems is copied across, so paging still knows the
        // full count when only one page comes back.
        return new PaginatedResponse<TrialVersionsOnLineModel>(response.Content.Datas.ToModels(), response.Content.TotalItems);
    }

    public Task<bool> DeleteTrialVersionsOnLineAsync(TrialVersionsOnLineModel model, string email, string pcfCode)
        => DeleteTrialVersionsOnLineAsync(model is null ? null! : new[] { model }, email, pcfCode);

    /// <summary>
    /// The trial versions are named by their folder id (the model's Id).
    /// </summary>
    public async Task<bool> DeleteTrialVersionsOnLineAsync(IEnumerable<TrialVersionsOnLineModel> models, string email, string pcfCode)
    {
        if (!await PrepareAsync(() =>
            {
                if (models is null || !models.Any())
                    throw new ArgumentNullException(nameof(models));
                if (string.IsNullOrWhiteSpace(email))
                    throw new ArgumentNullException(nameof(email));
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(DeleteTrialVersionsOnLineAsync)))
        {
            return false;
        }

        // The e-mail is URL-encoded because it sits in the path: characters such as + and @ become
        // %2B and %40.
        var url = $"{BaseUrl}/{pcfCode}/online/{WebUtility.UrlEncode(email)}";
        // Only the folder ids travel, as the body of the DELETE; no other model field is sent.
        var folderIds = models.Select(m => m.Id).ToArray();
        var response = await RunAsync(() => _httpService.DeleteAsync(url, folderIds));

        return response.IsSuccess;
    }

    public async Task<bool> CreateTrialVersionsOnLineAsync(TrialVersionsOnLineCreateModel model)
    {
        if (!await PrepareAsync(() =>
            {
                if (model is null)
                    throw new ArgumentNullException(nameof(model));
            }, nameof(CreateTrialVersionsOnLineAsync)))
        {
            return false;
        }

        // The create model is mapped with ToDto before posting, and only IsSuccess decides the
        // result.
        var response = await RunAsync(() => _httpService.PostJsonAsync($"{BaseUrl}/online", model.ToDto()));

        return response.IsSuccess;
    }

    public async Task<IEnumerable<SaasDemoArticleDto>> GetSaasDemoArticleAsync(string countryCode = null)
    {
        var url = $"{BaseUrl}/saasDemoArticles".AppendQueryToUrl("countryCode", countryCode);

        return await GetListAsync<SaasDemoArticleDto>(url);
    }

    public async Task<IEnumerable<SaasDemoArticleAvailableDto>> GetAvailableSaasDemoArticleAsync(string pcfCode, bool fromRetailer = false, string countryCode = null)
    {
        // bool.ToString gives True or False, so it is lower-cased to send fromRetailer=true or
        // fromRetailer=false.
        var url = $"{BaseUrl}/saasDemoArticles/available/{pcfCode}"
            .AppendQueryToUrl("fromRetailer", fromRetailer.ToString().ToLowerInvariant())
            .AppendQueryToUrl("countryCode", countryCode);

        return await GetListAsync<SaasDemoArticleAvailableDto>(url);
    }

    public async Task<IEnumerable<DesktopDemoAvailableArticleDto>> GetDesktopDemoArticleAsync()
    {
        return await GetListAsync<DesktopDemoAvailableArticleDto>($"{BaseUrl}/desktopDemoArticles");
    }

    public async Task<IEnumerable<DesktopDemoAvailableArticleDto>> GetAvailableDesktopDemoArticleAsync(string pcfCode)
    {
        return await GetListAsync<DesktopDemoAvailableArticleDto>($"{BaseUrl}/desktopDemoArticles/available/{pcfCode}");
    }

    /// <summary>
    /// Shared by the four demo-article reads: any status other than 200 OK, or a null body, gives
    /// an empty sequence, so callers never get null from it.
    /// </summary>
    private async Task<IEnumerable<T>> GetListAsync<T>(string url)
    {
        var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<T>>(url));

        return response.StatusCode == HttpStatusCode.OK && response.Content is not null
            ? response.Content
            : Enumerable.Empty<T>();
    }
}
