using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The clients of the signed-in expert or reseller in the SaaS console (dossiers-clients), read page
/// by page by the view's data grid.
/// </summary>
public interface IClientsListViewModel : IViewModel<ClientModel>
{
    /// <summary>The SaaS tiers code of the signed-in account (e.g. "PRI", "XPRI", "RVD").</summary>
    string? ExpertTiersType { get; }

    Task<PaginatedResponse<ClientModel>> GetRvdClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<PaginatedResponse<ClientModel>> GetExpertClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);
}

public class ClientsListViewModel : ViewModelBase<ClientModel>, IClientsListViewModel
{
    private readonly ISaasUserService _saasUserService;
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public ClientsListViewModel(ISaasUserService saasUserService, ITierService tierService, IUserService userService)
    {
        _saasUserService = saasUserService;
        _tierService = tierService;
        _userService = userService;
        Model = new ClientModel();
    }

    public string? ExpertTiersType => _userService.SaasType;

    /// <summary>The expert list needs the tier loaded (the service gives nothing without it).</summary>
    protected override async Task InitializeCoreAsync()
    {
        await _tierService.Load();
    }

    public Task<PaginatedResponse<ClientModel>> GetRvdClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _saasUserService.GetRvdClientsListPaginated(paginateQuery, cancellationToken);

    public Task<PaginatedResponse<ClientModel>> GetExpertClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default)
        => _tierService.GetExpertClientsListPaginated(paginateQuery, cancellationToken);
}
