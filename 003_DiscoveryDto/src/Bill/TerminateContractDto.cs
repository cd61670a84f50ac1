namespace Discovery.Dto.Bill;

/// <summary>
/// Request to terminate the contract behind a bill: the bill, its articles and licences, the phone
/// number to call back, and who sends the request.
/// </summary>
public class TerminateContractDto
{
    public string[]? ArticleCodes { get; set; }
    public string? BillNumber { get; set; }
    public string[]? LicenceNumbers { get; set; }
    public string? PcfCode { get; set; }
    public string? PhoneNumber { get; set; }

    /// <summary>
    /// True when the account's administrator must be told by mail.
    /// </summary>
    public bool SendEmailToAdmin { get; set; }

    public string? SenderEmail { get; set; }
    public string? SenderFirstName { get; set; }
    public string? SenderLastName { get; set; }
}
