/*
 * Declares one call that exports a marketing operation, identified by its code, as raw bytes.
 */
namespace Discovery.BusinessLogic.Services;

public interface IMarketingOperationService
{
    Task<byte[]> ExportMarketingOperationAsync(string opCode);
}
