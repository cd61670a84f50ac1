/*
 * Maps FunctionalLevelDto to FunctionalLevelModel by copying its code and label, and returns null
 * for a null dto.
 */
using System.Collections.Generic;
using System.Linq;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.Dto.CustomerManagement;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class FunctionalLevelMapperExtensions
{
    public static FunctionalLevelModel? ToModel(this FunctionalLevelDto? dto)
    {
        if (dto is null) return null;

        return new FunctionalLevelModel
        {
            FunctionalLevelCode = dto.FunctionalLevelCode,
            FunctionalLevelLabel = dto.FunctionalLevelLabel
        };
    }


    public static IEnumerable<FunctionalLevelModel> ToModels(this IEnumerable<FunctionalLevelDto?>? dtos)
    {
        // ToModel is passed as a method group, so each element, null included, goes through its
        // null check. A null sequence gives an empty one, and conversion waits until the result is
        // enumerated.
        return dtos?.Select(ToModel) ?? Enumerable.Empty<FunctionalLevelModel>();
    }
}
