/*
 * Declares read-only activity statistics for one account, each fetched asynchronously by pcf code:
 * annual turnover by sale type, product range and functional level, and licence or customer counts
 * per service type, product range and functional level.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public interface IMyActivityService
{
    Task<IEnumerable<AnnualTurnoverBySaleTypeModel>> GetAnnualTurnoverBySaleType(string pcfCode);
    Task<IEnumerable<AnnualTurnoverByProductRangeModel>> GetAnnualTurnoverByProductRange(string pcfCode);
    Task<IEnumerable<LicenseCountPerServiceTypeModel>> GetLicenseCountPerServiceType(string pcfCode);
    Task<IEnumerable<CustomerCountPerProductRangeModel>> GetCustomerCountPerProductRange(string pcfCode);
    Task<IEnumerable<CustomerCountPerFunctionalLevelModel>> GetCustomerCountPerFunctionalLevel(string pcfCode);
    Task<IEnumerable<AnnualTurnoverByFunctionalLevelModel>> GetAnnualTurnoverByFunctionalLevel(string pcfCode);
}
