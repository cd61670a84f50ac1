/*
 * Lists the account's credit notes for two views. The desktop grid passes its own PaginateQuery,
 * while the mobile list calls the count overload, which builds a query from the filter properties.
 * Both paths wait for the user service's tiers to load and query with its PcfCode. Each then keeps
 * the returned page for enumeration and records TotalItems. ExportItemsOutOfLimits compares
 * TotalItems with the fixed export limit, and exports go through the credit service rather than
 * the bill service.
 */
using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Exports;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The credit notes of the account, one page at a time (desktop grid) or the first N (mobile list,
/// with the filters of the mobile filter panel), and their export.
/// </summary>
public interface ICreditListViewModel : IViewModelList<CreditModel>
{
    int ItemsPerPage { get; set; }

    /// <summary>The number of credits matching the last query.</summary>
    int TotalItems { get; }

    /// <summary>The most credits one export can hold.</summary>
    int ExportItemsLimit { get; }

    bool ExportItemsOutOfLimits { get; }

    string? Number { get; set; }

    DateTime StartDateLocal { get; set; }

    DateTime EndDateLocal { get; set; }

    string? AmountAllTaxes { get; set; }

    string? Typology { get; set; }

    /// <summary>The first <paramref name="count"/> credits matching the mobile filters, newest first.</summary>
    Task<PaginatedResponse<CreditModel>> GetCreditsAsync(int count);

    Task<PaginatedResponse<CreditModel>> GetCreditsAsync(PaginateQuery query);

    Task<ExportDataDto> ExportCreditsAsync(ExportType exportType, PaginateQuery query);
}

public class CreditListViewModel : ViewModelBase<CreditModel>, ICreditListViewModel
{
    public const int DefaultExportItemsLimit = 1000;

    private readonly IBillService _billService;
    private readonly ICreditService _creditService;
    private readonly IUserService _userService;
    private List<CreditModel> _credits = new();

    public CreditListViewModel(IBillService billService, ICreditService creditService, IUserService userService)
    {
        _billService = billService;
        _creditService = creditService;
        _userService = userService;
    }

    public int ItemsPerPage { get; set; } = 10;

    public int TotalItems { get; private set; }

    public int ExportItemsLimit => DefaultExportItemsLimit;

    /// <summary>
    /// Compares with the last query run only. For example, 1000 matching credits are within the
    /// limit and 1001 are out.
    /// </summary>
    public bool ExportItemsOutOfLimits => TotalItems > ExportItemsLimit;

    public string? Number { get; set; }

    public DateTime StartDateLocal { get; set; }

    public DateTime EndDateLocal { get; set; }

    public string? AmountAllTaxes { get; set; }

    public string? Typology { get; set; }

    /// <summary>
    /// Initialization only waits for the tiers so that PcfCode is known; no credits are read until
    /// a GetCreditsAsync call.
    /// </summary>
    protected override Task InitializeCoreAsync() => _userService.WaitTiersLoadedTask;

    public Task<PaginatedResponse<CreditModel>> GetCreditsAsync(int count)
    {
        var fields = new List<Field>();
        MobileListFilter.AddContains(fields, nameof(CreditModel.Number), Number);
        MobileListFilter.AddDateRange(fields, nameof(CreditModel.DateLocal), StartDateLocal, EndDateLocal);
        MobileListFilter.AddAmount(fields, nameof(CreditModel.AmountAllTaxes), AmountAllTaxes);
        MobileListFilter.AddEquals(fields, nameof(CreditModel.Typology), Typology);

        // Newest first by credit date, whatever order the mobile list last used.
        var sort = new List<SortParameter> { new(nameof(CreditModel.DateLocal), ListSortDirection.Descending) };
        // Always the first page. Math.Max keeps the size at one or more, so a count of 0 or -5
        // still asks for 1 credit.
        return GetCreditsAsync(new PaginateQuery(0, Math.Max(count, 1), sort, fields));
    }

    public async Task<PaginatedResponse<CreditModel>> GetCreditsAsync(PaginateQuery query)
    {
        // Waited for again because a grid may ask for a page before initialization finishes.
        await _userService.WaitTiersLoadedTask;
        var response = await _billService.GetCreditsAsync(_userService.PcfCode, query)
                       ?? new PaginatedResponse<CreditModel>();
        _credits = (response.Datas ?? Enumerable.Empty<CreditModel>()).ToList();
        TotalItems = response.TotalItems;
        // Built over the stored list, so the caller and the enumerator see the same items.
        return new PaginatedResponse<CreditModel>(_credits, TotalItems);
    }

    public async Task<ExportDataDto> ExportCreditsAsync(ExportType exportType, PaginateQuery query)
    {
        await _userService.WaitTiersLoadedTask;
        // A null export becomes an empty ExportDataDto, so callers never receive null.
        return await _creditService.ExportCreditsAsync(_userService.PcfCode, exportType, query) ?? new ExportDataDto();
    }

    public IEnumerator<CreditModel> GetEnumerator() => _credits.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
