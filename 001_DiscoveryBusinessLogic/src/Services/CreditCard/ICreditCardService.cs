using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CreditCard;

namespace Discovery.BusinessLogic.Services.CreditCard;

/// <summary>
/// Contract for the account's payment card: reading it, getting form tokens and checking payment
/// status.
/// </summary>
public interface ICreditCardService
{
    /// <summary>
    /// Reinitialiser les informations de carte bancaire du compte tiers
    /// </summary>
    void Reset();

    /// <summary>
    /// Retourne les informations de la carte de paiement du tiers à partir du BO
    /// </summary>
    /// <returns>Les informations de la carte ou null</returns>
    /// <remarks>Retourne une exception si le tiers n'a pas d'information de carte</remarks>
    Task<CreditCardModel> GetCreditCardAsync();

    /// <summary>
    /// Retourner le jeton d'accès pour modifier la carte de paiements
    /// </summary>
    /// <returns>jeton d'accès</returns>
    Task<string> GetUpdateCreditCardFormTokenAsync();

    /// <summary>
    /// Retourne le jeton utilisé pour payer une facture
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<string> GetCreditCardPaymentFormTokenAsync(BillModel model);
    /// <summary>
    /// Tells whether a payment for the given bill number is pending.
    /// </summary>
    Task<bool> PendingPayment(string billNumber);
}
