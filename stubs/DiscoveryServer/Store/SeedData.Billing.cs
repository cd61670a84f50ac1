// Stand-in for the web API's data: the bills, credits and payment details of the tiers, and the billing requests.
using Discovery.Dto.Bill;
using Discovery.Dto.CreditCard;
using Discovery.Dto.IBAN;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredBill> Bills { get; set; } = new();
    public List<StoredCredit> Credits { get; set; } = new();
    public List<StoredPaymentDetails> PaymentDetails { get; set; } = new();
    public List<StoredBillingRequest> BillingRequests { get; set; } = new();
}

/// <summary>A bill of a tier. Nothing here marks it paid: the payment provider is not part of the stand-in.</summary>
public class StoredBill
{
    public string PcfCode { get; set; } = "";
    public BillDto Bill { get; set; } = new();
}

/// <summary>A credit note of a tier.</summary>
public class StoredCredit
{
    public string PcfCode { get; set; } = "";
    public CreditDto Credit { get; set; } = new();
}

/// <summary>The registered card and the bank details (RIB) of a tier; either may be missing.</summary>
public class StoredPaymentDetails
{
    public string PcfCode { get; set; } = "";
    public CreditCardDto? CreditCard { get; set; }
    public IbanDto? Iban { get; set; }
    public string? IbanChangedBy { get; set; }
}

/// <summary>
/// What the billing routes only record: "ChangePaymentMode", "TerminateContract", "PendingPayment",
/// "PaymentForm" and "UpdateCardForm" (a form token handed out), with the request as sent.
/// </summary>
public class StoredBillingRequest
{
    public string Kind { get; set; } = "";
    public string PcfCode { get; set; } = "";
    public string? BillNumber { get; set; }
    public string? UserEmail { get; set; }
    public string? Token { get; set; }
    public object? Request { get; set; }
    public DateTime At { get; set; }
}
