// Replaces BicFormatViolation of the public SinKien.IBAN4Net package.
namespace SinKien.IBAN4Net;

/// <summary>First rule of ISO 9362 that a BIC breaks, as reported by <see cref="BicUtils.IsValid"/>.</summary>
public enum BicFormatViolation
{
    NoViolation,
    Empty,
    InvalidLength,
    NotUpperCaseLettersOrDigits,
    BankCodeNotLetters,
    CountryCodeNotLetters,
    CountryCodeUnknown
}
