// Stand-in for the web API: the click on a mailed demo-download link
// (api/v1/customerManagement/trialVersions/notifyDemoCustomerEmailClicked…), sent by CustomerManagementService.
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

public static class DemoLinkEndpoints
{
    public static void MapDemoLinks(this RouteGroupBuilder api)
    {
        // Records the click and answers 200; 403 for another user's address, 404 for an unknown
        // link, 410 for an expired one.
        api.MapPost("/customerManagement/trialVersions/notifyDemoCustomerEmailClicked/{email}/{demoHash}", (string email, string demoHash, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!string.Equals(store.CurrentUser(context)?.User.Email, email, StringComparison.OrdinalIgnoreCase))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var link = store.FindDemoLink(email, demoHash);
                if (link is null)
                {
                    return Results.NotFound();
                }

                if (link.ExpiresOn <= DateTime.UtcNow)
                {
                    return Results.StatusCode(StatusCodes.Status410Gone);
                }

                link.Clicks.Add(DateTime.UtcNow);
                return Results.Ok();
            }
        });
    }
}
