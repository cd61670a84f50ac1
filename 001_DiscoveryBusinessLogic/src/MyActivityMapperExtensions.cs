/*
 * Converts activity statistics DTOs into business models: turnover by functional level, product
 * range and sale type, customer counts by functional level and product range, and active and
 * inactive license counts. Each model type has a pair of ToModel extension methods. One copies a
 * single dto's properties into a new model. The other maps a sequence by passing each element
 * through that single-item method.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;

namespace Discovery.BusinessLogic;

public static class MyActivityMapperExtensions {

    #region AnnualTurnoverByFunctionalLevelModel
    /// <summary>
    /// Returns null for a null dto; otherwise builds a new model holding the dto's turnover and
    /// functional level values unchanged.
    /// </summary>
    public static AnnualTurnoverByFunctionalLevelModel? ToModel(this AnnualTurnoverByFunctionalLevelDto dto) {
        if (dto != null) {
            return new AnnualTurnoverByFunctionalLevelModel {
                AnnualTurnover = dto.AnnualTurnover,
                FunctionalLevel = dto.FunctionalLevel
            };
        }
        return null;
    }

    /// <summary>
    /// A null sequence gives an empty sequence, never null. Select is deferred, so items are mapped
    /// only when the result is enumerated. The method group resolves to the single-item ToModel, so
    /// a null element becomes a null entry rather than being skipped.
    /// </summary>
    public static IEnumerable<AnnualTurnoverByFunctionalLevelModel> ToModel(this IEnumerable<AnnualTurnoverByFunctionalLevelDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<AnnualTurnoverByFunctionalLevelModel>();
    #endregion

    #region AnnualTurnoverByProductRangeModel
    public static AnnualTurnoverByProductRangeModel? ToModel(this AnnualTurnoverByProductRangeDto dto) {
        if (dto != null) {
            return new AnnualTurnoverByProductRangeModel {
                AnnualTurnover = dto.AnnualTurnover,
                ProductRange = dto.ProductRange
            };
        }
        return null;
    }

    /// <summary>
    /// Same pattern as above: an input of three dtos yields three models, converted lazily when the
    /// result is read.
    /// </summary>
    public static IEnumerable<AnnualTurnoverByProductRangeModel> ToModel(this IEnumerable<AnnualTurnoverByProductRangeDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<AnnualTurnoverByProductRangeModel>();
    #endregion

    #region AnnualTurnoverBySaleTypeModel
    /// <summary>
    /// The total is copied from the dto, not computed, so it stays whatever the source sent even if
    /// it differs from the sum of the other two figures.
    /// </summary>
    public static AnnualTurnoverBySaleTypeModel? ToModel(this AnnualTurnoverBySaleTypeDto dto) {
        if (dto != null) {
            return new AnnualTurnoverBySaleTypeModel {
                Year = dto.Year,
                AnnualTurnoverConquete = dto.AnnualTurnoverConquete,
                AnnualTurnoverRecurent = dto.AnnualTurnoverRecurent,
                AnnualTurnoverTotal = dto.AnnualTurnoverTotal
            };
        }
        return null;
    }

    public static IEnumerable<AnnualTurnoverBySaleTypeModel> ToModel(this IEnumerable<AnnualTurnoverBySaleTypeDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<AnnualTurnoverBySaleTypeModel>();
    #endregion



    #region CustomerCountPerFunctionalLevelModel
    public static CustomerCountPerFunctionalLevelModel? ToModel(this CustomerCountPerFunctionalLevelDto dto) {
        if (dto != null) {
            return new CustomerCountPerFunctionalLevelModel {
                CustomerCount = dto.CustomerCount,
                FunctionalLevel = dto.FunctionalLevel
            };
        }
        return null;
    }

    /// <summary>
    /// A dto sequence that is enumerated twice is mapped twice, creating new model instances each
    /// time.
    /// </summary>
    public static IEnumerable<CustomerCountPerFunctionalLevelModel> ToModel(this IEnumerable<CustomerCountPerFunctionalLevelDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<CustomerCountPerFunctionalLevelModel>();
    #endregion

    #region CustomerCountPerProductRangeModel
    public static CustomerCountPerProductRangeModel? ToModel(this CustomerCountPerProductRangeDto dto) {
        if (dto != null) {
            return new CustomerCountPerProductRangeModel {
                CustomerCount = dto.CustomerCount,
                ProductRange = dto.ProductRange
            };
        }
        return null;
    }

    public static IEnumerable<CustomerCountPerProductRangeModel> ToModel(this IEnumerable<CustomerCountPerProductRangeDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<CustomerCountPerProductRangeModel>();
    #endregion

    #region LicenseCountPerServiceTypeModel
    /// <summary>
    /// Only the two service counts are copied; nothing else is read from the dto.
    /// </summary>
    public static LicenseCountPerServiceTypeModel? ToModel(this LicenseCountPerServiceTypeDto dto) {
        if (dto != null) {
            return new LicenseCountPerServiceTypeModel {
                ActiveServiceCount = dto.ActiveServiceCount,
                InactiveServiceCount = dto.InactiveServiceCount
            };
        }
        return null;
    }

    public static IEnumerable<LicenseCountPerServiceTypeModel> ToModel(this IEnumerable<LicenseCountPerServiceTypeDto>? dtos) => dtos?.Select(ToModel) ?? Enumerable.Empty<LicenseCountPerServiceTypeModel>();
    #endregion
}
