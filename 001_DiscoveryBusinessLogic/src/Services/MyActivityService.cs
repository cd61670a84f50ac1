/*
 * Fetches "my activity" statistics for one code from a REST API and turns them into business
 * models. Each public method follows the same path: it puts the caller's pcfCode into a path under
 * api/v1/myactivity and awaits a GET through the injected HTTP service, typed to a nullable DTO
 * sequence. On success it maps the content with ToModel. A failed response is not raised here as
 * an exception or error; the caller gets an empty sequence, so an empty result can mean either no
 * data or a failed call. The logging and error services are only handed to the base class.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services;

/// <inheritdoc cref="IMyActivityService" />
public class MyActivityService : DiscoveryServiceBase, IMyActivityService
{
    /// <summary>
    /// Receives only relative paths from the methods below, so it resolves every request against
    /// its own base address.
    /// </summary>
    private readonly IHttpService _httpService;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="httpService">Http service</param>
    /// <param name="loggerService">Logging service</param>
    /// <param name="errorsService">Error service</param>
    public MyActivityService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService) :
        base(loggerService, errorsService)
    {
        _httpService = httpService;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<AnnualTurnoverByFunctionalLevelModel>> GetAnnualTurnoverByFunctionalLevel(
        string pcfCode)
    {
        // pcfCode is inserted as given, without escaping, so it forms a single path segment only
        // when it has no '/' or '?'; for "ABC" the URL is
        // api/v1/myactivity/ABC/annualTurnoverByFunctionalLevel.
        string url = $"api/v1/myactivity/{pcfCode}/annualTurnoverByFunctionalLevel";
        ResponseMessage<IEnumerable<AnnualTurnoverByFunctionalLevelDto>?> result =
            await _httpService.GetAsync<IEnumerable<AnnualTurnoverByFunctionalLevelDto>?>(url);
        // IsSuccess picks the branch: true maps the DTO content to models, and false returns an
        // empty sequence instead of null, so callers can enumerate the result without a null
        // check.
        return result.IsSuccess
            ? result.Content.ToModel()
            : Enumerable.Empty<AnnualTurnoverByFunctionalLevelModel>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<AnnualTurnoverByProductRangeModel>> GetAnnualTurnoverByProductRange(
        string pcfCode)
    {
        string url = $"api/v1/myactivity/{pcfCode}/annualTurnoverByProductRange";
        ResponseMessage<IEnumerable<AnnualTurnoverByProductRangeDto>?> result =
            await _httpService.GetAsync<IEnumerable<AnnualTurnoverByProductRangeDto>?>(url);
        // Follows the same success-or-empty rule; only the endpoint segment and the DTO and model
        // types differ.
        return result.IsSuccess ? result.Content.ToModel() : Enumerable.Empty<AnnualTurnoverByProductRangeModel>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<AnnualTurnoverBySaleTypeModel>> GetAnnualTurnoverBySaleType(string pcfCode)
    {
        string url = $"api/v1/myactivity/{pcfCode}/annualTurnoverBySaleType";
        ResponseMessage<IEnumerable<AnnualTurnoverBySaleTypeDto>?> result =
            await _httpService.GetAsync<IEnumerable<AnnualTurnoverBySaleTypeDto>?>(url);
        return result.IsSuccess ? result.Content.ToModel() : Enumerable.Empty<AnnualTurnoverBySaleTypeModel>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<CustomerCountPerFunctionalLevelModel>> GetCustomerCountPerFunctionalLevel(
        string pcfCode)
    {
        string url = $"api/v1/myactivity/{pcfCode}/customerCountPerFunctionalLevel";
        ResponseMessage<IEnumerable<CustomerCountPerFunctionalLevelDto>?> result =
            await _httpService.GetAsync<IEnumerable<CustomerCountPerFunctionalLevelDto>?>(url);
        return result.IsSuccess ? result.Content.ToModel() : Enumerable.Empty<CustomerCountPerFunctionalLevelModel>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<CustomerCountPerProductRangeModel>> GetCustomerCountPerProductRange(
        string pcfCode)
    {
        string url = $"api/v1/myactivity/{pcfCode}/customerCountPerProductRange";
        ResponseMessage<IEnumerable<CustomerCountPerProductRangeDto>?> result =
            await _httpService.GetAsync<IEnumerable<CustomerCountPerProductRangeDto>?>(url);
        return result.IsSuccess ? result.Content.ToModel() : Enumerable.Empty<CustomerCountPerProductRangeModel>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<LicenseCountPerServiceTypeModel>> GetLicenseCountPerServiceType(
        string pcfCode)
    {
        string url = $"api/v1/myactivity/{pcfCode}/licenseCountPerServiceType";
        ResponseMessage<IEnumerable<LicenseCountPerServiceTypeDto>?> result =
            await _httpService.GetAsync<IEnumerable<LicenseCountPerServiceTypeDto>?>(url);
        return result.IsSuccess ? result.Content.ToModel() : Enumerable.Empty<LicenseCountPerServiceTypeModel>();
    }
}
