/*
 * Converts contract type DTOs into models, one at a time or as a deferred sequence, keeping only
 * the code and label.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class ContractTypeMapperExtensions
{
    /// <summary>
    /// Maps only the code and label. A null input gives null.
    /// </summary>
    public static ContractTypeModel? ToModel(this ContractTypeDTO? dto)
    {
        if (dto is null) return null;

        return new ContractTypeModel
        {
            ContractTypeCode = dto.ContractTypeCode,
            ContractTypeLabel = dto.ContractTypeLabel
        };
    }

    public static IEnumerable<ContractTypeModel> ToModels(this IEnumerable<ContractTypeDTO?>? dtos)
    {
        // A null element maps to a null entry; a null sequence gives an empty one.
        return dtos?.Select(ToModel) ?? Enumerable.Empty<ContractTypeModel>();
    }
}
