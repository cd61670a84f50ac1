/*
 * Declares one call that exports a client's credits in a chosen export type, limited by the
 * paginate query.
 */
using Discovery.Dto.Exports;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

public interface ICreditService
{
    Task<ExportDataDto> ExportCreditsAsync(string pcfCode, ExportType exportType, PaginateQuery paginateQuery);
}
