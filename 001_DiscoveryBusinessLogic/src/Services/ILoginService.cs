using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for back-office users and the connected collaborator: lookup, creation, deletion,
/// updates and password checks.
/// </summary>
public interface ILoginService
{
    /// <summary>
    /// Charge les infos des collaborateurs côté BackOffice
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<UserModel[]> GetUsers(string pcfCode);
    
    /// <summary>
    /// Charge les informations des utilisateurs côté BackOffice filtrés par role
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <param name="role"></param>
    /// <returns></returns>
    Task<UserModel[]> GetUsersByRole(string pcfCode, string role);
    
    /// <summary>
    /// Charge les informations d'un utilisateur côté BackOffice avec son email
    /// </summary>
    /// <param name="email"></param>
    /// <returns></returns>
    Task<UserModel> GetUserByEmail(string email);
    
    /// <summary>
    /// Vérifie si l'email saisi existe déjà
    /// </summary>
    /// <param name="email"></param>
    /// <returns></returns>
    Task<bool> CheckIfThisEmailIsAlreadyUsed(string email);
    
    /// <summary>
    /// Charge les informations d'un utilisateur côté BackOffice à partir d'un id contact
    /// </summary>
    /// <returns></returns>
    Task<UserModel> GetUserByContactId(int contactId);

    /// <summary>
    /// Charge les informations du compte d'un utilisateur côté BackOffice à partir d'un id contact
    /// </summary>
    /// <param name="contactId"></param>
    /// <returns></returns>
    Task<string> GetUserPcfCodeByContactId(int contactId);

    /// <summary>
    /// Permet de créer un utilisateur côté BackOffice
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<UserModel> CreateUser(UserModel model);
    
    /// <summary>
    /// Permet de supprimer un utilisateur côté BackOffice
    /// </summary>
    /// <param name="id"></param>
    /// <param name="fromUserId"></param>
    /// <returns></returns>
    Task<bool> DeleteUser(string id, string fromUserId);

    /// <summary>
    /// Permet de supprimer plusieurs utilisateurs côté BackOffice
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="fromUserId"></param>
    /// <returns></returns>
    Task<IEnumerable<string>> DeleteUsers(IEnumerable<string> ids, string fromUserId);

    /// <summary>
    /// Permet de mettre à jour un utilisateur côté BackOffice à partir d'un UserModel
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<bool> UpdateUser(UserModel model);
    
    /// <summary>
    /// Permet de mettre à jour un utilisateur côté Back Office
    /// </summary>
    /// <param name="userModel"></param>
    /// <param name="adminModel"></param>
    /// <returns></returns>
    Task<int> UpdateOtherUser(UserModel userModel, UserModel adminModel);

    /// <summary>
    /// Permet de mettre à jour le mot de passe d'un utilisateur côté BackOffice
    /// </summary>
    /// <param name="passwordModel"></param>
    /// <returns></returns>
    Task<int> UpdatePassword(PasswordModel passwordModel);

    /// <summary>
    /// Permet de mettre à jour l'adresse email d'un utilisateur côté BackOffice
    /// </summary>
    /// <param name="emailModel"></param>
    /// <returns></returns>
    Task<int> UpdateEmail(EmailModel emailModel);

    /// <summary>
    /// Permet de mettre à jour le numéro de téléphone d'un utilisateur côté BackOffice
    /// </summary>
    /// <param name="mobilePhoneModel"></param>
    /// <returns></returns>
    Task<int> UpdateMobilePhone(MobilePhoneModel mobilePhoneModel);


    /// <summary>
    /// Permet de vérifier le mot de passe saisi à l'instant
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="password"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>true si le mot de passe saisi correspond</returns> 
    Task<bool> CheckActualPassword(string userId, string password, CancellationToken cancellationToken);

    /// <summary>
    /// Mettre a jour les informations du collaborateur connecté
    /// </summary>
    /// <param name="userModel"></param>
    void UpdateCurrentUserInfo(UserModel userModel);

    /// <summary>
    /// Charger les informations du collaborateur connecté depuis le back
    /// </summary>
    /// <returns></returns>
    Task<bool> LoadCurrentUser();

    /// <summary>
    /// Permet d'envoyer un email avec les informations de l'utilisateur
    /// </summary>
    /// <param name="sendPasswordEmailDto"></param>
    /// <returns></returns>
    Task<int> SendPasswordEmail(SendPasswordEmailDto sendPasswordEmailDto);

    /// <summary>
    /// Mettre à jour un user model depuis son modèle de référence (avec le tout : AuthentifiedUser, CurrentUser, ...)
    /// </summary>
    /// <param name="userType">CurrentUser / AuthentifiedUser / ...</param>
    /// <param name="userModel"></param>
    void UpdateUserInfo(string userType, UserModel userModel);
}
