/*
 * Converts the activation wizard's contact model to the contact DTO and back, copying the same
 * twenty fields one by one in each direction. Each direction turns a null input into null and
 * otherwise builds a new object. A field added to either type must be added to both methods, or it
 * is silently dropped on one side. The only change of value happens on the way in, where a missing
 * first name becomes an empty string.
 */
using Discovery.BusinessLogic.Models.Activation;
using Privivan.WebApi.Si.Dto.Contacts;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the activation wizard's contact to and from the contact that the API reads by e-mail and
/// creates.
/// </summary>
public static class ActivationWizardContactMapperExtension
{
    /// <summary>
    /// Copies every field unchanged, including a null or empty first name, so the DTO can carry a
    /// null first name.
    /// </summary>
    public static ContactActivationDto? ConvertToContactActivationDto(this ActivationWizardContactModel? model)
    {
        return model is null
            ? null
            : new ContactActivationDto
            {
                ContactId = model.ContactId,
                PcfCode = model.PcfCode,
                Civilite = model.Civilite,
                Prenom = model.Prenom,
                Nom = model.Nom,
                Email = model.Email,
                TelB = model.TelB,
                TelM = model.TelM,
                CctType = model.CctType,
                RaisonSociale = model.RaisonSociale,
                Rue = model.Rue,
                Complement = model.Complement,
                Batiment = model.Batiment,
                CodePostal = model.CodePostal,
                Ville = model.Ville,
                CodePays = model.CodePays,
                Pays = model.Pays,
                NomCabinet = model.NomCabinet,
                TelephoneCabinet = model.TelephoneCabinet,
                CodePostalCabinet = model.CodePostalCabinet
            };
    }

    /// <summary>
    /// A null contact gives null, which the wizard reads as "no contact".
    /// </summary>
    public static ActivationWizardContactModel? ConvertToActivationWizardContactModel(this ContactActivationDto? dto)
    {
        // After this, the model's first name is never null: a DTO without one yields an empty
        // string. A model with a null first name that is sent and read back therefore returns with
        // an empty one.
        return dto is null
            ? null
            : new ActivationWizardContactModel
            {
                ContactId = dto.ContactId,
                PcfCode = dto.PcfCode,
                Civilite = dto.Civilite,
                Prenom = dto.Prenom ?? string.Empty,
                Nom = dto.Nom,
                Email = dto.Email,
                TelB = dto.TelB,
                TelM = dto.TelM,
                CctType = dto.CctType,
                RaisonSociale = dto.RaisonSociale,
                Rue = dto.Rue,
                Complement = dto.Complement,
                Batiment = dto.Batiment,
                CodePostal = dto.CodePostal,
                Ville = dto.Ville,
                CodePays = dto.CodePays,
                Pays = dto.Pays,
                NomCabinet = dto.NomCabinet,
                TelephoneCabinet = dto.TelephoneCabinet,
                CodePostalCabinet = dto.CodePostalCabinet
            };
    }
}
