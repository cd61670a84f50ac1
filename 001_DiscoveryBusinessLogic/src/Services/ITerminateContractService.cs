using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Models.SoftwareDetail;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for termination requests, from the software detail page or from customer management,
/// and for deciding whether to show the terminate button.
/// </summary>
public interface ITerminateContractService
{
    /// <summary>
    /// Réalise le traitement d'une demande de résiliation d'un abonnement.
    /// Dans la page Details logiciel
    /// </summary>
    /// <param name="terminateLicenseModel"></param>
    /// <param name="softwaresAndServicesModel"></param>
    /// <returns></returns>
    Task<bool> TerminateContractRequest(TerminateLicenseModel terminateLicenseModel,
        SoftwaresAndServicesModel softwaresAndServicesModel);

    /// <summary>
    /// Réalise le traitement d'une demande de résiliation d'un abonnement.
    /// Dans la page Gestion Clients
    /// </summary>
    /// <returns></returns>
    Task<bool> CustomerManagementTerminateContractRequest(
        CustomerTerminateLicenseModel customerTerminateLicenseModel);

    /// <summary>
    /// Vérifier si on peut afficher le bouton résilier en fonction des informations transmises
    /// </summary>
    /// <param name="hasRetailerOnService"></param>
    /// <param name="ecPcfCode"></param>
    /// <param name="isAdministratedByExpert"></param>
    /// <param name="isTacite"></param>
    /// <param name="serviceId"></param>
    /// <returns></returns>
    bool CanDisplayTerminateButtom(bool hasRetailerOnService, string ecPcfCode, bool isAdministratedByExpert, bool isTacite, string serviceId);
}
