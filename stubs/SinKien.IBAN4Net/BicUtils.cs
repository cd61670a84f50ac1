// Replaces BicUtils of the public SinKien.IBAN4Net package.
namespace SinKien.IBAN4Net;

/// <summary>
/// ISO 9362 BIC (SWIFT code) check: 4 letters bank code, 2 letters ISO 3166-1 country code of an
/// existing country, 2 letters or digits location code, then optionally 3 letters or digits branch
/// code, so 8 or 11 characters, upper case, no spaces.
/// </summary>
public static class BicUtils
{
    private const int Bic8Length = 8;
    private const int Bic11Length = 11;

    /// <summary>ISO 3166-1 alpha-2 codes, plus XK (Kosovo), which SWIFT also assigns BICs to.</summary>
    private static readonly HashSet<string> CountryCodes = new(StringComparer.Ordinal)
    {
        "AD", "AE", "AF", "AG", "AI", "AL", "AM", "AO", "AQ", "AR", "AS", "AT", "AU", "AW", "AX", "AZ",
        "BA", "BB", "BD", "BE", "BF", "BG", "BH", "BI", "BJ", "BL", "BM", "BN", "BO", "BQ", "BR", "BS",
        "BT", "BV", "BW", "BY", "BZ", "CA", "CC", "CD", "CF", "CG", "CH", "CI", "CK", "CL", "CM", "CN",
        "CO", "CR", "CU", "CV", "CW", "CX", "CY", "CZ", "DE", "DJ", "DK", "DM", "DO", "DZ", "EC", "EE",
        "EG", "EH", "ER", "ES", "ET", "FI", "FJ", "FK", "FM", "FO", "FR", "GA", "GB", "GD", "GE", "GF",
        "GG", "GH", "GI", "GL", "GM", "GN", "GP", "GQ", "GR", "GS", "GT", "GU", "GW", "GY", "HK", "HM",
        "HN", "HR", "HT", "HU", "ID", "IE", "IL", "IM", "IN", "IO", "IQ", "IR", "IS", "IT", "JE", "JM",
        "JO", "JP", "KE", "KG", "KH", "KI", "KM", "KN", "KP", "KR", "KW", "KY", "KZ", "LA", "LB", "LC",
        "LI", "LK", "LR", "LS", "LT", "LU", "LV", "LY", "MA", "MC", "MD", "ME", "MF", "MG", "MH", "MK",
        "ML", "MM", "MN", "MO", "MP", "MQ", "MR", "MS", "MT", "MU", "MV", "MW", "MX", "MY", "MZ", "NA",
        "NC", "NE", "NF", "NG", "NI", "NL", "NO", "NP", "NR", "NU", "NZ", "OM", "PA", "PE", "PF", "PG",
        "PH", "PK", "PL", "PM", "PN", "PR", "PS", "PT", "PW", "PY", "QA", "RE", "RO", "RS", "RU", "RW",
        "SA", "SB", "SC", "SD", "SE", "SG", "SH", "SI", "SJ", "SK", "SL", "SM", "SN", "SO", "SR", "SS",
        "ST", "SV", "SX", "SY", "SZ", "TC", "TD", "TF", "TG", "TH", "TJ", "TK", "TL", "TM", "TN", "TO",
        "TR", "TT", "TV", "TW", "TZ", "UA", "UG", "UM", "US", "UY", "UZ", "VA", "VC", "VE", "VG", "VI",
        "VN", "VU", "WF", "WS", "YE", "YT", "ZA", "ZM", "ZW",
        "XK"
    };

    /// <summary>
    /// True when <paramref name="bicCode"/> is a well-formed BIC of an existing country; otherwise
    /// false, with the first rule broken in <paramref name="violation"/>. Never throws.
    /// </summary>
    public static bool IsValid(string? bicCode, out BicFormatViolation violation)
    {
        violation = Check(bicCode);
        return violation == BicFormatViolation.NoViolation;
    }

    private static BicFormatViolation Check(string? bic)
    {
        if (string.IsNullOrEmpty(bic))
            return BicFormatViolation.Empty;
        if (bic.Length != Bic8Length && bic.Length != Bic11Length)
            return BicFormatViolation.InvalidLength;
        if (!bic.All(c => char.IsAsciiLetterUpper(c) || char.IsAsciiDigit(c)))
            return BicFormatViolation.NotUpperCaseLettersOrDigits;

        // BBBB CC LL [bbb]
        if (!bic[..4].All(char.IsAsciiLetterUpper))
            return BicFormatViolation.BankCodeNotLetters;
        var country = bic.Substring(4, 2);
        if (!country.All(char.IsAsciiLetterUpper))
            return BicFormatViolation.CountryCodeNotLetters;
        if (!CountryCodes.Contains(country))
            return BicFormatViolation.CountryCodeUnknown;
        // Location and branch are already known to be upper-case letters or digits.
        return BicFormatViolation.NoViolation;
    }
}
