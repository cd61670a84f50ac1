using Discovery.Dto.Licences;
using Discovery.Dto.Www;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services.Saas
{
    /// <inheritdoc />
    public class SaasLicenceService : DiscoveryServiceBase, ISaasLicenceService
    {
        private readonly IHttpService _httpService;
        private readonly ITierService _tierService;

        /// <inheritdoc />
        public SaasLicenceService(IHttpService httpService, ITierService tierService, ILoggerService loggerService, IErrorsService errorsService)
            : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _tierService = tierService;
        }


        /// <summary>
        /// Récupère les différentes licences d'un client
        /// en fonction du pcfCode il lui va récupérer pour lui la liste des licences qu'il possède
        /// </summary>
        /// <param name="pcfCode">PcfCode du client</param>
        /// <param name="managementType">Le type de gestion des licences à retenir</param>
        /// <param name="paId">L'id du partenaire, l'EboutiquePartner</param>
        /// <returns>Des informations sur les licences des utilisateurs enveloppé dans une IEnumerable</returns>
        /// <exception cref="ArgumentOutOfRangeException">Quand le type de gestion n'est pas renseigné</exception>
        public async Task<IEnumerable<DiscoveryWwwLicenceDto>> GetLicencesByPcfCode(string pcfCode, string managementType, string? paId = null)
        {
            if (!await PrepareAsync(() =>
            {
                // These checks run inside PrepareAsync, so a missing argument makes the method
                // return an empty sequence instead of throwing to the caller.
                if (string.IsNullOrEmpty(managementType)) throw new ArgumentOutOfRangeException(nameof(managementType));
                if (string.IsNullOrEmpty(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            })) return Enumerable.Empty<DiscoveryWwwLicenceDto>();
            // A null paId leaves the URL ending in "/licences/", so the server receives an empty
            // last segment rather than a missing one.
            var url = "api/v1/saas/" + pcfCode + "/licences/" + paId;
            var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var getResult = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<DiscoveryWwwLicenceDto>>(url, serializerOptions));
            if (!getResult.IsSuccess) return Enumerable.Empty<DiscoveryWwwLicenceDto>();
            // The server returns every licence of the customer; only those whose ManagementType
            // equals managementType exactly (case-sensitive) are kept. The filter is deferred and
            // runs each time the result is enumerated.
            return getResult.Content.Where(l => l.ManagementType == managementType);
        }

        /// <summary>
        /// Récupère les licences des clients de RVD
        /// </summary>
        /// <param name="clientPcfCode">PcfCode du client</param>
        /// <param name="paId">Id du partenaire, EboutiquePartner</param>
        /// <returns>La liste des licences des clients de RVD</returns>
        public async Task<IEnumerable<DiscoveryWwwLicenceDto>> GetRvdClientLicencesByPcfCode(string clientPcfCode, string? paId = null)
        {
            // The URL is built before the checks below, so an empty tier PcfCode or client code
            // still yields a malformed URL here, but it is never sent because the guard returns
            // first.
            var url = $"api/v1/saas/rvd/{_tierService.PcfCode}/licences/{clientPcfCode}/{paId}";
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrEmpty(_tierService.PcfCode)) throw new ArgumentOutOfRangeException(nameof(_tierService.PcfCode));
                if (string.IsNullOrEmpty(clientPcfCode)) throw new ArgumentNullException(nameof(clientPcfCode));
            }))
                return Enumerable.Empty<DiscoveryWwwLicenceDto>();

            var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var getResult = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<DiscoveryWwwLicenceDto>>(url, serializerOptions));
            if (!getResult.IsSuccess) return Enumerable.Empty<DiscoveryWwwLicenceDto>();
            // Unlike GetLicencesByPcfCode, no management-type filter is applied; every licence
            // returned for the client is passed through.
            return getResult.Content;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<DiscoveryPrivivanLicencesDto>> GetLicensesByPcfcodeWithOptionalLicUseFilter(string pcfCode, string? licUse = null)
        {
            // An empty pcfCode returns an empty sequence directly, without going through
            // PrepareAsync.
            if (string.IsNullOrEmpty(pcfCode))
                return Enumerable.Empty<DiscoveryPrivivanLicencesDto>();

            // A null licUse leaves a trailing slash, so the managementType segment is empty rather
            // than absent.
            var url = $"api/v1/saas/{pcfCode}/licences/managementType/{licUse}";
            var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var getResult = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<DiscoveryPrivivanLicencesDto>>(url, serializerOptions));
            return getResult.IsSuccess ? getResult.Content : Enumerable.Empty<DiscoveryPrivivanLicencesDto>();
        }
    }
}
