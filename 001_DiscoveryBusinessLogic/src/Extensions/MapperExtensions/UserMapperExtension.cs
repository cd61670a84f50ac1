/*
 * Converts user and contact data among UserDto, the Discovery contact DTO, the SI
 * ContactActivationDto and the shared UserModel, and builds initial collaborator objects from a
 * UserModel. Each single-item method returns null for a null input. The collection methods wrap
 * those methods in a deferred Select and return an empty sequence for a null source. Where a
 * pcfCode argument exists, it is used only when the source's own PcfCode is null. Passing through
 * UserModel keeps only the fields both sides share, so Id, roles and status are lost whenever a
 * contact DTO is involved.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Contacts;
using Discovery.Dto.Saas;
using Privivan.Authentification.Dtos.Users;
using Privivan.WebApi.Si.Dto.Contacts;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class UserMapperExtension
{
    /// <summary>
    /// Convertir <see cref="UserDto"/> en model <see cref="UserModel"/>
    /// </summary>
    /// <param name="dto">Dto a convertir</param>
    /// <returns>Model <see cref="UserModel"/></returns>
    public static UserModel? ConvertToUserModel(this UserDto? dto, string pcfCode)
    {
        // dto.PcfCode wins over the argument, and a missing ContactId becomes 0. Status comes from
        // PasswordSet: true gives Valid and false gives NotChosen. Roles are copied into a new
        // list.
        return dto is null
            ? null
            : new UserModel
            {
                Id = dto.Id,
                PcfCode = dto.PcfCode ?? pcfCode,
                ContactId = dto.ContactId ?? 0,
                Civility = dto.Civility,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                Email = dto.Email,
                AllProfiles = dto.Roles.ToList(),
                Status = dto.PasswordSet ? UserStatus.Valid : UserStatus.NotChosen,
                ProfessionalPhoneNumber = dto.ProfessionalPhoneNumber,
                CellPhoneNumber = dto.CellPhoneNumber
            };
    }

    /// <summary>
    /// Convertir <see cref="UserModel"/> en model <see cref="UserDto"/>
    /// </summary>
    /// <param name="model">Dto a convertir</param>
    /// <param name="pcfCode"></param>
    /// <returns>Model <see cref="UserDto"/></returns>
    public static UserDto? ConvertToUserDto(this UserModel? model, string pcfCode)
    {
        // Reverse of the mapping above. PasswordSet is true only for UserStatus.Valid, so any
        // other status, not just NotChosen, is sent as false. A null model PcfCode falls back to
        // the argument.
        return model is null
            ? null
            : new UserDto
            {
                Id = model.Id,
                PcfCode = model.PcfCode ?? pcfCode,
                ContactId = model.ContactId,
                Civility = model.Civility,
                FirstName = model.FirstName,
                LastName = model.LastName,
                Email = model.Email,
                Roles = model.AllProfiles.ToArray(),
                PasswordSet = model.Status == UserStatus.Valid,
                ProfessionalPhoneNumber = model.ProfessionalPhoneNumber,
                CellPhoneNumber = model.CellPhoneNumber
            };
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{UserDto}"/> en <see cref="IEnumerable{UserModel}"/>
    /// si dtos est null, <see cref="Enumerable.Empty{UserModel}"/>
    /// </summary>
    /// <param name="dtos"></param>
    /// <returns><see cref="IEnumerable{UserModel}"/></returns>
    public static IEnumerable<UserModel> ConvertToUserModels(this IEnumerable<UserDto>? dtos, string pcfCode)
    {
        // The same pcfCode is the fallback for every element.
        return dtos?.Select(s => s.ConvertToUserModel(pcfCode)) ?? Enumerable.Empty<UserModel>();
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{UserModel}"/> en <see cref="IEnumerable{UserDto}"/>
    /// si models est null, <see cref="Enumerable.Empty{UserDto}"/>
    /// </summary>
    /// <param name="models"></param>
    /// <param name="pcfCode"></param>
    /// <returns><see cref="IEnumerable{UserDto}"/></returns>
    public static IEnumerable<UserDto> ConvertToUserDtos(this IEnumerable<UserModel>? models, string pcfCode)
    {
        // PasswordSet on each DTO follows the Status rule of ConvertToUserDto.
        return models?.Select(s => s.ConvertToUserDto(pcfCode)) ?? Enumerable.Empty<UserDto>();
    }

    /// <summary>
    /// Convertir <see cref="DiscoveryContactDto"/> en model <see cref="UserModel"/>
    /// </summary>
    /// <param name="dto">Dto a convertir</param>
    /// <returns>Model <see cref="UserModel"/></returns>
    public static UserModel? ConvertToUserModel(this DiscoveryContactDto? dto)
    {
        // Id, roles and status are not set from a contact DTO; only the contact fields are copied.
        return dto is null
            ? null
            : new UserModel
            {
                PcfCode = dto.PcfCode,
                ContactId = dto.ContactId,
                Civility = dto.Civilite,
                FirstName = dto.Prenom,
                LastName = dto.Nom,
                Email = dto.Email,
                ProfessionalPhoneNumber = dto.TelB,
                CellPhoneNumber = dto.TelM
            };
    }

    /// <summary>
    /// Convertir <see cref="UserModel"/> en model <see cref="DiscoveryContactDto"/>
    /// </summary>
    /// <param name="model">Dto a convertir</param>
    /// <param name="pcfCode">Code du tier</param>
    /// <returns>Model <see cref="DiscoveryContactDto"/></returns>
    public static DiscoveryContactDto? ConvertToContactDto(this UserModel? model, string pcfCode)
    {
        // model.PcfCode is preferred, and pcfCode fills in only when it is null.
        return model is null
            ? null
            : new DiscoveryContactDto
            {
                PcfCode = model.PcfCode ?? pcfCode,
                ContactId = model.ContactId,
                Civilite = model.Civility,
                Prenom = model.FirstName,
                Nom = model.LastName,
                Email = model.Email,
                TelB = model.ProfessionalPhoneNumber,
                TelM = model.CellPhoneNumber
            };
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{DiscoveryContactDto}"/> en <see cref="IEnumerable{UserModel}"/>
    /// si dto est null, <see cref="Enumerable.Empty{UserModel}"/>
    /// </summary>
    /// <param name="dto"></param>
    /// <returns><see cref="IEnumerable{UserModel}"/></returns>
    public static IEnumerable<UserModel> ConvertToUserModels(this IEnumerable<DiscoveryContactDto>? dto)
    {
        // Uses the contact overload without pcfCode, because DiscoveryContactDto carries its own
        // PcfCode.
        return dto?.Select(s => s.ConvertToUserModel()) ?? Enumerable.Empty<UserModel>();
    }

    /// <summary>
    /// Convertir <see cref="IEnumerable{UserModel}"/> en <see cref="IEnumerable{DiscoveryContactDto}"/>
    /// si models est null, <see cref="Enumerable.Empty{DiscoveryContactDto}"/>
    /// </summary>
    /// <param name="models"></param>
    /// <param name="pcfCode">Code du tier</param>
    /// <returns><see cref="IEnumerable{DiscoveryContactDto}"/></returns>
    public static IEnumerable<DiscoveryContactDto> ConvertToContactDtos(this IEnumerable<UserModel>? models, string pcfCode)
    {
        // Applies ConvertToContactDto to each element, so null models in the sequence give null
        // DTOs.
        return models?.Select(s => s.ConvertToContactDto(pcfCode)) ?? Enumerable.Empty<DiscoveryContactDto>();
    }

    #region User to collaborator model

    /// <summary>
    /// The collaborator starts with AssignedFolderCount set to 0 rather than a computed count, and
    /// only the name and email come from the user.
    /// </summary>
    public static SaasCollaboratorModel? Convert(this UserModel? userModel)
    {
        return userModel is null
            ? null
            : new SaasCollaboratorModel
            {
                AssignedFolderCount = 0,
                Email = userModel.Email,
                FirstName = userModel.FirstName,
                LastName = userModel.LastName
            };
    }

    /// <summary>
    /// Every access flag starts false; only the email comes from the user.
    /// </summary>
    public static DiscoveryCollabFolderAccessDto? ConvertCollabFolderAccess(this UserModel? userModel)
    {
        return userModel is null
            ? null
            : new DiscoveryCollabFolderAccessDto
            {
                ContactEmail = userModel.Email,
                HasFolderAccess = false,
                HasLicenceAccess = false,
                HasOnlyFolderAccess = false,
                HasValidAccount = false
            };
    }

    #endregion

    #region Implementation SI

    /// <summary>
    /// ContactId is copied here, but ConvertToContactActivationDto below does not write it back.
    /// </summary>
    public static UserModel? ConvertToUserModel(this ContactActivationDto? dto)
    {
        return dto is null
            ? null
            : new UserModel
            {
                CellPhoneNumber = dto.TelM,
                Email = dto.Email,
                FirstName = dto.Prenom,
                LastName = dto.Nom,
                ProfessionalPhoneNumber = dto.TelB,
                PcfCode = dto.PcfCode,
                ContactId = dto.ContactId
            };
    }

    /// <summary>
    /// No ContactId is set on the result, so a round trip through this DTO drops the contact id.
    /// </summary>
    public static ContactActivationDto? ConvertToContactActivationDto(this UserModel? model)
    {
        return model is null
            ? null
            : new ContactActivationDto
            {
                TelM = model.CellPhoneNumber,
                Email = model.Email,
                Prenom = model.FirstName,
                Nom = model.LastName,
                TelB = model.ProfessionalPhoneNumber,
                PcfCode = model.PcfCode
            };
    }

    /// <summary>
    /// Each element goes through the ContactActivationDto overload, so a null element gives a null
    /// entry.
    /// </summary>
    public static IEnumerable<UserModel> ConvertToUserModels(this IEnumerable<ContactActivationDto>? dto)
    {
        return dto?.Select(s => s.ConvertToUserModel()) ?? Enumerable.Empty<UserModel>();
    }

    public static IEnumerable<ContactActivationDto> ConvertToContactActivationDtos(this IEnumerable<UserModel>? models)
    {
        // Deferred like the others: the DTOs are built when the result is enumerated, and again on
        // each enumeration.
        return models?.Select(s => s.ConvertToContactActivationDto()) ?? Enumerable.Empty<ContactActivationDto>();
    }

    #endregion
}
