using System.Net;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Address;
using Privivan.Common.Paginate.Extensions;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Addresses of a tier and address suggestions, through the web API under api/v1/address. French
/// addresses are checked against the suggestions; other countries are not checked.
/// </summary>
public class AddressService : DiscoveryServiceBase, IAddressService
{
    private const string BaseUrl = "api/v1/address";

    /// <summary>
    /// France and the overseas departments and territories that use French postal codes.
    /// </summary>
    private static readonly HashSet<string> FrenchCountryCodes = new(StringComparer.OrdinalIgnoreCase)
    {
        "FR", "GP", "MQ", "GF", "RE", "YT", "PM", "BL", "MF"
    };

    private readonly IHttpService _httpService;

    public AddressService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// The code an address type is stored under (AddressModel.AdrType): its number, e.g. "4" for
    /// Company.
    /// </summary>
    public static string AddressTypeToString(AddressTypes addressType) => ((int)addressType).ToString();

    public async Task<bool> UpdateAddress(string pcfCode, AddressModel addressModel)
    {
        if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
                if (addressModel is null)
                    throw new ArgumentNullException(nameof(addressModel));
            }, nameof(UpdateAddress)))
        {
            return false;
        }

        addressModel.PcfCode ??= pcfCode;

        var response = await RunAsync(() => _httpService.PutJsonAsync($"{BaseUrl}/{pcfCode}", addressModel));
        return response.IsSuccess;
    }

    /// <summary>
    /// Null when the tier has no address of that type (204 or 404, without an error message).
    /// </summary>
    public async Task<AddressModel> GetAddressByType(string pcfCode, string addressType)
    {
        if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
                if (string.IsNullOrWhiteSpace(addressType))
                    throw new ArgumentNullException(nameof(addressType));
            }, nameof(GetAddressByType)))
        {
            return null!;
        }

        var response = await RunAsync(() => _httpService.GetAsync<AddressModel>($"{BaseUrl}/{pcfCode}/{WebUtility.UrlEncode(addressType)}"),
            new DiscoveryServiceBaseOptions(new StatusCodeHandler { StatusCode = 404, RaiseErrorMessage = false }));

        return response.StatusCode == HttpStatusCode.OK ? response.Content : null!;
    }

    public async Task<IEnumerable<AddressModel>> GetAddresses(string pcfCode)
    {
        if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(GetAddresses)))
        {
            return Enumerable.Empty<AddressModel>();
        }

        var response = await RunAsync(() => _httpService.GetAsync<IEnumerable<AddressModel>>($"{BaseUrl}/{pcfCode}"));

        return response.StatusCode == HttpStatusCode.OK && response.Content is not null
            ? response.Content
            : Enumerable.Empty<AddressModel>();
    }

    public Task<FeatureCollection> Search(string searchType, string wordToSearch, int resultCount, CancellationToken cancellationToken)
        => Search(searchType, wordToSearch, resultCount, null!, cancellationToken);

    /// <summary>
    /// Suggestions of the given type ("municipality", "street", "housenumber"…) matching the word,
    /// restricted to the postcode and city of originFeature when it has them. Null when the search
    /// failed; a cancelled search throws OperationCanceledException.
    /// </summary>
    public async Task<FeatureCollection> Search(string searchType, string wordToSearch, int resultCount, Feature originFeature, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(wordToSearch))
        {
            return new FeatureCollection();
        }

        var url = $"{BaseUrl}/search"
            .AppendQueryToUrl("q", wordToSearch.Trim())
            .AppendQueryToUrl("type", searchType)
            .AppendQueryToUrl("limit", resultCount.ToString())
            .AppendQueryToUrl("postcode", originFeature?.Properties?.Postcode)
            .AppendQueryToUrl("city", originFeature?.Properties?.City);

        var response = await RunAsync(() => _httpService.GetAsync<FeatureCollection>(url, null, cancellationToken),
            new DiscoveryServiceBaseOptions(new ExceptionHandler
            {
                ExceptionType = typeof(OperationCanceledException),
                RaiseErrorMessage = false,
                Rethrow = true
            }));

        return response.StatusCode == HttpStatusCode.OK ? response.Content ?? new FeatureCollection() : null!;
    }

    /// <summary>
    /// For a French address: the postal code must have five digits, the city must have that
    /// postal code, and the street must be found in that city. A check whose search fails is not
    /// counted as an error.
    /// </summary>
    public async Task<AddressValidationErrors> IsValidAddress(string street, string zipCode, string city, string countryCode, CancellationToken cancellationToken)
    {
        var errors = AddressValidationErrors.None;

        if (!IsFrenchCountry(countryCode))
        {
            return errors;
        }

        if (string.IsNullOrWhiteSpace(zipCode) || zipCode.Trim().Length != 5 || !zipCode.Trim().All(char.IsDigit))
        {
            return AddressValidationErrors.WrongZipCodeFormat;
        }

        zipCode = zipCode.Trim();
        var origin = new Feature { Properties = new FeatureProperties { Postcode = zipCode, City = city } };

        if (!string.IsNullOrWhiteSpace(city))
        {
            var municipalities = await Search("municipality", city, 10, new Feature { Properties = new FeatureProperties { Postcode = zipCode } }, cancellationToken);

            if (municipalities is not null
                && !municipalities.Features.Any(f => f.Properties?.Postcode == zipCode && SamePlace(f.Properties.City ?? f.Properties.Name, city)))
            {
                errors |= AddressValidationErrors.ZipCodeAndCityMismatch;
            }
        }

        if (!string.IsNullOrWhiteSpace(street) && !errors.HasFlag(AddressValidationErrors.ZipCodeAndCityMismatch))
        {
            var searchType = char.IsDigit(street.TrimStart().FirstOrDefault()) ? "housenumber" : "street";
            var streets = await Search(searchType, street, 10, origin, cancellationToken);

            if (streets is not null && !streets.Features.Any(f => f.Properties?.Postcode == zipCode))
            {
                errors |= AddressValidationErrors.NotStreetInProvidedCity;
            }
        }

        return errors;
    }

    public bool IsFrenchCountry(string payCode) => !string.IsNullOrWhiteSpace(payCode) && FrenchCountryCodes.Contains(payCode.Trim());

    /// <summary>
    /// "Saint-Étienne" and "saint etienne" name the same place.
    /// </summary>
    private static bool SamePlace(string? a, string? b)
    {
        static string Normalize(string? value) => StringHelper.RemoveDiacritics(value ?? string.Empty)
            .Replace('-', ' ').Replace('\'', ' ').Trim().ToUpperInvariant();

        return Normalize(a) == Normalize(b);
    }
}
