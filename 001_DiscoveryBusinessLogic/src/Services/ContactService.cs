/*
 * Wraps the contacts API for SaaS collaborators. It attaches folders (dossiers) to contacts and
 * detaches them, checks whether an email or the current tier has SaaS collaborators, deletes SaaS
 * contacts, and reads, creates and reassigns primary contacts. Mutating calls set UserConnected
 * from the authenticated user's email and PcfCode. Inputs are checked in a PrepareAsync lambda
 * that throws on bad data, and a false result returns 400 with no request sent. Results are status
 * codes, sometimes paired with content. On a failed read the content is a default (false or 0) and
 * only the status is kept.
 */
using Privivan.Common;
using System.Text.Json;
using Discovery.BusinessLogic.Extensions;
using Discovery.Dto;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.Dto.Saas;
using Privivan.WebApi.Si.Dto.Contacts;

namespace Discovery.BusinessLogic.Services;

public class ContactService : DiscoveryServiceBase, IContactService
{
    private readonly IHttpService _httpService;
    private readonly IUserService _userService;
    private readonly ITierService _tierService;
    private readonly ILoginService _loginService;

    public ContactService(IHttpService httpService,
        IUserService userService,
        ITierService tierService,
        ILoginService loginService,
        ILoggerService loggerService,
        IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
        _tierService = tierService;
        _loginService = loginService;
    }

    /// <summary>
    /// Copies the authenticated user's email and full name, plus one dossier entry per id.
    /// </summary>
    private DiscoverySaasAttachDetachContactDto CreateSaasAttachDetachContactDto(int[] dosIds)
    {
        return new DiscoverySaasAttachDetachContactDto
        {
            CctEmail = _userService.AuthentifiedUser.Email,
            Dossiers = CreateSaasDossierDto(dosIds),
            UserInfo = _userService.AuthentifiedUser.CompleteName
        };
    }

    private DiscoverySaasDossierDto[] CreateSaasDossierDto(int[] dosIds)
    {
        // Keeps the order of the input. An empty array gives an empty Dossiers array.
        return dosIds.Select(x => new DiscoverySaasDossierDto { DosId = x }).ToArray();
    }

    /// <summary>
    /// A request is valid only with a PcfCode and at least one of the four lists non-empty. The
    /// keys of both folder-to-contacts maps must be positive, and so must every folder id in both
    /// contact-to-folders value lists. Example: a PcfCode with only RattachContactToFoldersList =
    /// {x: [12, 0]} fails because of the 0.
    /// </summary>
    private bool IsDiscoveryAssociateDissociateDtoValid(DiscoveryAssociateDissociateDto dto)
    {
        if (string.IsNullOrEmpty(dto.PcfCode) || 
            (dto.RattachFolderToContactsList.Count == 0 && 
             dto.RattachContactToFoldersList.Count == 0 &&
             dto.DetachFolderFromContactsList.Count == 0 &&
             dto.DetachContactFromFoldersList.Count == 0))
        {
            return false;
        }

        if (dto.RattachFolderToContactsList.Any(item => item.Key <= 0))
        {
            return false;
        }

        if (dto.RattachContactToFoldersList.Any(item => item.Value.Any(dosId => dosId <= 0)))
        {
            return false;
        }

        if (dto.DetachFolderFromContactsList.Any(item => item.Key <= 0))
        {
            return false;
        }

        if (dto.DetachContactFromFoldersList.Any(item => item.Value.Any(dosId => dosId <= 0)))
        {
            return false;
        }

        return true;
    }

    public async Task<int> AssociateDissociate(DiscoveryAssociateDissociateDto dto, bool forceDelete = false)
    {
        // UserConnected is set before validation, so the caller's DTO is changed even when the
        // request is rejected with 400.
        dto.UserConnected = new DiscoverySaasUserDto
        {
            ContactConnected = _userService.AuthentifiedUser.Email,
            TiersConnected = _userService.AuthentifiedUser.PcfCode
        };
        if (!await PrepareAsync(() =>
        {
            if (!IsDiscoveryAssociateDissociateDtoValid(dto))
            {
                throw new ArgumentException(nameof(IsDiscoveryAssociateDissociateDtoValid));
            }
        }, nameof(AssociateDissociate)))
        {
            return 400;
        }

        // forceDelete goes into the route through bool.ToString, which gives "True" or "False".
        var url = $"api/v1/contacts/collabs/folders/assignments/{forceDelete}";

        var responseMessage = await RunAsync(async () => await _httpService.PutJsonAsync(url, dto));
        return (int)responseMessage.StatusCode;
    }

    /// <summary>
    /// Valid only when DetachContactFromFoldersList is the sole non-empty list and a PcfCode is
    /// present. Unlike the general check, the ids inside are not range-checked here.
    /// </summary>
    private bool IsDiscoveryAssociateDissociateDtoValidForDissociateAllFolders(DiscoveryAssociateDissociateDto dto)
    {
        if (string.IsNullOrEmpty(dto.PcfCode) ||
            dto.RattachFolderToContactsList.Count != 0 ||
            dto.RattachContactToFoldersList.Count != 0 ||
            dto.DetachFolderFromContactsList.Count != 0 ||
            dto.DetachContactFromFoldersList.Count == 0)
        {
            return false;
        }

        return true;
    }

    public async Task<int> DissociateAllFoldersByCollaboratorEmail(DiscoveryAssociateDissociateDto dto, bool forceDelete = false)
    {
        // Any PcfCode the caller passed is replaced with CurrentUser's, while UserConnected comes
        // from AuthentifiedUser. The two users are read separately.
        dto.PcfCode = _userService.CurrentUser.PcfCode;

        dto.UserConnected = new DiscoverySaasUserDto
        {
            ContactConnected = _userService.AuthentifiedUser.Email,
            TiersConnected = _userService.AuthentifiedUser.PcfCode
        };

        if (!await PrepareAsync(() =>
        {
            if (!IsDiscoveryAssociateDissociateDtoValidForDissociateAllFolders(dto))
            {
                throw new ArgumentException(nameof(IsDiscoveryAssociateDissociateDtoValidForDissociateAllFolders));
            }
        }, nameof(DissociateAllFoldersByCollaboratorEmail)))
        {
            return 400;
        }

        var url = $"api/v1/contacts/collab/folders/dissociation/{forceDelete}";

        var responseMessage = await RunAsync(async () => await _httpService.PutJsonAsync(url, dto));
        return (int)responseMessage.StatusCode;
    }

    public async Task<(int StatusCode, bool Content)> IsSaasCollaborator(string email)
    {
        if (!await PrepareAsync(() =>
        {
            // IsNullOrWhiteSpace already covers null and empty. A rejected email gives (400,
            // false) with no request sent.
            if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException(nameof(email));
            }
        }, nameof(IsSaasCollaborator)))
        {
            return (400, false);
        }

        var url = $"api/v1/contacts/tiers/{email}/collaborateur/saas";

        var responseMessage = await RunAsync(async () => await _httpService.GetAsync<bool>(url));
        // On failure the API status is returned with false. On success the status is reported as
        // 200 together with the returned flag.
        if (!responseMessage.IsSuccess)
        {
            return ((int)responseMessage.StatusCode, false);
        }
        return (200, responseMessage.Content);
    }

    public async Task<(int StatusCode, bool Content)> HasAnySaasCollaborator()
    {
        if (!await PrepareAsync(() =>
        {
            // Needs the current tier's PcfCode, which becomes part of the route. A missing code
            // gives (400, false).
            if (string.IsNullOrEmpty(_tierService.PcfCode))
            {
                throw new ArgumentNullException(nameof(_tierService.PcfCode));
            }
        }, nameof(HasAnySaasCollaborator)))
        {
            return (400, false);
        }

        var url = $"api/v1/contacts/tiers/{_tierService.PcfCode}/any/collaborateur/saas";

        var responseMessage = await RunAsync(async () => await _httpService.GetAsync<bool>(url));
        if (!responseMessage.IsSuccess)
        {
            return ((int)responseMessage.StatusCode, false);
        }

        return (200, responseMessage.Content);
    }

    public async Task<int> DeleteSaasContacts(DiscoverySaasDeleteContactsDto contacts)
    {
        if (!await PrepareAsync(() =>
            {
                // A null contacts object and an empty Emails list both raise
                // ArgumentNullException, so both return 400.
                if (contacts == null || !contacts.Emails.Any())
                {
                    throw new ArgumentNullException(nameof(contacts));
                }
            }, nameof(DeleteSaasContacts)))
        {
            return 400;
        }

        // Here UserConnected is set only after validation passes, unlike AssociateDissociate.
        contacts.UserConnected = new DiscoverySaasUserDto
        {
            ContactConnected = _userService.AuthentifiedUser.Email,
            TiersConnected = _userService.AuthentifiedUser.PcfCode
        };

        var url = $"api/v1/contacts/delete/saas";

        var responseMessage = await RunAsync(async () => await _httpService.DeleteAsync(url, contacts));
        return (int)responseMessage.StatusCode;
    }

    public async Task<(int StatusCode, int Content)> GetPrimaryContactId(string pcfCode)
    {
        // pcfCode is not validated. On a failed call the id returned is 0, so callers should check
        // the status code first.
        var url = $"api/v1/contacts/{pcfCode}/primary";

        var responseMessage = await RunAsync(async () => await _httpService.GetAsync<int>(url));
        if (!responseMessage.IsSuccess)
        {
            return ((int)responseMessage.StatusCode, 0);
        }
        return (200, responseMessage.Content);
    }


    public async Task<(int StatusCode, ContactActivationDto Content)> GetContactByEmail(string email)
    {
        var url = $"api/v1/contacts/by-email/{email}";

        // Status and content are returned as received, whether or not the call succeeded.
        var responseMessage = await RunAsync(async () => await _httpService.GetAsync<ContactActivationDto>(url));
        return ((int)responseMessage.StatusCode, responseMessage.Content);
    }

    public async Task<(int StatusCode, ContactActivationDto Content)> CreateContactWithExpertAsync(ContactActivationDto contactActivationDto, string creator)
    {
        // A pending primary user with the Discovery_Administrator profile is created through the
        // login service first. Its ContactId is copied into the DTO before the POST, so the API
        // receives the new id.
        var us = contactActivationDto.ConvertToUserModel();
        us.Status = Enumerations.UserStatus.Pending;
        us.IsPrimaryContact = true;
        
        us.AllProfiles = new List<string>{"Discovery_Administrator"};
        var resultUser = await _loginService.CreateUser(us);
        contactActivationDto.ContactId = resultUser.ContactId;
        
        var url = $"api/v1/contacts/from-activation/{creator}";
        
        var responseMessage =
            await RunAsync<ContactActivationDto>(async () =>
                await _httpService.PostJsonAsync<ContactActivationDto>(url, contactActivationDto));
        return ((int)responseMessage.StatusCode, responseMessage.Content);
    }

    public async Task<int> SetPrimaryContactId(string fromContactId, string toContactId)
    {
        var url = $"api/v1/contacts/primary/{fromContactId}/{toContactId}";

        // The PUT has a null body, because both contact ids travel in the route. Only the status
        // code is returned.
        var responseMessage = await RunAsync<int?>(async () => await _httpService.PutJsonAsync<int?>(url, null));
        return (int)responseMessage.StatusCode;
    }
}
