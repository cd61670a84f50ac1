using System.Collections;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The SaaS folders of the signed-in account (mes-dossiers), page by page; the view model holds the
/// rows of the page shown last.
/// </summary>
public interface IFolderListViewModel : IViewModelList<SaasFolderModel>
{
    /// <summary>The ids of the folders whose deletion is still running.</summary>
    Task<IEnumerable<int>> GetProcessFoldersId();

    Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>True when the deletion of the folders was accepted.</summary>
    Task<bool> DeleteFolders(int[] folderIds);
}

public class FolderListViewModel : ViewModelBase<SaasFolderModel>, IFolderListViewModel
{
    private readonly ISaasFolderService _saasFolderService;
    private List<SaasFolderModel> _folders = new();

    public FolderListViewModel(ISaasFolderService saasFolderService)
    {
        _saasFolderService = saasFolderService;
        Model = new SaasFolderModel();
    }

    public Task<IEnumerable<int>> GetProcessFoldersId() => _saasFolderService.GetProcessingDeleteFolderIds();

    public async Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
    {
        var response = await _saasFolderService.GetFoldersByPcfCode(paginateQuery, cancellationToken)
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
