/*
 * Provides the account's bills for two views. The desktop grid passes its own PaginateQuery. The
 * mobile list passes a count, which is turned into a query from the filter properties, sorted
 * newest first. Every fetch and export first awaits the user service's tier-loading task, then
 * sends the service's PcfCode to the bill service. Each fetch overwrites the stored page and
 * TotalItems. Enumerating the view model yields only the bills from the most recent fetch,
 * whichever path made it.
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
/// The bills of the account, one page at a time (desktop grid) or the first N (mobile list, with the
/// filters of the mobile filter panel), and their export.
/// </summary>
public interface IBillsListViewModel : IViewModelList<BillModel>
{
    int ItemsPerPage { get; set; }

    /// <summary>The number of bills matching the last query.</summary>
    int TotalItems { get; }

    /// <summary>The most bills one export can hold.</summary>
    int ExportItemsLimit { get; }

    /// <summary>
    /// Depends on TotalItems, so it only reflects the most recent query.
    /// </summary>
    bool ExportItemsOutOfLimits { get; }

    string? Number { get; set; }

    DateTime StartDateLocal { get; set; }

    DateTime EndDateLocal { get; set; }

    string? AmountAllTaxes { get; set; }

    string? StatusBill { get; set; }

    string? PaymentMode { get; set; }

    string? Typology { get; set; }

    /// <summary>The first <paramref name="count"/> bills matching the mobile filters, newest first.</summary>
    Task<PaginatedResponse<BillModel>> GetBillsAsync(int count);

    Task<PaginatedResponse<BillModel>> GetBillsAsync(PaginateQuery query);

    Task<ExportDataDto> ExportBillsAsync(ExportType exportType, PaginateQuery query);
}

public class BillsListViewModel : ViewModelBase<BillModel>, IBillsListViewModel
{
    public const int DefaultExportItemsLimit = 1000;

    private readonly IBillService _billService;
    private readonly IUserService _userService;
    /// <summary>
    /// Replaced on every fetch. Starts empty, so enumerating before any fetch yields nothing.
    /// </summary>
    private List<BillModel> _bills = new();

    public BillsListViewModel(IBillService billService, IUserService userService)
    {
        _billService = billService;
        _userService = userService;
    }

    public int ItemsPerPage { get; set; } = 10;

    /// <summary>
    /// Stays 0 until the first fetch completes.
    /// </summary>
    public int TotalItems { get; private set; }

    public int ExportItemsLimit => DefaultExportItemsLimit;

    /// <summary>
    /// For example, 1001 matching bills gives true, and exactly 1000 gives false.
    /// </summary>
    public bool ExportItemsOutOfLimits => TotalItems > ExportItemsLimit;

    public string? Number { get; set; }

    public DateTime StartDateLocal { get; set; }

    public DateTime EndDateLocal { get; set; }

    public string? AmountAllTaxes { get; set; }

    public string? StatusBill { get; set; }

    public string? PaymentMode { get; set; }

    public string? Typology { get; set; }

    /// <summary>
    /// Initialization completes only once the tiers have loaded.
    /// </summary>
    protected override Task InitializeCoreAsync() => _userService.WaitTiersLoadedTask;

    public Task<PaginatedResponse<BillModel>> GetBillsAsync(int count)
    {
        var fields = new List<Field>();
        MobileListFilter.AddContains(fields, "Number", Number);
        MobileListFilter.AddDateRange(fields, "DateUtc", StartDateLocal, EndDateLocal);
        MobileListFilter.AddAmount(fields, "AmountAllTaxes", AmountAllTaxes);
        MobileListFilter.AddEquals(fields, "StatusBill", StatusBill);
        MobileListFilter.AddEquals(fields, "PaymentMode", PaymentMode);
        MobileListFilter.AddEquals(fields, "Typology", Typology);

        // Sorting on DateUtc descending puts the newest bills first.
        var sort = new List<SortParameter> { new("DateUtc", ListSortDirection.Descending) };
        // Math.Max keeps the requested size at least 1, so a count of 0 asks for one bill.
        return GetBillsAsync(new PaginateQuery(0, Math.Max(count, 1), sort, fields));
    }

    public async Task<PaginatedResponse<BillModel>> GetBillsAsync(PaginateQuery query)
    {
        // Waiting here makes PcfCode reflect the loaded account before it is used in the query.
        await _userService.WaitTiersLoadedTask;
        // A null service result becomes an empty response. TotalItems then takes that response's
        // value and the stored list ends up empty.
        var response = await _billService.GetBillsAsync(_userService.PcfCode, query)
                       ?? new PaginatedResponse<BillModel>();
        // A null Datas becomes an empty list, so enumeration never meets null.
        _bills = (response.Datas ?? Enumerable.Empty<BillModel>()).ToList();
        TotalItems = response.TotalItems;
        return new PaginatedResponse<BillModel>(_bills, TotalItems);
    }

    public async Task<ExportDataDto> ExportBillsAsync(ExportType exportType, PaginateQuery query)
    {
        await _userService.WaitTiersLoadedTask;
        // The same wait guards PcfCode. A null export result becomes an empty ExportDataDto.
        return await _billService.ExportBillsAsync(_userService.PcfCode, exportType, query) ?? new ExportDataDto();
    }

    public IEnumerator<BillModel> GetEnumerator() => _bills.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
