// Stand-in for the web API's database: the statistics of a partner tier, computed from its customers.
using Discovery.Dto;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The partner's customers (call under Sync).</summary>
    public List<StoredActivityCustomer> CustomersOf(string pcfCode) => Data.ActivityCustomers
        .Where(c => string.Equals(c.PartnerPcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)).ToList();

    /// <summary>Turnover per year, new sales and renewals, oldest year first.</summary>
    public List<AnnualTurnoverBySaleTypeDto> TurnoverBySaleType(string pcfCode) => CustomersOf(pcfCode)
        .SelectMany(c => c.Turnover).GroupBy(t => t.Year).OrderBy(g => g.Key)
        .Select(g => new AnnualTurnoverBySaleTypeDto
        {
            Year = new DateTime(g.Key, 1, 1),
            AnnualTurnoverConquete = g.Where(t => t.SaleType == "Conquete").Sum(t => t.Amount),
            AnnualTurnoverRecurent = g.Where(t => t.SaleType == "Recurent").Sum(t => t.Amount),
            AnnualTurnoverTotal = g.Sum(t => t.Amount),
        }).ToList();

    /// <summary>The customers' turnover of the latest year, summed by <paramref name="key"/>.</summary>
    public List<(string Key, decimal Amount)> LastYearTurnoverBy(string pcfCode, Func<StoredActivityCustomer, string> key)
    {
        var customers = CustomersOf(pcfCode);
        var year = customers.SelectMany(c => c.Turnover).Select(t => t.Year).DefaultIfEmpty().Max();
        return customers.GroupBy(key).Select(g => (g.Key, g.SelectMany(c => c.Turnover).Where(t => t.Year == year).Sum(t => t.Amount))).ToList();
    }

    /// <summary>Active (service running today) and inactive licences of the partner's customers.</summary>
    public LicenseCountPerServiceTypeDto LicenceCount(string pcfCode)
    {
        var licences = CustomersOf(pcfCode).SelectMany(c => c.Licences).ToList();
        var active = licences.Count(l => l.ServiceEnd >= DateTime.Today);
        return new LicenseCountPerServiceTypeDto { ActiveServiceCount = active, InactiveServiceCount = licences.Count - active };
    }
}
