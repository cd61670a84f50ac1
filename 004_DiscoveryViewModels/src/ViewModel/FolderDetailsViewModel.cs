using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Dto.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// One SaaS folder (its details are the model) and the collaborators attached to it, with their
/// dissociation and the end of their Citrix sessions.
/// </summary>
public interface IFolderDetailsViewModel : IViewModel<FolderDetailsModel>
{
    /// <summary>The folder's id; set by the view before the view model loads.</summary>
    int FolderId { get; set; }

    SaasTierType TierType { get; }

    /// <summary>True when the signed-in account has at least one SaaS collaborator.</summary>
    bool HasAnySaasCollaborator { get; }

    string? CurrentUserPcfCode { get; }

    /// <summary>Reads <see cref="HasAnySaasCollaborator"/> again.</summary>
    Task RefreshSaasCollab();

    /// <summary>
    /// One page of the folder's collaborators: those of the folder's account when
    /// <paramref name="isFolderTiersContact"/> is true, the others (the firm's) otherwise.
    /// </summary>
    Task<PaginatedResponse<SaasCollaboratorModel>> GetCollabsAttachedTofolderById(int folderId, bool isFolderTiersContact,
        PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>Dissociates the collaborator from the folder; returns the status code.</summary>
    Task<int> AssociateDissociate(string email, string? pcfCode, int license);

    /// <summary>Ends the collaborator's Citrix session; returns the status code.</summary>
    Task<int> KillUserCitrixSession(string email);
}

public class FolderDetailsViewModel : ViewModelBase<FolderDetailsModel>, IFolderDetailsViewModel
{
    private readonly ISaasFolderService _saasFolderService;
    private readonly ISaasUserService _saasUserService;
    private readonly IContactService _contactService;
    private readonly IUserService _userService;

    public FolderDetailsViewModel(ISaasFolderService saasFolderService, ISaasUserService saasUserService,
        IContactService contactService, IUserService userService)
    {
        _saasFolderService = saasFolderService;
        _saasUserService = saasUserService;
        _contactService = contactService;
        _userService = userService;
        Model = new FolderDetailsModel();
    }

    public int FolderId { get; set; }

    public SaasTierType TierType => _userService.SaasTierType;

    public bool HasAnySaasCollaborator { get; private set; }

    public string? CurrentUserPcfCode => _userService.PcfCode;

    protected override async Task InitializeCoreAsync()
    {
        var details = FolderId > 0
            ? _saasFolderService.GetFolderDetailsById(FolderId, TierType.IsMixedSaasClient())
            : Task.FromResult(new FolderDetailsModel());
        var anyCollaborator = _contactService.HasAnySaasCollaborator();
        Model = await details ?? new FolderDetailsModel();
        HasAnySaasCollaborator = (await anyCollaborator).Item2;
    }

    public async Task RefreshSaasCollab()
    {
        HasAnySaasCollaborator = (await _contactService.HasAnySaasCollaborator()).Item2;
        StateHasChanged();
    }

    public Task<PaginatedResponse<SaasCollaboratorModel>> GetCollabsAttachedTofolderById(int folderId, bool isFolderTiersContact,
        PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _saasUserService.GetCollabsAttachedTofolderById(folderId, isFolderTiersContact, paginateQuery, _userService.AuthentifiedUser?.Email, cancellationToken);

    /// <summary>The licence travels with the folder; the request names the folder.</summary>
    public Task<int> AssociateDissociate(string email, string? pcfCode, int license)
    {
        var dto = new DiscoveryAssociateDissociateDto
        {
            PcfCode = string.IsNullOrEmpty(pcfCode) ? Model.PcfCode : pcfCode,
            DetachFolderFromContactsList = { [FolderId > 0 ? FolderId : Model.FolderId] = new List<string> { email } }
        };
        return _contactService.AssociateDissociate(dto);
    }

    public Task<int> KillUserCitrixSession(string email) => _saasUserService.KillUserCitrixSession(email);
}
