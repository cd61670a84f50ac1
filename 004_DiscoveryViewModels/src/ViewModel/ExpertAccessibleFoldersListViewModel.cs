using System.Collections;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The folders of the signed-in client that its accounting firm can reach (dossiers-expert), page
/// by page; the view model holds the rows of the page shown last.
/// </summary>
public interface IExpertAccessibleFoldersListViewModel : IViewModelList<SaasFolderModel>
{
    /// <summary>True when the signed-in account is a mixed SaaS client.</summary>
    bool IsClientMixte { get; }

    Task<IEnumerable<int>> GetProcessFoldersId();

    Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>True when the deletion of the folders was accepted.</summary>
    Task<bool> DeleteFolders(int[] folderIds);
}

public class ExpertAccessibleFoldersListViewModel : ViewModelBase<SaasFolderModel>, IExpertAccessibleFoldersListViewModel
{
    private readonly ISaasFolderService _saasFolderService;
    private readonly IUserService _userService;
    private List<SaasFolderModel> _folders = new();

    public ExpertAccessibleFoldersListViewModel(ISaasFolderService saasFolderService, IUserService userService)
    {
        _saasFolderService = saasFolderService;
        _userService = userService;
        Model = new SaasFolderModel();
    }

    public bool IsClientMixte => _userService.SaasTierType.IsMixedSaasClient();

    public Task<IEnumerable<int>> GetProcessFoldersId() => _saasFolderService.GetProcessingDeleteFolderIds();

    public async Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
    {
        var response = await _saasFolderService.ExpertAccessibleFolders(_userService.PcfCode, _userService.AuthentifiedUser?.Email!, paginateQuery, cancellationToken)
                       ?? new PaginatedResponse<SaasFolderModel>();
        _folders = response.Datas?.ToList() ?? new List<SaasFolderModel>();
        return response;
    }

    public async Task<bool> DeleteFolders(int[] folderIds)
    {
        if (folderIds is null || folderIds.Length == 0)
        {
            return false;
        }
        return (await _saasFolderService.DeleteFolders(folderIds)).IsSuccess();
    }

    public IEnumerator<SaasFolderModel> GetEnumerator() => _folders.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
