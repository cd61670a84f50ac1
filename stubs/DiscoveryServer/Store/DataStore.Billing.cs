// Stand-in for the web API's database: the bills, credits and payment details of a tier.
using Discovery.Dto.Bill;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>Copies of the tier's bills, each with the link of its document (call under Sync).</summary>
    public List<BillDto> BillsOf(string pcfCode) => Data.Bills
        .Where(b => string.Equals(b.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
        .Select(b => Copy(b.Bill))
        .Select(b => { b.DocumentLink = $"api/v1/bills/document/{pcfCode}/{b.Number}"; return b; })
        .ToList();

    /// <summary>Copies of the tier's credits, each with the link of its document (call under Sync).</summary>
    public List<CreditDto> CreditsOf(string pcfCode) => Data.Credits
        .Where(c => string.Equals(c.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
        .Select(c => Copy(c.Credit))
        .Select(c => { c.DocumentLink = $"api/v1/credits/document/{pcfCode}/{c.Number}"; return c; })
        .ToList();

    /// <summary>The tier's card and bank details, added when <paramref name="create"/> and missing (call under Sync).</summary>
    public StoredPaymentDetails? PaymentDetailsOf(string? pcfCode, bool create = false)
    {
        var details = Data.PaymentDetails.FirstOrDefault(p => string.Equals(p.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));
        if (details is null && create && pcfCode is not null)
        {
            details = new StoredPaymentDetails { PcfCode = pcfCode };
            Data.PaymentDetails.Add(details);
        }

        return details;
    }

    public StoredBillingRequest RecordBillingRequest(string kind, string pcfCode, string? billNumber, string? userEmail, object? request, string? token = null)
    {
        var record = new StoredBillingRequest
        {
            Kind = kind, PcfCode = pcfCode, BillNumber = billNumber, UserEmail = userEmail, Request = request, Token = token, At = DateTime.UtcNow,
        };
        Data.BillingRequests.Add(record);
        return record;
    }
}
