/*
 * Loads the country list from the countries API and maps each DiscoveryPaysDto to a PaysModel. A
 * 204 response is registered with resource keys for an empty-list message. When Content is null,
 * the method returns an empty sequence instead of null.
 */
using Privivan.Common;
using System.Text.Json;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Pays;

namespace Discovery.BusinessLogic.Services;
public class CountryService : DiscoveryServiceBase, ICountryService
{
    private readonly IHttpService _httpService;

    public CountryService(IHttpService httpService,
        ILoggerService loggerService, IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
    }

    public async Task<IEnumerable<PaysModel>> Get()
    {
        var url = $"api/v1/countries";
        // The handler passed to RunAsync maps a 204 status to the empty-country-list title and
        // message resource keys.
        var options = new DiscoveryServiceBaseOptions(new[]
        {
            new StatusCodeHandler
            {
                StatusCode = 204,
                ErrorMessageResourceKey = "CountryService_EmptyCountryList_Message",
                ErrorTitleResourceKey = "CountryService_EmptyCountryList_Title"
            }
        });
        var response = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<DiscoveryPaysDto>>(url), options);
        if (response.Content == null)
        {
            return Enumerable.Empty<PaysModel>();
        }
        // Select is lazy, so ConvertToPaysModel runs each time the caller enumerates the result.
        return response.Content.Select(x => x.ConvertToPaysModel());
    }
}
