using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services.ContactsService;

/// <summary>
/// Contract for booking support appointments and call-backs, and for checking premium assistance.
/// </summary>
public interface IAppointmentService
{
    /// <summary>
    /// Opens a Zendesk ticket for an appointment with a reseller for the given licences; returns
    /// whether it succeeded.
    /// </summary>
    Task<bool> ZendeskRvdAppointmentTicket(ContactsModel contacts, List<string> licences);
    /// <summary>
    /// Same as the reseller ticket, but for an expert.
    /// </summary>
    Task<bool> ZendeskExpertAppointmentTicket(ContactsModel contacts, List<string> licences);
    /// <summary>
    /// Same as the reseller ticket, but for a commercial contact.
    /// </summary>
    Task<bool> ZendeskCommercialPrivivanAppointmentTicket(ContactsModel contacts, List<string> licences);
    /// <summary>
    /// Permet de savoir si le client spécifié a un abonnement 'Assistance premium'
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<bool> IsPremiumClient(string pcfCode);

    /// <summary>
    /// Permet de savoir si le client en cours a un abonnement 'Intervention distance sur poste' en cours
    /// </summary>
    /// <returns></returns>
    Task<bool> HasAssistanceService();
    /// <summary>
    /// Creates a call-back request from the contact form.
    /// </summary>
    Task<bool> CreateCallBackAsync(ContactsModel contacts);
    /// <summary>
    /// Premium call-back, which takes its own call-back model.
    /// </summary>
    Task<bool> CreatePremiumCallBackAsync(Models.Contacts.CallBackModel contacts);

    /// <summary>
    /// Licences of the current account, keyed by string.
    /// </summary>
    Task<Dictionary<string, string>> GetLicencesByPcfcode();
}
