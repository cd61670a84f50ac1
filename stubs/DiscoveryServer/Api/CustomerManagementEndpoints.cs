// Stand-in for the web API: the customer list of an expert or a reseller (api/v1/customerManagement…:
// page, quick-access cards, CSV export, filter lists, download locks) and the termination requests of
// its customers' contracts (api/v1/MySoftwaresAndServices/TerminateContractPartnerEmail), sent by
// CustomerManagementService and TerminateContractService.
using Discovery.Dto.SoftwareAndServices;
using DiscoveryServer.Store;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Api;

public static class CustomerManagementEndpoints
{
    public static void MapCustomerManagement(this RouteGroupBuilder api)
    {
        var customers = api.MapGroup("/customerManagement");

        // The isExpert segment ("True"/"False") only repeats the tier's kind; the partner must be the signed-in user's tier.
        customers.MapPost("/{allianceCode}/{isExpert:bool}", (string allianceCode, bool isExpert, PaginateQuery query, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, allianceCode)
                    ? Results.Ok(store.CustomerPage(allianceCode, query))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        customers.MapGet("/quickAccessCards/{allianceCode}/{isExpert:bool}", (string allianceCode, bool isExpert, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, allianceCode)
                    ? Results.Ok(store.QuickAccessCards(allianceCode))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // All the partner's customers, or those of pcfCodes (comma-separated).
        customers.MapGet("/{allianceCode}/{isExpert:bool}/export", (string allianceCode, bool isExpert, string? pcfCodes, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, allianceCode)
                    ? Results.File(store.ExportCustomers(allianceCode, pcfCodes?.Split(',', StringSplitOptions.RemoveEmptyEntries)), "text/csv", "clients.csv")
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        customers.MapGet("/contract-types", (DataStore store) => { lock (store.Sync) { return Results.Ok(store.Data.ContractTypes.Select(DataStore.Copy).ToList()); } });
        customers.MapGet("/functional-levels", (DataStore store) => { lock (store.Sync) { return Results.Ok(store.Data.FunctionalLevels.Select(DataStore.Copy).ToList()); } });

        // New versions of the licences may no longer (or again) be downloaded; licences of the signed-in partner's customers only.
        customers.MapPost("/addSoftwareDownloadProhibition", (int[] licences, HttpContext context, DataStore store) => SetDownloadLock(store, context, licences, true));
        customers.MapPost("/removeSoftwareDownloadProhibition", (int[] licences, HttpContext context, DataStore store) => SetDownloadLock(store, context, licences, false));

        // The mail to the partner's service desk: each request is recorded.
        api.MapPost("/MySoftwaresAndServices/TerminateContractPartnerEmail", (List<ManageSoftwareDto> requests, DataStore store) =>
        {
            lock (store.Sync)
            {
                store.Data.TerminationRequests.AddRange(requests);
                return Results.Ok();
            }
        });
    }

    private static IResult SetDownloadLock(DataStore store, HttpContext context, int[] licences, bool locked)
    {
        lock (store.Sync)
        {
            var partner = store.CurrentUser(context)?.User.PcfCode;
            return partner is not null && store.SetDownloadLock(partner, licences, locked) ? Results.Ok() : Results.NotFound();
        }
    }

    private static bool IsOwnTier(DataStore store, HttpContext context, string? pcfCode)
        => string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase);
}
