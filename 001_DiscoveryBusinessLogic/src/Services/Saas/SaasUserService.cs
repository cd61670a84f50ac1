/*
 * Wraps a remote SaaS HTTP API for collaborator, contact, client and collaborator-limit queries,
 * plus contact detach/assign and session-kill actions. Most methods follow one path: a
 * PrepareAsync check that returns a fallback value when it fails, then a relative URL built from
 * path segments (plus paging parameters through AppendQueryToUrl), then a call through the HTTP
 * service wrapped in RunAsync, then mapping or passing through the returned DTOs. A failed result
 * becomes an empty collection, a new model, 0, false or a numeric status code. The connected
 * user's PCF code and email come from IUserService, either read at call time or from the snapshot
 * taken in the constructor.
 */
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;
using Privivan.Common;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;

namespace Discovery.BusinessLogic.Services.Saas;

/// <inheritdoc />
public class SaasUserService : DiscoveryServiceBase, ISaasUserService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    /// <summary>
    /// Holds what AuthentifiedUser returned when this service was built.
    /// AddRemovePreContactFromSaasCollab and GetRvdClientsListPaginated read it, while the other
    /// methods read _userService.AuthentifiedUser at call time.
    /// </summary>
    private readonly UserModel user;

    /// <inheritdoc />
    public SaasUserService(IHttpService httpService, ILoggerService loggerService, IErrorsService errorsService, IUserService userService, ILoginService loginService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        // The snapshot is taken before _loginService is assigned, and it is not refreshed later.
        user = userService.AuthentifiedUser;
        _loginService = loginService;
    }

    /// <inheritdoc />
    public TierModel? Tier
    {
        // Both accessors delegate to IUserService.Tier, so this class keeps no tier value of its
        // own.
        get
        {
            return _userService.Tier;
        }
        set
        {
            _userService.Tier = value;
        }
    }

    /// <summary>
    /// Récupère les utilisateurs(seulement ceux qui sont des Saas) paginé pour un client passé en paramètre
    /// </summary>
    /// <param name="pcfCode">Le code PCF du client</param>
    /// <param name="paginateQuery">Le paged query pour la pagination</param>
    /// <param name="cancellationToken">Le token d'annulation</param>
    /// <returns>Une liste paginée de SaasCollaboratorModel</returns>
    public async Task<PaginatedResponse<SaasCollaboratorModel>> GetSaasCollaboratorModelByPcfCode(string pcfCode, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
    {
        // pcfCode is concatenated without a check. For "ABC" the path is
        // "api/v2/saas/paginatedusers/ABC" before the paging query is appended.
        var url = "api/v2/saas/paginatedusers/" + pcfCode;
        url = url.AppendQueryToUrl(paginateQuery);
        var serializerOptions = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasCollaboratorDto>>(url, serializerOptions));
        // On failure the caller gets an empty page with a total of 0 rather than an exception.
        if (!getResult.IsSuccess)
            return new PaginatedResponse<SaasCollaboratorModel>(Enumerable.Empty<SaasCollaboratorModel>(), 0);

        // Only Datas is mapped, through Convert. TotalItems is passed through unchanged, so page
        // counts come from the server.
        return new PaginatedResponse<SaasCollaboratorModel>(getResult.Content.Datas.Convert(), getResult.Content.TotalItems);
    }


    /// <summary>
    /// Récupère les contacts SaaS rattaché à un dossier
    /// </summary>
    /// <param name="folderId">L'id du dossier</param>
    /// <param name="isFolderTiersContact">Si c'est un contact tiers</param>
    /// <param name="paginateQuery">Le paged query pour la pagination</param>
    /// <param name="email">L'email de recherche</param>
    /// <param name="cancellationToken">Le token d'annulation</param>
    /// <returns>Une liste paginée de SaasCollaboratorModel</returns>
    public async Task<PaginatedResponse<SaasCollaboratorModel>> GetCollabsAttachedTofolderById(int folderId, bool isFolderTiersContact, PaginateQuery paginateQuery, string? email, CancellationToken cancellationToken = default)
    {
        // The bool interpolates as "True" or "False", and a null email leaves an empty last
        // segment. For example, folder 12, true and no email give
        // "api/v1/saas/ContactAttachedFolder/12/True/".
        var url = $"api/v1/saas/ContactAttachedFolder/{folderId}/{isFolderTiersContact}/{email}";
        url = url.AppendQueryToUrl(paginateQuery);
        var serializerOptions = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<DiscoveryFilteredSaasCollaboratorDto>>(url, serializerOptions));
        if (!getResult.IsSuccess)
            return new PaginatedResponse<SaasCollaboratorModel>(Enumerable.Empty<SaasCollaboratorModel>(), 0);

        // Maps with ConvertFromSaas, whereas GetSaasCollaboratorModelByPcfCode maps the same DTO
        // type with Convert.
        return new PaginatedResponse<SaasCollaboratorModel>(getResult.Content.Datas.ConvertFromSaas(), getResult.Content.TotalItems);
    }

    /// <summary>
    /// Récupère les collaborateurs d'un dossier
    /// </summary>
    /// <param name="folderId">Id du dossier</param>
    /// <param name="clientPcfCode">Le code PCF du client, celui de l'utilisateur si vide</param>
    /// <returns>La liste des collaborateurs du dossier</returns>
    public async Task<IEnumerable<DiscoveryCollabFolderAccessDto>> GetAccessCollabsByFolder(int folderId, string clientPcfCode = "")
    {
        // An empty or null clientPcfCode falls back to the PCF code of the user service, so the
        // route always carries a code unless that is empty too.
        var pcfCode = string.IsNullOrEmpty(clientPcfCode) ? _userService.PcfCode : clientPcfCode;
        var url = $"api/v1/saas/folders/{folderId}/collabs/{pcfCode}";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        // The collaborator list is fetched with a POST that carries only the serializer options
        // and no payload.
        var getResult =
            await RunAsync(async () =>
                await _httpService.PostJsonAsync<IEnumerable<DiscoveryCollabFolderAccessDto>>(url, serializerOptions));
        if (!getResult.IsSuccess) return Enumerable.Empty<DiscoveryCollabFolderAccessDto>();

        return getResult.Content;
    }

    /// <summary>
    /// Récupère les collaborateurs experts d'un dossier.
    /// </summary>
    /// <param name="folderId">Id du dossier</param>
    /// <param name="pcfCode">Le code PCF du client</param>
    /// <param name="clientPcfCode">Le code PCF du dossier</param>
    /// <returns>Une liste de DiscoveryCollabFolderAccessDto</returns>
    public async Task<IEnumerable<DiscoveryCollabFolderAccessDto>> GetExpertAccessCollabsByFolder(int folderId, string pcfCode, string? clientPcfCode = null)
    {
        // The client segment is appended only when one is given. Folder 5 with pcfCode "A" yields
        // ".../folders/5/collabs/expert/A", and with clientPcfCode "B" it yields ".../expert/A/B".
        var url = $"api/v1/saas/folders/{folderId}/collabs/expert/{pcfCode}" + (string.IsNullOrEmpty(clientPcfCode) ? "" : "/" + clientPcfCode);
        var serializerOptions = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        var getResult =
            await RunAsync(async () =>
                await _httpService.GetAsync<IEnumerable<DiscoveryCollabFolderAccessDto>>(url, serializerOptions));
        if (!getResult.IsSuccess) return Enumerable.Empty<DiscoveryCollabFolderAccessDto>();

        return getResult.Content;
    }

    /// <summary>
    /// Récupère les détails des clients
    /// </summary>
    /// <param name="pcfCode">Le code PCF du client</param>
    /// <param name="licNumero">Le numéro de la licence</param>
    /// <param name="type">Le type de détails</param>
    /// <returns>Renvoi un ClientModel</returns>
    public async Task<ClientModel> GetClientDetails(string pcfCode, string type, int? licNumero = 0)
    {
        // The delegate holds the preconditions. When PrepareAsync reports false, a new empty
        // ClientModel is returned and no request is made.
        if (!await PrepareAsync(() =>
        {
            if (string.IsNullOrEmpty(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
            if (string.IsNullOrEmpty(type)) throw new ArgumentNullException(nameof(type));
        })) return new ClientModel();
        // licNumero defaults to 0, but an explicit null interpolates as an empty string. So
        // pcfCode "A", type "T" and null give "api/v1/saas/clients/A/info/T/".
        var url = $"api/v1/saas/clients/{pcfCode}/info/{type}/{licNumero}";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.GetAsync<DiscoverySaasClientDto>(url, serializerOptions));
        if (!getResult.IsSuccess) return new ClientModel();
        // The single client DTO is mapped with ConvertSIToClientModel.
        return getResult.Content.ConvertSIToClientModel();
    }

    /// <summary>
    /// Détache les contacts des dossiers
    /// </summary>
    /// <param name="ids">Tableau des Ids des dossiers</param>
    /// <param name="pcfCodes">Tableau de string des contacts à supprimer</param>
    public async Task<int> DetachFoldersContactsByPcfCodes(int[] ids, IEnumerable<string> pcfCodes)
    {
        // Empty ids or empty pcfCodes stop the call before any request, and the method returns
        // 500.
        if (!await PrepareAsync(() =>
        {
            if (!ids.Any()) throw new ArgumentNullException(nameof(ids));
            if (!pcfCodes.Any()) throw new ArgumentNullException(nameof(pcfCodes));
            // A folder id of 0 is rejected the same way as an empty array, even if other ids are
            // valid.
            if (ids.Any(i => i == 0)) throw new ArgumentNullException(nameof(ids));
        })) return 500;

        var ctdList = new List<DiscoverySaasDetachContactsDto>();

        // Builds one entry per folder id, each carrying the full contact list. Ids [3, 7] with
        // contacts ["A", "B"] give two entries: DosId 3 with [A, B], and DosId 7 with [A, B].
        foreach (var item in ids)
        {
            var ctd = new DiscoverySaasDetachContactsDto()
            {
                Contacts = pcfCodes.ToArray(),
                DosId = item
            };
            ctdList.Add(ctd);
        }

        var url = "api/v1/contacts/detach/folders/contacts";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        // All entries go in a single PUT. The int the server returns is not used, only whether the
        // call succeeded.
        var postResult =
            await RunAsync(async () =>
                await _httpService.PutJsonAsync<int>(url, ctdList, serializerOptions));

        if (!postResult.IsSuccess)
            return 500;

        // Success is reported as 204 and failure as 500. Callers get status-like codes rather than
        // the server's own response.
        return 204;
    }

    /// <summary>
    /// Récupère la liste de contacts du collab connecté
    /// </summary>
    /// <returns>Retourne la liste des utilisateur attribué au pcf de la société</returns>
    public async Task<IEnumerable<DiscoverySaasCollabAccessDto>> GetSaasCollabList()
    {
        if (!await PrepareAsync(() =>
        {
            // The route is built from the PCF code of AuthentifiedUser read at call time, so an
            // empty code returns an empty list without a request.
            if (string.IsNullOrEmpty(_userService.AuthentifiedUser.PcfCode)) throw new ArgumentNullException(nameof(_userService.AuthentifiedUser.PcfCode));
        })) return Enumerable.Empty < DiscoverySaasCollabAccessDto>();

        var url = $"api/v1/saas/collabs/{_userService.AuthentifiedUser.PcfCode}";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.GetAsync<IEnumerable<DiscoverySaasCollabAccessDto>>(url, serializerOptions));

        if (!getResult.IsSuccess)
            return Enumerable.Empty<DiscoverySaasCollabAccessDto>();

        return getResult.Content;
    }

    /// <summary>
    /// Récupère les nombre de collaborateurs attribués sur un dossier SaaS
    /// </summary>
    /// <returns>Le nombre maximum de collaborateurs</returns>
    public async Task<int> GetSaasCollabMaxNumbers()
    {
        // The code is read once before validation, so the check and the URL use the same value.
        var pcfCode = _userService.AuthentifiedUser.PcfCode;
        if (!await PrepareAsync(() =>
        {
            // Unlike most checks here, whitespace-only codes are rejected too.
            if (string.IsNullOrWhiteSpace(pcfCode)) throw new ArgumentNullException(nameof(pcfCode));
        })) return 0;

        var url = $"api/v1/saas/services/usable-collabs-limit/{pcfCode}";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.GetAsync<int>(url, serializerOptions));
        // Returns 0 both on a failed call and when the server's limit is 0, so callers cannot tell
        // the two apart from the value alone.
        if (!getResult.IsSuccess)
            return 0;

        return getResult.Content;
    }

    /// <summary>
    /// Modification de la liste de contacts du collab connecté
    /// </summary>
    /// <param name="contacts">Liste de collaborateurs à ajouter</param>
    public async Task<bool> AddRemovePreContactFromSaasCollab(DiscoveryAddRemoveSaasCollabContactsDto contacts)
    {
        if (!await PrepareAsync(() =>
        {
            if (contacts is null) throw new ArgumentNullException(nameof(contacts));
            // At least one of ContactsToAdd or ContactsToRemove must contain an item. A request
            // that changes nothing returns false without calling the server.
            if (!contacts.ContactsToAdd.Any() && !contacts.ContactsToRemove.Any()) throw new ArgumentNullException(nameof(contacts));
        })) return false;

        // Writes the connected identity into the caller's own DTO before posting. It uses the
        // constructor-time user snapshot, not a fresh read of AuthentifiedUser.
        contacts.UserConnected = new DiscoverySaasUserDto() { TiersConnected = user.PcfCode, ContactConnected = user.Email };

        var url = $"api/v1/saas/collabs/assign";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var getResult = await RunAsync(async () => await _httpService.PostJsonAsync<bool>(url, contacts, serializerOptions));

        if (!getResult.IsSuccess) return false;

        // The server's bool is returned as-is, so false can mean either a failed call or a refusal
        // reported by the server.
        return getResult.Content;
    }

    /// <summary>
    /// Récupère les clients pour RVD
    /// </summary>
    public async Task<PaginatedResponse<ClientModel>> GetRvdClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
    {
        if (!await PrepareAsync(() =>
        {
            // Uses the snapshot user's PCF code. If it is empty, a default PaginatedResponse is
            // returned instead of the explicit empty list with 0 used elsewhere.
            if (string.IsNullOrEmpty(user.PcfCode)) throw new ArgumentNullException(nameof(user.PcfCode));
        }))
            return new PaginatedResponse<ClientModel>();

        var url = $"api/v1/saas/rvd/{user.PcfCode}/clients";
        url = url.AppendQueryToUrl(paginateQuery);
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var getResult =
            await RunAsync(async () => await _httpService.GetAsync<PaginatedResponse<DiscoverySaasClientDto>>(url, serializerOptions));
        if (!getResult.IsSuccess)
            return new PaginatedResponse<ClientModel>();

        // Maps the page with ConvertSIToClientModels and keeps the server's TotalItems.
        return new PaginatedResponse<ClientModel>(getResult.Content.Datas.ConvertSIToClientModels(), getResult.Content.TotalItems);
    }

    /// <summary>
    /// Tuer la session citrix de l'utilisateur
    /// </summary>
    /// <param name="email">L'email de l'utilisateur</param>
    /// <returns>Code 200 si ok, 400 Si paramètres incorrects, 500 si erreurs de traitements</returns>
    public async Task<int> KillUserCitrixSession(string email)
    {
        var prepareResult = await PrepareAsync(() =>
        {
            if (string.IsNullOrEmpty(email)) throw new ArgumentNullException("PcfCode");
        });
        // The connected user's identity is built before the validation result is checked. It is
        // only used when validation passes.
        var userConnected = new DiscoverySaasUserDto()
        { ContactConnected = _userService.AuthentifiedUser.Email
          , TiersConnected = _userService.AuthentifiedUser.PcfCode
        };
        // A missing email yields 400 without a request. Separately, a failed request yields 500 at
        // the branch below.
        if (!prepareResult)
        {
            return 400;
        }

        var url = $"api/v1/saas/citrix/session/{email}/kill";
        var serializerOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        // The target email goes in the route, while the body carries the connected user's email
        // and PCF code. The non-generic PostJsonAsync reads no content, only IsSuccess.
        var getResult = await RunAsync(async () => await _httpService.PostJsonAsync(url, userConnected, serializerOptions));
        if (!getResult.IsSuccess)
        {
            return 500;
        }
        else
        {
            return 200;
        }
    }

    /// <inheritdoc />
    public async Task<IEnumerable<DiscoveryWwwTiersDto>> GetExpertClientsListAsync()
    {
        if (!await PrepareAsync(() =>
        {
            if (string.IsNullOrWhiteSpace(_userService.PcfCode)) throw new ArgumentNullException(nameof(_userService.PcfCode));
        })) return Enumerable.Empty<DiscoveryWwwTiersDto>();

        var url = $"api/v1/saas/{_userService.PcfCode}/clients";
        // No serializer options are passed here, unlike the other calls. The list arrives wrapped
        // in DiscoveryReturnDto and is unwrapped through Retour.
        var getResult = await RunAsync(async () => await _httpService.GetAsync<DiscoveryReturnDto<List<DiscoveryWwwTiersDto>>>(url));
        if (!getResult.IsSuccess)
            return Enumerable.Empty<DiscoveryWwwTiersDto>();

        return getResult.Content.Retour;
    }

    /// <inheritdoc />
    public async Task<Models.ConsoleSaas.CollabDetails.CollabDetailsModel> GetCollabDetailsModelByEmail(string email)
    {
        if (!await PrepareAsync(() =>
        {
            if (string.IsNullOrEmpty(email)) throw new ArgumentNullException(nameof(email));
        })) return new Models.ConsoleSaas.CollabDetails.CollabDetailsModel();
        // Queries the login users endpoint by email rather than a SaaS route.
        var url = $"api/v1/login/users/email/{email}";
        var getResult = await RunAsync(async () => await _httpService.GetAsync<Privivan.Authentification.Dtos.Users.UserDto?>(url));
        // A successful call that returns no user is treated like a failure and yields an empty
        // details model.
        if (!getResult.IsSuccess || getResult.Content is null) return new Models.ConsoleSaas.CollabDetails.CollabDetailsModel();

        // Only the first and last names are copied from the returned user. Every other field of
        // the model keeps its default.
        return new Models.ConsoleSaas.CollabDetails.CollabDetailsModel { FirstName = getResult.Content.FirstName, LastName = getResult.Content.LastName };
    }
}
