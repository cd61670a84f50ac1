/*
 * Converts licence service rows between DiscoveryLicenceServiceDto and LicenceServiceModel in both
 * directions, one at a time or as sequences. Null input gives null, and a null sequence gives an
 * empty one. LicenceMapperExtension relies on the sequence forms for a licence's Services.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Licences;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class LicenceServiceMapperExtension
{
    /// <summary>
    /// The abbreviated DTO names map to readable ones: LicNumero to LicenceNumber, ServId to
    /// ServiceId, ServNum to ServiceNumber, ServDeb to StartDate and ServFin to EndDate.
    /// </summary>
    public static LicenceServiceModel? ConvertToLicenceServiceModel(this DiscoveryLicenceServiceDto? dto)
    {
        return dto == null
            ? null
            : new LicenceServiceModel
            {
                LicenceNumber = dto.LicNumero,
                ServiceId = dto.ServId,
                ServiceNumber = dto.ServNum,
                StartDate = dto.ServDeb,
                EndDate = dto.ServFin
            };
    }

    /// <summary>
    /// This is the exact inverse of the mapping above, so a round trip keeps all five fields.
    /// </summary>
    public static DiscoveryLicenceServiceDto? ConvertToLicenceServiceDto(this LicenceServiceModel? model)
    {
        return model == null
            ? null
            : new DiscoveryLicenceServiceDto
            {
                LicNumero = model.LicenceNumber,
                ServId = model.ServiceId,
                ServNum = model.ServiceNumber,
                ServDeb = model.StartDate,
                ServFin = model.EndDate
            };
    }
    public static IEnumerable<LicenceServiceModel> ConvertToLicenceServiceModels(this IEnumerable<DiscoveryLicenceServiceDto?>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertToLicenceServiceModel())
               ??
               Enumerable.Empty<LicenceServiceModel>();
    }

    public static IEnumerable<DiscoveryLicenceServiceDto> ConvertToLicenceServiceDtos(this IEnumerable<LicenceServiceModel?>? models)
    {
        return models?
                   .Select(s => s.ConvertToLicenceServiceDto())
               ??
               Enumerable.Empty<DiscoveryLicenceServiceDto>();
    }
}
