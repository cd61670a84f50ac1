/*
 * Wraps the credit card API for the current user. It reads and caches the saved card, requests
 * form tokens for updating the card or paying a bill, and marks a bill payment as pending. Every
 * call goes through the base RunAsync and uses the user service's PcfCode; the token requests also
 * send the authenticated user's email. Non-OK responses come back as null, and PendingPayment
 * reports only success or failure.
 */
using System.Net;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CreditCard;
using Discovery.Dto.CreditCard;

namespace Discovery.BusinessLogic.Services.CreditCard;

public class CreditCardService : DiscoveryServiceBase, ICreditCardService
{
    /// <summary>
    /// Static, so one cached card is shared by every instance of the service in the process until
    /// Reset sets it back to null.
    /// </summary>
    private static CreditCardModel CreditCard;

    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public CreditCardService(IHttpService httpService, IUserService userService, ILoggerService loggerService,
        IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
    }


    public void Reset()
    {
        CreditCard = null;
    }

    public async Task<CreditCardModel> GetCreditCardAsync()
    {
        // On a cache hit the stored card is returned without a request. The cache is not keyed by
        // PcfCode.
        if (CreditCard != null)
        {
            return CreditCard;
        }

        var url = $"api/v1/creditcard/{_userService.PcfCode}";
        var result = await RunAsync(async () => await _httpService.GetAsync<CreditCardDto>(url));

        // A non-OK status returns null and leaves the cache empty, so the next call tries the API
        // again.
        if (result.StatusCode is not HttpStatusCode.OK)
        {
            return null;
        }

        CreditCard = result.Content.ToModel();
        return CreditCard;
    }

    public async Task<string> GetUpdateCreditCardFormTokenAsync()
    {
        var url = "api/v1/creditcard/updateCardFormToken";

        var dto = new GetUpdateCreditCardFormTokenDto
        {
            Email = _userService.AuthentifiedUser.Email,
            PcfCode = _userService.PcfCode,
        };

        // A 204 reply is mapped to dedicated error title and message resource keys for RunAsync to
        // report. The method then returns null, because 204 is not OK.
        var statusCodeHandler = new StatusCodeHandler
        {
            StatusCode = (int)HttpStatusCode.NoContent,
            ErrorTitleResourceKey = "SogeCommerceErrorTitle",
            ErrorMessageResourceKey = "SogeCommerceErrorMessage"
        };

        var options = new DiscoveryServiceBaseOptions(statusCodeHandler);

        var result = await RunAsync(async () => await _httpService.PostJsonAsync<UpdateCreditCardFormTokenDto>(url, dto), options);

        if (result.StatusCode is not HttpStatusCode.OK)
        {
            return null;
        }

        return result.Content.FormToken;
    }

    public async Task<string> GetCreditCardPaymentFormTokenAsync(BillModel model)
    {
        var url = "api/v1/creditcard/paymentFormToken";

        // The bill's all-taxes amount, number and due index identify the payment the token is
        // requested for.
        var dto = new GetCreditCardPaymentFormTokenDto
        {
            Email = _userService.AuthentifiedUser.Email,
            PcfCode = _userService.PcfCode,
            Amount = model.AmountAllTaxes,
            BillNumber = model.Number,
            DueIndex = model.DueIndex,
        };

        // This uses the same 204 mapping as the update token request, so both flows report that
        // reply with the same texts.
        var statusCodeHandler = new StatusCodeHandler
        {
            StatusCode = (int)HttpStatusCode.NoContent,
            ErrorTitleResourceKey = "SogeCommerceErrorTitle",
            ErrorMessageResourceKey = "SogeCommerceErrorMessage"
        };

        var options = new DiscoveryServiceBaseOptions(statusCodeHandler);

        var result = await RunAsync(async () => await _httpService.PostJsonAsync<CreditCardPaymentFormTokenDto>(url, dto), options);

        if (result.StatusCode is not HttpStatusCode.OK)
        {
            return null;
        }

        return result.Content.FormToken;
    }

    public async Task<bool> PendingPayment(string billNumber)
    {
        var url = $"api/v1/creditcard/pendingPayment/{_userService.PcfCode}/{billNumber}";
        // Posts with no body, and only IsSuccess is read from the result.
        var result = await RunAsync(async () => await _httpService.PostJsonAsync(url));
        return result.IsSuccess;
    }
}
