/*
 * Handles contract termination requests for software licences. CanDisplayTerminateButtom decides
 * whether termination is offered, based on the caller's tier, the service's retailer and expert
 * links, its tacit flag and an exclusion list. Each request writes a French message, opens two
 * Zendesk tickets with the same subject and body (one standard, one ADV), then posts
 * ManageSoftwareDto data to a MySoftwaresAndServices email endpoint. It reports only whether that
 * post succeeded. One path serves a user ending their own licence; the other batches every checked
 * licence of several client companies into one post.
 */
using System.Collections.ObjectModel;
using System.Text;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Models.SoftwareDetail;
using Discovery.Dto.SoftwareAndServices;
using Privivan.Authentification.Dtos;
using Privivan.Common;
using Discovery.BusinessLogic.Services.ZendeskService;

namespace Discovery.BusinessLogic.Services;

public class TerminateContractService : DiscoveryServiceBase, ITerminateContractService
{
    private readonly IUserService _userService;
    private readonly IZendeskService _zendeskService;
    private readonly IHttpService _httpService;
    private readonly ITierService _tierService;
    
    /// <summary>
    /// Service ids for which termination is never offered; the match in CanDisplayTerminateButtom
    /// is exact and case-sensitive.
    /// </summary>
    private Collection<string> ServiceIdsNotAllowedToBeTerminate = new Collection<string>()
        {
            "ACCEXCEP", "APICLI", "APIRVD", "ASSEDSPC", "ASSINCLU", "ASSM6SIM", "CONFORTM", "CONFORTN", "DEMAT",
            "DEMATEXP", "DOMICILM", "EBPBU", "ECOMM", "EDUC", "EDUCPRIO", "EXPACE", "EXPCOHOR", "EXPERT", "EXPERTIM",
            "EXPERTIN", "EXPERTP", "EXPMG", "EXPNO", "EXPSEDU", "EXPSOL", "FEDE", "GAR1MHEB", "GARANTA1", "GARANTM1",
            "GARANTM2", "GARM1MAJ", "GARM1PRI", "GARM2PRI", "GESCOMMO", "GRATIS1A", "GRATIS1M", "INNEO", "MAJHEB",
            "MARKETPL", "MASSIST", "MPRIV", "NDFMB", "NOEBPBU", "NOSERV", "ONLINE", "ONLINE1M", "PLUS", "PMESELEC",
            "PREMCAR", "PRIVCAR", "PRIVMEC", "PRIVTEMP", "REVEND", "REVENDFR", "REVENDGD", "REVENDRV", "REVMECA",
            "REVOCC", "SEMHEB", "TICKASS"
        };

    public TerminateContractService(
        ITierService tierService,
        IUserService userService,
        ILoggerService loggerService,
        IErrorsService errorsService,
        IHttpService httpService,
        IZendeskService zendeskService) : base(loggerService, errorsService)
    {
        _userService = userService;
        _httpService = httpService;
        _zendeskService = zendeskService;
        _tierService = tierService;
    }

    /// <summary>
    /// The parameters describe the service being shown, while the tier always comes from
    /// ITierService.
    /// </summary>
    public bool CanDisplayTerminateButtom(bool hasRetailerOnService, string ecPcfCode, bool isAdministratedByExpert,
        bool isTacite, string serviceId)
    {
        // && binds tighter than ||. So experts and resellers or integrators qualify on tier alone,
        // while clients and key accounts also need no retailer on the service and either no expert
        // PcfCode or no administration by that expert; e.g. a client with a retailer is not
        // eligible.
        var isTierEligible = _tierService.TierType.IsExpert() || _tierService.TierType.IsRevendeurOrIsIntegrateur() || (_tierService.TierType.IsClient() || _tierService.TierType.IsGrandCompte()) && !hasRetailerOnService && (string.IsNullOrEmpty(ecPcfCode) || !isAdministratedByExpert);
        var shouldBeTerminatable = !ServiceIdsNotAllowedToBeTerminate.Any(s => s == serviceId);

        // All three conditions are required, so a service that is not tacit never shows the
        // button, whatever the tier.
        return isTacite && isTierEligible && shouldBeTerminatable;
    }

    public async Task<bool> TerminateContractRequest(TerminateLicenseModel terminateLicense, SoftwaresAndServicesModel softwaresAndServices)
    {
        string subject = "Mes Logiciels et Services - Résiliation";
        // The body is written in French because it goes unchanged into both Zendesk tickets.
        StringBuilder bodyBuilder = new StringBuilder();
        bodyBuilder.AppendLine("Motif de la demande : Résilier mon contrat");
        bodyBuilder.AppendLine($"Licence / Logiciel concerné : {softwaresAndServices.License} / {softwaresAndServices.ArticleLabel} / {terminateLicense.SoftwareAddons.Label}");

        // The reason code is translated through the key TerminateContractReason_ plus the code,
        // from the ManageSoftwareModal resources; an empty code leaves the Raison line blank.
        var terminateContractReasonFormated = string.IsNullOrEmpty(terminateLicense.TerminateContractReason) ? null : StringLocalizerProvider.GetTranslation("TerminateContractReason_" + terminateLicense.TerminateContractReason, "Components.LicensesServices.ManageSoftwareModal");

        bodyBuilder.AppendLine();
        bodyBuilder.AppendLine($"Raison : {terminateContractReasonFormated}");
        bodyBuilder.AppendLine("Commentaire du demandeur :");
        bodyBuilder.AppendLine($"{terminateLicense.TerminateContractComment}");
        // Country code ZW is sent as FR; any other value is passed through unchanged.
        var createTicketResponse = await _zendeskService.CreateZendeskTicket(ZendeskFrom.TerminateContract, subject, bodyBuilder.ToString(), null, null, (softwaresAndServices.ArticleCountryCode == "ZW" ? "FR" : softwaresAndServices.ArticleCountryCode));
        // The second ticket uses the TerminateContractAdv origin with the same subject and body;
        // neither ticket response affects the returned value.
        var createTicketAdvResponse = await _zendeskService.CreateZendeskTicket(ZendeskFrom.TerminateContractAdv, subject, bodyBuilder.ToString(), null, null, (softwaresAndServices.ArticleCountryCode == "ZW" ? "FR" : softwaresAndServices.ArticleCountryCode));

        // Tickets are created before the DTO is posted, so they exist even when the post fails.
        var terminateLicenseDto = CreateTerminateContractDto(terminateLicense, softwaresAndServices);

        var url = "api/v1/MySoftwaresAndServices/TerminateContractEmail/";

        // The DTO carries the entry's Rvd and Ec contact data along with the requester's details.
        var response = await _httpService.PostJsonAsync(url, terminateLicenseDto);

        return response.IsSuccess;
    }
    
    public async Task<bool> CustomerManagementTerminateContractRequest(CustomerTerminateLicenseModel customerTerminateLicenseModel)
    {
        var manageSoftwareDtos = new List<ManageSoftwareDto>();
        // Each checked licence gets its own message and two tickets; e.g. two companies with one
        // and two checked licences give six tickets and one post of three DTOs.
        foreach (var companySoftwareLicense in customerTerminateLicenseModel.CompaniesLicenses)
        {
            foreach (var softwareLicense in companySoftwareLicense.SoftwareLicenses
                         .Where(sLicense => sLicense.Checked == true))
            {
                string subject = "Clients | Logiciels et Services - Résiliation";
                StringBuilder bodyBuilder = new StringBuilder();
                bodyBuilder.AppendLine("Motif de la demande : Résilier le contrat de mon client");
                bodyBuilder.AppendLine($"Licence / Logiciel concerné : {softwareLicense.LicenseNumber} / {softwareLicense.SoftwareName}");
                var terminateContractReasonFormated = string.IsNullOrEmpty(customerTerminateLicenseModel.TerminateContractReason) ? null : StringLocalizerProvider.GetTranslation("TerminateContractReason_" + customerTerminateLicenseModel.TerminateContractReason, "Components.LicensesServices.ManageSoftwareModal");
                bodyBuilder.AppendLine();
                bodyBuilder.AppendLine($"Raison : {terminateContractReasonFormated}");
                bodyBuilder.AppendLine("Commentaire du demandeur :");
                bodyBuilder.AppendLine($"{customerTerminateLicenseModel.TerminateContractComment}");
                // Unlike the single-licence path, the company's PcfCode is passed to
                // CreateZendeskTicket for each ticket.
                var createTicketResponse = await _zendeskService.CreateZendeskTicket(ZendeskFrom.CustomerManagementTerminateContract, subject, bodyBuilder.ToString(), companySoftwareLicense.PcfCode, null, (softwareLicense.SoftwareCountryCode == "ZW" ? "FR" : softwareLicense.SoftwareCountryCode));
                var createTicketAdvResponse = await _zendeskService.CreateZendeskTicket(ZendeskFrom.CustomerManagementTerminateContractAdv, subject, bodyBuilder.ToString(), companySoftwareLicense.PcfCode, null, (softwareLicense.SoftwareCountryCode == "ZW" ? "FR" : softwareLicense.SoftwareCountryCode));

                var manageSoftwareDto = CreateTerminateContractDto(softwareLicense, companySoftwareLicense, customerTerminateLicenseModel.TerminateContractReason, customerTerminateLicenseModel.TerminateContractComment);
                manageSoftwareDtos.Add(manageSoftwareDto);
            }
        }
        // With no checked licence, no ticket is created and an empty list is still posted.
        var url = "api/v1/MySoftwaresAndServices/TerminateContractPartnerEmail/";

        // All collected DTOs go in a single post, so the result covers the whole batch.
        var response = await _httpService.PostJsonAsync(url, manageSoftwareDtos);

        return response.IsSuccess;
    }

    /// <summary>
    /// Builds the payload for a user's own licence. Requester details come from the authenticated
    /// user and company, and CustomerPcfCode and PcfCode both take the entry's CustomerPcfCode. The
    /// professional phone falls back to the cell phone when null, and the reason is translated as
    /// in the message body, or null when empty.
    /// </summary>
    private ManageSoftwareDto CreateTerminateContractDto(TerminateLicenseModel terminateLicenseModel, SoftwaresAndServicesModel softwaresAndServicesModel)
    {
        return new ManageSoftwareDto()
        {
            CustomerPcfCode = softwaresAndServicesModel.CustomerPcfCode,
            PcfCode = softwaresAndServicesModel.CustomerPcfCode,
            Nom = _userService.AuthentifiedUser.LastName,
            Prenom = _userService.AuthentifiedUser.FirstName,
            PhoneNumber = _userService.AuthentifiedUser.ProfessionalPhoneNumber ??
                          _userService.AuthentifiedUser.CellPhoneNumber,
            RaisonSocial = _userService.CompanyName,
            ClientEmail = _userService.AuthentifiedUser.Email,
            TierType = (int)_userService.TierType,
            ArticleLabel = softwaresAndServicesModel.ArticleLabel,
            License = softwaresAndServicesModel.License,
            MotifZendesk = "Résiliation",
            MotifMail = "Résiliation",
            SubjectMail = "Résiliation",
            RvdEmail = softwaresAndServicesModel.RvdEmail,
            RvdPcfCode = softwaresAndServicesModel.RvdPcfCode,
            RvdRaisonSociale = softwaresAndServicesModel.RvdCompanyName,
            EcEmail = softwaresAndServicesModel.EcEmail,
            EcPcfCode = softwaresAndServicesModel.EcPcfCode,
            EcRaisonSociale = softwaresAndServicesModel.EcCompanyName,
            TerminateContractReason = string.IsNullOrEmpty(terminateLicenseModel.TerminateContractReason) ? null : StringLocalizerProvider.GetTranslation("TerminateContractReason_" + terminateLicenseModel.TerminateContractReason, "Components.LicensesServices.ManageSoftwareModal"),
            TerminateContractComment = terminateLicenseModel.TerminateContractComment
        };
    }

    /// <summary>
    /// Builds one payload per checked licence from the company and licence data, replacing null
    /// text values with empty strings, including the translated reason. It also sets
    /// ArticleCountryCode, which the single-licence overload leaves unset.
    /// </summary>
    private ManageSoftwareDto CreateTerminateContractDto(SoftwareLicenseDetailModel softwareLicense, CompanySoftwareLicenseModel companySoftwareLicense, string? terminateContractReason, string? terminateContractComment)
    {
        // The motif here is "Résiliation d'un contrat", while SubjectMail stays "Résiliation" as
        // in the other overload.
        return new ManageSoftwareDto()
        {
            CustomerPcfCode = companySoftwareLicense.PcfCode ?? string.Empty,
            PcfCode = companySoftwareLicense.PcfCode ?? string.Empty,
            Nom = companySoftwareLicense.LastName ?? string.Empty,
            Prenom = companySoftwareLicense.FirstName ?? string.Empty,
            PhoneNumber = companySoftwareLicense.PhoneNumber ?? string.Empty,
            RaisonSocial = companySoftwareLicense.CompanyName ?? string.Empty,
            ClientEmail = companySoftwareLicense.ClientEmail ?? string.Empty,
            TierType = (int)companySoftwareLicense.TierType,
            ArticleLabel = softwareLicense.SoftwareName ?? string.Empty,
            ArticleCountryCode = softwareLicense.SoftwareCountryCode ?? string.Empty,
            License = softwareLicense.LicenseNumber,
            MotifZendesk = "Résiliation d'un contrat",
            MotifMail = "Résiliation d'un contrat",
            SubjectMail = "Résiliation",
            RvdEmail = softwareLicense.RvdEmail ?? string.Empty,
            RvdPcfCode = softwareLicense.RvdPcfCode ?? string.Empty,
            RvdRaisonSociale = softwareLicense.RvdCompanyName ?? string.Empty,
            EcEmail = companySoftwareLicense.EcEmail ?? string.Empty,
            EcPcfCode = companySoftwareLicense.EcPcfCode ?? string.Empty,
            EcRaisonSociale = companySoftwareLicense.EcCompanyName ?? string.Empty,
            PrivivanEmail = string.Empty,
            RvdTierType = string.Empty,
            TerminateContractReason = string.IsNullOrEmpty(terminateContractReason) ? string.Empty : StringLocalizerProvider.GetTranslation("TerminateContractReason_" + terminateContractReason, "Components.LicensesServices.ManageSoftwareModal"),
            TerminateContractComment = terminateContractComment ?? string.Empty,
        };
    }
}
