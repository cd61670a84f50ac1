using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Extension class that offers functions
/// Converting Dto to Models 
/// and visas versa
/// </summary>
public static class MobilePhoneMapperExtension
{
    /// <summary>
    /// Extension that gives the ability to 
    /// convert mobile phone dto to MobilePhone model.
    /// </summary>
    /// <param name="dto">Mobile phone dto that should be converted to model.</param>
    public static MobilePhoneModel? ConvertToMobilePhoneModel(this UpdateMobilePhoneDto dto)
    {
        // The DTO field MobilePhone maps to the model field NewMobilePhone. A null input gives
        // null.
        return dto == null
            ? null
            : new MobilePhoneModel { NewMobilePhone = dto.MobilePhone };
    }

    /// <summary>
    /// Extension that gives the ability to 
    /// convert mobile phone model to MobilePhone dto.
    /// </summary>
    /// <param name="model">Mobile phone model that should be converted to dto.</param>
    public static UpdateMobilePhoneDto? ConvertToMobilePhoneDto(this MobilePhoneModel model)
    {
        // NewMobilePhone goes back into the DTO's MobilePhone field.
        return model == null
            ? null
            : new UpdateMobilePhoneDto { MobilePhone = model.NewMobilePhone };
    }

    /// <summary>
    /// Extension that gives the ability to 
    /// convert mobile phone dtos to mobile phone models.
    /// </summary>
    /// <param name="dtos">Mobile phone dto that should be converted to models.</param>
    public static IEnumerable<MobilePhoneModel> ConvertToMobilePhoneModels(
        this IEnumerable<UpdateMobilePhoneDto?>? dtos)
    {
        // A null sequence gives an empty sequence. A null element gives a null model. The
        // conversion runs each time the result is enumerated.
        return dtos?
                   .Select(s => s.ConvertToMobilePhoneModel())
               ??
               Enumerable.Empty<MobilePhoneModel>();
    }

    /// <summary>
    /// Extension that gives the ability to 
    /// convert mobile phone models to mobile phone dtos.
    /// </summary>
    /// <param name="models">Mobile phone model that should be converted to dtos.</param>
    public static IEnumerable<UpdateMobilePhoneDto> ConvertToEmailDtos(this IEnumerable<MobilePhoneModel?>? models)
    {
        return models?
                   .Select(s => s.ConvertToMobilePhoneDto())
               ??
               Enumerable.Empty<UpdateMobilePhoneDto>();
    }
}
