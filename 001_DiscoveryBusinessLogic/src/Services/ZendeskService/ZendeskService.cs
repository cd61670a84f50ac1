/*
 * Builds a ticket from the arguments and from the signed-in user held by IUserService, posts it as
 * JSON, and reports the HTTP status, the reply text and whether that status was 200.
 * CreateZendeskTicket is the short form that keeps only the status.
 */
using System.Net;
using System.Text.Json;
using Discovery.BusinessLogic.Enumerations;

namespace Discovery.BusinessLogic.Services.ZendeskService;

/// <summary>
/// Sends each ticket to the web API (POST api/v1/zendesk/tickets), which records it. The requester
/// is the signed-in user; the ticket is about pcfCode's account, or the user's own.
/// </summary>
public class ZendeskService : DiscoveryServiceBase, IZendeskService
{
    public const string TicketsUrl = "api/v1/zendesk/tickets";

    private readonly IHttpService _httpService;
    private readonly IUserService _userService;

    public ZendeskService(IHttpService httpService, IUserService userService, ILoggerService loggerService, IErrorsService errorsService)
        : base(loggerService, errorsService)
    {
        _httpService = httpService;
        _userService = userService;
    }

    public async Task<int> CreateZendeskTicket(ZendeskFrom from, string subject, string comment, string? pcfCode = null, string? groupKey = null, string? countryCode = null)
    {
        var (status, _, _) = await CreateZendeskTicketWithResponseDetail(from, subject, comment, pcfCode, groupKey, countryCode);
        return status;
    }

    public async Task<(int status, string content, bool? taskCreated)> CreateZendeskTicketWithResponseDetail(ZendeskFrom from, string subject, string comment, string? pcfCode = null, string? groupKey = null, string? countryCode = null)
    {
        if (!await PrepareAsync(() =>
            {
                if (string.IsNullOrWhiteSpace(subject))
                    throw new ArgumentNullException(nameof(subject));
            }, nameof(CreateZendeskTicketWithResponseDetail)))
        {
            // A blank subject stops here with 400 and empty content, and nothing is posted;
            // taskCreated is null only on this path.
            return ((int)HttpStatusCode.BadRequest, string.Empty, null);
        }

        var user = _userService.AuthentifiedUser;
        // Blank pcfCode, groupKey and countryCode are normalised: pcfCode falls back to the user's
        // own code, the other two become null, and a null comment is sent as an empty string.
        var ticket = new
        {
            From = from.ToString(),
            Subject = subject,
            Comment = comment ?? string.Empty,
            PcfCode = string.IsNullOrWhiteSpace(pcfCode) ? _userService.PcfCode : pcfCode,
            RequesterPcfCode = _userService.PcfCode,
            RequesterEmail = user?.Email,
            RequesterName = user?.CompleteName,
            CompanyName = _userService.CompanyName,
            GroupKey = string.IsNullOrWhiteSpace(groupKey) ? null : groupKey,
            CountryCode = string.IsNullOrWhiteSpace(countryCode) ? null : countryCode
        };

        var response = await RunAsync(() => _httpService.PostJsonAsync<JsonElement>(TicketsUrl, ticket));

        // A reply with no body leaves Content at its default, whose kind is Undefined, so the
        // error message is used instead; a JSON string is unquoted, and any other JSON is kept as
        // raw text.
        var content = response.Content.ValueKind switch
        {
            JsonValueKind.Undefined or JsonValueKind.Null => response.ErrorMessage ?? string.Empty,
            JsonValueKind.String => response.Content.GetString() ?? string.Empty,
            _ => response.Content.GetRawText()
        };

        // Only exactly 200 counts as created, so a 201 or 204 reply gives false here even though
        // it is a success.
        return ((int)response.StatusCode, content, response.StatusCode == HttpStatusCode.OK);
    }
}
