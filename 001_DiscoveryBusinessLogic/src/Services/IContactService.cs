using Discovery.Dto.Saas;
using Privivan.WebApi.Si.Dto.Contacts;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for SaaS folders and back-office contacts of the account. Most methods return an
/// integer status code, paired with a value where one is produced.
/// </summary>
public interface IContactService
{
    /// <summary>
    /// Permet d'associer ou de dissocier un dossier saas
    /// </summary>
    /// <param name="dto"></param>
    /// <param name="forceDelete"></param>
    /// <returns></returns>
    Task<int> AssociateDissociate(DiscoveryAssociateDissociateDto dto, bool forceDelete = false);

    /// <summary>
    /// Dissocie tous les dossiers d'un collaborateur
    /// </summary>
    /// <param name="dto"></param>
    /// <param name="forceDelete"></param>
    /// <returns></returns>
    Task<int> DissociateAllFoldersByCollaboratorEmail(DiscoveryAssociateDissociateDto dto, bool forceDelete = false);

    /// <summary>
    /// Supprime les dossiers saas liés à l'email
    /// </summary>
    /// <param name="contacts"></param>
    /// <returns></returns>
    Task<int> DeleteSaasContacts(DiscoverySaasDeleteContactsDto contacts);

    /// <summary>
    /// Vérifie si l'email est un collaborateur saas d'une autre société
    /// </summary>
    /// <param name="email"></param>
    /// <returns></returns>
    Task<(int StatusCode, bool Content)> IsSaasCollaborator(string email);

    /// <summary>
    /// Vérifie si l'email du client en cours est un collaborateur saas
    /// </summary>
    /// <returns></returns>
    Task<(int StatusCode, bool Content)> HasAnySaasCollaborator();

    /// <summary>
    /// Retourne l'id du contact principal du compte
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<(int StatusCode, int Content)> GetPrimaryContactId(string pcfCode);

    /// <summary>
    /// Recupere un contact depuis le BackOffice de l'email;
    /// </summary>
    /// <param name="email"></param>
    /// <returns></returns>
    Task<(int StatusCode, ContactActivationDto Content)> GetContactByEmail(string email);

    /// <summary>
    /// Crée un contact dans le BackOffice et rattache l'expert a ce contact
    /// </summary>
    /// <param name="contactActivationDto"></param>
    /// <param name="creator"></param>
    /// <returns></returns>
    Task<(int StatusCode, ContactActivationDto Content)> CreateContactWithExpertAsync(ContactActivationDto contactActivationDto, string creator);

    /// <summary>
    /// Change le contact principal du compte via la nouvelle source de verite <c>ActivationRequestContact</c>
    /// </summary>
    /// <param name="fromContactId">le contact id actuel</param>
    /// <param name="toContactId">le contact id a definir comme principal</param>
    /// <returns></returns>
    Task<int> SetPrimaryContactId(string fromContactId, string toContactId);
}
