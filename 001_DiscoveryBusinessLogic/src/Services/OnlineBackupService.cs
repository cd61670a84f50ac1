/*
 * Client for the online-backup HTTP API. It lists backups and backup history page by page, deletes
 * one or several backups, saves a backup and reads file sizes. Most methods validate their
 * arguments through PrepareAsync and return an empty result when it reports false. Every HTTP call
 * goes through RunAsync, and the returned DTOs are mapped to models with ToModels.
 */
using Privivan.Common;
using Discovery.Dto.OnlineBackup;

using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;
using static Privivan.Common.Paginate.Extensions.UrlExtension;
using System.Net;
using System.Text.Json;

namespace Discovery.BusinessLogic.Services;

public class OnlineBackupService : DiscoveryServiceBase, IOnlineBackupService
{
    private readonly IHttpService _httpService;
    /// <summary>
    /// Case-insensitive matching lets JSON property names in any casing bind to the DTO properties.
    /// One instance is shared by the calls that pass it in.
    /// </summary>
    private readonly JsonSerializerOptions jsonSerializerOptions = new() { PropertyNameCaseInsensitive = true };
    
    public OnlineBackupService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
    }
    
    public async Task<PaginatedResponse<OnlineBackupModel>> GetOnlineBackupsAsync(string pcfCode, PaginateQuery paginateQuery, CancellationToken cancellationToken)
    {
        // Returned on any of three outcomes: failed validation, a null response or an unsuccessful
        // response. Callers therefore see zero items and a total of zero instead of an error.
        var emptyDtoList = new PaginatedResponse<OnlineBackupModel>(Enumerable.Empty<OnlineBackupModel>(), 0);

        // The delegate throws on a blank pcfCode or a null paginateQuery. A false result from
        // PrepareAsync ends the call with the empty page.
        if (! await PrepareAsync( delegate
            {
                if (string.IsNullOrWhiteSpace(pcfCode)) { throw new ArgumentNullException(nameof(pcfCode)); }
                if (paginateQuery == null) { throw new ArgumentNullException(nameof(paginateQuery)); }
            }))
        {
            return emptyDtoList;
        }

        string url = $"api/v1/OnlineBackup/{pcfCode}";
        // Appends the paging parameters from paginateQuery as a query string on the backup route.
        url = AppendQueryToUrl(url, paginateQuery);

        ResponseMessage<PaginatedResponse<OnlineBackupDto>> responseSearch = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<OnlineBackupDto>>(url, jsonSerializerOptions));

        if (responseSearch is null || !responseSearch.IsSuccess)
        {
            return emptyDtoList;
        }

        var dtos = responseSearch.Content;
        // TotalItems comes from the server's full count, not from the number of items on this
        // page, so paging controls can show every page.
        return new PaginatedResponse<OnlineBackupModel>(responseSearch.Content.Datas.ToModels(), dtos.TotalItems);
    }
    /// <summary>
    /// Not validated. The backup id goes in the route with an empty body. The HTTP status is
    /// returned as an int, and 500 is used when RunAsync yields null.
    /// </summary>
    public async Task<int> DeleteOnlineBackupAsync(int backupId)
    {
        string url = $"api/v1/OnlineBackup/delete/{backupId}";
        return (int)((await RunAsync(async () => await _httpService.PostJsonAsync(url, string.Empty, jsonSerializerOptions)))?.StatusCode ?? HttpStatusCode.InternalServerError);
    }
    /// <summary>
    /// The id list is sent as the JSON body, and the status is mapped to an int with the same 500
    /// fallback as the single delete.
    /// </summary>
    public async Task<int> DeleteOnlineBackupsAsync(IEnumerable<int> backupIds)
    {
        string url = $"api/v1/OnlineBackup/delete";
        return (int)((await RunAsync(async () => await _httpService.PostJsonAsync(url, backupIds, jsonSerializerOptions)))?.StatusCode ?? HttpStatusCode.InternalServerError);
    }
    
    /// <summary>
    /// Same flow as GetOnlineBackupsAsync against the "/history" route. It also passes its own
    /// method name to PrepareAsync.
    /// </summary>
    public async Task<PaginatedResponse<OnlineBackupHistoryModel>> GetOnlineBackupsHistoryAsync(string pcfCode, PaginateQuery paginateQuery, CancellationToken cancellationToken)
    {
        var emptyDtoList = new PaginatedResponse<OnlineBackupHistoryModel>(Enumerable.Empty<OnlineBackupHistoryModel>(), 0);

        if (!await PrepareAsync(delegate
        {
            if (string.IsNullOrWhiteSpace(pcfCode)) { throw new ArgumentNullException(nameof(pcfCode)); }
            if (paginateQuery == null) { throw new ArgumentNullException(nameof(paginateQuery)); }
        }, nameof(GetOnlineBackupsHistoryAsync)))
        {
            return emptyDtoList;
        }

        string url = $"api/v1/OnlineBackup/{pcfCode}/history";
        url = AppendQueryToUrl(url, paginateQuery);

        var responseSearch = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<OnlineBackupHistoryDto>>(url, jsonSerializerOptions));

        if (responseSearch is null || !responseSearch.IsSuccess)
        {
            return emptyDtoList;
        }

        var dtos = responseSearch.Content;
        return new PaginatedResponse<OnlineBackupHistoryModel>(responseSearch.Content.Datas.ToModels(), dtos.TotalItems);
    }
    
    /// <summary>
    /// Puts the mapped DTO and returns true only for status 200 exactly, so a 204 counts as
    /// failure.
    /// </summary>
    public async Task<bool> SaveOnlineBackupAsync(OnlineBackupModel model)
    {
        if (!await PrepareAsync(delegate
        {
            if (model is null) { throw new ArgumentNullException(nameof(model)); }

        }, nameof(SaveOnlineBackupAsync)))
        {
            return false;
        }

        string url = $"api/v1/OnlineBackup";
        var response = await RunAsync(async () => await _httpService.PutJsonAsync(url, model.ToDto()));
        return response.StatusCode == HttpStatusCode.OK;
    }


    /// <summary>
    /// Uses IsNullOrEmpty, so a whitespace-only pcfCode passes validation here. It does not pass
    /// the shared serializer options. Any status other than 200 gives an empty list.
    /// </summary>
    public async Task<IEnumerable<OnlineBackupFileSizeModel>> GetOnlineBackupFilesSizeAsync(string pcfCode) 
    {
        if (!await PrepareAsync(delegate
        {
            if (string.IsNullOrEmpty(pcfCode)) { throw new ArgumentNullException(nameof(pcfCode)); }
        },
           nameof(GetOnlineBackupFilesSizeAsync)))
        {
            return Enumerable.Empty<OnlineBackupFileSizeModel>();
        }

        string url = $"api/v1/OnlineBackup/{pcfCode}/fileSizes";

        var response = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<OnlineBackupFileSizeDto>>(url));

        if(response.StatusCode != HttpStatusCode.OK)
        {
            return Enumerable.Empty<OnlineBackupFileSizeModel>();
        }

        return response.Content.ToModels(); 
    }
}
