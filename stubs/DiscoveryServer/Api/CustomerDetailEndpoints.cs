// Stand-in for the web API: a partner's customer in detail (its software cards, its informations, the
// download link mailed to it: api/v1/MySoftwaresAndServices/{customer}/{partner}/{isExpert},
// api/v1/customerManagement/getCustomerInformations|sendDownloadLinkToCustomer…) and the trial versions
// the partner opens for its customers and prospects (api/v1/customerManagement/…/trialVersions…), sent
// by SoftwaresAndServicesService and CustomerManagementService.
using Discovery.Dto.CustomerManagement;
using DiscoveryServer.Store;
using Privivan.Authentification.Dtos;

namespace DiscoveryServer.Api;

/// <summary>
/// Only the signed-in partner's own tier (403) and its own customers (404: another partner's
/// customer or an unknown code) are answered.
/// </summary>
public static class CustomerDetailEndpoints
{
    public static void MapCustomerDetail(this RouteGroupBuilder api)
    {
        // The isExpert segment only repeats the partner's kind.
        api.MapGet("/MySoftwaresAndServices/{customerPcfCode}/{userPcfCode}/{isExpert:bool}", (string customerPcfCode, string userPcfCode, HttpContext context, DataStore store) =>
            WithCustomer(store, context, userPcfCode, customerPcfCode, c => Results.Ok(c.Licences.Select(l => store.ToSoftware(c, l)).ToList())));

        var customers = api.MapGroup("/customerManagement");

        customers.MapGet("/getCustomerInformations/{customerPcfCode}", (string customerPcfCode, HttpContext context, DataStore store) =>
            WithCustomer(store, context, null, customerPcfCode, c => Results.Ok(store.CustomerInformations(c))));

        // A message is required; the sheet must be one of the customer's installed or latest versions.
        customers.MapPost("/sendDownloadLinkToCustomer/{downloadLatest:bool}", (bool downloadLatest, CustomerManagementSendDownloadLinkDto request, HttpContext context, DataStore store) =>
            WithCustomer(store, context, null, request.CustomerPcfCode, c =>
            {
                request.DownloadLatest = downloadLatest;
                return string.IsNullOrWhiteSpace(request.RetailerMessage) ? Results.BadRequest("RetailerMessage")
                    : store.SendDownloadLink(c, request) ? Results.Ok() : Results.NotFound();
            }));

        customers.MapGet("/{pcfCode}/trialVersions/{customerPcfCode}/{isSaas:bool}", (string pcfCode, string customerPcfCode, bool isSaas, HttpContext context, DataStore store) =>
            WithCustomer(store, context, pcfCode, customerPcfCode, c => Results.Ok(context.Request.Paginate(Trials(store.CustomerTrials(c), isSaas)))));

        customers.MapGet("/{pcfCode}/trialVersions/{isSaas:bool}", (string pcfCode, bool isSaas, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(context.Request.Paginate(Trials(store.ProspectTrials(pcfCode), isSaas)))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // An expert or a reseller, for itself: 400 for a missing or invalid field, 409 when that e-mail already had a trial of the article.
        customers.MapPost("/trialVersions/create", (CustomerManagementDetailCreateTrialVersionDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwnTier(store, context, request.RetailerPcfCode) || store.FindTier(request.RetailerPcfCode)?.TierType is not (TierType.Expert or TierType.Reseller))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                return store.AddPartnerTrial(request) switch
                {
                    null => Results.BadRequest(),
                    false => Results.Conflict(),
                    true => Results.Ok(),
                };
            }
        });
    }

    private static List<CustomerManagementDetailTrialVersionDto> Trials(IEnumerable<StoredPartnerTrial> trials, bool isSaas)
        => trials.Where(t => t.IsSaas == isSaas).Select(t => DataStore.Copy(t.Trial)).ToList();

    /// <summary>Answers for the partner's customer; partnerPcfCode, when given, must be the signed-in user's tier.</summary>
    private static IResult WithCustomer(DataStore store, HttpContext context, string? partnerPcfCode, string? customerPcfCode, Func<StoredCustomer, IResult> answer)
    {
        lock (store.Sync)
        {
            if (partnerPcfCode is not null && !IsOwnTier(store, context, partnerPcfCode))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            return store.PartnerCustomer(store.CurrentUser(context)?.User.PcfCode, customerPcfCode) is { } customer ? answer(customer) : Results.NotFound();
        }
    }

    private static bool IsOwnTier(DataStore store, HttpContext context, string? pcfCode)
        => string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase);
}
