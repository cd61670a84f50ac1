/*
 * Client-side gateway to the login REST API under api/v1/login/users. Most public methods first
 * pass their argument checks to the base class's PrepareAsync. When it returns false, they stop
 * before any request and return a fallback: an empty array, null, false, or a status code such as
 * 400 or 500. Otherwise they build a relative URL and run the HTTP call through RunAsync, with
 * handlers that name the expected status codes or exceptions and the resource keys describing
 * them. Results are converted between DTOs and UserModel using the PcfCode held by the shared user
 * service, and the current and authenticated users are stored on that same service.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;
using Privivan.Common;
using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Discovery.BusinessLogic.Services
{
    public class LoginService : DiscoveryServiceBase, ILoginService
    {
        /// <summary>
        /// Performs the typed GET, POST, PUT and DELETE calls; the responses RunAsync hands back
        /// expose StatusCode, IsSuccess and Content.
        /// </summary>
        private readonly IHttpService _httpService;
        /// <summary>
        /// Shared user state: its PcfCode goes into every DTO conversion, and it holds the
        /// CurrentUser and AuthentifiedUser that this service reads and replaces.
        /// </summary>
        private readonly IUserService _userService;
        /// <summary>
        /// Supplies the current browser URI that the password and email updates send as their
        /// returnUrl.
        /// </summary>
        private readonly NavigationManager _navigationManager;
        /// <summary>
        /// Decides whether the security-update error title uses the mobile resource key.
        /// </summary>
        private readonly IMediaQueriesService _mediaQueriesService;

        public LoginService(IHttpService httpService, IUserService userService, ILoggerService loggerService, IErrorsService errorsService, NavigationManager navigationManager, IMediaQueriesService mediaQueriesService)
            : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
            _navigationManager = navigationManager;
            _mediaQueriesService = mediaQueriesService;
        }

        /// <summary>
        /// Lists the users of one pcfCode; a blank code makes PrepareAsync fail and yields the
        /// empty array without a request.
        /// </summary>
        public async Task<UserModel[]> GetUsers(string pcfCode)
        {
            var emptyUserModelList = Array.Empty<UserModel>();

            // The lambda holds only the argument check run by PrepareAsync; when it returns false,
            // the method ends with the empty array.
            if (!await PrepareAsync(() => { if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode)); }, nameof(GetUsers)))
                return emptyUserModelList;

            // Url à appeler
            string url = $"api/v1/login/users/{pcfCode}";

            return await GetUsersByUrl(url);
        }

        /// <summary>
        /// Same listing, narrowed by a role in the query string: pcfCode "P1" and role "Admin" give
        /// api/v1/login/users/P1?role=Admin.
        /// </summary>
        public async Task<UserModel[]> GetUsersByRole(string pcfCode, string role)
        {
            var emptyUserModelList = Array.Empty<UserModel>();

            if (!await PrepareAsync(() => {
                // Role is checked before pcfCode, so when both are blank, the role check is the
                // one that throws.
                if (string.IsNullOrWhiteSpace(role)) throw new ArgumentNullException(nameof(role));
                if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(GetUsersByRole)))
                return emptyUserModelList;

            // Url à appeler
            string url = $"api/v1/login/users/{pcfCode}?role={role}";

            return await GetUsersByUrl(url);
        }

        /// <summary>
		/// Retrouve une liste d'utilisateurs par url
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private async Task<UserModel[]> GetUsersByUrl(string url)
        {
            // Returned for any status other than 200, including 204, for which the handler below
            // names the empty-user-list title and message keys.
            var emptyUserModelList = Array.Empty<UserModel>();

            // Retrouve les employes de l'ensemble de l'organisation via une requête REST
            var responseMessage = await RunAsync(() => _httpService.GetAsync<UserDto[]>(url),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 204,
                    ErrorTitleResourceKey = "LoginService_EmptyUserList_Title",
                    ErrorMessageResourceKey = "LoginService_EmptyUserList_Message",
                }));

            if (responseMessage.StatusCode != HttpStatusCode.OK)
                return emptyUserModelList;

            // Each DTO becomes a UserModel stamped with the user service's PcfCode.
            return responseMessage.Content.ConvertToUserModels(_userService.PcfCode).ToArray();
        }

        /// <summary>
        /// Looks a user up by the email placed in the URL path; a blank email returns null without
        /// a request.
        /// </summary>
        public async Task<UserModel?> GetUserByEmail(string email)
        {
            if (!await PrepareAsync(() => { if (string.IsNullOrWhiteSpace(email)) throw new ArgumentNullException(nameof(email)); }, nameof(GetUserByEmail)))
                return null;

            // Url à appeler
            string url = $"api/v1/login/users/email/{email}";

            // Null here means a failure other than not found; a 404 gives an empty UserModel
            // instead.
            return await GetUserByUrl(url);
        }

        /// <summary>
        /// Asks the server whether the email is taken; false covers a blank email, a 404 and any
        /// non-200 status as well as a real "not used" answer.
        /// </summary>
        public async Task<bool> CheckIfThisEmailIsAlreadyUsed(string email)
        {
            if (!await PrepareAsync(() => { if (string.IsNullOrWhiteSpace(email)) throw new ArgumentNullException(nameof(email)); }, nameof(CheckIfThisEmailIsAlreadyUsed)))
                return false;

            // Url à appeler
            string url = $"api/v1/login/users/check/{email}";

            return await CheckIsEmailIsAlreadyUsed(url);
        }

        /// <summary>
        /// A contactId of 0 counts as missing and fails validation, while any other value, negative
        /// ones included, passes the check.
        /// </summary>
        public async Task<UserModel?> GetUserByContactId(int contactId)
        {
            if (!await PrepareAsync(() => { if (contactId == 0) throw new ArgumentNullException(nameof(contactId)); }, nameof(GetUserByContactId)))
                return null;

            // Url à appeler
            string url = $"api/v1/login/users/contactId/{contactId}";

            return await GetUserByUrl(url);
        }

        /// <summary>
		/// Retrouve si l'email est déjà utilisé par un autre
		/// </summary>
		/// <param name="url">L'url à appeler</param>
		/// <returns></returns>
		private async Task<bool> CheckIsEmailIsAlreadyUsed(string url)
        {
            // Retrouve l'employe via une requête REST
            var responseMessage = await RunAsync(() => _httpService.GetAsync<bool>(url),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 404,
                    RaiseErrorMessage = false
                }));

            // The 404 handler has RaiseErrorMessage off, and every status but 200 reads as "not
            // used".
            if (responseMessage.StatusCode != HttpStatusCode.OK)
                return false;

            // With 200, the body is the server's boolean verdict.
            return responseMessage.Content;
        }

        /// <summary>
		/// Retrouve d'un utilisateur par URL
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private async Task<UserModel?> GetUserByUrl(string url)
        {
            // Retrouve l'employe via une requête REST
            var responseMessage = await RunAsync(() => _httpService.GetAsync<UserDto>(url),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 404,
                    RaiseErrorMessage = false
                }));

            // Not found becomes an empty UserModel rather than null, so callers can tell "no such
            // user" from a failed call.
            if (responseMessage.StatusCode == HttpStatusCode.NotFound)
                return new UserModel();

            if (responseMessage.StatusCode != HttpStatusCode.OK)
                return null;

            return responseMessage.Content.ConvertToUserModel(_userService.PcfCode);
        }

        /// <summary>
        /// Fetches only the pcfCode string of a contact; a contactId of 0 returns null without a
        /// request.
        /// </summary>
        public async Task<string?> GetUserPcfCodeByContactId(int contactId)
        {
            if (!await PrepareAsync(() => { if (contactId == 0) throw new ArgumentNullException(nameof(contactId)); }, nameof(GetUserPcfCodeByContactId)))
                return null;

            // Url à appeler
            string url = $"api/v1/login/users/pcfCode/{contactId}";

            var responseMessage = await RunAsync(() => _httpService.GetAsync<string>(url),
               new DiscoveryServiceBaseOptions(new StatusCodeHandler
               {
                   StatusCode = 404,
                   RaiseErrorMessage = false
               }));

            // Success is judged by IsSuccess, not by an exact 200 check as in the user lookups.
            if (!responseMessage.IsSuccess)
                return null;

            return responseMessage.Content;
        }

        /// <summary>
        /// Reloads the current user by the ContactId already held in the user service. A ContactId
        /// of 0 fails validation and gives false, while a 404 yields an empty, non-null UserModel,
        /// which is stored and reported as true.
        /// </summary>
        public async Task<bool> LoadCurrentUser()
        {
            var currentUser = await GetUserByContactId(_userService.CurrentUser.ContactId);

            if (currentUser != null)
            {
                // Also replaces AuthentifiedUser when the reloaded contact is the authenticated
                // one.
                UpdateCurrentUserInfo(currentUser);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts a new user and returns the created one; null model gives null without a request.
        /// </summary>
        public async Task<UserModel?> CreateUser(UserModel model)
        {
            if (!await PrepareAsync(() => { if (model == null) throw new ArgumentNullException(nameof(model)); }, nameof(CreateUser)))
                return null;

            // Trans Typage
            var dto = model.ConvertToUserDto(_userService.PcfCode);

            string url = "api/v1/login/users";

            // Envoie une requête POST au service (REST)
            var responseMessage = await RunAsync(() => _httpService.PostJsonAsync<UserDto>(url, dto),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 409,
                    RaiseErrorMessage = true,
                    ErrorTitleResourceKey = "CreateUserEmailConflict_Title",
                    ErrorMessageResourceKey = "CreateUserEmailConflict_Message",
                    ErrorMessageResourceParams = new string[] { model.FirstName, model.LastName, model.Email }
                }));

            // A 409 email conflict returns an empty UserModel, distinct from the null of other
            // failures; its handler raises an error whose resource parameters are the model's
            // first name, last name and email, in that order.
            if (responseMessage.StatusCode == HttpStatusCode.Conflict)
                return new UserModel();

            if (responseMessage.StatusCode != HttpStatusCode.OK)
                return null;

            // The server's UserDto is converted back with the same PcfCode used to send it.
            return responseMessage.Content.ConvertToUserModel(_userService.PcfCode);
        }

        /// <summary>
        /// Deletes one user on behalf of fromUserId, sent in the query; true only when IsSuccess,
        /// and no status-specific handler is passed.
        /// </summary>
        public async Task<bool> DeleteUser(string id, string fromUserId)
        {
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));
                if (string.IsNullOrWhiteSpace(fromUserId)) throw new ArgumentNullException(nameof(fromUserId));
            }, nameof(DeleteUser)))
                return false;

            // Url à appeler
            string url = $"api/v1/login/users/{id}?fromUserId={fromUserId}";

            // Envoie une requête DELETE au service (REST)
            var responseMessage = await RunAsync(() => _httpService.DeleteAsync(url));

            return responseMessage.IsSuccess;
        }

        /// <summary>
        /// Sends every id as the body of one DELETE request; a null or empty id list fails
        /// validation.
        /// </summary>
        public async Task<IEnumerable<string>> DeleteUsers(IEnumerable<string> ids, string fromUserId)
        {
            if (!await PrepareAsync(() =>
            {
                if (ids == null || !ids.Any()) throw new ArgumentNullException(nameof(ids));
                if (string.IsNullOrWhiteSpace(fromUserId)) throw new ArgumentNullException(nameof(fromUserId));
            }, nameof(DeleteUsers)))
                return Enumerable.Empty<string>();

            // Url à appeler
            string url = $"api/v1/login/users?fromUserId={fromUserId}";

            // Envoie une requête DELETE au service (REST)
            var responseMessage = await RunAsync(() => _httpService.DeleteAsync<string[]>(url, ids.ToArray()));

            // On success, the server's string array is returned as is, otherwise an empty
            // sequence.
            return responseMessage.IsSuccess ? responseMessage.Content : Enumerable.Empty<string>();
        }

        public async Task<bool> UpdateUser(UserModel model)
        {
            if (!await PrepareAsync(() => { if (model == null) throw new ArgumentNullException(nameof(model)); }, nameof(UpdateUser)))
                return false;

            // Trans Typage
            var dto = model.ConvertToUserDto(_userService.PcfCode);

            string url = "api/v1/login/users";

            // Envoie une requête PUT au service (REST)
            var responseMessage = await RunAsync(() => _httpService.PutJsonAsync(url, dto),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 204,
                    RaiseErrorMessage = false
                }));

            // Both 200 and 204 count as success; the 204 handler has RaiseErrorMessage off.
            return responseMessage.StatusCode == HttpStatusCode.OK || responseMessage.StatusCode == HttpStatusCode.NoContent;
        }

        /// <summary>
        /// Returns the raw HTTP status as an int so callers branch on the number; failed validation
        /// gives 400 without a request.
        /// </summary>
        public async Task<int> UpdateOtherUser(UserModel userModel, UserModel adminModel)
        {
            if (!await PrepareAsync(() =>
            {
                if (userModel == null) throw new ArgumentNullException(nameof(userModel));
                if (adminModel == null) throw new ArgumentNullException(nameof(adminModel));
            }, nameof(UpdateOtherUser)))
                return 400;

            string url = "api/v1/login/users/other";
            var userDto = userModel.ConvertToUserDto(_userService.PcfCode);
            var adminDto = adminModel.ConvertToUserDto(_userService.PcfCode);

            // Both DTOs travel as a two-element array, the edited user first and the admin second,
            // each converted with the same PcfCode.
            var responseMessage = await RunAsync(() => _httpService.PutJsonAsync(url, new[] { userDto, adminDto }),
                new DiscoveryServiceBaseOptions(new StatusCodeHandler
                {
                    StatusCode = 204,
                    RaiseErrorMessage = false
                }));

            return (int)responseMessage.StatusCode;
        }

        /// <summary>
        /// Returns the raw status as an int, with 400 when passwordModel is null.
        /// </summary>
        public async Task<int> UpdatePassword(PasswordModel passwordModel)
        {
            if (!await PrepareAsync(() => { if (passwordModel == null) throw new ArgumentNullException(nameof(passwordModel)); }, nameof(UpdatePassword)))
                return 400;

            // The page the user is on goes URL-encoded into the returnUrl query, so for example
            // "/" becomes "%2f".
            var returnUrl = HttpUtility.UrlEncode(_navigationManager.Uri);
            string url = $"api/v1/login/users/password?returnUrl={returnUrl}";

            var updatePasswordDto = passwordModel.ConvertToPasswordDto();

            // Some of the most enssentials characters are not encoded, we want to encode them manually before serilization to avoid a 400 Bad request status
            updatePasswordDto.ActualPassword = Uri.EscapeDataString(updatePasswordDto?.ActualPassword ?? "");
            // Both passwords are escaped, the actual one on the line above and the new one here:
            // Uri.EscapeDataString turns "a&b" into "a%26b", and a null password becomes an empty
            // string first.
            updatePasswordDto.Password = Uri.EscapeDataString(updatePasswordDto?.Password ?? "");

            // Uses the same error options and UpdateEmail resource keys as the email and mobile
            // phone updates.
            var responseMessage = await RunAsync(() => _httpService.PutJsonAsync(url, updatePasswordDto),
                GetUpdateSecurityAndConnexionOptions("LoginService_UpdateEmail_Message", "LoginService_UpdateEmail_Title", "LoginService_UpdateEmail_MobileTitle"));

            return (int)responseMessage.StatusCode;
        }

        /// <summary>
        /// Returns the raw status as an int, with 400 when emailModel is null; the returnUrl is
        /// built as in UpdatePassword.
        /// </summary>
        public async Task<int> UpdateEmail(EmailModel emailModel)
        {
            if (!await PrepareAsync(() => { if (emailModel == null) throw new ArgumentNullException(nameof(emailModel)); }, nameof(UpdateEmail)))
                return 400;

            var returnUrl = HttpUtility.UrlEncode(_navigationManager.Uri);
            string url = $"api/v1/login/users/email?returnUrl={returnUrl}";

            // Trans Typage
            var updateEmailDto = emailModel.ConvertToEmailDto();

            // Envoie une requête PUT au service (REST)
            var responseMessage = await RunAsync(() => _httpService.PutJsonAsync(url, updateEmailDto),
                GetUpdateSecurityAndConnexionOptions("LoginService_UpdateEmail_Message", "LoginService_UpdateEmail_Title", "LoginService_UpdateEmail_MobileTitle"));

            return (int)responseMessage.StatusCode;
        }

        /// <summary>
        /// Unlike the password and email updates, this call sends no returnUrl; the raw status
        /// comes back as an int, or 400 when the model is null.
        /// </summary>
        public async Task<int> UpdateMobilePhone(MobilePhoneModel mobilePhoneModel)
        {
            if (!await PrepareAsync(() => { if (mobilePhoneModel == null) throw new ArgumentNullException(nameof(mobilePhoneModel)); }, nameof(UpdateMobilePhone)))
                return 400;

            string url = "api/v1/login/users/tel";

            // Trans Typage
            var updateMobilePhoneDto = mobilePhoneModel.ConvertToMobilePhoneDto();

            // Envoie une requête PUT au service (REST)
            var responseMessage = await RunAsync(() => _httpService.PutJsonAsync(url, updateMobilePhoneDto),
                GetUpdateSecurityAndConnexionOptions("LoginService_UpdateEmail_Message", "LoginService_UpdateEmail_Title", "LoginService_UpdateEmail_MobileTitle"));

            return (int)responseMessage.StatusCode;
        }

        /// <summary>
        /// Builds the error options shared by the security and connection updates: the message key
        /// stays fixed, while the title key depends on whether the media queries report a mobile
        /// layout.
        /// </summary>
        private DiscoveryServiceBaseOptions GetUpdateSecurityAndConnexionOptions(string errorMessageResxKey, string errorTitleResxKey, string errorMobileTitleResxKey)
        {
            var isMobile = _mediaQueriesService.GetMediaQueries().IsMobile;
            // On mobile, the caller's errorMobileTitleResxKey is used, otherwise
            // errorTitleResxKey.
            var errorTitleRes = isMobile ? errorMobileTitleResxKey : errorTitleResxKey;
            return new DiscoveryServiceBaseOptions(
            //Add a connexion lost exception handler
            new ExceptionHandler[]
            {
                new ExceptionHandler
                {
                    // A thrown HttpRequestException is mapped to status 503 with the
                    // ServiceUnavailable keys.
                    ErrorMessageResourceKey = "ServiceUnavailable",
                    ErrorTitleResourceKey = "ServiceUnavailableTitle",
                    ExceptionType = typeof(HttpRequestException),
                    TranslatedStatusCode = 503
                }
            },
            new StatusCodeHandler[]
            {
                //Add the errors responses for each error status code
                new StatusCodeHandler
                {
                    // The two flags combine so one handler covers the 4xx and 5xx categories with
                    // the caller's keys, while the next handler names its own keys for 503 alone.
                    StatusCodeCategory = StatusCodeCategories.Code400 | StatusCodeCategories.Code500,
                    ErrorTitleResourceKey = errorTitleRes,
                    ErrorMessageResourceKey = errorMessageResxKey
                },

                //Add the connexion lost error response
                new StatusCodeHandler
                {
                    StatusCode = 503,
                    ErrorMessageResourceKey = "ServiceUnavailable",
                    ErrorTitleResourceKey = "ServiceUnavailableTitle",
                }
            });
        }

        /// <summary>
        /// Asks the server whether the password matches userId; the cancellationToken is passed
        /// through to the POST.
        /// </summary>
        public async Task<bool> CheckActualPassword(string userId, string password, System.Threading.CancellationToken cancellationToken)
        {
            if (!await PrepareAsync(() => {
                if (string.IsNullOrWhiteSpace(userId)) throw new ArgumentNullException(nameof(userId));
                if (string.IsNullOrWhiteSpace(password)) throw new ArgumentNullException(nameof(password));
            }, nameof(CheckActualPassword)))
                return false;

            string url = "api/v1/login/users/password/check";
            var dto = new ValidatePasswordDto() { UserId = userId, Password = password };

            // The handler marks OperationCanceledException with Rethrow set and RaiseErrorMessage
            // off.
            var result = await RunAsync(() => _httpService.PostJsonAsync<bool>(url, dto, cancellationToken),
                new DiscoveryServiceBaseOptions(new ExceptionHandler()
                {
                    ExceptionType = typeof(OperationCanceledException),
                    RaiseErrorMessage = false,
                    Rethrow = true
                }
            ));
            // True only when the call succeeded and the server answered true; any failure reads as
            // a non-matching password.
            return result.IsSuccess && result.Content;
        }

        /// <summary>
        /// CurrentUser is always replaced; AuthentifiedUser is replaced too when the user service
        /// recognises the contact as the authenticated one.
        /// </summary>
        public void UpdateCurrentUserInfo(UserModel userModel)
        {
            UpdateUserInfo("CurrentUser", userModel);

            if (_userService.IsAuthentifiedUser(userModel.ContactId))
                UpdateUserInfo("AuthentifiedUser", userModel);
        }

        /// <summary>
        /// Only the exact strings "AuthentifiedUser" and "CurrentUser" are accepted; any other
        /// value throws ArgumentException.
        /// </summary>
        public void UpdateUserInfo(string userType, UserModel userModel)
        {
            switch (userType)
            {
                case "AuthentifiedUser":
                    _userService.AuthentifiedUser = userModel;
                    break;
                case "CurrentUser":
                    _userService.CurrentUser = userModel;
                    break;
                default:
                    throw new ArgumentException($"The {userType} user type doesn't exist");
            }
        }

        /// <summary>
        /// Posts the DTO as given and returns the raw status; a null DTO gives 500 here, not the
        /// 400 of the update methods.
        /// </summary>
        public async Task<int> SendPasswordEmail(SendPasswordEmailDto sendPasswordEmailDto)
        {
            if (!await PrepareAsync(() => { if (sendPasswordEmailDto == null) throw new ArgumentNullException(nameof(sendPasswordEmailDto)); }, nameof(SendPasswordEmail)))
                return 500;

            string url = "api/v1/login/users/email/password";

            var responseMessage = await RunAsync(() => _httpService.PostJsonAsync(url, sendPasswordEmailDto));

            return (int)responseMessage.StatusCode;
        }
    }
}
