/*
 * Passes validation, mobile detection, country lookup and formatting straight through to
 * PhoneValidator, and compares two numbers by formatting both the same way first.
 */
namespace Discovery.BusinessLogic.Services.PhoneService;

public class PhoneService : IPhoneService
{
    /// <summary>
    /// Country passed when IsSame formats both numbers; the other methods take the caller's country
    /// code instead.
    /// </summary>
    private const string _defaultCountryCode = "FR";

    public bool IsValid(string phoneNumber, string countryCode)
        => PhoneValidator.IsValid(phoneNumber, countryCode);

    public bool? IsMobilePhone(string phoneNumber, string countryCode)
        => PhoneValidator.IsMobilePhone(phoneNumber, countryCode);

    public HashSet<CountryPhoneDto> GetCountriesForPhone()
        => PhoneValidator.GetCountriesForPhone();

    public string GetCountryCode(string phoneNumber)
        => PhoneValidator.GetCountryCode(phoneNumber);

    public string GetFormattedPhoneNumber(string phoneNumber, string countryCode, PhoneNumbers.PhoneNumberFormat phoneNumberFormat)
        => PhoneValidator.GetFormattedPhoneNumber(phoneNumber, countryCode, phoneNumberFormat);

    public bool IsSame(string phoneNumber, string comparedPhoneNumber)
    {
        // Null becomes an empty string, and both sides get the same country and NATIONAL format,
        // so differently written numbers can compare equal as strings.
        phoneNumber = GetFormattedPhoneNumber(phoneNumber ?? string.Empty, _defaultCountryCode, PhoneNumbers.PhoneNumberFormat.NATIONAL);
        comparedPhoneNumber = GetFormattedPhoneNumber(comparedPhoneNumber ?? string.Empty, _defaultCountryCode, PhoneNumbers.PhoneNumberFormat.NATIONAL);
        return phoneNumber == comparedPhoneNumber;
    }
}
