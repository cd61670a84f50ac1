using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The SaaS collaborators of the signed-in account (mes-collaborateurs), page by page; the view
/// model holds the rows of the page shown last and the count of all matching collaborators.
/// </summary>
public interface ISaasCollaboratorListViewModel : IViewModelList<SaasCollaboratorModel>
{
    int TotalItems { get; }

    SaasTierType UserTiersType { get; }

    /// <summary>
    /// One page of collaborators. <paramref name="filters"/> are the grid's raw filters; the query is
    /// made of <paramref name="fields"/>, which the view builds from them.
    /// </summary>
    Task<PaginatedResponse<SaasCollaboratorModel>> GetSaasCollaborator<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;
}

public class SaasCollaboratorListViewModel : ViewModelBase<SaasCollaboratorModel>, ISaasCollaboratorListViewModel
{
    private readonly ISaasUserService _saasUserService;
    private readonly IUserService _userService;
    private List<SaasCollaboratorModel> _collaborators = new();

    public SaasCollaboratorListViewModel(ISaasUserService saasUserService, IUserService userService)
    {
        _saasUserService = saasUserService;
        _userService = userService;
        Model = new SaasCollaboratorModel();
    }

    public int TotalItems { get; private set; }

    public SaasTierType UserTiersType => _userService.SaasTierType;

    public async Task<PaginatedResponse<SaasCollaboratorModel>> GetSaasCollaborator<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        var query = GridQuery.Create(skip, take, sortedColumn, sortDirection, ListSortDirection.Ascending, fields);
        var response = await _saasUserService.GetSaasCollaboratorModelByPcfCode(_userService.PcfCode, query, cancellationToken)
                       ?? new PaginatedResponse<SaasCollaboratorModel>();
        _collaborators = response.Datas?.ToList() ?? new List<SaasCollaboratorModel>();
        TotalItems = response.TotalItems;
        return response;
    }

    /// <summary>A collaborator just created: shown at once, before the grid reloads its page.</summary>
    public void Add(SaasCollaboratorModel collaborator)
    {
        if (collaborator is null)
        {
            return;
        }
        _collaborators.Add(collaborator);
        TotalItems++;
        StateHasChanged();
    }

    public IEnumerator<SaasCollaboratorModel> GetEnumerator() => _collaborators.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
