/*
 * A single async export of account extract data, keyed by a code string.
 */
using Discovery.Dto.Exports;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public interface IAccountExtractService
{
    Task<ExportDataDto> ExportAccountExtractAsync(string pcfCode);
}
