using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// One client of the signed-in expert or reseller (its details are the model) and the SaaS folders
/// of that client that the signed-in account can reach, with their deletion and the detachment of
/// the account's collaborators from them.
/// </summary>
public interface IClientFoldersListViewModel : IViewModel<ClientModel>
{
    /// <summary>The client's PCF code, set by the view before the view model loads.</summary>
    string? PcfCodeClient { get; set; }

    /// <summary>True when the signed-in account is a reseller; set by the view before loading.</summary>
    bool IsRvd { get; set; }

    /// <summary>The client's licence the reseller works on; set by the view before loading.</summary>
    int LicNumero { get; set; }

    SaasTierType ExpertTiersType { get; }

    /// <summary>The signed-in account's PCF code.</summary>
    string? ExpertPcfCode { get; }

    Task<IEnumerable<int>> GetProcessFoldersId();

    Task<PaginatedResponse<SaasFolderModel>> GetClientsFoldersByRvd(int licence, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<PaginatedResponse<SaasFolderModel>> GetClientsFoldersByExpert(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>True when the deletion of the folders was accepted.</summary>
    Task<bool> DeleteFolders(params int[] folderIds);

    /// <summary>Detaches the signed-in account's collaborators from the folders; true when done.</summary>
    Task<bool> DetachContacts(params int[] folderIds);
}

public class ClientFoldersListViewModel : ViewModelBase<ClientModel>, IClientFoldersListViewModel
{
    /// <summary>The type segment of the client details address, for a reseller or an expert.</summary>
    public const string RvdDetailsType = "rvd";
    public const string ExpertDetailsType = "expert";

    private readonly ISaasUserService _saasUserService;
    private readonly ISaasFolderService _saasFolderService;
    private readonly IUserService _userService;

    public ClientFoldersListViewModel(ISaasUserService saasUserService, ISaasFolderService saasFolderService, IUserService userService)
    {
        _saasUserService = saasUserService;
        _saasFolderService = saasFolderService;
        _userService = userService;
        Model = new ClientModel();
    }

    /// <summary>The address of a client's folders page in the SaaS console.</summary>
    public static string ViewUrl(string? pcfCode) => string.Format(PageUrls.ExpertClientsListDetailClient, pcfCode);

    public string? PcfCodeClient { get; set; }

    public bool IsRvd { get; set; }

    public int LicNumero { get; set; }

    public SaasTierType ExpertTiersType => _userService.SaasTierType;

    public string? ExpertPcfCode => _userService.PcfCode;

    private string? UserEmail => _userService.AuthentifiedUser?.Email;

    protected override async Task InitializeCoreAsync()
    {
        if (string.IsNullOrEmpty(PcfCodeClient))
        {
            Model = new ClientModel();
            return;
        }

        Model = await _saasUserService.GetClientDetails(PcfCodeClient, IsRvd ? RvdDetailsType : ExpertDetailsType, IsRvd ? LicNumero : 0)
                ?? new ClientModel();
    }

    public Task<IEnumerable<int>> GetProcessFoldersId() => _saasFolderService.GetProcessingDeleteFolderIds();

    public Task<PaginatedResponse<SaasFolderModel>> GetClientsFoldersByRvd(int licence, PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _saasFolderService.RvdAccessibleFoldersByLicence(licence, UserEmail!, paginateQuery, cancellationToken);

    public Task<PaginatedResponse<SaasFolderModel>> GetClientsFoldersByExpert(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _saasFolderService.ExpertAccessibleFolders(PcfCodeClient!, UserEmail!, paginateQuery, cancellationToken);

    public async Task<bool> DeleteFolders(params int[] folderIds)
    {
        if (folderIds is null || folderIds.Length == 0)
        {
            return false;
        }
        return (await _saasFolderService.DeleteFolders(folderIds)).IsSuccess();
    }

    public async Task<bool> DetachContacts(params int[] folderIds)
    {
        if (folderIds is null || folderIds.Length == 0 || string.IsNullOrEmpty(ExpertPcfCode))
        {
            return false;
        }
        return (await _saasUserService.DetachFoldersContactsByPcfCodes(folderIds, new[] { ExpertPcfCode })).IsSuccess();
    }
}
