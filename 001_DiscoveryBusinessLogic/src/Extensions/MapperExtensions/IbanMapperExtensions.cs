/*
 * Maps bank details between IbanDto and IbanModel, and builds the IbanUpdateDto that also records
 * who made the change.
 */
using Discovery.BusinessLogic.Models.IBAN;
using Discovery.Dto.IBAN;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class IbanMapperExtensions
{
    /// <summary>
    /// The DTO's DateCreation is kept as RibDateCreation; neither outgoing mapping sends it back.
    /// </summary>
    public static IbanModel? ToModel(this IbanDto? dto)
    {
        return dto == null
            ? null
            : new IbanModel
            {
                Iban = dto.Iban,
                Bic = dto.Bic,
                RibDateCreation = dto.DateCreation
            };
    }

    /// <summary>
    /// Spaces are removed from Iban and Bic, so a typed value such as "AB12 3456" goes out as
    /// "AB123456".
    /// </summary>
    public static IbanDto? ToDto(this IbanModel? model)
    {
        return model == null
            ? null
            : new IbanDto
            {
                Iban = model.Iban.Replace(" ", ""),
                Bic = model.Bic.Replace(" ", "")
            };
    }

    /// <summary>
    /// Uses the same space-stripped Iban and Bic, plus the caller's pcfCode, userEmail and
    /// userName, which are copied as given.
    /// </summary>
    public static IbanUpdateDto? ToUpdateDto(this IbanModel? model, string pcfCode, string userEmail, string userName)
    {
        return model == null
            ? null
            : new IbanUpdateDto()
            {
                Iban = model.Iban.Replace(" ", ""),
                Bic = model.Bic.Replace(" ", ""),
                PcfCode = pcfCode,
                UserEmail = userEmail,
                UserName = userName
            };
    }

}
