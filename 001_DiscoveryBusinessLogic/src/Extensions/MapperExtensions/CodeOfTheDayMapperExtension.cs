/*
 * Converts the technical-support code-of-the-day DTOs, licences and actions, into business models,
 * either singly or as sequences. Each single conversion copies the fields one to one and turns
 * null into null. The sequence versions call it for every element.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.TechnicalSupport;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the code-of-the-day licences and reasons.
/// </summary>
public static class CodeOfTheDayMapperExtension
{
    /// <summary>
    /// Copies the nine licence fields as they are, with no value checked or converted.
    /// </summary>
    public static CodeOfTheDayLicenseModel? ToModel(this CodeOfTheDayLicenseDto? dto)
    {
        return dto is null
            ? null
            : new CodeOfTheDayLicenseModel
            {
                LicenseNumber = dto.LicenseNumber,
                ApplicationName = dto.ApplicationName,
                CompanyName = dto.CompanyName,
                PcfCode = dto.PcfCode,
                PcfRvd = dto.PcfRvd,
                ArtCode = dto.ArtCode,
                ArtProduct = dto.ArtProduct,
                FunctionalLevelCode = dto.FunctionalLevelCode,
                MajorVersion = dto.MajorVersion
            };
    }

    /// <summary>
    /// Copies code, label, function and software unchanged; a null action gives null.
    /// </summary>
    public static CodeOfTheDayActionModel? ToModel(this CodeOfTheDayActionDto? dto)
    {
        return dto is null
            ? null
            : new CodeOfTheDayActionModel
            {
                Code = dto.Code,
                Label = dto.Label,
                Function = dto.Function,
                Software = dto.Software
            };
    }

    /// <summary>
    /// Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<CodeOfTheDayLicenseModel> ToModels(this IEnumerable<CodeOfTheDayLicenseDto?>? dtos)
    {
        // Null elements are not filtered out; each becomes a null entry in the result.
        return dtos?.Select(s => s.ToModel()) ?? Enumerable.Empty<CodeOfTheDayLicenseModel>();
    }

    /// <summary>
    /// Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<CodeOfTheDayActionModel> ToModels(this IEnumerable<CodeOfTheDayActionDto?>? dtos)
    {
        // Here too, a null action in the input stays a null entry.
        return dtos?.Select(s => s.ToModel()) ?? Enumerable.Empty<CodeOfTheDayActionModel>();
    }
}
