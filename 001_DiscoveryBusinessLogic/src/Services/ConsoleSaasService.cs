/*
 * Builds support tickets for association requests. A client can ask to link a reseller or an
 * expert, and an expert, integrator or reseller can ask to link a client. Each public method
 * checks its argument through PrepareAsync and returns 500 when that returns false. It then builds
 * a French subject and body and returns the status from CreateZendeskTicket, called with a null
 * PcfCode, a null group key and the language "FR". Details about the connected user and tier come
 * from IUserService and ITierService.
 */
using System.Text;
using Privivan.Authentification.Dtos;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services.ZendeskService;
using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Services;

public class ConsoleSaasService : DiscoveryServiceBase, IConsoleSaasService
{
    private readonly IZendeskService _zendeskService;
    private readonly IUserService _userService;
    private readonly ITierService _tierService;

    public ConsoleSaasService(IZendeskService zendeskService,
        IUserService userService, ITierService tierService,
        ILoggerService loggerService, IErrorsService errorsService) : base(loggerService, errorsService)
    {
        _zendeskService = zendeskService;
        _userService = userService;
        _tierService = tierService;
    }

    public async Task<int> AssociateRvd(RevendeurModel rvd)
    {
        // A null argument throws inside the lambda given to PrepareAsync with the method name. A
        // false result skips ticket creation and returns 500.
        if (!await PrepareAsync(() =>
        {
            if (rvd == null)
            {
                throw new ArgumentNullException(nameof(rvd));
            }
        }, nameof(AssociateRvd)))
        {
            return 500;
        }

        var subject = "Un client souhaite associer un revendeur à son compte PRIVIVAN";
        // Each AppendLine ends its line with Environment.NewLine, so every detail sits on its own
        // line of the ticket body.
        var comment = new StringBuilder();
        comment.AppendLine("Détails du revendeur souhaité : ");
        comment.AppendLine($"Num du revendeur : {rvd.FirmName} ");
        comment.AppendLine($"Nom et Prénom : {rvd.LastName} {rvd.FirstName} ");
        comment.AppendLine($"Email : {rvd.Email} ");

        return await _zendeskService.CreateZendeskTicket(ZendeskFrom.AssociateRvd, subject, comment.ToString(), null, null, "FR");
    }

    public async Task<int> AssociateExpert(ExpertModel expert)
    {
        if (!await PrepareAsync(() =>
        {
            if (expert == null)
            {
                throw new ArgumentNullException(nameof(expert));
            }
        }, nameof(AssociateExpert)))
        {
            return 500;
        }

        var subject = "Un client souhaite associer un expert à son compte PRIVIVAN";
        // This body uses '\r' separators rather than AppendLine. It also reads _tierService.Tier
        // (RaisonSociale, PcfCode) and AuthentifiedUser, so both must be loaded before this call.
        var comment = $"Demande de rattachement de l'expert suivant : " +
                      $"\r \rDétails de l'expert : " +
                      $"\rNum du cabinet : {expert.FirmName} " +
                      $"\r" +
                      $"Nom et Prénom : {expert.LastName} {expert.FirstName} " +
                      $"\r" +
                      $"Email : {expert.Email} " +
                      $"\r" +
                      $"\rDétails du client: " +
                      $"\rInformations du client : {_tierService.Tier.RaisonSociale} " +
                      $"\r" +
                      $"Nom et Prénom : {_userService.AuthentifiedUser.LastName} {_userService.AuthentifiedUser.FirstName} " +
                      $"\r" +
                      $"PcfCode : {_tierService.Tier.PcfCode} " +
                      $"\r";
        return await _zendeskService.CreateZendeskTicket(ZendeskFrom.AssociateExpert, subject, comment, null, null, "FR");
    }

    public async Task<int> AssociateClient(ClientModel client)
    {
        if (!await PrepareAsync(() =>
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }
        }, nameof(AssociateClient)))
        {
            return 500;
        }

        // Checks run in order: IsExpert(false) gives "expert", then IsIntegrateur gives
        // "intégrateur". Any other tier type gives "revendeur", and that word goes into the
        // subject.
        var tierType = _tierService.TierType.IsExpert(false)
            ? "expert"
            : (_tierService.TierType.IsIntegrateur()
                ? "intégrateur"
                : "revendeur");
        // A null or empty Software or licence number becomes string.Empty, so the label still
        // prints with a blank value.
        var software = string.IsNullOrEmpty(client.Software)
            ? string.Empty
            : client.Software;
        var clientLicenceNumber = string.IsNullOrEmpty(client.ClientLicenceNumber)
            ? string.Empty
            : client.ClientLicenceNumber;
        var subject = $"Un {tierType} souhaite associer un client à son compte PRIVIVAN";
        var comment = new StringBuilder();
        comment.AppendLine($"Demande de rattachement du client suivant :");
        comment.AppendLine($"Raison Sociale : {client.CompanyName}");
        comment.AppendLine($"Contact : {client.FirstName} {client.LastName}");
        comment.AppendLine($"Email : {client.Email}");
        comment.AppendLine($"Logiciel : {software}");
        comment.AppendLine($"N° Licence : {clientLicenceNumber}");

        // Unlike CompanyService, no PcfCode or file group key goes with this ticket.
        return await _zendeskService.CreateZendeskTicket(ZendeskFrom.AssociateClient, subject, comment.ToString(), null, null, "FR");
    }
}
