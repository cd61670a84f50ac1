namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Termination request for the contract behind a bill: the bill's number, articles and licences,
/// and the phone number (checked by the form's phone validator) to call back.
/// </summary>
public class TerminateContractModel
{
    public string? BillNumber { get; set; }
    public string[] ArticleCodes { get; set; } = Array.Empty<string>();
    public string[] LicenceNumbers { get; set; } = Array.Empty<string>();
    public string? PhoneNumber { get; set; }
}
