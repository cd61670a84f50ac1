using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the communication preferences of a contact.
/// </summary>
public interface IPreferencesCenterService
{
    /// <summary>
    /// Retourne les options et les préférences d'un utilisateur
    /// </summary>
    /// <param name="contactId"></param>
    /// <returns></returns>
    Task<PreferencesCenterNodeModel[]> Get(int contactId);
    
    /// <summary>
    /// Sauvegarde les préférences d'un utilisateur avec le contactId
    /// </summary>
    /// <param name="models"></param>
    /// <param name="contactId"></param>
    /// <returns></returns>
    Task<bool> Save(PreferencesCenterNodeModel[] models, int contactId, string userId);
}
