/*
 * Reads licences, applications and SaaS demos for a tier from the licence server, and sends
 * software and environment activations. The reading methods validate their argument through
 * PrepareAsync and return 400 with an empty result when that reports false. Otherwise they call
 * RunAsync and reduce the reply to a status code plus content, using empty collections in place of
 * missing data. GetLicencesAsync builds a paginated completion query from the connected user and
 * tier type, maps the page to models, and as a side effect records the distinct application names
 * in ProductsName. The activation methods call IHttpService directly and return its status as is.
 */
using Privivan.Common;
using System.Collections.Generic;
using Discovery.Dto.Applications;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Licences;
using Discovery.Dto.Saas;
using Privivan.Authentification.Dtos;
using System.Net;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.Dto.Activation;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System.Text.Json;

namespace Discovery.BusinessLogic.Services
{
    public class LicenceService : DiscoveryServiceBase, ILicenceService
    {
        private readonly IUserService _userService;
        private readonly ITierService _tierService;

        private readonly IHttpService _httpService;

        public LicenceService(IHttpService httpService, IUserService userService, ITierService tierService,
            ILoggerService loggerService, IErrorsService errorsService) : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
            _tierService = tierService;
        }

        #region Interface methods

        /// <summary>
        /// Récupérer la liste des licences D'UN tiers
        /// </summary>
        /// <param name="pcfCode">Le code du tiers</param>
        /// <returns></returns>
        public async Task<(int, IEnumerable<DiscoveryLicencesDto>)> GetLicences(string pcfCode)
        {
            // Shared empty result, returned on validation failure or on any status other than 200
            // and 204.
            var emptyLicenceDtoList = Enumerable.Empty<DiscoveryLicencesDto>();
            #region preco

            if (await PrepareAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(pcfCode))
                    {
                        throw new ArgumentNullException(nameof(pcfCode));
                    }
                }, nameof(GetLicences)) == false)
            {
                return (400, emptyLicenceDtoList);
            }
            #endregion
            
            var url = $"api/v1/licence/{pcfCode}/licences";

            // A JsonException and a 204 reply are both registered with RaiseErrorMessage = false,
            // because a tier without licences is a normal outcome here.
            var service = new DiscoveryServiceBaseOptions(
                new[]
                {
                    new ExceptionHandler()
                    {
                        ExceptionType = typeof(JsonException),
                        RaiseErrorMessage = false
                    }
                }, new[]
                {
                    new StatusCodeHandler
                    {
                        StatusCode = (int)HttpStatusCode.NoContent,
                        RaiseErrorMessage = false
                    }
                });
            var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<DiscoveryLicencesDto>>(url), service);

            if (response.StatusCode != System.Net.HttpStatusCode.OK
                    && response.StatusCode != System.Net.HttpStatusCode.NoContent)
            {
                return ((int)response.StatusCode, emptyLicenceDtoList);
            }

            // A 204 reply also lands here and is reported as 200; when Content is null the caller
            // gets an empty array, never null.
            return (200, response.Content ?? Array.Empty<DiscoveryLicencesDto>());
        }

        /// <summary>
        /// Récupérer la liste des applications de tierCode
        /// </summary>
        /// <param name="pcfCode">Le code du tiers</param>
        /// <returns></returns>
        public async Task<(int, IEnumerable<DiscoveryApplicationsSocietesDto>)> GetApplications(string pcfCode)
        {
            #region preco

            if (await PrepareAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(pcfCode))
                    {
                        throw new ArgumentNullException(nameof(pcfCode));
                    }
                }, nameof(GetApplications)) == false)
            {
                return (400, Enumerable.Empty<DiscoveryApplicationsSocietesDto>());
            }
            #endregion

            var url = $"api/v1/licence/{pcfCode}/applications";

            var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<DiscoveryApplicationsSocietesDto>>(url));

            // As in GetLicences, 204 is accepted and mapped to (200, empty), but here no handlers
            // are passed to RunAsync.
            if (response.StatusCode != System.Net.HttpStatusCode.OK
                && response.StatusCode != System.Net.HttpStatusCode.NoContent)
            {
                return ((int)response.StatusCode, Enumerable.Empty<DiscoveryApplicationsSocietesDto>());
            }

            return (200, response.Content ?? Array.Empty<DiscoveryApplicationsSocietesDto>());
        }

        /// <summary>
        /// Récupérer la liste des démos SaaS par code tiers
        /// </summary>
        /// <param name="pcfCode"></param>
        /// <returns></returns>
        public async Task<(int, IEnumerable<DiscoverySaasDemoDto>)> GetSaasDemos(string pcfCode)
        {
            #region preco

            if (await PrepareAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(pcfCode))
                    {
                        throw new ArgumentNullException(nameof(pcfCode));
                    }
                }, nameof(GetSaasDemos)) == false)
            {
                return (400, Enumerable.Empty<DiscoverySaasDemoDto>());
            }
            #endregion
            
            var url = $"api/v1/licence/{pcfCode}/saasDemos";

            var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<DiscoverySaasDemoDto>>(url));

            // Unlike the two methods above, only 200 is accepted, so a 204 returns (204, empty).
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return ((int)response.StatusCode, Enumerable.Empty<DiscoverySaasDemoDto>());
            }

            return (200, response.Content ?? Array.Empty<DiscoverySaasDemoDto>());
        }

        public async Task<PaginatedResponse<CompletionLicenceModel>?> GetLicencesAsync(string search, int skip, int take)
        {
            // The query carries only skip and take; the sort and field lists are empty.
            var paginatedQuery = new PaginateQuery(skip, take, new List<SortParameter>(), new List<Field>());
            var pcfCode = _userService.AuthentifiedUser.PcfCode;
            var isExpert = _tierService.TierType.IsExpert();

            // The bool formats as True or False, so pcfCode C1, an expert tier and search abc give
            // api/v1/licence/C1/True/abc before AppendQueryToUrl adds the pagination query.
            var url = $"api/v1/licence/{pcfCode}/{isExpert}/{search}";
            url = url.AppendQueryToUrl(paginatedQuery);

            var response = await RunAsync(() =>
            {
                // Case-insensitive property names let the paginated JSON bind whatever the casing
                // of its keys.
                var json = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                };

                return _httpService.GetAsync<PaginatedResponse<DiscoveryLicenceCompletionDto>>(url, json);
            });

            // A null or failed response yields null, and ProductsName keeps its previous value.
            if (response == null
                || response.IsSuccess == false)
            {
                return default;
            }

            // Application names are deduplicated in order of first appearance, e.g. A, B, A gives
            // "A, B"; the Content! assertion relies on a successful response carrying a body.
            ProductsName = string.Join(", ", response.Content!.Datas.Select(l => l.ApplicationName).Distinct());

            // TotalItems comes from the server reply, not from the count of the mapped page.
            return new PaginatedResponse<CompletionLicenceModel>(response.Content!.Datas.ToModels(),
                response.Content.TotalItems);
        }

        /// <summary>
        /// Set only by GetLicencesAsync after a successful page, and empty until then.
        /// </summary>
        public string ProductsName { get; private set; } = string.Empty;

        /// <summary>
        /// The two licence-server calls go without RunAsync, as ActivationService.Activate does: the
        /// wizard shows its own message for each refusal.
        /// </summary>
        public async Task<bool> ActivatePhoenixLightEnvironnement(int licenceNumber)
        {
            // Success is judged by IsSuccess alone; the licence number goes in the path and no
            // body argument is passed.
            var response = await _httpService.PostJsonAsync($"api/v1/activation/phoenixLightEnvironment/{licenceNumber}");
            return response.IsSuccess;
        }

        public async Task<(int, ActivationSoftwareReturnDto)> ActivateSoftwareAsync(ActivationWizardComputerKeyModel[] computerKeys, string? companyNumber,
            string? webKey, string? companyName, string? address, string? phone, string? email)
        {
            // Each wizard computer key is copied to a DTO with its ComputerKey and LockCode, and
            // the web key is sent as CleWeb.
            var dto = new ActivationSoftwareDto
            {
                Computers = computerKeys.Select(k => new ActivationSoftwareComputerDto { ComputerKey = k.ComputerKey, LockCode = k.LockCode }).ToList(),
                CompanyNumber = companyNumber, CleWeb = webKey, CompanyName = companyName, Address = address, Phone = phone, Email = email
            };
            var response = await _httpService.PostJsonAsync<ActivationSoftwareReturnDto>("api/v1/activation/software", dto);
            // The raw status is returned next to the content, leaving the meaning of each code to
            // the caller.
            return ((int)response.StatusCode, response.Content);
        }

        public async Task<(int, DiscoveryLicencesDto)> GetLicence(int numero, string cleWeb)
        {
            #region preco

            // Only cleWeb is checked; numero is sent whatever its value, including 0.
            if (await PrepareAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(cleWeb))
                    {
                        throw new ArgumentNullException(nameof(cleWeb));
                    }
                }, nameof(GetLicence)) == false)
            {
                // default here is a null DTO; the ! only silences the nullable warning on the
                // tuple.
                return (400, default)!;
            }
            #endregion

            var url = $"api/v1/licence/{numero}/{cleWeb}";

            var response = await RunAsync(() => _httpService.GetAsync<DiscoveryLicencesDto>(url));

            // Any non-200 status, 204 included, returns that code with a null DTO.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return ((int)response.StatusCode, default)!;
            }

            return (200, response.Content);
        }
        #endregion
    }
}
