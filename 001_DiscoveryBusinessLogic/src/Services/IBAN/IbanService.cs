/*
 * Reads and saves the current user's IBAN through the API, keyed by the user service's PcfCode.
 * Reads are cached in a static field shared by all instances. forceReload clears the cache first,
 * and a non-OK response returns null without caching.
 */
using System.Net;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models.IBAN;
using Discovery.Dto.IBAN;

namespace Discovery.BusinessLogic.Services.IBAN;

public class IbanService : DiscoveryServiceBase, IIbanService
{
    private static IbanModel Iban;

    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public IbanService(IHttpService httpService, IUserService userService, ILoggerService loggerService,
        IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
    }

    public async Task<IbanModel> GetIbanAsync(bool forceReload = false)
    {
        // For example, GetIbanAsync(true) after a save discards the cached model and fetches
        // again.
        if (forceReload)
        {
            Iban = null;
        }

        if (Iban != null)
        {
            return Iban;
        }

        var url = $"api/v1/iban/{_userService.PcfCode}";
        var result = await RunAsync(async () => await _httpService.GetAsync<IbanDto>(url));

        if (result.StatusCode is not HttpStatusCode.OK)
        {
            return null;
        }

        Iban = result.Content.ToModel();
        return Iban;
    }

    public async Task<bool> SaveIbanAsync(IbanModel iban)
    {
        var url = "api/v1/iban";
        // The update DTO carries the PcfCode and the authenticated user's email and complete name.
        // The cached Iban is not touched, so a later non-forced GetIbanAsync still returns any
        // model cached before the save.
        var result = await RunAsync(async () => await _httpService.PutJsonAsync(url, iban.ToUpdateDto(_userService.PcfCode, _userService.AuthentifiedUser.Email, _userService.AuthentifiedUser.CompleteName)));

        return result.IsSuccess;
    }
}
