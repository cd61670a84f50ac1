/*
 * Loads and caches the current company's tier record from the web API and derives its SaaS offer
 * classification; it also lists an expert's clients, creates tiers and checks another company's
 * SaaS type. Every property is a pass-through to the user service, so the tier, codes and
 * classifications stored there are shared with other services that read it, such as the
 * code-of-the-day lookup. Load must succeed before GetExpertClientsListPaginated is called,
 * because that method returns null while Tier is unset. Requests go through RunAsync from the base
 * class, and the lookups keyed by a PcfCode first validate it through PrepareAsync.
 */
using System.Text.Json;
using Privivan.Authentification.Dtos;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Privivan.WebApi.Si.Dto.Tiers;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Tier;
using Discovery.Dto.Saas;
using System.Net;

namespace Discovery.BusinessLogic.Services
{
    public class TierService : DiscoveryServiceBase, ITierService
    {
        public const int SaasAppId = 9;
        public const int HorizonAppId = 13;

        private readonly IUserService _userService;
        private readonly IHttpService _httpService;

        public TierService(IHttpService httpService,
            IUserService userService,
            ILoggerService loggerService,
            IErrorsService errorsService)
            : base(loggerService, errorsService)
        {
            _userService = userService;
            _httpService = httpService;
        }

        /// <summary>
        /// No state is held here: reads and writes go to the user service, so a value set through
        /// this class is visible through IUserService, and the reverse.
        /// </summary>
        public TierModel? Tier { get => _userService.Tier; set => _userService.Tier = value; }
        public string? PcfCode => _userService.PcfCode;

        public string Email => _userService.AuthentifiedUser.Email;
        public string? CompanyName => _userService.CompanyName;

        public TierType TierType { get => _userService.TierType; set => _userService.TierType = value; }
        public SaasTierType SaasTierType { get => _userService.SaasTierType; set => _userService.SaasTierType = value; }
        public string? SaasType { get => _userService.SaasType; set => _userService.SaasType = value; }

        /// <summary>
        /// Charge les tiers pour le code PCF couurant
        /// </summary>
        /// <returns></returns>
        public async Task<bool> Load()
        {
            // A tier already present counts as loaded, so repeated calls skip the request; Tier
            // has to be cleared before a reload can happen.
            if (Tier is not null)
            {
                return true;
            }

            // The validation lambda throws on a blank PcfCode; when PrepareAsync reports false,
            // the load stops before any request is made.
            if (!await PrepareAsync(() =>
              {
                  if (string.IsNullOrWhiteSpace(PcfCode))
                      throw new ArgumentNullException(nameof(PcfCode));
              }, nameof(Load))
            )
            {
                return false;
            }

            var url = "api/v1/tier/" + PcfCode;

            // A 204 reply is given the TiersService_EmptyTiers title and message resources through
            // the options passed to RunAsync.
            var discoveryServiceBaseOptions = new DiscoveryServiceBaseOptions(new[]
            {
                new StatusCodeHandler
                {
                    StatusCode = 204,
                    ErrorMessageResourceKey = nameof(Resources.Translations.TiersService_EmptyTiers_Message),
                    ErrorTitleResourceKey = nameof(Resources.Translations.TiersService_EmptyTiers_Title)
                }
            });

            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<DiscoveryTiersDto>(url, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
            }, discoveryServiceBaseOptions);

            if (!responseMessage.IsSuccess)
            {
                return false;
            }


            // The SaaS classification is computed from the SaasType held by the user service, and
            // TiersLoadingFinished is called only after both Tier and SaasTierType are stored.
            Tier = responseMessage.Content.ConvertToTiersModel();
            SaasTierType = GetSaasTierType();
            _userService.TiersLoadingFinished();
            return true;
        }

        public async Task<string?> SetupCompanyName()
        {
            try
            {
                // An exception from Load yields an empty string; a Load that returns false without
                // throwing still returns the current CompanyName, which may be null.
                await Load();
                return this.CompanyName;
            }
            catch
            {
                return string.Empty;
            }
        }

        public async Task<PaginatedResponse<ClientModel>?> GetExpertClientsListPaginated(
            PaginateQuery paginateQuery,
            CancellationToken cancellationToken = default)
        {
            if (Tier is null)
            {
                return null;
            }

            if (!await PrepareAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(PcfCode))
                        throw new ArgumentNullException(nameof(PcfCode));
                }, nameof(GetExpertClientsListPaginated))
                )
            {
                return null;
            }

            var url = "api/v1/tier/" + PcfCode + "/clientsPaginated";
            // The caller's paging, sort and field parameters are appended to the clients endpoint
            // as a query string.
            url = url.AppendQueryToUrl(paginateQuery, true);

            var serializerOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
            var responseMessage = await RunAsync(async () =>
                {
                    return await _httpService.GetAsync<PaginatedResponse<DiscoverySaasClientDto>>(url, serializerOptions);
                }
            );

            // An unsuccessful call yields an empty response object, so callers get null only when
            // no tier is loaded or validation fails.
            if (!responseMessage.IsSuccess)
            {
                return new();
            }

            return new PaginatedResponse<ClientModel>(responseMessage.Content.Datas.ConvertSIToClientModels(), responseMessage.Content.TotalItems);
        }

        public async Task<(int StatusCode, TierModel Tier)> CreateTiersAsync(CreateTiersModel createTiers)
        {
            var url = "api/v1/tier";

            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.PostJsonAsync<TiersDto>(url, createTiers.ToDto());
            });

            // The HTTP status is returned as an int beside the mapped content, leaving the caller
            // to judge success from the code.
            return new ((int)responseMessage.StatusCode, responseMessage.Content.ToModel());
        }

        /// <summary>
        /// Récupère l'offre saas du client courant
        /// </summary>
        private SaasTierType GetSaasTierType()
        {
            // The codes are checked in a fixed order; because each helper matches distinct
            // strings, at most one branch can hold, and null or any unrecognized code falls
            // through to NotClient.
            if (IsTiersSaasExpert(SaasType))
            {
                return SaasTierType.ExpertSaas;
            }
            else if (IsTiersSaasExpertExpired(SaasType))
            {
                return SaasTierType.ExpertSaasExpire;
            }
            else if (IsTiersSaasRvd(SaasType))
            {
                return SaasTierType.RvdSaas;
            }
            else if (IsTiersSaasCliMixte(SaasType))
            {
                return SaasTierType.ClientMixte;
            }
            else if (IsTiersSaasCliAdministrated(SaasType))
            {
                return SaasTierType.ClientAdministre;
            }
            else if (IsTiersSaasCliAutonomous(SaasType))
            {
                return SaasTierType.ClientAutonome;
            }
            return SaasTierType.NotClient;
        }

        /// <summary>
        /// Queries the type code for any given PcfCode, not only the loaded tier, and compares it
        /// with the mixed-client code; an empty code from a failed call gives false.
        /// </summary>
        public async Task<bool> IsClientMixte(string pcfCode)
        {
            var tierSaasType = await GetSaasTiersType(pcfCode);
            return IsTiersSaasCliMixte(tierSaasType);
        }

        private async Task<string> GetSaasTiersType(string pcfCode)
        {
            await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(GetSaasTiersType));

            var url = "api/v1/saas/tiers/" + pcfCode + "/type";
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
            var responseMessage = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<string>(url, options);
            });

            // Any status other than 200, including other success codes, returns an empty string,
            // which matches no type code.
            if (responseMessage.StatusCode != HttpStatusCode.OK)
            {
                return "";
            }
            return responseMessage.Content;
        }

        private bool IsTiersSaasExpert(string? tiersType)
        {
            // Three codes map to ExpertSaas; their X-prefixed forms, checked below, map to
            // ExpertSaasExpire.
            if (tiersType is "PRE" or "SSE" or "PRI")
            {
                return true;
            }

            return false;
        }
        private bool IsTiersSaasExpertExpired(string? tiersType)
        {
            if (tiersType is "XPRE" or "XSSE" or "XPRI")
            {
                return true;
            }

            return false;
        }

        private bool IsTiersSaasRvd(string? tiersType)
        {
            return tiersType == "RVD" ? true : false;
        }
        private bool IsTiersSaasCliMixte(string? tiersType)
        {
            return tiersType == "CMI" ? true : false;
        }

        private bool IsTiersSaasCliAdministrated(string? tiersType)
        {
            return tiersType == "CAD" ? true : false;
        }

        private bool IsTiersSaasCliAutonomous(string? tiersType)
        {
            return tiersType == "CAU" ? true : false;
        }
    }
}
