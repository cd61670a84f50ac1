/*
 * Fetches code-of-the-day data for technical support from a remote web API: a paginated license
 * list, a list of reasons and a generated code. Each method builds a relative URL, sends the call
 * through the shared HTTP service inside RunAsync from the base class, and maps the DTO payload to
 * business models. The license lookup reads the current user's PcfCode and the expert flag from
 * the tier service, so the tier state must be loaded before it is called. The license and code
 * lookups return null or an empty string when the call fails.
 */
using Privivan.Authentification.Dtos;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.TechnicalSupport;
using System.Text.Json;

namespace Discovery.BusinessLogic.Services
{
    public class CodeOfTheDayService : DiscoveryServiceBase, ICodeOfTheDayService
    {
        private const string GetCodeOfTheDayLicensesUrl = "api/v1/technicalSupport/codeOfTheDay/{0}/{1}/{2}";
        private const string GetCodeOfTheDayReasonsUrl = "api/v1/technicalSupport/codeOfTheDay/getReasons";
        private const string GetCodeUrl = "api/v1/technicalSupport/codeOfTheDay/getCode";
        private readonly IUserService _userService;
        private readonly ITierService _tierService;
        private readonly IHttpService _httpService;
        /// <summary>
        /// Passed only to the license request, so response property names are matched regardless of
        /// casing.
        /// </summary>
        private readonly JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        public CodeOfTheDayService(IUserService userService,
            ITierService tierService,
            IHttpService httpService,
            ILoggerService loggerService,
            IErrorsService errorsService)
            : base(loggerService, errorsService)
        {
            this._httpService = httpService;
            this._userService = userService;
            this._tierService = tierService;
        }

        public async Task<PaginatedResponse<CodeOfTheDayLicenseModel>?> GetLicencesAsync(string search, int skip, int take)
        {
            // Only skip and take are sent; the sort and field lists are empty.
            var queryParameter = new PaginateQuery(
                skip: skip,
                take: take,
                sortParameters: new List<SortParameter>(),
                fields: new List<Field>());
            var pcfCode = _userService.AuthentifiedUser.PcfCode;
            var tierType = _tierService.TierType.IsExpert();
            // The boolean is formatted as True or False, so PcfCode ABC, an expert tier and search
            // x give api/v1/technicalSupport/codeOfTheDay/ABC/True/x, with search inserted into
            // the path as it stands.
            var url = string.Format(GetCodeOfTheDayLicensesUrl, pcfCode, tierType, search);
            url = url.AppendQueryToUrl(queryParameter, true);
            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<CodeOfTheDayLicenseDto>>(url, jsonSerializerOptions);
            });

            // A null result from RunAsync and an unsuccessful response both reach the caller as
            // null.
            if (responseMessage is null || !responseMessage.IsSuccess)
            {
                return null;
            }
            // Only the page items are mapped; TotalItems is copied so the caller can page through
            // the full set.
            return new PaginatedResponse<CodeOfTheDayLicenseModel>(responseMessage.Content.Datas.ToModels(), responseMessage.Content.TotalItems);
        }

        public async Task<List<CodeOfTheDayActionModel>> GetReasonsAsync(string? artProduct, string? functionalLevelCode, int? majorVersion)
        {
            var url = GetCodeOfTheDayReasonsUrl;
            url = url.AppendQueryToUrl("artProduct", artProduct ?? "", true);
            url = url.AppendQueryToUrl("functionalLevelCode", functionalLevelCode ?? "", true);
            // A null majorVersion interpolates to an empty string, just as null text filters are
            // sent as empty values.
            url = url.AppendQueryToUrl("majorVersion", $"{majorVersion}", true);
            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<IEnumerable<CodeOfTheDayActionDto>>(url);
            });

            return responseMessage.Content.ToModels().ToList();
        }

        public async Task<string> GetCodeAsync(CodeOfTheDayRequestModel codeOfTheDayRequestModel)
        {
            var url = GetCodeUrl;
            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.PostJsonAsync<string>(url, codeOfTheDayRequestModel);
            });

            // On a null or unsuccessful response the caller receives an empty string instead of a
            // code.
            if (responseMessage is null || !responseMessage.IsSuccess)
            {
                return string.Empty;
            }
            return responseMessage.Content;
        }
    }
}
