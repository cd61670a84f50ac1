using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Dto.Saas;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The assignment page of one SaaS folder (its details are the model): the collaborators that may
/// be given access to it, each with whether it already has the folder and a seat on its licence.
/// </summary>
public interface IFolderCollabAssignViewModel : IViewModel<FolderDetailsModel>
{
    /// <summary>Set by the view before loading (as are the flags below).</summary>
    int FolderId { get; set; }

    /// <summary>True for the collaborators of the folder's own account, false for the firm's ones.</summary>
    bool IsMyCollabs { get; set; }

    bool IsExpertManagement { get; set; }

    /// <summary>True when the folder belongs to a client of the signed-in account.</summary>
    bool IsClientFolder { get; set; }

    string? ClientPcfCode { get; set; }

    SaasTierType TierType { get; }

    IReadOnlyList<DiscoveryCollabFolderAccessDto> Collabs { get; }

    /// <summary>Gives the folder to the first collaborators and takes it back from the others; returns the status code.</summary>
    Task<int> AssociateDissociate(string[] toAssociate, string[] toDissociate, string? pcfCode, int license);
}

public class FolderCollabAssignViewModel : ViewModelBase<FolderDetailsModel>, IFolderCollabAssignViewModel
{
    private readonly ISaasFolderService _saasFolderService;
    private readonly ISaasUserService _saasUserService;
    private readonly IContactService _contactService;
    private readonly IUserService _userService;

    public FolderCollabAssignViewModel(ISaasFolderService saasFolderService, ISaasUserService saasUserService,
        IContactService contactService, IUserService userService)
    {
        _saasFolderService = saasFolderService;
        _saasUserService = saasUserService;
        _contactService = contactService;
        _userService = userService;
        Model = new FolderDetailsModel();
    }

    public int FolderId { get; set; }

    public bool IsMyCollabs { get; set; }

    public bool IsExpertManagement { get; set; }

    public bool IsClientFolder { get; set; }

    public string? ClientPcfCode { get; set; }

    public SaasTierType TierType => _userService.SaasTierType;

    public IReadOnlyList<DiscoveryCollabFolderAccessDto> Collabs { get; private set; } = new List<DiscoveryCollabFolderAccessDto>();

    protected override async Task InitializeCoreAsync()
    {
        if (FolderId <= 0)
        {
            Model = new FolderDetailsModel();
            Collabs = new List<DiscoveryCollabFolderAccessDto>();
            return;
        }

        var details = _saasFolderService.GetFolderDetailsById(FolderId, TierType.IsMixedSaasClient());
        var clientPcfCode = IsClientFolder ? ClientPcfCode : null;
        var collabs = IsMyCollabs
            ? _saasUserService.GetAccessCollabsByFolder(FolderId, clientPcfCode ?? string.Empty)
            : _saasUserService.GetExpertAccessCollabsByFolder(FolderId, _userService.PcfCode, clientPcfCode);

        Model = await details ?? new FolderDetailsModel();
        Collabs = (await collabs ?? Enumerable.Empty<DiscoveryCollabFolderAccessDto>())
            .OrderBy(c => c.ContactEmail)
            .ToList();
    }

    public Task<int> AssociateDissociate(string[] toAssociate, string[] toDissociate, string? pcfCode, int license)
    {
        var dto = new DiscoveryAssociateDissociateDto { PcfCode = string.IsNullOrEmpty(pcfCode) ? Model.PcfCode : pcfCode };
        if (toAssociate is { Length: > 0 })
        {
            dto.RattachFolderToContactsList[FolderId] = toAssociate.ToList();
        }
        if (toDissociate is { Length: > 0 })
        {
            dto.DetachFolderFromContactsList[FolderId] = toDissociate.ToList();
        }
        return _contactService.AssociateDissociate(dto);
    }
}
