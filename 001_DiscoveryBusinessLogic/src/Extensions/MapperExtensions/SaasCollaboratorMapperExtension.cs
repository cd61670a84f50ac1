using Discovery.BusinessLogic.Models;
using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Builds SaaS collaborator models from the rows of a paginated collaborator list.
/// </summary>
public static class SaasCollaboratorMapperExtension
{
    /// <summary>
    /// The tier's SaaS users. Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<SaasCollaboratorModel> Convert(this IEnumerable<DiscoveryFilteredSaasCollaboratorDto?>? dtos)
    {
        return dtos?.Select(ToCollaborator) ?? Enumerable.Empty<SaasCollaboratorModel>();
    }

    /// <summary>
    /// The SaaS contacts attached to a folder. Deferred projection; a null input gives an empty
    /// sequence.
    /// </summary>
    public static IEnumerable<SaasCollaboratorModel> ConvertFromSaas(this IEnumerable<DiscoveryFilteredSaasCollaboratorDto?>? dtos)
    {
        return dtos?.Select(ToCollaborator) ?? Enumerable.Empty<SaasCollaboratorModel>();
    }

    private static SaasCollaboratorModel? ToCollaborator(DiscoveryFilteredSaasCollaboratorDto? dto)
    {
        return dto is null
            ? null
            : new SaasCollaboratorModel
            {
                LastName = dto.LastName,
                FirstName = dto.FirstName,
                Email = dto.Email,
                PcfCode = dto.PcfCode,
                HasValidatedAccount = dto.HasValidatedAccount,
                AssignedFolderCount = dto.AssignedFolderCount,
                IsInAssociationProcess = dto.IsInAssociationProcess,
                IsInDissociationProcess = dto.IsInDissociationProcess
            };
    }
}
