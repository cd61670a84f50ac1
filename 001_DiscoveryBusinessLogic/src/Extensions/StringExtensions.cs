using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services.PhoneService;
using PhoneNumbers;

namespace Discovery.BusinessLogic.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Same as StringHelper.Capitalize: first letter upper case, the rest unchanged.
    /// </summary>
    public static string Capitalize(this string value) => StringHelper.Capitalize(value);

    /// <summary>
    /// A phone number laid out for display, e.g. "0612345678" with INTERNATIONAL gives
    /// "+33 6 12 34 56 78". A number without a country prefix is read as French; blank or invalid
    /// input is returned unchanged.
    /// </summary>
    public static string BeautifyPhone(this string phone, PhoneNumberFormat format, IPhoneService phoneService)
    {
        var countryCode = phoneService.GetCountryCode(phone);
        if (string.IsNullOrWhiteSpace(phone) || !phoneService.IsValid(phone, countryCode))
            return phone;
        var phoneUtil = PhoneNumberUtil.GetInstance();
        return phoneUtil.Format(phoneUtil.Parse(phone, string.IsNullOrEmpty(countryCode) ? "FR" : countryCode), format);
    }
}
