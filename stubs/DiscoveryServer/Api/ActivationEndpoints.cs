// Stand-in for the web API: technical support (api/v1/licence…, activation…, technicalSupport/codeOfTheDay…,
// contacts/by-email, contacts/from-activation, POST tier), as LicenceService, ActivationService,
// CodeOfTheDayService, ContactService and TierService call it. Activation codes, activations and codes of
// the day come from the licence server, which this stand-in does not have: it always refuses them (403).
using Discovery.Dto.Activation;
using Discovery.Dto.TechnicalSupport;
using DiscoveryServer.Store;
using Privivan.Authentification.Dtos;
using Privivan.WebApi.Si.Dto.Contacts;
using Privivan.WebApi.Si.Dto.Tiers;

namespace DiscoveryServer.Api;

public static class ActivationEndpoints
{
    private const string LicenceServerRefusal = "Le serveur de licences ne délivre pas de code ici.";

    public static void MapActivation(this RouteGroupBuilder api)
    {
        // The licences the signed-in user's tier may look up, whose number, software or company holds the search.
        api.MapGet("/licence/{pcfCode}/{isExpert}/{search}", (string pcfCode, string search, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return !IsOwnTier(store, context, pcfCode) ? Results.Forbid()
                    : Results.Ok(request.Paginate(Search(store, pcfCode, search).Select(l => DataStore.Copy(l.Licence)).ToList()));
            }
        });

        // The licence when its number and web key match one the user may look up; 204 otherwise.
        api.MapGet("/licence/{numero:int}/{cleWeb}", (int numero, string cleWeb, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var licence = Find(store, context, numero);
                if (licence is null || !string.Equals(licence.WebKey, cleWeb.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return Results.NoContent();
                }

                return Results.Ok(DataStore.Copy(store.FindTier(licence.PcfCode)?.Tier.Licences.FirstOrDefault(l => l.LicNumero == numero)
                    ?? new() { LicNumero = numero, PcfCode = licence.PcfCode, ArtCode = licence.Licence.ArtCode }));
            }
        });

        // GET activation/getActivationCode/{pcfCode}/{licence} (ActivationModule, before the wizard) is refused in SoftwareEndpoints.
        var activation = api.MapGroup("/activation");
        activation.MapPost("/activationWithResult", (ActivationDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var licence = Find(store, context, dto.LicNumero);
                return Refuse(licence is not null && string.Equals(licence.WebKey, dto.CleWeb, StringComparison.OrdinalIgnoreCase));
            }
        });

        // The wizard's light environment and software activations (LicenceService), licence server calls too.
        activation.MapPost("/phoenixLightEnvironment/{licenceNumber:int}", (int licenceNumber, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Refuse(Find(store, context, licenceNumber) is not null);
            }
        });

        activation.MapPost("/software", (ActivationSoftwareDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Refuse(store.ActivationLicencesOf(store.CurrentUser(context)?.User.PcfCode)
                    .Any(l => string.Equals(l.WebKey, dto.CleWeb, StringComparison.OrdinalIgnoreCase)));
            }
        });

        // The activation mail to the assistance, recorded (ActivationService sends it after an activation).
        activation.MapPost("/activationEmail", (ActivationSendEmailDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!int.TryParse(dto.NumeroLicense, out var number) || Find(store, context, number) is null || string.IsNullOrWhiteSpace(dto.Email))
                {
                    return Results.BadRequest();
                }

                var codes = string.Join(", ", dto.CodesActivation.Select(c => $"poste {c.NumeroPoste} : {c.ClePc} → {c.CodeActivation}"));
                store.RecordMail(dto.Email, $"Activation de la licence {number}", $"{dto.RaisonSociale} ({dto.CodeClient}), {dto.NomArticle} : {codes}");
                return Results.Ok();
            }
        });

        var codeOfTheDay = api.MapGroup("/technicalSupport/codeOfTheDay");
        codeOfTheDay.MapGet("/{pcfCode}/{isExpert}/{search}", (string pcfCode, string search, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return !IsOwnTier(store, context, pcfCode) ? Results.Forbid()
                    : Results.Ok(request.Paginate(Search(store, pcfCode, search).Select(l => new CodeOfTheDayLicenseDto
                    {
                        LicenseNumber = l.Licence.LicenceNumber, ApplicationName = l.Licence.ApplicationName, CompanyName = l.Licence.CompanyName,
                        PcfCode = l.PcfCode, PcfRvd = l.PcfRvd, ArtCode = l.Licence.ArtCode, ArtProduct = l.ArtProduct,
                        FunctionalLevelCode = l.FunctionalLevelCode, MajorVersion = l.MajorVersion,
                    }).ToList()));
            }
        });

        codeOfTheDay.MapGet("/getReasons", (string? artProduct, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.Data.CodeOfTheDayReasons.Where(r => r.ArtProduct == artProduct).Select(r => DataStore.Copy(r.Reason)).ToList());
            }
        });

        codeOfTheDay.MapPost("/getCode", (Discovery.BusinessLogic.Models.CodeOfTheDayRequestModel request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Refuse(Find(store, context, request.LicenseNumber) is not null);
            }
        });

        // The contact that holds the e-mail, in any tier; 204 when none.
        api.MapGet("/contacts/by-email/{email}", (string email, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindActivationContact(email.Trim()) is { } contact ? Results.Ok(contact) : Results.NoContent();
            }
        });

        // The new customer's contact, whose login was just created in the tier: the details of the wizard.
        api.MapPost("/contacts/from-activation/{creator}", (string creator, ContactActivationDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (caller is null || !store.Manages(caller, dto.PcfCode))
                {
                    return Results.Forbid();
                }

                var contact = store.FindTier(dto.PcfCode)?.Tier.Contacts.FirstOrDefault(c => c.ContactId == dto.ContactId);
                if (contact is null)
                {
                    return Results.NotFound();
                }

                (contact.Civilite, contact.Prenom, contact.Nom, contact.Email, contact.TelB, contact.TelM)
                    = (dto.Civilite, dto.Prenom, dto.Nom, dto.Email, dto.TelB, dto.TelM);
                return Results.Ok(dto);
            }
        });

        // A client tier created by an expert or a reseller (the activation of a new customer), managed by it.
        api.MapPost("/tier", (CreateTiersDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                var tier = store.FindTier(caller?.User.PcfCode);
                if (caller is null || tier?.TierType is not (TierType.Expert or TierType.Reseller))
                {
                    return Results.Forbid();
                }

                return string.IsNullOrWhiteSpace(dto.PcfRs) ? Results.BadRequest("PcfRs") : Results.Ok(store.CreateActivationTier(dto, tier.Tier.PcfCode!));
            }
        });
    }

    /// <summary>The licence server's answer: 404 for a licence the user may not look up, else always a refusal.</summary>
    private static IResult Refuse(bool known)
        => known ? Results.Text(LicenceServerRefusal, statusCode: StatusCodes.Status403Forbidden) : Results.NotFound();

    private static bool IsOwnTier(DataStore store, HttpContext context, string pcfCode)
        => DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode);

    private static StoredActivationLicence? Find(DataStore store, HttpContext context, int number)
        => store.ActivationLicencesOf(store.CurrentUser(context)?.User.PcfCode).FirstOrDefault(l => l.Licence.LicenceNumber == number);

    private static IEnumerable<StoredActivationLicence> Search(DataStore store, string pcfCode, string search)
        => store.ActivationLicencesOf(pcfCode).Where(l => new[] { l.Licence.LicenceNumber.ToString(), l.Licence.ApplicationName, l.Licence.CompanyName }
            .Any(text => text?.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase) == true));
}
