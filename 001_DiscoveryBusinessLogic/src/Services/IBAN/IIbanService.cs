using Discovery.BusinessLogic.Models.IBAN;

namespace Discovery.BusinessLogic.Services.IBAN;

/// <summary>
/// Contract for the account's IBAN; GetIbanAsync may return a value already loaded unless
/// forceReload is true.
/// </summary>
public interface IIbanService
{
    /// <summary>
    /// Retourner les informations iban depuis le back office
    /// </summary>
    /// <param name="forceReload">forcer le rechargement du iban depuis le BO</param>
    /// <returns></returns>
    Task<IbanModel> GetIbanAsync(bool forceReload = false);

    /// <summary>
    /// Sauvegarder le iban
    /// </summary>
    /// <param name="iban"></param>
    /// <returns></returns>
    Task<bool> SaveIbanAsync(IbanModel iban);
}
