// Stand-in for the web API's database: the assistance checks and the call-back requests of the contact page.
using Privivan.Authentification.Dtos;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>True while the tier has a subscription of that kind ("Assistance", "Premium") that has not ended.</summary>
    public bool HasAssistance(string? pcfCode, string kind)
        => Data.Assistances.Any(a => SameTier(a.PcfCode, pcfCode) && a.Kind == kind && a.End >= DateTime.UtcNow);

    /// <summary>The tier's licences: number → "number - article".</summary>
    public Dictionary<string, string> LicenceLabelsOf(string? pcfCode)
        => (FindTier(pcfCode)?.Tier.Licences ?? []).ToDictionary(l => l.LicNumero.ToString(), l => $"{l.LicNumero} - {l.ArtCode}");

    /// <summary>The country code of the company address of the tier that holds the licences, null when none is known.</summary>
    public string? CountryOfLicences(IEnumerable<string> licNumbers)
        => Tiers.FirstOrDefault(t => t.Tier.Licences.Any(l => licNumbers.Contains(l.LicNumero.ToString())))?.Tier.PcfCode is { } pcfCode
            ? FindAddress(pcfCode, "4")?.PayCode : null;

    public StoredCallBack AddCallBack(string pcfCode, string kind, WebCallbackDto callBack)
    {
        var stored = new StoredCallBack { Id = Data.CallBacks.Count + 1, PcfCode = pcfCode, Kind = kind, CallBack = Copy(callBack) };
        Data.CallBacks.Add(stored);
        return stored;
    }
}
