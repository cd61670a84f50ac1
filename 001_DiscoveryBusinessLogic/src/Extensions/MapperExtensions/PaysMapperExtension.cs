using Discovery.BusinessLogic.Models;
using Discovery.Dto.Pays;

// CountryService imports Discovery.BusinessLogic.Extensions (not ….MapperExtensions), so this
// mapper lives in that namespace.
namespace Discovery.BusinessLogic.Extensions;

/// <summary>
/// Maps the countries.
/// </summary>
public static class PaysMapperExtension
{
    public static PaysModel? ConvertToPaysModel(this DiscoveryPaysDto? dto)
    {
        return dto is null
            ? null
            : new PaysModel
            {
                PayCode = dto.PayCode,
                PayNom = dto.PayNom
            };
    }
}
