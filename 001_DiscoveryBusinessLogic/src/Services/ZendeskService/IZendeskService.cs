using Discovery.BusinessLogic.Enumerations;

namespace Discovery.BusinessLogic.Services.ZendeskService;

/// <summary>
/// Opens support tickets on behalf of the signed-in user.
/// </summary>
public interface IZendeskService
{
    /// <summary>
    /// Opens a ticket and returns the HTTP status of the request (200 when the ticket exists).
    /// </summary>
    /// <param name="from">Where the request comes from; it routes the ticket.</param>
    /// <param name="pcfCode">Code of the customer the ticket is about; null or empty for the user's own account.</param>
    /// <param name="groupKey">Key of the files uploaded for this request, if any.</param>
    /// <param name="countryCode">Country whose support team gets the ticket.</param>
    Task<int> CreateZendeskTicket(ZendeskFrom from, string subject, string comment, string? pcfCode = null, string? groupKey = null, string? countryCode = null);

    /// <summary>
    /// Same as CreateZendeskTicket, with the answer's body (or error text) and whether the ticket
    /// was created: true on 200, false on any other status, null when nothing was sent (no subject).
    /// </summary>
    Task<(int status, string content, bool? taskCreated)> CreateZendeskTicketWithResponseDetail(ZendeskFrom from, string subject, string comment, string? pcfCode = null, string? groupKey = null, string? countryCode = null);
}
