/*
 * Wraps a remote SaaS folder API behind folder-level operations for listing, opening software,
 * favorites, creation, deletion, details and quota checks. Each method builds a relative URL,
 * often from the authenticated user's email or PCF code captured at construction, and sends it
 * through the injected HTTP service inside the base class's RunAsync. Methods that check arguments
 * first run those checks through PrepareAsync and return a fixed fallback when it reports false.
 * Successful responses are either mapped to models by the mapper extensions or returned raw. On
 * failure, each method returns an empty result, false, true, or a status code, depending on the
 * method.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Saas;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services.Saas
{
    public class SaasFolderService : DiscoveryServiceBase, ISaasFolderService
    {
        /// <summary>
        /// HTTP client abstraction; every remote call in this class goes through it with a relative
        /// URL.
        /// </summary>
        private readonly IHttpService _httpService;
        /// <summary>
        /// Snapshot of the authenticated user taken once in the constructor, so every URL and
        /// payload built from the user's email or PCF code uses this same instance for the
        /// service's lifetime.
        /// </summary>
        private readonly UserModel user;

        public SaasFolderService(IHttpService httpService, IUserService userService,
            ILoggerService loggerService, IErrorsService errorsService)
                 : base(loggerService, errorsService)
        {
            _httpService = httpService;
            user = userService.AuthentifiedUser;

        }
        /// <summary>
        /// Returns one page of the current user's folders, with the email URL-encoded into the path
        /// because it can contain characters such as '@' or '+'.
        /// </summary>
        public async Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        {

            var url = $"api/v1/saas/{WebUtility.UrlEncode(user!.Email)}/folders";
            // The paging and filter values from paginateQuery are appended to the URL as its query
            // string.
            url = url.AppendQueryToUrl(paginateQuery, addIndexation: true);
            // Case-insensitive matching lets the response's JSON property names bind regardless of
            // casing.
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>(url, serializerOptions);
            });
            // A failed call yields an empty page rather than an exception, so callers cannot tell
            // a failure from a user with no folders.
            if (!response.IsSuccess)
                return new PaginatedResponse<SaasFolderModel>();

            // Only this listing uses the full ConvertSaasFolders mapping; the other paginated
            // listings use ConvertSaasFoldersReduced.
            return new PaginatedResponse<SaasFolderModel>(response.Content.Datas!.ConvertSaasFolders(), response.Content.TotalItems);

        }
        /// <summary>
        /// Asks the remote API to open the software for a folder, posting the folder and user
        /// details and handing the raw status code back to the caller.
        /// </summary>
        public async Task<HttpStatusCode> OpenSoftAsync(SaasFolderModel model, CancellationToken cancellationToken = default)
        {
            var url = $"api/v1/saas/{WebUtility.UrlEncode(user!.Email)}/OpenSoftwareByInfos";
            // WhenWritingDefault drops properties left at their default from the posted JSON, so a
            // null License is omitted rather than sent as null.
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault };
            // Status-specific handlers passed to RunAsync: 409 is configured to raise a localized
            // message, with the user's email as its parameter, while 422 and 423 are listed with
            // RaiseErrorMessage off.
            var serviceOptions = new DiscoveryServiceBaseOptions(
                new StatusCodeHandler { StatusCode = 409, RaiseErrorMessage = true, ErrorTitleResourceKey = "CreateUserEmailConflict_Title", ErrorMessageResourceKey = "CreateUserEmailConflict_Message", ErrorMessageResourceParams = new string[] { user.Email } },
                new StatusCodeHandler { StatusCode = 422, RaiseErrorMessage = false },
                new StatusCodeHandler { StatusCode = 423, RaiseErrorMessage = false }
            );

            // Turns the dashed licence text into an integer, so "12-345" becomes 12345. A null
            // licence or the literal "Démo" gives null, which is then left out of the JSON.
            var licenceNumber = model.LicenceNumber != null && model.LicenceNumber != "Démo" ? Convert.ToInt32(model.LicenceNumber.Replace("-", string.Empty)) : (int?)null;

            var saasDossierDto = new DiscoverySaasDossierDto()
            {
                ArtShortname = model.ArtShortName,
                ArtCode = model.ArtCode,
                DosLibelle = model.FolderName,
                License = licenceNumber,
                PcfCode = user.PcfCode,
                DosId = model.FolderId,
                Contacts = new DiscoverySaasContactDto[] { new() { Login = model.Login, Email = user.Email } },
            };

            var response = await RunAsync(async () => await _httpService.PostJsonAsync(url, saasDossierDto, cancellationToken, serializerOptions), serviceOptions);

            // The status code is returned as is, so callers can branch on 409, 422 or 423
            // themselves.
            return response.StatusCode;
        }

        /// <summary>
        /// Marks the folder as a favorite for its login by POSTing to a URL built from the folder's
        /// login and id; no body is sent.
        /// </summary>
        public async Task<bool> CreateFavoriteFolder(SaasFolderModel folder)
        {
            var url = $"api/v1/saas/{folder.Login}/favorite/{folder.FolderId}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.PostJsonAsync<DiscoveryReturnDto<bool?>>(url, serializerOptions);
            });

            // Only the success flag matters here; the deserialized body is ignored.
            if (!response.IsSuccess)
                return false;

            return true;
        }
        /// <summary>
        /// Removes the favorite mark through a DELETE on the same URL shape that
        /// CreateFavoriteFolder posts to.
        /// </summary>
        public async Task<bool> DeleteFavoriteFolder(SaasFolderModel folder)
        {
            var url = $"api/v1/saas/{folder.Login}/favorite/{folder.FolderId}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.DeleteAsync<DiscoveryReturnDto<bool?>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return false;
            return true;
        }

        /// <summary>
        /// Lists folders for the user's PCF code. The code goes into the path unencoded and the
        /// email goes in URL-encoded, and the page is mapped with the reduced conversion.
        /// </summary>
        public async Task<PaginatedResponse<SaasFolderModel>> GetFoldersByPcfCode(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        {
            var url = $"api/v1/saas/{user.PcfCode}/foldersByPcfCode/{WebUtility.UrlEncode(user!.Email)}";
            url = url.AppendQueryToUrl(paginateQuery, addIndexation: true);
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return new PaginatedResponse<SaasFolderModel>();

            return new PaginatedResponse<SaasFolderModel>(response.Content.Datas!.ConvertSaasFoldersReduced(), response.Content.TotalItems);

        }
        /// <summary>
        /// Asks the API whether the PCF code and licence pair has reached its folder limit. Every
        /// failure path returns true, so an invalid argument or a failed call is treated as limit
        /// reached.
        /// </summary>
        public async Task<bool> IsMaximumNumberFolderReached(string pcfCode, int licNumber)
        {
            if (!await PrepareAsync(() =>
            {
                // A negative licence is rejected; zero is allowed through.
                if (licNumber < 0)
                    throw new ArgumentOutOfRangeException(nameof(licNumber));
                if (string.IsNullOrEmpty(pcfCode))
                    throw new ArgumentNullException(nameof(pcfCode));
            }, nameof(IsMaximumNumberFolderReached)))
                return true;

            // The PCF code and licence are placed straight into the path segments.
            var url = $"api/v1/saas/folders/available/{pcfCode}/{licNumber}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<bool>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return true;

            return response.Content;

        }


        /// <summary>
        /// Checks whether a folder with the given label and PCF code already exists. Failures
        /// answer true, which makes callers treat the folder as a duplicate.
        /// </summary>
        public async Task<bool> DoesFolderAlreadyExist(DiscoveryFilteredSaasDossierDto folder)
        {
            if (!await PrepareAsync(() =>
            {
                // A null folder and a folder missing its label or PCF code are all reported under
                // the same parameter name.
                if (folder is null || string.IsNullOrEmpty(folder.FolderLabel) || string.IsNullOrEmpty(folder.PcfCode))
                    throw new ArgumentNullException(nameof(folder));
            }, nameof(DoesFolderAlreadyExist)))
                return true;

            var url = $"api/v1/saas/folders/exist";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                // The folder is posted as the request body, and the API's boolean reply is
                // deserialized directly.
                return await _httpService.PostJsonAsync<bool>(url, folder, serializerOptions);
            });

            if (!response.IsSuccess)
                return true;

            return response.Content;
        }

        /// <summary>
        /// Requests deletion of several folders at once and returns the HTTP status as an integer;
        /// when validation does not pass it returns 500 without calling the API.
        /// </summary>
        public async Task<int> DeleteFolders(int[] folderIds)
        {
            if (!await PrepareAsync(() =>
            {
                // Null and empty arrays are both rejected before any request is built.
                if (folderIds == null || folderIds.Length == 0 || !folderIds.Any())
                    throw new ArgumentNullException(nameof(folderIds));

            }, nameof(DeleteFolders)))
                return 500;

            // The payload carries the ids together with the connected user's email and PCF code.
            var deleteDossiersDto = new DiscoverySaasDeleteDossiersDto()
            {
                DosIds = folderIds,
                UserConnected = new DiscoverySaasUserDto()
                {
                    ContactConnected = user.Email,
                    TiersConnected = user.PcfCode,
                }
            };
            // This endpoint sits under api/v1/folder rather than the api/v1/saas prefix used
            // elsewhere in this class.
            var url = $"api/v1/folder/delete/folders";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                // DELETE with a JSON body; only the status code of the response is used.
                return await _httpService.DeleteAsync(url, deleteDossiersDto, serializerOptions);
            });

            return (int)response.StatusCode;
        }

        /// <summary>
        /// Creates a folder for a client PCF code and article code and returns the HTTP status as
        /// an integer, or 500 when a check fails.
        /// </summary>
        public async Task<int> CreateFolder(CreateFolderModel folder, string clientPcfCode, string artCode)
        {
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrEmpty(clientPcfCode))
                    throw new ArgumentNullException(nameof(clientPcfCode));

                if (folder is null)
                    throw new ArgumentNullException(nameof(folder));

                if (string.IsNullOrEmpty(folder.FolderName))
                    throw new ArgumentNullException(nameof(folder.FolderName));

                // The licence must parse as an integer, for example "12345"; text such as "12-345"
                // fails here, because unlike OpenSoftAsync nothing strips the dashes.
                var licenceParsed = int.TryParse(folder.LicenceNumber, out int licenceNumber);
                if (!licenceParsed)
                    throw new InvalidCastException(nameof(folder.LicenceNumber));

                if (string.IsNullOrEmpty(artCode))
                    throw new ArgumentNullException(nameof(artCode));

            }, nameof(CreateFolder)))
                return 500;

            var createDosDto = new DiscoverySaasCreateDosDto()
            {
                Label = folder.FolderName,
                PcfCode = clientPcfCode,
                UserConnected = new DiscoverySaasUserDto()
                {
                    TiersConnected = user.PcfCode,
                    ContactConnected = user.Email,
                },
                ArticleCode = artCode,
                LicenceNumero = int.Parse(folder.LicenceNumber),
            };

            if (!await PrepareAsync(() =>
            {
                if (createDosDto is null)
                    throw new ArgumentNullException(nameof(createDosDto));

            }, nameof(CreateFolder)))
                return 500;

            var url = $"api/v1/saas/folders/create";

            var response = await RunAsync(async () =>
            {
                // Posted without serializer options, unlike the other calls in this class.
                return await _httpService.PostJsonAsync(url, createDosDto);
            });

            // Returns the status whether or not the call succeeded.
            return (int)response.StatusCode;

        }

        /// <summary>
        /// Fetches one folder's details and maps them with ConvertToFolderDetails; invalid ids and
        /// failed calls both yield an empty FolderDetailsModel.
        /// </summary>
        public async Task<FolderDetailsModel> GetFolderDetailsById(int folderId, bool isClientMixte)
        {
            if (!await PrepareAsync(() =>
            {
                // Zero and negative ids are rejected, so 0 returns an empty model without a
                // request.
                if (folderId <= 0)
                    throw new ArgumentNullException(nameof(folderId));

            }, nameof(GetFolderDetailsById)))
                return new FolderDetailsModel();

            // The bool is written into the path by interpolation, which renders it as "True" or
            // "False".
            var url = $"api/v1/saas/folders/details/{folderId}/{isClientMixte}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<DiscoverySaasFolderDetailsDto>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return new FolderDetailsModel();

            return response.Content.ConvertToFolderDetails();
        }

        /// <summary>
        /// Returns the ids of folders whose deletion is still in progress for the current user, or
        /// an empty sequence when the email is missing or the call fails.
        /// </summary>
        public async Task<IEnumerable<int>> GetProcessingDeleteFolderIds()
        {
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrEmpty(user.Email))
                    throw new ArgumentNullException(nameof(user.Email));

            }, nameof(GetProcessingDeleteFolderIds)))
                return Enumerable.Empty<int>();

            var url = $"api/v1/saas/folders/delete/process/{WebUtility.UrlEncode(user!.Email)}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<IEnumerable<int>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return Enumerable.Empty<int>();

            return response.Content;
        }

        /// <summary>
        /// Lists folders reachable for a PCF code and a given email. Both values go into the path
        /// unencoded, and the page is mapped with the reduced conversion.
        /// </summary>
        public async Task<PaginatedResponse<SaasFolderModel>> ExpertAccessibleFolders(string pcfCode, string emailHangFireTask, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        {
            var url = $"api/v1/saas/ExpertAccessibleFolders/{pcfCode}/{emailHangFireTask}";
            url = url.AppendQueryToUrl(paginateQuery, addIndexation: true);
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return new PaginatedResponse<SaasFolderModel>();

            return new PaginatedResponse<SaasFolderModel>(response.Content.Datas!.ConvertSaasFoldersReduced(), response.Content.TotalItems);
        }

        /// <summary>
        /// Lists folders tied to a contact email. The isOwnFolder flag and the current user's email
        /// are both sent in the path, and both emails are URL-encoded.
        /// </summary>
        public async Task<PaginatedResponse<SaasFolderModel>> GetFoldersByContact(string contactEmail, bool isOwnFolder, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        {
            if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrEmpty(contactEmail))
                    throw new ArgumentNullException(nameof(contactEmail));

            }, nameof(GetFoldersByContact)))
                return new PaginatedResponse<SaasFolderModel>();

            var url = $"api/v1/saas/GetFoldersByContact/{WebUtility.UrlEncode(contactEmail)}/{isOwnFolder}/{WebUtility.UrlEncode(user.Email)}";
            url = url.AppendQueryToUrl(paginateQuery, addIndexation: true);
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>(url, serializerOptions);
            });

            // On failure this method builds an explicit empty list with a total of 0 instead of
            // calling the parameterless constructor.
            if (!response.IsSuccess)
                return new PaginatedResponse<SaasFolderModel>(Enumerable.Empty<SaasFolderModel>(), 0);

            return new PaginatedResponse<SaasFolderModel>(response.Content.Datas!.ConvertSaasFoldersReduced(), response.Content.TotalItems);

        }

        /// <summary>
        /// Lists folders accessible under a numeric licence for a given email, using the same
        /// paging and reduced mapping as the other listings.
        /// </summary>
        public async Task<PaginatedResponse<SaasFolderModel>> RvdAccessibleFoldersByLicence(int licence, string emailHangFireTask, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        {
            var url = $"api/v1/saas/rvd/{licence}/folders/{emailHangFireTask}";
            url = url.AppendQueryToUrl(paginateQuery, addIndexation: true);
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasDossierDto>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return new PaginatedResponse<SaasFolderModel>();

            return new PaginatedResponse<SaasFolderModel>(response.Content.Datas!.ConvertSaasFoldersReduced(), response.Content.TotalItems);
        }

        /// <summary>
        /// Returns the raw folder-assignment DTOs for a licence and collaborator email without
        /// mapping them to models.
        /// </summary>
        public async Task<IEnumerable<DiscoverySaasFolderAssignDto>> GetFoldersByLicenceNumberAssociateToCollabByEmail(string licNumber, string email)
        {
            // An empty or null argument returns an empty sequence without a request, and without
            // the PrepareAsync step used elsewhere.
            if (string.IsNullOrEmpty(licNumber) || string.IsNullOrEmpty(email))
            {
                return Enumerable.Empty<DiscoverySaasFolderAssignDto>();
            }
            // The licence and email go into the path as given, with no URL encoding.
            var url = $"api/v1/saas/licences/{licNumber}/folders/collaborateur/{email}";
            var serializerOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            var response = await RunAsync(async () =>
            {
                return await _httpService.GetAsync<IEnumerable<DiscoverySaasFolderAssignDto>>(url, serializerOptions);
            });

            if (!response.IsSuccess)
                return Enumerable.Empty<DiscoverySaasFolderAssignDto>();

            return response.Content;
        }
    }
}
