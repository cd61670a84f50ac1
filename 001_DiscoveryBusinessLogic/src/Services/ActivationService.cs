/*
 * Calls the activation HTTP API to fetch a licence's activation code, activate a licence and send
 * an activation email. Each method builds a relative URL and sends the request through the
 * injected HTTP service. The results are reduced to plain values or tuples.
 */
using System.Net;
using Discovery.Dto;
using Discovery.Dto.Activation;
using Privivan.Common;

namespace Discovery.BusinessLogic.Services;

public class ActivationService : DiscoveryServiceBase, IActivationService {

    private readonly IUserService _userService;

    private readonly IHttpService _httpService;

    public ActivationService(IUserService userService, IHttpService httpService, IErrorsService errorsService, ILoggerService loggerService) : base(loggerService, errorsService) {
        _userService = userService;
        _httpService = httpService;

    }

    /// <summary>
    /// The URL combines the current user's PcfCode with the licence number. The code is returned
    /// only when the response reports success; a null response or a failure returns null.
    /// </summary>
    public async Task<string> GetActivationCode(int licence) {

        string url = $"api/v1/activation/getActivationCode/{_userService.PcfCode}/{licence}";
        ResponseMessage<ActivationCodeDto> result = await RunAsync(() => _httpService.GetAsync<ActivationCodeDto>(url));
        if (result?.IsSuccess == true) {
            return result.Content.ActivationCode;
        }

        return null;
    }

    /// <summary>
    /// Activation d'une licence
    /// </summary>
    /// <returns>Statut Code, et les erreurs ou le retour</returns>
    public async Task<(int, List<ActivationReturnDtoError>, ActivationReturnDtoRetour)> Activate(ActivationDto dto) {
        string url = $"api/v1/activation/activationWithResult";
        // Unlike the other two calls, this request is not wrapped in RunAsync.
        ResponseMessage<ActivationReturnDto> result = await _httpService.PostJsonAsync<ActivationReturnDto>(url, dto);

        // Every status other than 200, including other 2xx codes, takes this branch and returns
        // the content's errors with a null result.
        if (result.StatusCode != HttpStatusCode.OK) {
            return ((int)result.StatusCode, result.Content?.Errors, null);
        } else {
            return ((int)result.StatusCode, null, result.Content?.Retour);
        }
    }

    /// <summary>
    ///  Envoi un email d'activation
    /// </summary>
    public async Task<(int, bool)> SendActivationEmailAsync(ActivationSendEmailDto dto) {
        string url = $"api/v1/activation/activationEmail";
        ResponseMessage result = await RunAsync(() => _httpService.PostJsonAsync(url, dto));

        // The second element is always true, so only the status code reflects the outcome.
        return ((int)result.StatusCode, true);
    }

}
