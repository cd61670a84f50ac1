using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The computers a licence of the signed-in account is installed on. The desktop grid reads page by
/// page; the mobile list grows by batches. The view model holds the rows read last (the page, or the
/// whole mobile list).
/// </summary>
public interface ISoftwareSetupViewModel : IViewModelList<SoftwareSetupModel>
{
    /// <summary>Set by the view from the licence shown (as are the two below).</summary>
    int License { get; set; }

    /// <summary>The software build the setups are listed for.</summary>
    int FicheTechniqueMaitreId { get; set; }

    int StationCount { get; set; }

    int ItemsPerPage { get; set; }

    int TotalItems { get; }

    Task<PaginatedResponse<SoftwareSetupModel>> GetSoftwareSetupAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;

    /// <summary>Reads the next batch (from <paramref name="skip"/>) and returns the whole list read so far.</summary>
    Task<List<SoftwareSetupModel>> GetSoftwareSetupAsync(int skip, int take);
}

public class SoftwareSetupViewModel : ViewModelBase<SoftwareSetupModel>, ISoftwareSetupViewModel
{
    private const string DefaultSortColumn = nameof(SoftwareSetupModel.ComputerIndex);

    private readonly ISoftwareDetailService _softwareDetailService;
    private readonly IUserService _userService;
    private List<SoftwareSetupModel> _setups = new();

    public SoftwareSetupViewModel(ISoftwareDetailService softwareDetailService, IUserService userService)
    {
        _softwareDetailService = softwareDetailService;
        _userService = userService;
        Model = new SoftwareSetupModel();
    }

    public int License { get; set; }

    public int FicheTechniqueMaitreId { get; set; }

    public int StationCount { get; set; }

    public int ItemsPerPage { get; set; }

    public int TotalItems { get; private set; }

    public async Task<PaginatedResponse<SoftwareSetupModel>> GetSoftwareSetupAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        var response = await ReadAsync(GridQuery.Create(skip, take, string.IsNullOrWhiteSpace(sortedColumn) ? DefaultSortColumn : sortedColumn,
            sortDirection, ListSortDirection.Ascending, fields), cancellationToken);
        _setups = response.Datas.ToList();
        return response;
    }

    public async Task<List<SoftwareSetupModel>> GetSoftwareSetupAsync(int skip, int take)
    {
        var response = await ReadAsync(GridQuery.Create(skip, take, DefaultSortColumn, null, ListSortDirection.Ascending, null), CancellationToken.None);
        if (skip == 0)
        {
            _setups.Clear();
        }
        _setups.AddRange(response.Datas);
        return _setups.ToList();
    }

    private async Task<PaginatedResponse<SoftwareSetupModel>> ReadAsync(PaginateQuery query, CancellationToken cancellationToken)
    {
        var response = await _softwareDetailService.GetSoftwareSetupsAsync(_userService.PcfCode, License, StationCount, FicheTechniqueMaitreId, query, cancellationToken)
                       ?? new PaginatedResponse<SoftwareSetupModel>();
        response.Datas ??= Enumerable.Empty<SoftwareSetupModel>();
        TotalItems = response.TotalItems;
        return response;
    }

    public IEnumerator<SoftwareSetupModel> GetEnumerator() => _setups.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
