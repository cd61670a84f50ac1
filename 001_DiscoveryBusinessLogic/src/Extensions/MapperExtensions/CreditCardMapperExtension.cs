using Discovery.BusinessLogic.Models.CreditCard;
using Discovery.Dto.CreditCard;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the payment card registered for the account.
/// </summary>
public static class CreditCardMapperExtension
{
    /// <summary>
    /// Consent is the user's own choice in the form, so it starts unchecked.
    /// </summary>
    public static CreditCardModel? ToModel(this CreditCardDto? dto)
    {
        return dto is null
            ? null
            : new CreditCardModel
            {
                Number = dto.Number,
                ExpirationDate = dto.ExpirationDate
            };
    }
}
