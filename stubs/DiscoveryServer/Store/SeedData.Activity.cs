// Stand-in for the web API's data: the customers of the partner tiers (experts, resellers) with their
// licences and turnover lines, from which the statistics are computed, and the marketing operations.
namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredActivityCustomer> ActivityCustomers { get; set; } = new();
    public List<StoredMarketingOperation> MarketingOperations { get; set; } = new();
}

/// <summary>A customer of a partner tier: its product range, functional level, licences and turnover.</summary>
public class StoredActivityCustomer
{
    public string PartnerPcfCode { get; set; } = "";
    public string PcfCode { get; set; } = "";
    public string Name { get; set; } = "";
    /// <summary>Horizontale, Verticale, Grand public or Intégré.</summary>
    public string ProductRange { get; set; } = "";
    /// <summary>ACTIV, PRO, ELITE or AUTONOME.</summary>
    public string FunctionalLevel { get; set; } = "";
    public List<StoredActivityLicence> Licences { get; set; } = new();
    public List<StoredTurnoverLine> Turnover { get; set; } = new();
}

public class StoredActivityLicence
{
    public int LicNumero { get; set; }
    public DateTime ServiceEnd { get; set; }
}

/// <summary>Turnover of a year; SaleType is "Conquete" (new sale) or "Recurent" (renewal).</summary>
public class StoredTurnoverLine
{
    public int Year { get; set; }
    public string SaleType { get; set; } = "";
    public decimal Amount { get; set; }
}

/// <summary>A marketing operation of the CMS articles: its CSV lists the caller's customers of the product range.</summary>
public class StoredMarketingOperation
{
    public string Code { get; set; } = "";
    public string ProductRange { get; set; } = "";
}
