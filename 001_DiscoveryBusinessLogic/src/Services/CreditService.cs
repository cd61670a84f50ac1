/*
 * Requests the credit export for one code from the backend API. It returns the ExportDataDto the
 * API sends back, or null when the code check or the call fails. The URL carries the export type
 * and the paging query, validation runs through PrepareAsync, and the GET runs inside RunAsync.
 */
using Discovery.Dto.Enumerations;
using Discovery.Dto.Exports;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System;
using System.Net.Http;
using System.Text.Json;

namespace Discovery.BusinessLogic.Services
{
    public class CreditService : DiscoveryServiceBase, ICreditService
    {
        private readonly IHttpService _httpService;
        private readonly IUserService _userService;
        private readonly HttpClient _httpClient;

        public CreditService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService, IUserService userService, HttpClient httpClient)
        : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
            _httpClient = httpClient;
        }

        public async Task<ExportDataDto> ExportCreditsAsync(string pcfCode, ExportType exportType, PaginateQuery paginateQuery)
        {
            // Sets PageSize on the caller's query to int.MaxValue before the URL is built, so the
            // export asks for all rows in one page. The caller's object keeps the new size.
            paginateQuery.PageSize = int.MaxValue;
            string url = $"api/v1/credits/export/{pcfCode}";
            url = url.AppendQueryToUrl("exportType", exportType.ToString());
            url = url.AppendQueryToUrl(paginateQuery);

            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(ExportCreditsAsync)))
            {
                return null;
            }

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            // ConfigureAwait(false) lets the continuation resume on any thread, since the code
            // after it does not touch a caller context.
            var response = await RunAsync(async () => await _httpService.GetAsync<ExportDataDto>(url, options).ConfigureAwait(false)).ConfigureAwait(false);
            if (response == null || !response.IsSuccess)
            {
                return null;
            }

            return response.Content;
        }
    }
}
