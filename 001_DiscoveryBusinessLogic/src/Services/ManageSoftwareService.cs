/*
 * Handles a "manage my software" request by opening a support ticket and, when the request
 * concerns the user's own account, also updating a computer-change date and sending a notification
 * email through the HTTP API. ManageSoftwareRequest chooses the path. A CustomerPcfCode that is
 * set and differs from PcfCode produces only a customer ticket. Otherwise the own-account ticket
 * is created first, then the PUT and the email POST follow unless ticket creation reported false.
 * The Motif text is read by reflection from the internal constant fields below, and the email
 * wording comes from the string localizer under the same key suffix.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services.ZendeskService;
using Privivan.Common;
using Discovery.Dto.SoftwareAndServices;
using System.Text;

namespace Discovery.BusinessLogic.Services;

public class ManageSoftwareService : DiscoveryServiceBase, IManageSoftwareService
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;
    private readonly IHttpService _httpService;
    private readonly IZendeskService _zendeskService;

    /// <summary>
    /// These constants are looked up by name as "ManageSoftwareChoiceEnum_" + Motif, using
    /// reflection over non-public static fields. Renaming one, or sending a Motif with no matching
    /// field, leaves the ticket and DTO motif as an empty string rather than failing.
    /// </summary>
    internal const string ManageSoftwareChoiceEnum_AddUsersComputerCompagny = "Acquérir des utilisateurs / postes / sociétés supplémentaires";
    internal const string ManageSoftwareChoiceEnum_ChangeOffer = "Changer d’offre (logiciel, service, option)";
    internal const string ManageSoftwareChoiceEnum_RecoverData = "Récupérer mes données";
    internal const string ManageSoftwareChoiceEnum_RenewService = "Renouveler mon service / abonnement / contrat";
    internal const string ManageSoftwareChoiceEnum_Update = "Acquérir une mise à jour / offre de service";
    internal const string ManageSoftwareChoiceEnum_AddCompagny = "Modifier le nombre de sociétés";
    internal const string ManageSoftwareChoiceEnum_AddComputers = "Modifier le nombre de postes";
    internal const string ManageSoftwareChoiceEnum_PcChange = "Changement de pc";
    internal const string ManageSoftwareChoiceEnum_AddUsers = "Modifier le nombre d'utilisateurs";
    internal const string ManageSoftwareChoiceEnum_RequestUpdate = "Acheter une mise à jour";

    public ManageSoftwareService(
        ITierService tierService,
        IUserService userService,
        ILoggerService loggerService,
        IErrorsService errorsService,
        IHttpService httpService,
        IZendeskService zendeskService) : base(loggerService, errorsService)
    {
        _tierService = tierService;
        _userService = userService;
        _httpService = httpService;
        _zendeskService = zendeskService;
    }

    public async Task<(int status, string content, bool? taskCreated)> ManageSoftwareRequest(ManageSoftwareModel manageSoftwareModel)
    {
        // Example: CustomerPcfCode "A" with PcfCode "B" takes the customer branch and returns at
        // once. An empty CustomerPcfCode, or one equal to PcfCode, falls through to the
        // own-account path.
        if (!string.IsNullOrEmpty(manageSoftwareModel.CustomerPcfCode) && manageSoftwareModel.CustomerPcfCode != manageSoftwareModel.PcfCode)
        {
            return await CreateCustomerManageSorftwareTicket(manageSoftwareModel);
        }
        var ticketResponse = await CreateManageSorftwareTicket(manageSoftwareModel);

        // Only an explicit false stops here. A null taskCreated still runs the PUT and the email
        // POST, but the final flag below then comes out false.
        if (ticketResponse.taskCreated == false)
        {
            return ticketResponse;
        }

        var url = $"api/v1/MySoftwaresAndServices/UpdateComputerChangeDate/{manageSoftwareModel.PcfCode}/{manageSoftwareModel.License}";
        // The PUT result is not inspected, so a failure here does not stop the email step or
        // change the returned status.
        await _httpService.PutJsonAsync(url);

        // The DTO reads the current user and tier from _userService, so both must be loaded before
        // this point.
        var manageSoftwareDto = CreateManageSoftwareDto(manageSoftwareModel);
        url = "api/v1/MySoftwaresAndServices/ManageSoftwareEmail/";
        var responseMessage = await _httpService.PostJsonAsync(url, manageSoftwareDto);

        var (statusTicket, contentTicket, _) = ticketResponse;

        // Status and content always come from the ticket call. The flag is true only if the email
        // POST succeeded and the ticket reported true.
        return (statusTicket, contentTicket, responseMessage.IsSuccess && (ticketResponse.taskCreated ?? false));
    }

    /// <summary>
    /// Copies the request into the email DTO. MotifZendesk uses the same reflection lookup as the
    /// ticket text. MotifMail is a localized string from the ManageSoftwareModal resources.
    /// SubjectMail switches only on Motif "RequestUpdate". TerminateContractReason stays null when
    /// empty; otherwise it is translated under the "TerminateContractReason_" key.
    /// </summary>
    private ManageSoftwareDto CreateManageSoftwareDto(ManageSoftwareModel manageSoftwareModel)
    {
        return new ManageSoftwareDto
        {
            CustomerPcfCode = manageSoftwareModel.CustomerPcfCode,
            PcfCode = manageSoftwareModel.PcfCode,
            Nom = manageSoftwareModel.LastName,
            Prenom = manageSoftwareModel.FirstName,
            ArticleLabel = manageSoftwareModel.ArticleLabel,
            ArticleCountryCode = manageSoftwareModel.ArticleCountryCode,
            License = manageSoftwareModel.License,
            MotifZendesk = GetType().GetField($"ManageSoftwareChoiceEnum_{manageSoftwareModel.Motif}", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(this) as string ?? string.Empty,
            MotifMail = StringLocalizerProvider.GetTranslation($"ManageSoftwareChoiceEnum_{manageSoftwareModel.Motif}", "Components.LicensesServices.ManageSoftwareModal"),
            SubjectMail = manageSoftwareModel.Motif == "RequestUpdate" ? "Obtenir une mise à jour" : "Demande de rappel",
            PhoneNumber = manageSoftwareModel.PhoneNumber,
            RaisonSocial = _userService.Tier.RaisonSociale,
            ClientEmail = _userService.CurrentUser.Email,
            RvdEmail = manageSoftwareModel.RvdEmail,
            RvdPcfCode = manageSoftwareModel.RvdPcfCode,
            RvdRaisonSociale = manageSoftwareModel.RvdRaisonSociale,
            RvdTierType = manageSoftwareModel.RvdType,
            EcEmail = manageSoftwareModel.EcEmail,
            EcPcfCode = manageSoftwareModel.EcPcfCode,
            TerminateContractReason = string.IsNullOrEmpty(manageSoftwareModel.TerminateContractReason) ? null : StringLocalizerProvider.GetTranslation($"TerminateContractReason_{manageSoftwareModel.TerminateContractReason}", "Components.LicensesServices.ManageSoftwareModal"),
            TerminateContractComment = manageSoftwareModel.TerminateContractComment,
            TierType = (int)_tierService.TierType
        };
    }

    /// <summary>
    /// Builds a four-line ticket body (motif, licence and article label, blank line, phone number).
    /// The subject is the "obtain an update" variant only for Motif "RequestUpdate" and the
    /// callback variant for every other Motif. The service's detailed response tuple is returned
    /// unchanged.
    /// </summary>
    private async Task<(int status, string content, bool? taskCreated)> CreateManageSorftwareTicket(ManageSoftwareModel manageSoftwareModel)
    {
        string motif = GetType().GetField($"ManageSoftwareChoiceEnum_{manageSoftwareModel.Motif}", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(this) as string ?? string.Empty;

        StringBuilder content = new();
        content.AppendLine($"Motif de la demande : {motif}");
        content.AppendLine($"Licence / Logiciel concerné : {manageSoftwareModel.License} / {manageSoftwareModel.ArticleLabel}");
        content.AppendLine();
        content.AppendLine($"Veuillez me contacter au : {manageSoftwareModel.PhoneNumber}");

        string motifZendesk = manageSoftwareModel.Motif == "RequestUpdate" ? "Mes Logiciels et Services - Obtenir une mise à jour" : "Mes Logiciels et Services - Demande de rappel";

        // An ArticleCountryCode of "ZW" is sent as "FR". Any other value, including null, passes
        // through as is.
        return await _zendeskService.CreateZendeskTicketWithResponseDetail(ZendeskFrom.ManageSorftwareTicket, motifZendesk, content.ToString(), null, null, manageSoftwareModel.ArticleCountryCode is "ZW" ? "FR" : manageSoftwareModel.ArticleCountryCode);
    }
    /// <summary>
    /// Builds the same body with a fixed customer-offer subject and passes CustomerPcfCode to the
    /// ticket call. Because CreateZendeskTicket returns only a status, content is empty and
    /// taskCreated is true only for exactly 200, so a 201 yields false.
    /// </summary>
    private async Task<(int status, string content, bool? taskCreated)> CreateCustomerManageSorftwareTicket(ManageSoftwareModel manageSoftwareModel)
    {
        string motif = GetType().GetField($"ManageSoftwareChoiceEnum_{manageSoftwareModel.Motif}", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(this) as string ?? string.Empty;

        string motifZendesk = "Clients | Logiciels et Services - Demande de rappel Modification de l’offre client";

        StringBuilder content = new();
        content.AppendLine($"Motif de la demande : {motif}");
        content.AppendLine($"Licence / Logiciel concerné : {manageSoftwareModel.License} / {manageSoftwareModel.ArticleLabel}");
        content.AppendLine();
        content.AppendLine($"Veuillez me contacter au : {manageSoftwareModel.PhoneNumber}");
        content.AppendLine();

        int status = await _zendeskService.CreateZendeskTicket(ZendeskFrom.CustomerManagementSorftwareTicket, motifZendesk, content.ToString(), manageSoftwareModel.CustomerPcfCode, null, manageSoftwareModel.ArticleCountryCode is "ZW" ? "FR" : manageSoftwareModel.ArticleCountryCode);
        return (status, string.Empty, status == 200);

    }
}
