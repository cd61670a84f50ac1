using Discovery.BusinessLogic.Models;
using Discovery.Dto.Bill;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Maps the credit notes of the account, as BillMapperExtension does for the bills.
/// </summary>
public static class CreditMapperExtension
{
    /// <summary>
    /// The date turns local; a missing document link becomes an empty string.
    /// </summary>
    public static CreditModel? ConvertToCreditModel(this CreditDto? dto)
    {
        return dto is null
            ? null
            : new CreditModel
            {
                Number = dto.Number,
                DateLocal = dto.DateUtc.ToLocalTime(),
                AmountAllTaxes = dto.AmountAllTaxes,
                Typology = dto.Typology,
                DowloadLink = dto.DocumentLink ?? string.Empty,
                HasDownloadLink = dto.IsValidLink
            };
    }

    /// <summary>
    /// Deferred projection; a null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<CreditModel> ConvertToCreditModel(this IEnumerable<CreditDto?>? dtos)
    {
        return dtos?.Select(s => s.ConvertToCreditModel()) ?? Enumerable.Empty<CreditModel>();
    }
}
