/*
 * Loads a customer's software and service entries from the MySoftwaresAndServices endpoint and
 * maps them to models. It returns an empty sequence when the call does not succeed.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.SoftwareAndServices;
using Privivan.Authentification.Dtos;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services;

public class SoftwaresAndServicesService : DiscoveryServiceBase, ISoftwaresAndServicesService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;
    private readonly ITierService _tierService;

    public SoftwaresAndServicesService(IHttpService httpService, IUserService userService, ILoggerService loggerService, IErrorsService errorsService, ITierService tierService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        _tierService = tierService;
    }
    
    public async Task<IEnumerable<SoftwaresAndServicesModel>> GetAsync(string? customerPcfCode = null)
    {
        // Without a customer code, the current user's own PcfCode is used and the route ends
        // there.
        var url = "api/v1/MySoftwaresAndServices/" + (customerPcfCode ?? _userService.PcfCode);

        if (!string.IsNullOrEmpty(customerPcfCode))
        {
            var userPcfCode = _userService.AuthentifiedUser.PcfCode;
            var isExpert = _tierService.TierType.IsExpert();
            // For another customer, the caller's PcfCode and expert flag are added; e.g. customer
            // C1, caller U9 and an expert tier give ".../C1/U9/True".
            url = $"{url}/{userPcfCode}/{isExpert}";
        }

        var response = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<SoftwaresAndServicesDto>>(url));

        if (!response.IsSuccess)
        {
            return Enumerable.Empty<SoftwaresAndServicesModel>();
        }

        return response.Content.ToModels();
    }
}
