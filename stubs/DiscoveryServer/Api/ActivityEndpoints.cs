// Stand-in for the web API: a partner's statistics (api/v1/myactivity…), read by MyActivityService, and the
// marketing-operation CSV that CMS articles link to, read by MarketingOperationService.
using System.Text;
using Discovery.Dto;
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

/// <summary>Every figure is computed from the partner's customers in the store (Data/seed.activity.json).</summary>
public static class ActivityEndpoints
{
    public static void MapActivity(this RouteGroupBuilder api)
    {
        var activity = api.MapGroup("/myactivity/{pcfCode}");
        activity.MapGet("/annualTurnoverBySaleType", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => store.TurnoverBySaleType(pcfCode)));
        activity.MapGet("/annualTurnoverByProductRange", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => store.LastYearTurnoverBy(pcfCode, c => c.ProductRange)
                .Select(t => new AnnualTurnoverByProductRangeDto { ProductRange = t.Key, AnnualTurnover = t.Amount })));
        activity.MapGet("/annualTurnoverByFunctionalLevel", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => store.LastYearTurnoverBy(pcfCode, c => c.FunctionalLevel)
                .Select(t => new AnnualTurnoverByFunctionalLevelDto { FunctionalLevel = t.Key, AnnualTurnover = t.Amount })));
        activity.MapGet("/customerCountPerFunctionalLevel", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => store.CustomersOf(pcfCode).GroupBy(c => c.FunctionalLevel)
                .Select(g => new CustomerCountPerFunctionalLevelDto { FunctionalLevel = g.Key, CustomerCount = g.Count() })));
        activity.MapGet("/customerCountPerProductRange", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => store.CustomersOf(pcfCode).GroupBy(c => c.ProductRange)
                .Select(g => new CustomerCountPerProductRangeDto { ProductRange = g.Key, CustomerCount = g.Count() })));
        activity.MapGet("/licenseCountPerServiceType", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => new[] { store.LicenceCount(pcfCode) }));

        // The signed-in partner's customers of the operation's product range; 404 for an unknown operation.
        api.MapGet("/marketing/exportOperationCsv/{opCode}", (string opCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var operation = store.Data.MarketingOperations.FirstOrDefault(o => string.Equals(o.Code, opCode, StringComparison.OrdinalIgnoreCase));
                if (operation is null || store.CurrentUser(context) is not { } user)
                {
                    return Results.NotFound();
                }

                var lines = store.CustomersOf(user.User.PcfCode!).Where(c => c.ProductRange == operation.ProductRange)
                    .Select(c => $"{c.PcfCode};{c.Name};{c.ProductRange};{c.FunctionalLevel};{c.Licences.Count(l => l.ServiceEnd >= DateTime.Today)}")
                    .Prepend("Code;Client;Gamme;Niveau;Licences actives");
                return Results.File(Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n"), "text/csv", $"{operation.Code}.csv");
            }
        });
    }

    /// <summary>The figures of the signed-in user's own tier only (403 otherwise), computed under the store's lock.</summary>
    private static IResult Own<T>(DataStore store, HttpContext context, string pcfCode, Func<T> figures)
    {
        lock (store.Sync)
        {
            return string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)
                ? Results.Ok(figures())
                : Results.Forbid();
        }
    }
}
