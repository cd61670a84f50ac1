/*
 * Fetches software detail data from the api/v1/mySoftwareDetail endpoints through IHttpService and
 * maps the returned DTOs to business models. The two paginated methods check their arguments
 * through the base PrepareAsync, build a route from their parameters, append the paging query and
 * run the GET through the base RunAsync. They return an empty page when the check or the call does
 * not succeed. The download and Digicompta lookups return default values when their call fails,
 * and the remaining properties read and change tier settings held by the user service.
 */
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Privivan.Authentification.Dtos;
using Discovery.Dto.SoftwareAndServices;
using System.Text.Json;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public class SoftwareDetailService : DiscoveryServiceBase, ISoftwareDetailService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public SoftwareDetailService(IHttpService httpService, IUserService userService, ILoggerService loggerService, IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
    }

    public async Task<PaginatedResponse<SoftwareSetupModel>> GetSoftwareSetupsAsync(string pcfCode, int licence, int stationCount, int ficheTechniqueMaitreId, PaginateQuery paginateQuery, CancellationToken cancellationToken)
    {
        // Shared result for every early return: no items and a total of 0.
        var emptyDtoList = new PaginatedResponse<SoftwareSetupModel>(Enumerable.Empty<SoftwareSetupModel>(),0);

        // The lambda throws for a blank pcfCode or a null paginateQuery, and the request is only
        // sent when PrepareAsync returns true.
        if (!await PrepareAsync(() =>
        {
            if (string.IsNullOrWhiteSpace(pcfCode))
                throw new ArgumentNullException(nameof(pcfCode));

            if (paginateQuery == null)
                throw new ArgumentNullException(nameof(paginateQuery));
        }, nameof(GetSoftwareSetupsAsync)))
        {
            return emptyDtoList;
        }

        var url = $"api/v1/mySoftwareDetail/setups/{pcfCode}/{licence}/{stationCount}/{ficheTechniqueMaitreId}";
        // Paging parameters go into the query string, while the identifiers stay in the path.
        url = url.AppendQueryToUrl(paginateQuery);

        // Case-insensitive matching lets JSON property names bind to the DTO properties whatever
        // their casing.
        var jsonSerializerOptions = new JsonSerializerOptions() { PropertyNameCaseInsensitive = true };

        var result = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<MySoftwareSetupDto>>(url, jsonSerializerOptions));

        if(result == null || !result.IsSuccess)
        {
            return emptyDtoList;
        }

        // TotalItems comes from the server, so the total can be larger than the number of items in
        // this page.
        return new PaginatedResponse<SoftwareSetupModel>(result.Content.Datas.ToModels(), result.Content.TotalItems);
    }

    public async Task<PaginatedResponse<SoftwareComponentModel>> GetComponentsAsync(string pcfCode, int licence, PaginateQuery paginateQuery, CancellationToken cancellationToken)
    {
        var emptyDtoList = new PaginatedResponse<SoftwareComponentModel>(Enumerable.Empty<SoftwareComponentModel>(), 0);

        if (!await PrepareAsync(() =>
        {
            if (string.IsNullOrWhiteSpace(pcfCode))
                throw new ArgumentNullException(nameof(pcfCode));

            if (paginateQuery == null)
                throw new ArgumentNullException(nameof(paginateQuery));
        }, nameof(GetComponentsAsync)))
        {
            return emptyDtoList;
        }

        var url = $"api/v1/mySoftwareDetail/components/{pcfCode}/{licence}";
        url = url.AppendQueryToUrl(paginateQuery);

        var jsonSerializerOptions = new JsonSerializerOptions() { PropertyNameCaseInsensitive = true };

        var result = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<MySoftwareComponentDto>>(url, jsonSerializerOptions));

        if (result == null || !result.IsSuccess)
        {
            return emptyDtoList;
        }

        return new PaginatedResponse<SoftwareComponentModel>(result.Content.Datas.ToModels(), result.Content.TotalItems);
    }

    public async Task<SoftwareDownloadModel> GetDownloadAsync(int lastInstalledFicheTechniqueMaitreId, int lastAvailableFicheTechniqueMaitreId, int licenceId)
    {
        // When both ids are 0, no request is made and an empty model is returned.
        if ((lastInstalledFicheTechniqueMaitreId == 0) && (lastAvailableFicheTechniqueMaitreId == 0)) return new SoftwareDownloadModel();

        var url = $"api/v1/mySoftwareDetail/download/{lastInstalledFicheTechniqueMaitreId}/{lastAvailableFicheTechniqueMaitreId}/{licenceId}";
        var jsonSerializerOptions = new JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        var result = await RunAsync(async () => await _httpService.GetAsync<MySoftwareDownloadDto>(url, jsonSerializerOptions));

        if (result.Content == null || !result.IsSuccess)
        {
            return new SoftwareDownloadModel();
        }

        return result.Content!.ConvertTo();
    }

    public async Task<Tuple<int, int>> GetDigicomptaInfos(int licenceId)
    {
        var url = $"api/v1/mySoftwareDetail/digicompta/{licenceId}";

        var result = await RunAsync(async () => await _httpService.GetAsync<string>(url));

        if (result.Content == null || !result.IsSuccess)
        {
            return Tuple.Create(0,0);
        }

        // The content is split on ';'. The first field becomes recurring and the second entryOnly,
        // and a field that does not parse yields 0; e.g. "12;3" gives (12, 3) and "x;3" gives (0,
        // 3).
        int.TryParse(result.Content.Split(";")[0], out int recurring);
        int.TryParse(result.Content.Split(";")[1], out int entryOnly);

        return Tuple.Create(recurring, entryOnly);
    }

    public string? Email => _userService.AuthentifiedUser.Email;

    /// <summary>
    /// Reads and writes go straight to the user service, so a value set here is stored there rather
    /// than in this class.
    /// </summary>
    public TierType TierType 
    { 
        get => _userService.TierType; 
        set => _userService.TierType = value; 
    }

    public SaasTierType SaasTierType
    {
        get => _userService.SaasTierType;
        set => _userService.SaasTierType = value;
    }
}
