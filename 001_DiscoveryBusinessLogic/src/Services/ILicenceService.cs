using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.Dto.Activation;
using Discovery.Dto.Applications;
using Discovery.Dto.Licences;
using Discovery.Dto.Saas;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services
{
    /// <summary>
    /// Contract for reading licences, applications and SaaS demos; the tuple's integer is a status
    /// code, and 0 means success for GetLicence.
    /// </summary>
    public interface ILicenceService
    {
        /// <summary>
        /// Retourne la liste des licences d'un client. Il faut fournir son pcfCode
        /// </summary>
        /// <param name="pcfCode"></param>
        /// <returns></returns>
        Task<(int, IEnumerable<DiscoveryLicencesDto>)> GetLicences(string pcfCode);

        /// <summary>
        /// Retourne la liste des applications accessibles depuis un client. Il faut fournir son pcfCode.
        /// </summary>
        /// <param name="pcfCode"></param>
        /// <returns></returns>
        Task<(int, IEnumerable<DiscoveryApplicationsSocietesDto>)> GetApplications(string pcfCode);

        /// <summary>
        /// Retourne la liste des saas de démo d'un client. Il faut fournir son pcfCode.
        /// </summary>
        /// <param name="pcfCode"></param>
        /// <returns></returns>
        Task<(int, IEnumerable<DiscoverySaasDemoDto>)> GetSaasDemos(string pcfCode);

        /// <summary>
        /// Retourne les informations d'une licence
        /// </summary>
        /// <param name="cleWeb">Numéro de la licence en string</param>
        /// <param name="numero"></param>
        /// <returns>La licence si elle existe avec le code 0</returns>
        Task<(int, DiscoveryLicencesDto)> GetLicence(int numero, string cleWeb);

        /// <summary>
        /// Retourne les licences inactives pour les boutiques personnalisées
        /// </summary>
        /// <param name="search"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        Task<PaginatedResponse<CompletionLicenceModel>> GetLicencesAsync(string search, int skip, int take);

        /// <summary>
        /// Names of the products of the licences that GetLicencesAsync returned last.
        /// </summary>
        string ProductsName { get; }

        /// <summary>
        /// Activates the light environment of the licence on the licence server; false when it refuses.
        /// </summary>
        Task<bool> ActivatePhoenixLightEnvironnement(int licenceNumber);

        /// <summary>
        /// Activates the software on the computer keys on the licence server, for the company and its
        /// contact details: the status code, and on 200 what to install the software with.
        /// </summary>
        Task<(int, ActivationSoftwareReturnDto)> ActivateSoftwareAsync(ActivationWizardComputerKeyModel[] computerKeys, string? companyNumber,
            string? webKey, string? companyName, string? address, string? phone, string? email);
    }
}
