namespace Discovery.Dto.Bill;

/// <summary>
/// Payment status of a bill or of one of its instalments.
/// </summary>
public enum PaymentStatusDto
{
    Paid,
    Payable,
    Unpaid,
    Estimated,
    Payed,
    ToCome,
    ToBePaid,
    Expired
}
