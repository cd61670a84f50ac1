/*
 * Converts licence-search DTOs into models for the activation wizard. Each single-item ToModel
 * turns null into null and otherwise copies the fields one for one. The ToModels overloads project
 * whole sequences lazily, and a null sequence gives an empty one. The licence mapping relies on
 * the seat mapping for its nested list.
 */
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.Dto.Licences;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the licences offered by the activation wizard's licence search.
/// </summary>
public static class CompletionLicenceMapperExtension
{
    /// <summary>
    /// The computer seats are converted too, into a list of their own.
    /// </summary>
    public static CompletionLicenceModel? ToModel(this DiscoveryLicenceCompletionDto? dto)
    {
        // ActiveLicences goes through the sequence overload and then ToList, so the seats are
        // converted when the licence is mapped, and a null seat list becomes an empty list.
        return dto is null
            ? null
            : new CompletionLicenceModel
            {
                LicenceNumber = dto.LicenceNumber,
                ApplicationName = dto.ApplicationName,
                CompanyName = dto.CompanyName,
                ArtCode = dto.ArtCode,
                Code = dto.Code,
                SerialNumber = dto.SerialNumber,
                LicExpires = dto.LicExpires,
                LicNbPoste = dto.LicNbPoste,
                ActiveLicences = dto.ActiveLicences.ToModels().ToList(),
                IsSaas = dto.IsSaas,
                PhoenixKey = dto.PhoenixKey,
                ComputerKey = dto.ComputerKey,
                LicenceLock = dto.LicenceLock
            };
    }

    public static ActiveLicenceModel? ToModel(this DiscoveryActiveLicenceDto? dto)
    {
        return dto is null ? null : new ActiveLicenceModel { IsActive = dto.IsActive };
    }

    public static IEnumerable<CompletionLicenceModel> ToModels(this IEnumerable<DiscoveryLicenceCompletionDto?>? dtos)
    {
        // The projection is deferred, so each item is converted only when the sequence is
        // enumerated. A null item gives a null entry.
        return dtos?.Select(s => s.ToModel()) ?? Enumerable.Empty<CompletionLicenceModel>();
    }

    public static IEnumerable<ActiveLicenceModel> ToModels(this IEnumerable<DiscoveryActiveLicenceDto?>? dtos)
    {
        return dtos?.Select(s => s.ToModel()) ?? Enumerable.Empty<ActiveLicenceModel>();
    }
}
