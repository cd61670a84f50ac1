/*
 * Fetches downloadable-software data from the API through IHttpService, wrapping each call in
 * RunAsync with the default handlers, so a failure has already shown a user error before these
 * methods return. The paginated and download-link methods turn an unsuccessful response into null.
 * The millesim and shortname lookups turn any non-200 status into an empty list.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Softwares;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public class DownloadSoftwaresService : DiscoveryServiceBase, IDowloadSoftwaresService
{
    private readonly IHttpService _httpService;

    /// <summary>
    /// Passed only to the paginated GET, so its JSON property names bind regardless of case.
    /// </summary>
    readonly JsonSerializerOptions jsonSerializerOptions = new()
	{
		PropertyNameCaseInsensitive = true,
    };
	
	public DownloadSoftwaresService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService)
		: base(loggerService, errorsService)
	{
		_httpService = httpService;
    }

    public async Task<PaginatedResponse<SoftwareModel>> GetDowloadSoftwaresAsync(PaginateQuery query)
    {
		string url = "api/v1/softwares/download-softwares";

        // AppendQueryToUrl adds the paginate query parameters to the URL before the request is
        // sent.
        url = url.AppendQueryToUrl(query, true);

        ResponseMessage<PaginatedResponse<SoftwaresDto>> response =
			await RunAsync(
			async () => 
							await _httpService.GetAsync<PaginatedResponse<SoftwaresDto>>(url, jsonSerializerOptions));

		if (response is null || !response.IsSuccess)
        {
			return null;
        }
	
		// Only Datas is mapped to models; TotalItems is kept as the API reported it.
		return new PaginatedResponse<SoftwareModel>(
			response.Content.Datas.ConvertToModel(),
			response.Content.TotalItems);

	}

    public async Task<string> GetDownloadLinkFileAsync(string file)
    {
        string url = "api/v1/softwares/download-link-file";

        ResponseMessage<string> response =
        await RunAsync(
        async () =>
                        await _httpService.PostJsonAsync<string>(url, file));

        if (response is null || !response.IsSuccess)
        {
            return null;
        }

        return response.Content;
    }

    public async Task<ICollection<int>> getMillesims()
    {
        string url = "/api/v1/softwares/get-millesim";

        ResponseMessage<ICollection<int>> response = await RunAsync(
            async () => await _httpService.GetAsync<ICollection<int>>(url));

        // RunAsync reports failures as non-200 responses rather than as exceptions; for example,
        // its 500 fallback yields an empty list here.
        if(response.StatusCode != HttpStatusCode.OK)
            return new List<int>();

        return response.Content;
    }

    public async Task<List<string>> GetShortnames()
    {
        string url = "/api/v1/softwares/get-shortname";

        ResponseMessage<ICollection<string>> response = await RunAsync(
            async () => await _httpService.GetAsync<ICollection<string>>(url));

        if(response.StatusCode != HttpStatusCode.OK)
            return new List<string>();

        return response.Content.ToList();
    }
}
