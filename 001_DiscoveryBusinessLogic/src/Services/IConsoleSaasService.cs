using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services
{
    /// <summary>
    /// Contract for linking a client, an expert or a reseller through the SaaS console; every
    /// method returns an integer request status.
    /// </summary>
    public interface IConsoleSaasService
    {
        /// <summary>
        /// Retourne le statut de la demande
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        Task<int> AssociateClient(ClientModel client);

        /// <summary>
        /// Retourne le statut de la demande
        /// </summary>
        /// <param name="expert"></param>
        /// <returns></returns>
        Task<int> AssociateExpert(ExpertModel expert);

        /// <summary>
        /// Retourne le statut de la demande
        /// </summary>
        /// <param name="rvd"></param>
        /// <returns></returns>
        Task<int> AssociateRvd(RevendeurModel rvd);
    }
}
