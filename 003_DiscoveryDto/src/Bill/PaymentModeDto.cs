namespace Discovery.Dto.Bill;

/// <summary>
/// How a bill is paid. None means no payment mode is known.
/// </summary>
public enum PaymentModeDto
{
    None,
    DirectDebit,
    CreditCard,
    ChequeReception,
    ExceptionalPayment,
    Other
}
