/*
 * Declares three asynchronous licence lookups keyed by a PCF code. Two return
 * DiscoveryWwwLicenceDto and take an optional paId; the third returns DiscoveryPrivivanLicencesDto
 * with an optional licUse filter.
 */
using Discovery.Dto.Licences;
using Discovery.Dto.Www;

namespace Discovery.BusinessLogic.Services.Saas;

/// <summary>
/// Licences of an account or of a reseller's client.
/// </summary>
public interface ISaasLicenceService
{
    /// <summary>
    /// Unlike the reseller-client lookup below, this one also requires a managementType.
    /// </summary>
    Task<IEnumerable<DiscoveryWwwLicenceDto>> GetLicencesByPcfCode(string pcfCode, string managementType, string? paId = null);

    Task<IEnumerable<DiscoveryWwwLicenceDto>> GetRvdClientLicencesByPcfCode(string clientPcfCode, string? paId = null);

    Task<IEnumerable<DiscoveryPrivivanLicencesDto>> GetLicensesByPcfcodeWithOptionalLicUseFilter(string pcfCode, string? licUse = null);
}
