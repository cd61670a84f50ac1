/*
 * Converts between UpdateEmailDto and EmailModel, copying only NewEmail in each direction. The
 * single converters return null for null input. The sequence converters apply them lazily and
 * return an empty sequence when the whole sequence is null.
 */
using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class EmailMapperExtension
{
    public static EmailModel? ConvertToEmailModel(this UpdateEmailDto dto)
    {
        return dto == null
            ? null
            : new EmailModel { NewEmail = dto.NewEmail };
    }

    public static UpdateEmailDto? ConvertToEmailDto(this EmailModel model)
    {
        return model == null
            ? null
            : new UpdateEmailDto { NewEmail = model.NewEmail };
    }

    /// <summary>
    /// A null element becomes a null entry in the result, and nothing is converted until the result
    /// is enumerated.
    /// </summary>
    public static IEnumerable<EmailModel> ConvertToEmailModels(this IEnumerable<UpdateEmailDto?>? dtos)
    {
        return dtos?
                   .Select(s => s.ConvertToEmailModel())
               ??
               Enumerable.Empty<EmailModel>();
    }

    public static IEnumerable<UpdateEmailDto> ConvertToEmailDtos(this IEnumerable<EmailModel?>? models)
    {
        return models?
                   .Select(s => s.ConvertToEmailDto())
               ??
               Enumerable.Empty<UpdateEmailDto>();
    }
}
