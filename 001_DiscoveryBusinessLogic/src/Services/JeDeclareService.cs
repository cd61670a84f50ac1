/*
 * Wraps the server's api/v1/jedeclare endpoints for the connected tier: checking whether an
 * account exists, reading it, creating it and requesting the confirmation email. Every URL is
 * built from _userService.PcfCode, so each call depends on the user service already holding the
 * current tier's code. All calls go through RunAsync. Creation registers its expected refusals so
 * that their status and message are returned to the caller instead of raised.
 */
using System.Net;
using Privivan.Common;
using Discovery.Dto;
using Discovery.Dto.Saas;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using System.Web;

namespace Discovery.BusinessLogic.Services
{
    public class JeDeclareService : DiscoveryServiceBase, IJeDeclareService
    {
        private readonly IHttpService _httpService;
        private readonly IUserService _userService;

        public JeDeclareService(IHttpService httpService, IUserService userService,
            ILoggerService loggerService,
            IErrorsService errorsService) : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
        }
        /// <summary>
        /// Savoir si l'utilisateur a un compte JeDeclare
        /// </summary>
        public async Task<bool> HasServiceAsync()
        {
            
            var url = $"api/v1/jedeclare/{_userService.PcfCode}/hasService";

            // The POST sends an empty object body; only the status of the reply is used.
            var result= await RunAsync(() => _httpService.PostJsonAsync(url, new object()));


            // Only 200 counts as having the service; any other code, including another 2xx such as
            // 204, yields false.
            return result.StatusCode==HttpStatusCode.OK;
        }
        /// <summary>
        /// Récupère les informations du compte JeDeclare
        /// </summary>
        /// <returns></returns>
        public async Task<JeDeclareAccountModel> GetAccountAsync()
        {
            var url = $"api/v1/jedeclare/{_userService.PcfCode}";

            var response = await RunAsync(() => _httpService.GetAsync<JeDeclareAccountDto>(url));
            // A 204 means no account exists, so an empty model is returned instead of mapping a
            // missing body.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return new JeDeclareAccountModel();
            }

            var result = response.Content.ToModel();

            return result;
        }
        public async Task<(int, string?)> CreateAccountAsync(JeDeclareCreateAccountModel model)
        {
            var url = $"api/v1/jedeclare/{_userService.PcfCode}";
            // The 400, 401, 409 and 412 handlers set RaiseErrorMessage = false, so these refusals
            // come back in the tuple with the server's ErrorMessage for the caller to show.
            var response = await RunAsync(() => _httpService.PostJsonAsync(url, model.ToDto()),
                new DiscoveryServiceBaseOptions(new[]
                {
                    new StatusCodeHandler
                    {
                        StatusCode = 400,
                        RaiseErrorMessage = false
                    }, new StatusCodeHandler()
                    {
                        StatusCode = 401,
                        RaiseErrorMessage = false
                    }, new StatusCodeHandler()
                    {
                        StatusCode = 409,
                        RaiseErrorMessage = false
                    }, new StatusCodeHandler()
                    {
                        StatusCode = 412,
                        RaiseErrorMessage = false
                    }
                }));

            return ((int)response.StatusCode, response.ErrorMessage);
        }

        public async Task SendAccountCreatedEmailAsync()
        {
            var pcfCode = _userService.PcfCode;
            var firstName = _userService.AuthentifiedUser.FirstName;
            var lastName = _userService.AuthentifiedUser.LastName;
            var email = _userService.AuthentifiedUser.Email;

            // Each query value is URL-encoded, so a first name of "Anne Marie" is sent as
            // firstName=Anne+Marie and an '@' in the email becomes %40.
            var url = $"api/v1/jedeclare/{pcfCode}/sendEmail?contactEmail={HttpUtility.UrlEncode(email)}&firstName={HttpUtility.UrlEncode(firstName)}&lastName={HttpUtility.UrlEncode(lastName)}";

            await RunAsync(() => _httpService.PostJsonAsync(url, new object()));
        }
    }
}
