/*
 * Declares the asynchronous billing operations for a client account: listing bills and credits by
 * pcf code with pagination, exporting bills, terminating a contract and changing the payment mode.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Exports;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

public interface IBillService
{
    /// <summary>
    /// Récupère les informations concernant les factures d'un client.
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <param name="paginateQuery"></param>
    /// <returns></returns>
    Task<PaginatedResponse<BillModel>> GetBillsAsync(string pcfCode,
        PaginateQuery paginateQuery);

    Task<bool> TerminateContractAsync(TerminateContractModel terminateContractModel);
    /// <summary>
    /// Takes the same pcf code and paginate query as the bill listing, plus the export type, and
    /// returns the exported data as an ExportDataDto.
    /// </summary>
    Task<ExportDataDto> ExportBillsAsync(string pcfCode, ExportType exportType, PaginateQuery paginateQuery);
    Task<PaginatedResponse<CreditModel>> GetCreditsAsync(string pcfCode, PaginateQuery paginateQuery);
    Task<bool> ChangePaymentModeAsync(Models.Bills.ChangePaymentModeModel model);
}
