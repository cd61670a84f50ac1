/*
 * Declares phone number operations, most of which take the number together with a country code;
 * IsMobilePhone returns a nullable bool, so callers have to handle null besides true and false.
 */
namespace Discovery.BusinessLogic.Services.PhoneService;

/// <summary>
/// Phone number checks and formatting, by country code.
/// </summary>
public interface IPhoneService
{
    bool IsValid(string phoneNumber, string countryCode);

    bool? IsMobilePhone(string phoneNumber, string countryCode);

    HashSet<CountryPhoneDto> GetCountriesForPhone();

    string GetCountryCode(string phoneNumber);

    string GetFormattedPhoneNumber(string phoneNumber, string countryCode, PhoneNumbers.PhoneNumberFormat phoneNumberFormat);

    bool IsSame(string phoneNumber, string comparedPhoneNumber);
}
