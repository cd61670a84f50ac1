using SinKien.IBAN4Net;
using Xunit;

namespace Discovery.Tests;

/// <summary>The BIC rule (ISO 9362) that LocalizedBicAttribute applies through BicUtils.</summary>
public class BicTests
{
    [Fact]
    public void Bic_needs_8_or_11_upper_case_characters_and_an_existing_country()
    {
        // 4 letters bank, 2 letters country, 2 location, optional 3 branch.
        Assert.True(BicUtils.IsValid("DEUTDEFF", out var violation));
        Assert.Equal(BicFormatViolation.NoViolation, violation);
        Assert.True(BicUtils.IsValid("BNPAFRPPXXX", out _));
        Assert.True(BicUtils.IsValid("CCBPFRPPMTG", out _));

        Assert.False(BicUtils.IsValid("DEUTDEF", out violation));
        Assert.Equal(BicFormatViolation.InvalidLength, violation);
        Assert.False(BicUtils.IsValid("BNPAFRPPXXXX", out violation));
        Assert.Equal(BicFormatViolation.InvalidLength, violation);
        Assert.False(BicUtils.IsValid("BNPAFRPPXX", out _));

        // ZZ is no ISO 3166-1 country, digits are no country code at all.
        Assert.False(BicUtils.IsValid("DEUTZZFF", out violation));
        Assert.Equal(BicFormatViolation.CountryCodeUnknown, violation);
        Assert.False(BicUtils.IsValid("DEUT12FF", out violation));
        Assert.Equal(BicFormatViolation.CountryCodeNotLetters, violation);

        Assert.False(BicUtils.IsValid("DEU1DEFF", out violation));
        Assert.Equal(BicFormatViolation.BankCodeNotLetters, violation);
        Assert.False(BicUtils.IsValid("deutdeff", out violation));
        Assert.Equal(BicFormatViolation.NotUpperCaseLettersOrDigits, violation);
        Assert.False(BicUtils.IsValid("DEUT DEFF", out _));
        Assert.False(BicUtils.IsValid("", out violation));
        Assert.Equal(BicFormatViolation.Empty, violation);
        Assert.False(BicUtils.IsValid(null, out _));
    }
}
