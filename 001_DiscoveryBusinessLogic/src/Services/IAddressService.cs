/*
 * Address contract keyed by a code string. It reads and updates stored addresses, searches
 * features with a result limit and cancellation, validates a street, zip code and city, and tests
 * a country code.
 */
using System.Collections.Generic;
using System.Threading;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Address;

namespace Discovery.BusinessLogic.Services;

public interface IAddressService
{
    Task<bool> UpdateAddress(string pcfCode, AddressModel addressModel);

    Task<AddressModel> GetAddressByType(string pcfCode, string addressType);

    Task<IEnumerable<AddressModel>> GetAddresses(string pcfCode);

    Task<FeatureCollection> Search(string searchType, string wordToSearch, int resultCount, CancellationToken cancellationToken);

    Task<FeatureCollection> Search(string searchType, string wordToSearch, int resultCount, Feature originFeature, CancellationToken cancellationToken);

    Task<AddressValidationErrors> IsValidAddress(string street, string zipCode, string city, string countryCode, CancellationToken cancellationToken);

    bool IsFrenchCountry(string payCode);
}

/// <summary>
/// Bit flags that combine, so 5 means a zip and city mismatch plus a wrong zip format. The two
/// aliases reuse the first two bits.
/// </summary>
[Flags]
public enum AddressValidationErrors
{
    None = 0,
    ZipCodeAndCityMismatch = 1,
    NotStreetInProvidedCity = 2,
    WrongZipCodeFormat = 4,

    // The address form reads the same flags under these names.
    InvalidLocality = ZipCodeAndCityMismatch,
    InvalidAddress = NotStreetInProvidedCity
}
