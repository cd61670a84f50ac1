using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// State of the authenticated and current users and of their account. It raises PropertyChanged so
/// views can refresh.
/// </summary>
public interface IUserService : INotifyPropertyChanged
{
    /// <summary>
    /// L'utilisateur authentifié
    /// </summary>
    UserModel AuthentifiedUser { get; set; }
    
    /// <summary>
    /// L'utilisateur que l'on peut sélectionner parmis les contacts si il y en a plusieurs
    /// </summary>
    UserModel CurrentUser { get; set; }

    /// <summary>
    /// Le code pcf de la société
    /// </summary>
    string PcfCode { get; set; }

    /// <summary>
    /// Les informations détaillées du compte tiers
    /// </summary>
    TierModel Tier { get; set; }

    /// <summary>
    /// Le nom de la société du compte tiers
    /// </summary>
    string? CompanyName { get; }

    /// <summary>
    /// Le type de l'utilisateur tiers
    /// </summary>
    TierType TierType { get; set; }

    /// <summary>
    /// SaaS category of the account, separate from TierType.
    /// </summary>
    SaasTierType SaasTierType { get; set; }

    /// <summary>
    /// Le type de compte saas : prospect / active / suspect / expire
    /// </summary>
    string SaasType { get; set; }

    /// <summary>
    /// Les tiers sont chargés
    /// </summary>
    bool IsTiersLoaded { get; }

    /// <summary>
    /// True when the contact id is the authenticated user's own contact.
    /// </summary>
    bool IsAuthentifiedUser(int contactId);

    /// <summary>
    /// Permet de savoir si l'utilisateur a un accès HUBBIX
    /// </summary>
    bool HasHubbixAccess { get; set; }

    /// <summary>
    /// Permet de savoir si l'utilisateur a un accès HORIZON
    /// </summary>
    bool HasHorizonAccess { get; set; }

    /// <summary>
    /// Permet de savoir si l'utilisateur a souscrit à une sauvegarde en ligne
    /// </summary>
    bool HasBackupService { get; set; }
    
    /// <summary>
    /// Tache d'attente que les tiers soit chargés sinon charger les tiers
    /// </summary>
    Task WaitTiersLoadedTask { get; }

    /// <summary>
    /// Clears the user state.
    /// </summary>
    void ResetUser();

    /// <summary>
    /// Selects a contact as the current user and returns an integer.
    /// </summary>
    int SelectedContactId(int contactID);

    /// <summary>
    /// True when the contact is the authenticated user and is an administrator.
    /// </summary>
    bool IsAdminAuthentifiedUser(int contactId);

    /// <summary>
    /// Marks the accounts as loaded, which lets WaitTiersLoadedTask complete.
    /// </summary>
    void TiersLoadingFinished();
}
