/*
 * Fetches the account-extract export for one code from the backend API. The code is validated
 * through PrepareAsync, then a GET runs inside RunAsync and the deserialized ExportDataDto is
 * returned. Null means the check failed or the response was missing or unsuccessful.
 */
using Discovery.Dto.Exports;
using Privivan.Common;
using System.Text.Json;

namespace Discovery.BusinessLogic.Services
{
    public class AccountExtractService : DiscoveryServiceBase, IAccountExtractService
    {
        private readonly IHttpService _httpService;

        public AccountExtractService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService)
        : base(loggerService, errorsService)
        {
            _httpService = httpService;
        }

        public async Task<ExportDataDto> ExportAccountExtractAsync(string pcfCode)
        {
            string url = $"api/v1/accountExtract/export/{pcfCode}";

            // A null, empty or whitespace pcfCode throws inside this lambda. When PrepareAsync
            // returns false, no request is sent and the method returns null.
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(ExportAccountExtractAsync)))
            {
                return null;
            }

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            };
            var response = await RunAsync(async () => await _httpService.GetAsync<ExportDataDto>(url, options).ConfigureAwait(false)).ConfigureAwait(false);
            if (response == null || !response.IsSuccess)
            {
                return null;
            }

            return response.Content;
        }
    }
}
