// Stand-in for the web API: tiers (api/v1/tier…, api/v1/saas/tiers…), read by TierService.
using Discovery.Dto.Saas;
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

public static class TierEndpoints
{
    public static void MapTier(this RouteGroupBuilder api)
    {
        // 204 when the code names no tier (TierService shows its "empty tier" message).
        api.MapGet("/tier/{pcfCode}", (string pcfCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindTier(pcfCode) is { } tier ? Results.Ok(DataStore.ToDto(tier)) : Results.NoContent();
            }
        });

        // The SaaS clients an expert or reseller manages, one page of them.
        api.MapGet("/tier/{pcfCode}/clientsPaginated", (string pcfCode, HttpRequest request, DataStore store) =>
        {
            lock (store.Sync)
            {
                var expert = store.FindTier(pcfCode);
                if (expert is null)
                {
                    return Results.NotFound();
                }

                var clients = store.Tiers
                    .Where(t => string.Equals(t.ExpertPcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
                    .Select(t => new DiscoverySaasClientDto
                    {
                        CompanyName = t.Tier.PcfRs,
                        PcfCode = t.Tier.PcfCode,
                        ManagementType = ManagementType(t.SaasType),
                        ExpertCompanyName = expert.Tier.PcfRs,
                        ExpertPcfCode = expert.Tier.PcfCode,
                        LicenceNumber = t.Tier.Licences.FirstOrDefault()?.LicNumero ?? 0,
                    });
                return Results.Ok(request.Paginate(clients));
            }
        });

        api.MapGet("/saas/tiers/{pcfCode}/type", (string pcfCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindTier(pcfCode) is { } tier ? Results.Ok(tier.SaasType ?? "") : Results.NotFound();
            }
        });
    }

    /// <summary>"P" managed by the prescriber (administered), "M" mixed, "N" by the client itself.</summary>
    internal static string ManagementType(string? saasType) => saasType switch
    {
        "CAD" => "P",
        "CMI" => "M",
        _ => "N",
    };
}
