/*
 * Sends folder deletions to the server through IHttpService and turns each reply into its integer
 * HTTP status code. Each public method first runs a validation lambda through PrepareAsync. When
 * that reports false, the method returns 500 without sending a request; otherwise it wraps the
 * call in RunAsync. GenerateCreateDosDto builds a creation DTO that pairs the folder fields with
 * the connected user's PcfCode and Email.
 */
using Privivan.Common;
using Discovery.Dto.Applications;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Saas;
using System.Net;
using System.Linq;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using System.Text.Json;


namespace Discovery.BusinessLogic.Services
{
    public class FolderService : DiscoveryServiceBase, IFolderService
    {
        private readonly IHttpService _httpService;
        private readonly IUserService _userService;

        public FolderService(IHttpService httpService, IUserService userService,
            ILoggerService loggerService,
            IErrorsService errorsService) : base(loggerService, errorsService)
        {
            _httpService = httpService;
            _userService = userService;
        }

        /// <summary>
        /// Supprimer un folder
        /// </summary>
        /// <param name="folderId">L'id du dossier à supprimer</param>
        /// <returns>Le code de la réponse</returns>
        public async Task<int> DeleteFolder(int folderId)
        {
            #region preco

            // The lambda throws on an id of 0, and a false result from PrepareAsync ends the
            // method with 500 before any request is sent.
            if (await PrepareAsync(() =>
                {
                    if (folderId == 0)
                    {
                        throw new ArgumentNullException(nameof(folderId));
                    }
                }, nameof(DeleteFolder)) == false)
            {
                return (int)HttpStatusCode.InternalServerError;
            }
            #endregion
            
            var deleteDosDto = new DiscoverySaasDeleteDosDto
            {
                DossierId = folderId
            };
            // The id travels in the DELETE body as DossierId, not in this path.
            const string url = $"api/v1/folder/delete";

            var response = await RunAsync(() => _httpService.DeleteAsync(url, deleteDosDto));
            
            // Whatever status the response carries is passed through unchanged, e.g. 404 gives
            // 404.
            return (int) response.StatusCode;
        }

        public async Task<int> DeleteFolders(int[] folderIds)
        {
            #region preco

            if (await PrepareAsync(() =>
                {
                    // A null or empty array fails validation, so an empty selection returns 500
                    // rather than sending a request with no ids.
                    if (folderIds == null || folderIds.Length==0 || !folderIds.Any())
                    {
                        throw new ArgumentNullException(nameof(folderIds));
                    }
                }, nameof(DeleteFolders)) == false)
            {
                return (int)HttpStatusCode.InternalServerError;
            }
            #endregion

            var deleteDossiersDto = new DiscoverySaasDeleteDossiersDto()
            {
                DosIds = folderIds
            };
            // All ids go in one request body as DosIds, so one status code covers the whole batch.
            const string url = $"api/v1/folder/delete/folders";

            var response = await RunAsync(() => _httpService.DeleteAsync(url, deleteDossiersDto));

            return (int)response.StatusCode;
        }

        #region Private methods

        private DiscoverySaasCreateDosDto GenerateCreateDosDto(string clientPcfCode, string folderLabel, int licNumero, string artCode)
        {
            // The connected user is read from _userService.AuthentifiedUser at call time; its
            // PcfCode and Email become TiersConnected and ContactConnected.
            var result = new DiscoverySaasCreateDosDto
            {
                Label = folderLabel,
                PcfCode = clientPcfCode,
                UserConnected = new DiscoverySaasUserDto
                {
                    TiersConnected = _userService.AuthentifiedUser.PcfCode,
                    ContactConnected = _userService.AuthentifiedUser.Email
                },
                ArticleCode = artCode,
                LicenceNumero = licNumero,
            };

            return result;
        }

        #endregion
    }
}
